/*
 * Calls HelloWorld through the SemanticLog SOAP client over a basic HTTP binding at
 * StandIns.BaseUrl, first checking with StandIns.Require that something listens there.
 */
using System.ServiceModel;
using Privavel.Factic.SemanticLog;
using Xunit;

namespace Factic.Tests
{
    public class SemanticLogTests
    {
        [Fact]
        public void HelloWorldReturnsTheServiceAnswer()
        {
            StandIns.Require();
            SemanticLogSoapClient client = new SemanticLogSoapClient(new BasicHttpBinding(), new EndpointAddress(StandIns.BaseUrl + "SemanticLog.asmx"));

            Assert.Equal("Hello World", client.HelloWorld());
        }
    }
}
