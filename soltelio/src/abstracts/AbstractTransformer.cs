/*
 * Middle stage of an XML pipeline: it parses an incoming XML stream, its handlers write a new
 * document into its own streamer, and that output goes on to the next XML consumer.
 */
using System.Collections;
using System.Web;

namespace soltelio.abstracts
{
	public abstract class AbstractTransformer:AbstractModule,IXMLConsumer, IXMLProducer
	{
		#region Protected Variables
		protected XmlStreamer streamer;
		protected GeneralXMLReader reader;
		protected IXMLConsumer xmlConsumer;
		#endregion
		
		#region Constructor
		public AbstractTransformer(HttpContext Vars,Hashtable Config,Hashtable sharedMemory):base(Vars,Config,sharedMemory)
		{
			streamer=new XmlStreamer();
			reader=new GeneralXMLReader();
		}
		#endregion

		#region IXMLConsumer,IXMLProducer Members

		public void setConsumer(IXMLConsumer consumer)
		{
			xmlConsumer=consumer;
		}

		public void processXmlStream(System.IO.Stream stream)
		{
			// Rewinds before parsing, since the previous stage hands over the stream positioned
			// after its last write.
			stream.Position=0;
			streamer.startXmlStreaming();
			reader.Parse(stream);
			postParseOperations();
			streamer.stopXmlStreaming();
			activateConsumer();
			streamer.closeStream();
		}
		#endregion

		void activateConsumer()
		{
			xmlConsumer.processXmlStream(streamer.XmlStream);
		}

		//to de defined by the derived class
		protected abstract void postParseOperations();
	}
}
