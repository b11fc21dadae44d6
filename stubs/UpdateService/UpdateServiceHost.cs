// Stand-in for the online package service, for running here: an HTTP server on 127.0.0.1 only.
//   GET  /packages                 public package list (JSON array, one entry per package.config)
//   GET  /packages/<id>.zip        the package zip (404 for an unknown id)
//   POST /reports                  an install report (form field "report"); kept in Reports
//   GET  /subscriber/packages, GET /subscriber/download
//                                  need a subscription key: always refused (403), whatever key is sent
// Packages come from the folder given at start: each subfolder holding a package.config is zipped
// then, and each *.zip holding a package.config is served as it is.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Xml;

namespace UpdateService
{
    public class UpdateServiceHost : Stubs.LoopbackHttpHost
    {
        internal const string Refusal = "A subscription key is required. This service has no subscriptions: the key is refused.";

        private readonly Dictionary<string, byte[]> _zips = new Dictionary<string, byte[]>(StringComparer.OrdinalIgnoreCase);
        private readonly List<Dictionary<string, string>> _packages = new List<Dictionary<string, string>>();
        /// <summary>The URL to give the client as the setting QuameVanServiceUrl.</summary>
        public string Url => $"http://127.0.0.1:{Port}/";

        public int PackageCount => _packages.Count;

        /// <summary>The install reports received, as sent (JSON).</summary>
        public ConcurrentQueue<string> Reports { get; } = new ConcurrentQueue<string>();

        /// <summary>Starts on 127.0.0.1:port (0 picks a free port).</summary>
        public void Start(int port, string packagesFolder)
        {
            foreach (string folder in Directory.GetDirectories(packagesFolder).Where(d => File.Exists(Path.Combine(d, "package.config"))))
            {
                using (var stream = new MemoryStream())
                {
                    ZipFile.CreateFromDirectory(folder, stream);
                    AddPackage(stream.ToArray());
                }
            }

            foreach (string zip in Directory.GetFiles(packagesFolder, "*.zip"))
            {
                AddPackage(File.ReadAllBytes(zip));
            }

            StartListening(port);
        }

        private void AddPackage(byte[] zip)
        {
            var config = new XmlDocument();
            using (var archive = new ZipArchive(new MemoryStream(zip)))
            {
                ZipArchiveEntry entry = archive.GetEntry("package.config");
                if (entry == null)
                {
                    return;
                }

                using (Stream stream = entry.Open())
                {
                    config.Load(stream);
                }
            }

            string Info(string name) => config.SelectSingleNode("/package/info/" + name)?.InnerText;
            string id = $"{Info("name")}_{Info("version")}";
            _zips[id] = zip;
            _packages.Add(new Dictionary<string, string>
            {
                ["Id"] = id,
                ["Name"] = Info("name"),
                ["Type"] = Info("type"),
                ["Label"] = Info("label"),
                ["Owner"] = Info("owner"),
                ["Version"] = Info("version"),
                ["VersionLabel"] = Info("version_label"),
                ["Copyright"] = Info("copyright"),
                ["Description"] = Info("description"),
                ["Compatibility"] = string.Empty,
                ["DownloadUrl"] = null,
                ["Icon"] = null,
                ["MoreInfoUrl"] = Info("more_information_url"),
                ["ToolMinVersionRequired"] = Info("tool_minimal_version_required")
            });
        }

        protected override void Handle(HttpListenerContext context)
        {
            HttpListenerRequest request = context.Request;
            string path = request.Url.AbsolutePath.TrimEnd('/');
            int status = 200;
            string contentType = "application/json";
            byte[] body;
            if (request.HttpMethod == "GET" && path == "/packages")
            {
                // The download URL follows the host name the client used.
                string root = $"{request.Url.Scheme}://{request.Url.Authority}/packages/";
                body = JsonSerializer.SerializeToUtf8Bytes(_packages.Select(p => new Dictionary<string, string>(p) { ["DownloadUrl"] = root + Uri.EscapeDataString(p["Id"]) + ".zip" }));
            }
            else if (request.HttpMethod == "GET" && path.StartsWith("/packages/", StringComparison.Ordinal) && path.EndsWith(".zip", StringComparison.OrdinalIgnoreCase)
                && _zips.TryGetValue(Uri.UnescapeDataString(path.Substring(10, path.Length - 14)), out byte[] zip))
            {
                contentType = "application/zip";
                body = zip;
            }
            else if (request.HttpMethod == "POST" && path == "/reports")
            {
                string form = new StreamReader(request.InputStream, Encoding.UTF8).ReadToEnd();
                string report = form.Split('&').Where(f => f.StartsWith("report=", StringComparison.Ordinal))
                    .Select(f => Uri.UnescapeDataString(f.Substring(7).Replace('+', ' '))).FirstOrDefault();
                Reports.Enqueue(report);
                Console.WriteLine($"Install report: {report}");
                contentType = "text/plain";
                body = Encoding.UTF8.GetBytes("Report received");
            }
            else if (path == "/subscriber/packages" || path == "/subscriber/download")
            {
                status = 403;
                contentType = "text/plain";
                body = Encoding.UTF8.GetBytes(Refusal);
            }
            else
            {
                status = 404;
                contentType = "text/plain";
                body = Encoding.UTF8.GetBytes($"{request.HttpMethod} {path} is not served here.");
            }

            context.Response.StatusCode = status;
            context.Response.ContentType = contentType;
            context.Response.ContentLength64 = body.Length;
            context.Response.OutputStream.Write(body, 0, body.Length);
            context.Response.Close();
        }
    }
}
