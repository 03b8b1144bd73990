/*
 * Holds the base address of the local HTTP services the tests call, and Require, which opens a TCP
 * connection to that port so a test fails early with a message naming the start script instead of
 * an HTTP or SOAP error.
 */
using System;
using System.Net.Sockets;

namespace Factic.Tests
{
    /// <summary>The HTTP stand-ins (stubs/HttpStandins/start.sh) the tests talk to.</summary>
    internal static class StandIns
    {
        /// <summary>
        /// Require connects to the same host and port, so both have to change together.
        /// </summary>
        public const string BaseUrl = "http://127.0.0.1:8890/";

        public static void Require()
        {
            try
            {
                // The connection is only a probe and is disposed at once; only a SocketException
                // is turned into the explanatory error.
                using (TcpClient client = new TcpClient())
                    client.Connect("127.0.0.1", 8890);
            }
            catch (SocketException e)
            {
                throw new InvalidOperationException("The HTTP stand-ins do not answer on 127.0.0.1:8890; start them with stubs/HttpStandins/start.sh (" + e.Message + ")");
            }
        }
    }
}
