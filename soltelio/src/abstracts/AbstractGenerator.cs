/*
 * Base for the first stage of an XML pipeline: a derived class writes a document into the
 * streamer, and the finished stream goes to the next XML consumer. setConsumer must be called
 * before startProcessingData, since the stream is passed straight to that consumer.
 */
using System.Collections;
using System.Web;

namespace soltelio.abstracts
{
	public abstract class AbstractGenerator : AbstractModule, IXMLProducer
	{
		#region Protected Variables
		protected XmlStreamer streamer;
		protected IXMLConsumer xmlConsumer;
		#endregion

		#region Constructor
		public AbstractGenerator(HttpContext Vars,Hashtable Config,Hashtable sharedMemory):base(Vars,Config,sharedMemory)
		{
			streamer=new XmlStreamer();
		}
		#endregion

		#region Abstract methods
		protected abstract void insertDataToStream();
		#endregion

		#region IXMLProducer Members

		public void setConsumer(IXMLConsumer consumer)
		{
			xmlConsumer = consumer;
		}

		public virtual void startProcessingData()
		{
			streamer.startXmlStreaming();
			insertDataToStream();
			streamer.stopXmlStreaming();
			activateConsumer();
			// Closed only after the consumer returns, because closing the XML writer also closes
			// the memory stream the consumer reads.
			streamer.closeStream();
		}
		#endregion

		void activateConsumer()
		{
			xmlConsumer.processXmlStream(streamer.XmlStream);
		}

	}
}
