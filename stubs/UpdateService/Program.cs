// Stand-in for the online package service, for running here:
//   dotnet run --project stubs/UpdateService -- --port N [--packages DIR]
// Serves on 127.0.0.1:N until stopped (Ctrl+C). Without --packages it serves the sample package
// shipped in Packages/ beside the program.
using System;
using System.IO;

namespace UpdateService
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int port = 0;
            string packagesFolder = Path.Combine(AppContext.BaseDirectory, "Packages");
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                switch (args[i])
                {
                    case "--port":
                        port = int.Parse(args[i + 1]);
                        break;
                    case "--packages":
                        packagesFolder = args[i + 1];
                        break;
                    default:
                        Console.Error.WriteLine("Usage: UpdateService --port N [--packages DIR]");
                        return 1;
                }
            }

            var host = new UpdateServiceHost();
            host.Start(port, packagesFolder);
            Console.WriteLine($"UpdateService listening: set QuameVanServiceUrl to {host.Url} ({host.PackageCount} packages from {packagesFolder})");
            host.RunUntilCancelled();
            return 0;
        }
    }
}
