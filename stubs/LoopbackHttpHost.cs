// Shared by the stand-ins stubs/InnovatorServer and stubs/UpdateService, for running here: an
// HttpListener bound to 127.0.0.1 only, each request handled on the thread pool.
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Stubs
{
    public abstract class LoopbackHttpHost
    {
        private HttpListener _listener;

        public int Port { get; private set; }

        /// <summary>Listens on 127.0.0.1:port (0 picks a free port).</summary>
        protected void StartListening(int port)
        {
            Port = port != 0 ? port : FreePort();
            _listener = new HttpListener();
            _listener.Prefixes.Add($"http://127.0.0.1:{Port}/");
            _listener.Start();
            new Thread(Listen) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            _listener?.Close();
            _listener = null;
        }

        /// <summary>Serves until Ctrl+C, then stops.</summary>
        public void RunUntilCancelled()
        {
            var stopped = new ManualResetEventSlim();
            Console.CancelKeyPress += (sender, e) =>
            {
                e.Cancel = true;
                stopped.Set();
            };
            stopped.Wait();
            Stop();
        }

        protected abstract void Handle(HttpListenerContext context);

        private static int FreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        private void Listen()
        {
            HttpListener listener = _listener;
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception ex) when (ex is HttpListenerException || ex is ObjectDisposedException || ex is InvalidOperationException)
                {
                    return;
                }

                ThreadPool.QueueUserWorkItem(_ => Handle(context));
            }
        }
    }
}
