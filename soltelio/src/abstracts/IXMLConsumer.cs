/*
 * Receives a complete XML document as a stream to read.
 */
using System.IO;

namespace soltelio.abstracts
{
	public interface IXMLConsumer
	{
		void processXmlStream(Stream stream);
	}
}
