// Stand-in for Microsoft SQL Server: listens for TDS 7.x clients on 127.0.0.1:1433 and hands
// every statement and procedure call on to MariaDB through MySqlConnector.
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace SqlServerStandIn
{
    public static class Program
    {
        public static bool Debug;
        static readonly object logLock = new object();
        static int nextSpid = 51;

        public static int Main(string[] args)
        {
            System.Text.Encoding.RegisterProvider(System.Text.CodePagesEncodingProvider.Instance);
            for (int i = 0; i < args.Length; i++)
            {
                switch (args[i])
                {
                    case "--debug": Debug = true; break;
                    default: Console.Error.WriteLine("usage: SqlServer [--debug]"); return 2;
                }
            }
            if (Environment.GetEnvironmentVariable("SQLSERVER_DEBUG") == "1") Debug = true;
            // Listens only on the loopback address at the fixed port 1433, whereas a SQL Server
            // instance takes its addresses and port from its own network configuration.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 1433);
            listener.Start();
            Log("listening on 127.0.0.1:1433, statements go to MariaDB at 127.0.0.1:3306");
            while (true)
            {
                TcpClient client = listener.AcceptTcpClient();
                int spid = Interlocked.Increment(ref nextSpid);
                Thread t = new Thread(() => new TdsSession(client, spid).Run());
                t.IsBackground = true;
                t.Start();
            }
        }

        public static void Log(string message)
        {
            lock (logLock)
            {
                Console.WriteLine(DateTime.Now.ToString("HH:mm:ss.fff") + " " + message);
                Console.Out.Flush();
            }
        }
    }
}
