// Stand-in for the game's usage-logging server (not available here): listens on 127.0.0.1 and
// prints each event posted to it. Usage: dotnet run --project stubs/LogServer [-- port]
using System;
using System.IO;
using System.Net;

public static class LogServer {
	public static void Main(string[] args) {
		string port = args.Length > 0 ? args[0] : "8765";
		var listener = new HttpListener();
		listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
		listener.Start();
		Console.WriteLine("Log server listening on http://127.0.0.1:" + port + "/");
		while (true) {
			HttpListenerContext context = listener.GetContext();
			string body = new StreamReader(context.Request.InputStream).ReadToEnd();
			Console.WriteLine("event: " + body);
			context.Response.StatusCode = 200;
			context.Response.Close();
		}
	}
}
