// Stand-in for the update server that UpdateChecker asks for the latest version (an internet
// address these machines cannot reach). It serves a version string at the same path, on
// 127.0.0.1 only; the host and the tests point UpdateChecker.versionUrl at it.
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace UpdateServer;

public sealed class UpdateServer : IDisposable
{
	public const string VersionPath = "/me-stock/version.txt";
	private readonly HttpListener listener = new();

	/// <summary>What the server answers at VersionPath.</summary>
	public string LatestVersion { get; set; }

	public string VersionUrl { get; }

	public UpdateServer(string latestVersion)
	{
		LatestVersion = latestVersion;
		var probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		int port = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		listener.Prefixes.Add($"http://127.0.0.1:{port}/");
		listener.Start();
		VersionUrl = $"http://127.0.0.1:{port}{VersionPath}";
		Task.Run(Serve);
	}

	private async Task Serve()
	{
		while (listener.IsListening)
		{
			HttpListenerContext context;
			try
			{
				context = await listener.GetContextAsync();
			}
			catch (Exception) when (!listener.IsListening)
			{
				return;
			}
			bool found = context.Request.Url?.AbsolutePath == VersionPath;
			byte[] body = Encoding.UTF8.GetBytes(found ? LatestVersion : "not found");
			context.Response.StatusCode = found ? 200 : 404;
			await context.Response.OutputStream.WriteAsync(body);
			context.Response.Close();
		}
	}

	public void Dispose() => listener.Close();
}
