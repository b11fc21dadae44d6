// Stand-in for the PLM server, for running here: an HTTP server on 127.0.0.1 only. Every call is
// a POST of a SOAP envelope to /<anything>/Server/InnovatorServer.aspx; the SOAPAction header (or
// the first element in Body) names it: GetDatabases (no login), ValidateUser, Logoff, ApplyAML
// (Body/ApplyAML/AML), ApplySQL (always refused). The DATABASE, AUTHUSER and AUTHPASSWORD (MD5 hex)
// headers are checked against the seeded users on every other call. Answers are
// Envelope/Body/Result, or Envelope/Body/Fault (faultcode, faultstring, detail) with HTTP 500.
// Any other path (a licence or feature-tree service, for one) gets a fault: no key is handed out.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security;
using System.Text;
using System.Xml;

namespace InnovatorServer
{
    public class InnovatorServerHost : Stubs.LoopbackHttpHost
    {
        private const string SoapNamespace = "http://schemas.xmlsoap.org/soap/envelope/";
        private const string EndPoint = "/Server/InnovatorServer.aspx";

        private readonly Dictionary<string, AmlStore> _stores = new Dictionary<string, AmlStore>(StringComparer.OrdinalIgnoreCase);
        /// <summary>The URL to give the client library as the server URL.</summary>
        public string Url => $"http://127.0.0.1:{Port}/InnovatorServer";

        /// <summary>Starts on 127.0.0.1:port (0 picks a free port); each database gets its own copy of the seed.</summary>
        public void Start(int port, IEnumerable<string> databases, string seedFile = null)
        {
            var seed = new XmlDocument();
            if (seedFile != null)
            {
                seed.Load(seedFile);
            }
            else
            {
                using (Stream stream = typeof(InnovatorServerHost).Assembly.GetManifestResourceStream("InnovatorServer.seed.xml"))
                {
                    seed.Load(stream);
                }
            }

            foreach (string database in databases)
            {
                _stores[database] = new AmlStore(seed);
            }

            StartListening(port);
        }

        protected override void Handle(HttpListenerContext context)
        {
            string answer;
            int status = 200;
            try
            {
                answer = Envelope(Answer(context.Request));
            }
            catch (AmlFault fault)
            {
                status = 500;
                answer = Envelope($"<SOAP-ENV:Fault><faultcode>{SecurityElement.Escape(fault.Code)}</faultcode><faultstring>{SecurityElement.Escape(fault.Message)}</faultstring><detail /></SOAP-ENV:Fault>");
            }
            catch (XmlException ex)
            {
                status = 500;
                answer = Envelope($"<SOAP-ENV:Fault><faultcode>SOAP-ENV:Client</faultcode><faultstring>{SecurityElement.Escape(ex.Message)}</faultstring><detail /></SOAP-ENV:Fault>");
            }

            byte[] bytes = Encoding.UTF8.GetBytes(answer);
            context.Response.StatusCode = status;
            context.Response.ContentType = "text/xml; charset=utf-8";
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        /// <summary>The Body content of the answer to one request.</summary>
        private string Answer(HttpListenerRequest request)
        {
            if (!request.Url.AbsolutePath.EndsWith(EndPoint, StringComparison.OrdinalIgnoreCase))
            {
                throw new AmlFault("SOAP-ENV:Server", $"{request.Url.AbsolutePath} is not served by this stand-in; it hands out no licence or feature data.");
            }

            var envelope = new XmlDocument();
            using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
            {
                envelope.LoadXml(reader.ReadToEnd());
            }

            XmlElement call = envelope.SelectSingleNode("/*[local-name()='Envelope']/*[local-name()='Body']/*") as XmlElement;
            string action = (request.Headers["SOAPAction"] ?? call?.LocalName ?? string.Empty).Trim('"');
            if (action == "GetDatabases")
            {
                return "<Result>" + string.Concat(_stores.Keys.Select(db => $"<DB>{SecurityElement.Escape(db)}</DB>")) + "</Result>";
            }

            string database = request.Headers["DATABASE"] ?? string.Empty;
            string login = request.Headers["AUTHUSER"] ?? string.Empty;
            XmlElement user = null;
            if (_stores.TryGetValue(database, out AmlStore store))
            {
                lock (store)
                {
                    user = store.FindUser(login, request.Headers["AUTHPASSWORD"]);
                }
            }

            if (user == null)
            {
                throw new AmlFault("SOAP-ENV:Server.Authentication", $"Authentication failed for {login} on database {database}.");
            }

            switch (action)
            {
                case "ValidateUser":
                    return $"<Result><id>{user.GetAttribute("id")}</id><login_name>{SecurityElement.Escape(login)}</login_name><database>{SecurityElement.Escape(database)}</database></Result>";
                case "Logoff":
                    return "<Result />";
                case "ApplyAML":
                    XmlElement aml = call?.SelectSingleNode("*") as XmlElement ?? throw new AmlFault("1", "ApplyAML holds no AML.");
                    var result = new XmlDocument();
                    result.LoadXml("<Result />");
                    lock (store)
                    {
                        store.Apply(aml, result.DocumentElement, user.GetAttribute("id"));
                    }

                    return result.OuterXml;
                default:
                    throw new AmlFault("1", $"{action} is not run by this stand-in (no SQL, no server methods).");
            }
        }

        private static string Envelope(string body)
        {
            return $"<SOAP-ENV:Envelope xmlns:SOAP-ENV=\"{SoapNamespace}\"><SOAP-ENV:Body>{body}</SOAP-ENV:Body></SOAP-ENV:Envelope>";
        }
    }
}
