/*
 * Registers the stream consumer and pipe name for a stage's output.
 */
namespace soltelio.abstracts
{
    public interface IStreamProducer
	{
		void setConsumer(IStreamConsumer consumer,string pipeName);
	}
}
