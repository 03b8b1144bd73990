/*
 * Collects each pipe's finished output and then renders the page. processStream stores each
 * stream's text under its pipe name. StackStream runs once after all pipes: it reads the page's
 * layout file and fills the header-tag and body-load placeholders from the shared memory. It then
 * replaces {{content}} with a JSON object holding the page name, user login, title and one widget
 * per pipe, and writes the result to the response.
 */
using System;
using System.Web;
using System.IO;
using System.Collections;
using System.Text;
using System.Text.RegularExpressions;
using System.Collections.Generic;

using coonda.conf;
using soltelio;
using soltelio.abstracts;

namespace coonda.executor
{
	internal class Merger :  IStreamConsumer
	{
		private HttpContext context;
		private PageModel pageModel;

		private Dictionary<string,string> m_Streams = new Dictionary<string, string>();

		private Hashtable sharedMemory;

		public Merger(HttpContext context, PageModel pageModel,Hashtable sharedMemory)
		{
			this.context = context;

			this.pageModel = pageModel;

			this.sharedMemory = sharedMemory;
		}

		/// <summary>
		/// Implements interface IStreamConsumer
		/// </summary>		
		public void processStream(Stream stream, string pipeName)
		{
			// Reading starts from the beginning, wherever the writer left the position.
			stream.Position = 0;
			StreamReader reader = new StreamReader(stream);

			// Add throws if the same pipe name arrives twice.
			Streams.Add(pipeName, reader.ReadToEnd());
		}

		public void StackStream()
		{
			// For example, Layout "blue" resolves to the base directory plus
			// layouts/blue/layout.ctp.
			string layoutFile = AppDomain.CurrentDomain.BaseDirectory + @"layouts/" + pageModel.Layout + @"/layout.ctp";
							
			StreamReader sr = null;

			string retval;

			try{

				sr = File.OpenText(layoutFile);

				retval = sr.ReadToEnd();

				sr.Close();

			}catch(Exception ex)
			{
				Console.WriteLine(ex.StackTrace);
				CoondaLoger.addEntry(ex.Message);
				// If the read fails, the error message becomes the template, so the replacements
				// below find no placeholders and the message itself is written out.
				retval = ex.Message;
			}

			// create custom header tags

			string customHeaderTags = "";

			// Hashtable enumeration does not follow insertion order, so tags may come out in any
			// order.
			foreach(DictionaryEntry item in (Hashtable)sharedMemory["customHeaderTags"])
			{
				string Tag = (string)item.Value;

				customHeaderTags += Tag;
				customHeaderTags += "\r\n";
			}

			retval = retval.Replace("{{custom_header_tags}}", customHeaderTags);


			// create custom javascript load events

			string customBodyLoadEvents = "";

			foreach(DictionaryEntry item in (Hashtable)sharedMemory["customBodyLoadEvents"])
			{
				string Tag = (string)item.Value;
				customBodyLoadEvents += Tag;
			}

			retval = retval.Replace("{{custom_body_load_events}}", customBodyLoadEvents);

			// include content into layout stream

			Authorization auth = (Authorization)context.Session["CoondaAuthorization"];

			string replace = "{\"page_name\": \"" + pageModel.ID + "\"," +
							"\"user_id\": \"" + auth.UserLogin + "\"," +
							"\"page_title\": \"" + pageModel.Title + "\"" +
							",\"widgets\": [";



			// Widgets follow the dictionary's enumeration order; getPipeModelByName throws if a
			// stored name has no pipe.
			foreach(KeyValuePair<string, string> pair in Streams)
			{
							
				PipeModel pipeM = pageModel.Pipes.getPipeModelByName(pair.Key);

				string content = pair.Value;

				replace += "{\"id\": \"" + pipeM.Name + "\"," +
							"\"title\": \"" + pipeM.Title + "\"," +
							" \"content\": " + Enquote(content) + " ," +
							" \"position\": \"" + pipeM.Position + "\"},";
			}

			// Strips the comma after the last widget; with no widgets the string ends in "[" and
			// is left as it is.
			if (replace.EndsWith(","))
				replace = replace.Substring(0, replace.Length-1);
			replace += "]}";

			retval = retval.Replace("{{content}}", replace);

			context.Response.Write(retval);
		}

		// a preventivni verze :)
		private string Enquote(string s)
		{
			// Null or empty content becomes "" so the widget still carries a string value.
			if (s == null || s.Length == 0)
			{
				return "\"\"";
			}

			char         c;
			int          i;
			int          len = s.Length;
			StringBuilder sb = new StringBuilder(len + 4);
			String       t;

			sb.Append('"');
			for (i = 0; i < len; i += 1) 
			{
				c = s[i];
				// Prefixes these four characters with a backslash; for example, a/b becomes a\/b.
				if ((c == '\\') || (c == '"') || (c == '\'') || (c == '/'))
				{
					sb.Append('\\');
					sb.Append(c);
				} 
				else if (c == '\b')
					sb.Append("\\b");
				else if (c == '\t')
					sb.Append("\\t");
				else if (c == '\n')
					sb.Append("\\n");
				else if (c == '\f')
					sb.Append("\\f");
				else if (c == '\r')
					sb.Append("\\r");
				else 
				{
					if (c < ' ') 
					{
						// Other control characters become four hex digits: char 1 gives "0001" and
						// char 0x1f gives "0001f", trimmed to "001f".
						t = "000" + ((int)c).ToString("x");
						sb.Append("\\u" + t.Substring(t.Length - 4));
					} 
					else 
					{
						sb.Append(c);
					}
				}
			}
			sb.Append('"');
			return sb.ToString();
		}

		public Dictionary<string, string> Streams
		{
			get { return m_Streams; }
			set { m_Streams = value; }
		}
	}
}
