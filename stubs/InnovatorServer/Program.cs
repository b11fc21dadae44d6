// Stand-in for the PLM server, for running here:
//   dotnet run --project stubs/InnovatorServer -- --port N [--db NAME ...] [--seed file.xml]
// Serves on 127.0.0.1:N until stopped (Ctrl+C). Without --db the one database is "plm".
using System;
using System.Collections.Generic;

namespace InnovatorServer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int port = 0;
            var databases = new List<string>();
            string seedFile = null;
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                switch (args[i])
                {
                    case "--port":
                        port = int.Parse(args[i + 1]);
                        break;
                    case "--db":
                        databases.Add(args[i + 1]);
                        break;
                    case "--seed":
                        seedFile = args[i + 1];
                        break;
                    default:
                        Console.Error.WriteLine("Usage: InnovatorServer --port N [--db NAME ...] [--seed file.xml]");
                        return 1;
                }
            }

            if (databases.Count == 0)
            {
                databases.Add("plm");
            }

            var host = new InnovatorServerHost();
            host.Start(port, databases, seedFile);
            Console.WriteLine($"InnovatorServer listening: use {host.Url} (databases: {string.Join(", ", databases)})");
            host.RunUntilCancelled();
            return 0;
        }
    }
}
