using System;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Aras.Net;

namespace Aras.Net.Example
{
	/// <summary>
	/// Starts a loopback HTTP listener on a free port, then calls it through an HttpClient from
	/// ApplicationRequestProvider.Instance, which reads the Aras/Net/RequestProvider section of
	/// App.config: /secure/ gets basic credentials and a header, /slow/ gets a 1-second timeout.
	/// The listener prints what it received.
	/// </summary>
	public static class Program
	{
		public static async Task Main()
		{
			var probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			var port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();

			var baseUri = $"http://127.0.0.1:{port}/";
			using var listener = new HttpListener();
			listener.Prefixes.Add(baseUri);
			listener.Start();
			_ = Task.Run(() => Listen(listener));

			using var client = ApplicationRequestProvider.Instance.GetHttpClient();
			foreach (var path in new[] { "secure/data", "slow/data", "slow/wait" })
			{
				Console.WriteLine($"client: GET {baseUri}{path}");
				try
				{
					using var response = await client.GetAsync(baseUri + path);
					Console.WriteLine($"client: {(int)response.StatusCode} {response.StatusCode}");
				}
				catch (TaskCanceledException)
				{
					Console.WriteLine("client: timed out (the /slow/ timeout is 1000 ms)");
				}
				Console.WriteLine();
			}

			listener.Stop();
		}

		private static async Task Listen(HttpListener listener)
		{
			while (listener.IsListening)
			{
				HttpListenerContext context;
				try
				{
					context = await listener.GetContextAsync();
				}
				catch (Exception)
				{
					return;
				}
				_ = Task.Run(() => Answer(context));
			}
		}

		private static async Task Answer(HttpListenerContext context)
		{
			var request = context.Request;
			var authorization = request.Headers["Authorization"];
			// Basic credentials are sent after a challenge, as a browser would.
			if (request.Url.AbsolutePath.StartsWith("/secure/", StringComparison.Ordinal) && authorization == null)
			{
				Console.WriteLine($"listener: {request.HttpMethod} {request.Url.AbsolutePath} without credentials, answering 401 with a Basic challenge");
				context.Response.StatusCode = 401;
				context.Response.AddHeader("WWW-Authenticate", "Basic realm=\"example\"");
				context.Response.Close();
				return;
			}

			Console.WriteLine($"listener: {request.HttpMethod} {request.Url.AbsolutePath}");
			foreach (string name in request.Headers)
			{
				Console.WriteLine($"listener:   {name}: {request.Headers[name]}");
			}
			if (authorization != null && authorization.StartsWith("Basic ", StringComparison.Ordinal))
			{
				Console.WriteLine("listener:   credentials: " + Encoding.UTF8.GetString(Convert.FromBase64String(authorization.Substring(6))));
			}

			try
			{
				if (request.Url.AbsolutePath == "/slow/wait")
				{
					await Task.Delay(3000);
				}
				context.Response.StatusCode = 200;
				context.Response.Close();
			}
			catch (Exception)
			{
				// The client gave up and closed the connection.
			}
		}
	}
}
