/*
 * Tests how ApplicationRequestProvider picks request settings from a temporary app.config. Each
 * test writes the config through Load, builds a provider from it, and asks for a WebRequest, an
 * HttpClient or a client certificate for some URI. The settings of the provider pattern that
 * matches that URI must be applied, and a URI that matches no pattern gets nothing from any of
 * them. The tests cover credentials, headers, timeouts, certificates loaded from a file, a custom
 * provider type under concurrent calls, and the fallback used when the section is absent.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Threading.Tasks;
using Aras.Net;
using Xunit;

namespace Aras.Tests.ArasNet
{
	/// <summary>
	/// Each test writes an app.config to a temporary file and reads it through ConfigurationManagerWrapper(path).
	/// </summary>
	public class ApplicationRequestProviderTests : IDisposable
	{
		/// <summary>
		/// Both patterns accept any loopback port through \d+. The secure one adds Basic
		/// credentials and an X-Test header, and the slow one only sets a 500 ms timeout, so a
		/// request can show settings from one pattern only.
		/// </summary>
		private const string Providers = @"
<provider pattern=""http://127\.0\.0\.1:\d+/secure/"">
  <authentication modeAuthentication=""Basic"">
    <basicAuthentication><credentials><user name=""tester"" password=""secret"" /></credentials></basicAuthentication>
  </authentication>
  <headers><add name=""X-Test"" value=""one"" /></headers>
</provider>
<provider pattern=""http://127\.0\.0\.1:\d+/slow/""><timeout value=""500"" /></provider>";

		/// <summary>
		/// xUnit creates a new instance for each test, so each test gets its own folder, and
		/// Dispose removes it with all its contents.
		/// </summary>
		private readonly string _folder = Directory.CreateTempSubdirectory("arasnet").FullName;

		public void Dispose() => Directory.Delete(_folder, true);

		private ApplicationRequestProvider Load(string providers)
		{
			var path = Path.Combine(_folder, "app.config");
			// A null argument writes a configuration with no RequestProvider section, which
			// MissingSection_UsesTheFallbackProvider relies on. Otherwise the section must be
			// declared in configSections with its handler type, or the nested
			// Aras/Net/RequestProvider element could not be read.
			File.WriteAllText(path, providers == null ? "<configuration />" : $@"<configuration>
  <configSections><sectionGroup name=""Aras""><sectionGroup name=""Net"">
    <section name=""RequestProvider"" type=""Aras.Net.Configuration.RequestProviderSection, Aras.Net"" />
  </sectionGroup></sectionGroup></configSections>
  <Aras><Net><RequestProvider><providers>{providers}</providers></RequestProvider></Net></Aras>
</configuration>");
			return new ApplicationRequestProvider(new ConfigurationManagerWrapper(path));
		}

		/// <summary>
		/// Each instance owns its own container, so a test can check with Assert.Same that the
		/// provider passes on the caller's container itself.
		/// </summary>
		private sealed class Cookies : ICookieContainerProvider
		{
			public CookieContainer CookieContainer { get; } = new CookieContainer();
		}

		[Fact]
		public void WebRequest_GetsTheSettingsOfTheMatchingPattern()
		{
			using var provider = Load(Providers);

			var secure = (HttpWebRequest)provider.GetWebRequest(new Uri("http://127.0.0.1:8080/secure/a"), new Cookies());
			var slow = (HttpWebRequest)provider.GetWebRequest(new Uri("http://127.0.0.1:8080/slow/a"), new Cookies());

			Assert.Equal("tester", ((NetworkCredential)secure.Credentials).UserName);
			Assert.Equal("one", secure.Headers["X-Test"]);
			// 100000 ms is the HttpWebRequest default, so the secure pattern leaves the timeout
			// untouched, while only the slow pattern changes it, to 500.
			Assert.Equal(100000, secure.Timeout);
			Assert.Null(slow.Credentials);
			Assert.Null(slow.Headers["X-Test"]);
			Assert.Equal(500, slow.Timeout);
		}

		[Fact]
		public async Task HttpClient_SendsCredentialsAndHeader_AndTimesOut()
		{
			using var provider = Load(Providers);
			// Binding port 0 and stopping again yields a free port for the HttpListener, which
			// needs a fixed port in its prefix.
			var probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			var baseUri = $"http://127.0.0.1:{((IPEndPoint)probe.LocalEndpoint).Port}/";
			probe.Stop();
			using var listener = new HttpListener();
			listener.Prefixes.Add(baseUri);
			listener.Start();
			string authorization = null, header = null;
			_ = Task.Run(async () =>
			{
				while (true)
				{
					var context = await listener.GetContextAsync();
					// Requests to /slow/wait are never answered, so only the 500 ms timeout of the
					// slow pattern can end them.
					if (context.Request.Url.AbsolutePath == "/slow/wait")
					{
						continue;
					}
					authorization = context.Request.Headers["Authorization"];
					header = context.Request.Headers["X-Test"];
					// A request without Authorization gets 401 together with a Basic challenge. A
					// handler that sends credentials only after a challenge then retries, and the
					// captured values come from that last request.
					context.Response.StatusCode = authorization == null ? 401 : 200;
					context.Response.AddHeader("WWW-Authenticate", "Basic realm=\"test\"");
					context.Response.Close();
				}
			});
			using var client = provider.GetHttpClient();

			using var response = await client.GetAsync(baseUri + "secure/a");

			Assert.Equal(HttpStatusCode.OK, response.StatusCode);
			// The expected value is "Basic " followed by the base64 of "tester:secret", the user
			// and password set by the secure pattern.
			Assert.Equal("Basic " + Convert.ToBase64String("tester:secret"u8.ToArray()), authorization);
			Assert.Equal("one", header);
			// HttpClient reports a timeout as TaskCanceledException, a subclass of
			// OperationCanceledException, hence ThrowsAnyAsync.
			await Assert.ThrowsAnyAsync<OperationCanceledException>(() => client.GetAsync(baseUri + "slow/wait"));
		}

		[Fact]
		public void ClientCertificate_IsLoadedFromFile()
		{
			using var key = RSA.Create(2048);
			var request = new CertificateRequest("CN=Aras.Net test", key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
			// The certificate is valid from one day back to one day ahead, so it is current
			// whatever the clock's small offsets.
			using var certificate = request.CreateSelfSigned(DateTimeOffset.Now.AddDays(-1), DateTimeOffset.Now.AddDays(1));
			var file = Path.Combine(_folder, "client.pfx");
			// Exporting as PFX with a password keeps the private key in the file, and
			// HasPrivateKey below shows the provider opened it with the configured password.
			File.WriteAllBytes(file, certificate.Export(X509ContentType.Pfx, "pfx-password"));
			using var provider = Load($@"<provider pattern=""/cert/""><clientCertificate>
  <certificate sourceType=""File"" absoluteFilePath=""{file}"" password=""pfx-password"" />
</clientCertificate></provider>");

			var loaded = provider.GetClientCertificate(new Uri("https://127.0.0.1/cert/a"));

			Assert.Equal(certificate.Thumbprint, loaded.Thumbprint);
			Assert.True(loaded.HasPrivateKey);
			Assert.Null(provider.GetClientCertificate(new Uri("https://127.0.0.1/other")));
		}

		/// <summary>
		/// Every member returns null, so a null request shows that this type, chosen by the /null/
		/// pattern, served it. The constructor ignores its context.
		/// </summary>
		public sealed class NullRequestProvider : IRequestProvider
		{
			public NullRequestProvider(IRequestProviderContext context) { }
			public WebRequest GetWebRequest(Uri requestUri) => null;
			public WebRequest GetWebRequest(WebRequest origin) => null;
			public HttpClientHandler GetWebRequestHandler(Uri requestUri) => null;
			public HttpMessageHandler GetHttpMessageHandler(HttpMessageHandler handler) => null;
		}

		[Fact]
		public void ConcurrentRequests_EachGetTheirPatternsProviderType()
		{
			using var provider = Load($@"<provider pattern=""/null/"" typeProvider=""{typeof(NullRequestProvider).AssemblyQualifiedName}"" />");
			var cookies = new Cookies();

			var wrong = 0;
			var until = DateTime.UtcNow.AddSeconds(2);
			// For two seconds, twice as many workers as processors alternate URIs: even i uses
			// /null/ and expects null, odd i uses /plain/ and expects a request. For example, i=0
			// must give null and i=1 must not. Any request served by the other pattern's provider
			// type is counted in wrong.
			Parallel.For(0, Environment.ProcessorCount * 2, _ =>
			{
				for (var i = 0; DateTime.UtcNow < until; i++)
				{
					var request = provider.GetWebRequest(new Uri(i % 2 == 0 ? "http://127.0.0.1/null/a" : "http://127.0.0.1/plain/a"), cookies);
					if ((request == null) != (i % 2 == 0))
					{
						Interlocked.Increment(ref wrong);
					}
				}
			});

			Assert.Equal(0, wrong);
		}

		[Fact]
		public void MissingSection_UsesTheFallbackProvider()
		{
			using var provider = Load(null);
			var cookies = new Cookies();

			var request = (HttpWebRequest)provider.GetWebRequest(new Uri("http://127.0.0.1:8080/any"), cookies);

			// Without a section, the fallback still attaches the caller's cookie container.
			Assert.Same(cookies.CookieContainer, request.CookieContainer);
		}
	}
}
