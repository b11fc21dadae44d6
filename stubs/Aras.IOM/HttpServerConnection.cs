// Stand-in for the PLM client library's HTTP connection (Aras.IOM), for running here against
// stubs/InnovatorServer. Each call is one POST of a SOAP envelope to <url>/Server/InnovatorServer.aspx
// (the url is used as given when it already ends in .aspx). The SOAPAction header names the call
// (ValidateUser, Logoff, GetDatabases, ApplyAML, ApplySQL); the DATABASE, AUTHUSER and AUTHPASSWORD
// headers (the password as the MD5 hex of the given text) go with every call. The answer is an
// envelope holding Body/Result or Body/Fault; it becomes an Item.
using System;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Xml;
using Aras.IOM.OAuth;

namespace Aras.IOM
{
    public class HttpServerConnection
    {
        internal const string SoapNamespace = "http://schemas.xmlsoap.org/soap/envelope/";

        private readonly string _serverUrl;
        private readonly string _database;
        private readonly string _userName;
        private readonly string _passwordHash;
        private HttpClient _client;

        public HttpServerConnection(string url, string db, string user, string pwd)
        {
            _serverUrl = GetServerUrl(url);
            _database = db;
            _userName = user;
            _passwordHash = pwd == null ? null : Innovator.ScalcMD5(pwd);
        }

        public HttpServerConnection(string url, ITokenProvider tokenProvider, ProtocolType protocolType)
        {
            _serverUrl = GetServerUrl(url);
        }

        /// <summary>Request timeout in milliseconds; 0 or less keeps the default.</summary>
        public int Timeout { get; set; }

        protected RequestFactory RequestFactory { get; } = new RequestFactory();

        public virtual Item Login()
        {
            if (string.IsNullOrEmpty(_database) || string.IsNullOrEmpty(_userName))
            {
                return Item.NewError(null, "1", "Login needs a database and a user name.", null);
            }

            return CallAction("ValidateUser", string.Empty, null);
        }

        public void Logout()
        {
            CallAction("Logoff", string.Empty, null);
        }

        /// <summary>Names of the databases the server offers; an empty array when it can't tell.</summary>
        public string[] GetDatabases()
        {
            Item result = CallAction("GetDatabases", string.Empty, null);
            if (result.isError())
            {
                return new string[0];
            }

            return result.dom.SelectNodes("//*[local-name()='Result']/DB").Cast<XmlNode>().Select(n => n.InnerText).ToArray();
        }

        internal Item CallAction(string action, string body, Innovator innovator)
        {
            string envelope = $"<SOAP-ENV:Envelope xmlns:SOAP-ENV=\"{SoapNamespace}\"><SOAP-ENV:Body><{action}>{body}</{action}></SOAP-ENV:Body></SOAP-ENV:Envelope>";
            string answer;
            try
            {
                using (var request = new HttpRequestMessage(HttpMethod.Post, _serverUrl))
                {
                    request.Headers.TryAddWithoutValidation("SOAPAction", action);
                    request.Headers.TryAddWithoutValidation("DATABASE", _database ?? string.Empty);
                    request.Headers.TryAddWithoutValidation("AUTHUSER", _userName ?? string.Empty);
                    request.Headers.TryAddWithoutValidation("AUTHPASSWORD", _passwordHash ?? string.Empty);
                    request.Content = new StringContent(envelope, Encoding.UTF8, "text/xml");
                    using (HttpResponseMessage response = GetClient().Send(request))
                    {
                        answer = response.Content.ReadAsStringAsync().GetAwaiter().GetResult();
                    }
                }
            }
            catch (Exception ex) when (ex is HttpRequestException || ex is OperationCanceledException || ex is InvalidOperationException)
            {
                return Item.NewError(innovator, "SOAP-ENV:Server", ex.Message, _serverUrl);
            }

            var dom = new XmlDocument();
            try
            {
                dom.LoadXml(answer);
            }
            catch (XmlException)
            {
                return Item.NewError(innovator, "SOAP-ENV:Server", "The server answer is not XML.", answer);
            }

            return Item.FromResponse(innovator, dom);
        }

        private HttpClient GetClient()
        {
            if (_client == null)
            {
                var handler = new HttpClientHandler();
                if (RequestFactory.ClientCertificate != null)
                {
                    handler.ClientCertificates.Add(RequestFactory.ClientCertificate);
                }

                _client = new HttpClient(handler);
                if (Timeout > 0)
                {
                    _client.Timeout = TimeSpan.FromMilliseconds(Timeout);
                }
            }

            return _client;
        }

        private static string GetServerUrl(string url)
        {
            url = (url ?? string.Empty).TrimEnd('/');
            return url.EndsWith(".aspx", StringComparison.OrdinalIgnoreCase) ? url : url + "/Server/InnovatorServer.aspx";
        }
    }
}
