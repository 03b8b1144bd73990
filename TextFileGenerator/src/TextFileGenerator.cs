/*
 * Writes the text of the file named by the "srcfile" config entry, resolved against the
 * application base directory, as a single Content element in the output stream. If reading fails,
 * the error is logged and the element is written empty.
 */
using System;
using System.Collections;
using System.Web;
using System.IO;
using soltelio;
using soltelio.abstracts;

namespace TextFileGenerator
{
	public class TextFileGenerator : AbstractGenerator
	{
		/// <summary>
		/// Set by ReadFile and written out by insertDataToStream.
		/// </summary>
		private string filereadbuf;
		public TextFileGenerator( HttpContext Vars, Hashtable Config, Hashtable sharedMemory ) : base ( Vars, Config, sharedMemory)
		{
		}

		protected override void insertDataToStream()
		{		
			ReadFile (AppDomain.CurrentDomain.BaseDirectory + Config["srcfile"]);
			streamer.Streamer.WriteStartElement("Content");
			streamer.Streamer.WriteString(filereadbuf);
			streamer.Streamer.WriteEndElement();
		}

		private void ReadFile( string FileName )
		{	
			try
			{
				FileInfo fi = new FileInfo(FileName);
				long fsize = fi.Length;
				char[] cbuf = new char[fsize];
				StreamReader sr = new StreamReader( new FileStream(FileName, FileMode.Open, FileAccess.Read) );
				// The buffer holds one char per byte, so multibyte text yields fewer chars; count
				// trims the string to what was actually read.
				int count = sr.ReadBlock( cbuf, 0, (int)fsize);
				filereadbuf = new string(cbuf, 0, count);
				sr.Close();
			}
			catch(Exception e)
				{
					CoondaLoger.addEntry("TextFileGenerator: Cannot read specified file: " + FileName +".\n Exception Message : "+e.Message,System.Diagnostics.EventLogEntryType.Error);
					// Leaves the Content element empty rather than keeping earlier text.
					filereadbuf="";
					
				}
		}


	}
}
