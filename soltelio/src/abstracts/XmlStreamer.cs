/*
 * Collects one XML document in a memory stream, written either through an XmlTextWriter or, in
 * string mode, through a plain UTF-8 StreamWriter. Callers pick the mode first, call
 * startXmlStreaming, write through Streamer or stringStreamer, then call stopXmlStreaming to
 * finish and flush, and call closeStream once the stream has been read.
 */
using System;
using System.Xml;
using System.IO;
using System.Text;

namespace soltelio.abstracts
{
	public static class XmlStreamerType
	{
		public const bool XML_WRITER = false;
		public const bool STRING_WRITER = true;
	}

	public class XmlStreamer
	{
		private MemoryStream strm=new MemoryStream();
		public XmlTextWriter writer;
		public StreamWriter stringWriter;
		private bool streamingXML=false;
		bool type;

		public XmlStreamer()
		{
			writer=null;
			streamingXML=false;
			type=XmlStreamerType.XML_WRITER;
		}
		#region Declaration
		//these are the public functions
		public bool isStreamingXML()
		{
			return streamingXML;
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

		public MemoryStream XmlStream
		{
			get
			{
				return strm;
			}
			set
			{
				strm=value;
			}
		}

		public XmlTextWriter Streamer
		{
			get
			{
				return writer;
			}
		}

		public StreamWriter stringStreamer
		{
			get
			{
				return stringWriter;
			}
		}

		public void startXmlStreaming()
		{
			streamingXML=true;
			// A null stream, as after setting XmlStream to null, is replaced so that writing can
			// start again.
			if(strm==null)strm=new MemoryStream();
			if(type==XmlStreamerType.XML_WRITER)
			{
				writer=new XmlTextWriter(strm,System.Text.Encoding.UTF8);
				writer.WriteStartDocument();
			}else
			{
				stringWriter=new StreamWriter(strm,System.Text.Encoding.UTF8);
			}
		}

		public void stopXmlStreaming()
		{
			if(type==XmlStreamerType.XML_WRITER)
			{
				try
				{
					// Writing the end closes any elements still open before the flush.
					writer.WriteEndDocument();
					writer.Flush();
				}catch(Exception e)
				{
					CoondaLoger.addEntry("XmlStreamer\r\nException: \n"+e.Message+"\r\n\r\n"+e.StackTrace,System.Diagnostics.EventLogEntryType.Error);
				}
			}else
			{
				stringWriter.Flush();
			}
			
			
			streamingXML=false;
		}

		/// <summary>
		/// Drops what was written so far and leaves an empty document (an empty root element) in a
		/// new stream, through whichever writer the mode uses.
		/// </summary>
		public void writeNullDocument()
		{
			strm=new MemoryStream();
			// This leaves streaming on, so stopXmlStreaming is still needed to write the end and
			// flush.
			startXmlStreaming();
			if(type==XmlStreamerType.XML_WRITER)
			{
				writer.WriteStartElement("null");
				writer.WriteEndElement();
			}else
			{
				stringWriter.Write("<?xml version=\"1.0\" encoding=\"utf-8\"?><null />");
			}
		}

		public void closeStream()
		{
			// Only the XML writer is tracked here; closing it also closes the memory stream, so
			// XmlStream must be read first.
			if(writer!=null)
			{
				writer.Close();
				writer=null;
			}
		}
		#endregion
	}
}
