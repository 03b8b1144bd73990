/*
 * Wraps an AElfred SAX driver. In SAX mode Parse feeds the stream to it so the assigned handlers
 * receive callbacks; in string mode it only keeps the stream, rewound, for reading through
 * totalInputXML.
 */
using System;

using System.IO;

namespace soltelio.abstracts
{
	/// <summary>
	/// The two modes are a bool: false for SAX, true for keeping the raw stream.
	/// </summary>
	public static class GeneralXMLReaderType
	{
		public const bool SAX_PARSER = false;
		public const bool STRING_READER = true;
	}

	public class GeneralXMLReader
	{
		private AElfred.SaxDriver saxDriver=new AElfred.SaxDriver();
		private MemoryStream inputStream=null;
		private bool type;
		
		

		public GeneralXMLReader()
		{	
			type=GeneralXMLReaderType.SAX_PARSER;		
		}

		public void Parse(Stream stream)
		{
			try
			{
				if(type==GeneralXMLReaderType.SAX_PARSER)
				{
					saxDriver.Parse(new Org.System.Xml.Sax.InputSource<Stream>(stream));
				}else
				{
					// String mode requires a MemoryStream; any other stream throws here and is
					// only logged.
					inputStream=(MemoryStream)stream;
					inputStream.Position=0;
				}
			}
			catch(Exception e)
			{
				// Errors are logged and swallowed, so callers go on with whatever the handlers
				// collected.
				CoondaLoger.addEntry("GeneralXMLReader\r\nCould not process input stream:\r\n"+e.Message+"\r\n\r\n"+e.StackTrace,System.Diagnostics.EventLogEntryType.Error);
			}
		}

		public bool streamType
		{
			get
			{
				return type;
			}
			set
			{
				type=value;
			}
		}

		public Stream totalInputXML
		{
			get
			{
				return inputStream;
			}
		}

		/// <summary>
		/// Set before Parse; the handlers stay with the reader's driver for every parse in SAX mode.
		/// </summary>
		public AbstractSAXHandler ContentHandler
		{
			set
			{
				saxDriver.ContentHandler=value;
			}
		}

		public AbstractSAXHandler ErrorHandler
		{
			set
			{
				saxDriver.ErrorHandler=value;
			}
		}
	}
}
