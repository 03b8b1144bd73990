/*
 * Lets a stage be given the XML consumer for its output.
 */
namespace soltelio.abstracts
{
    public interface IXMLProducer
	{
		void setConsumer(IXMLConsumer consumer);
	}
}
