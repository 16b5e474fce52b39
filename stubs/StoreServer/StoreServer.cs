// Stand-in for the game's store server (a game's server is not rebuilt here): an HTTP server on a loopback port,
// started by the example and the tests, that keeps each player's last unlocked level in memory.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

public class StoreServer : IDisposable
{
	readonly HttpListener listener = new HttpListener();
	readonly Dictionary<string, string> levels = new Dictionary<string, string>();
	int requests;

	public string Url { get; }
	public int Requests => requests;

	public StoreServer()
	{
		var probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		Url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		listener.Prefixes.Add(Url + "/");
		listener.Start();
		Task.Run(Serve);
	}

	async Task Serve()
	{
		while (true)
		{
			HttpListenerContext context;
			try { context = await listener.GetContextAsync(); }
			catch (Exception) { return; }
			Interlocked.Increment(ref requests);
			var answer = Encoding.UTF8.GetBytes(Answer(context.Request.Url.AbsolutePath, context.Request.QueryString));
			context.Response.OutputStream.Write(answer);
			context.Response.Close();
		}
	}

	string Answer(string path, NameValueCollection query)
	{
		if (string.IsNullOrEmpty(query["gameId"]) || string.IsNullOrEmpty(query["userId"]) || string.IsNullOrEmpty(query["userKey"]))
			return "ERROR gameId, userId and userKey are needed";
		var player = query["gameId"] + "/" + query["userId"];
		lock (levels)
			switch (path)
			{
				case "/Product/GetLastUnlockedLevel":
					return "OK " + (levels.TryGetValue(player, out var level) ? level : "1");
				case "/Product/SetLastUnlockedLevel":
					if (!ushort.TryParse(query["level"], out _)) return "ERROR level is needed";
					levels[player] = query["level"];
					return "OK";
				default:
					return "ERROR unknown request " + path;
			}
	}

	public void Dispose() { listener.Close(); }
}
