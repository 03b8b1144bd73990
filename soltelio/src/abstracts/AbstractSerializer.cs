/*
 * Final stage of an XML pipeline: it parses incoming XML with handlers that a derived class sets,
 * and these write text into an in-memory StreamWriter. It then passes that memory stream and the
 * pipe name to a stream consumer.
 */
using System.Web;
using System.IO;
using System.Collections;

namespace soltelio.abstracts
{
	public abstract class AbstractSerializer:AbstractModule,IXMLConsumer,IStreamProducer
	{
		#region Protected Variables
		protected GeneralXMLReader reader;
		protected IStreamConsumer consumer;
		string pipeName;
		protected StreamWriter streamer;
		private MemoryStream ms;
		#endregion
		#region Constructor
		public AbstractSerializer(HttpContext Vars,Hashtable Config, Hashtable sharedMemory):base(Vars,Config,sharedMemory)
		{
			reader = new GeneralXMLReader();
			ms=new MemoryStream();
			streamer=new StreamWriter(ms);
		}
		#endregion

		#region IStreamProducer Members
		public void setConsumer(IStreamConsumer consumer,string pipeName)
		{
			this.consumer=consumer;
			this.pipeName = pipeName;
		}
		#endregion

		#region IXMLConsumer Members
		public void processXmlStream(Stream stream)
		{
			// Rewinds, because the producer leaves the stream positioned at its end after writing.
			stream.Position=0;
			reader.Parse(stream);
			postParseOperations();
			streamer.Flush();
			
			activateConsumer();
			// Closing the writer also closes the memory stream, so each instance serves one
			// document.
			streamer.Close();
		}
		#endregion

		void activateConsumer()
		{
			consumer.processStream(ms,pipeName);
		}
		protected abstract void postParseOperations();
	}
}
