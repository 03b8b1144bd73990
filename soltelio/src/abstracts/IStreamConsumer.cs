/*
 * Receives a finished output stream along with its pipe name.
 */
using System.IO;

namespace soltelio.abstracts
{
	public interface IStreamConsumer
	{
		void processStream(Stream stream,string pipeName);
	}
}
