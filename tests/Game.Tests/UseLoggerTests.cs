using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using GRFON;
using UnityEngine;
using Xunit;

// The usage log: an event the game logs is posted, with the version, XP and sandbox flag, to the
// logger's address (here a listener of the test's own on this machine).
[Collection("Engine")]
public class UseLoggerTests {
	[Fact]
	public async Task BuyingAProjectPostsTheEventWithVersionXPAndSandbox() {
		var free = new TcpListener(IPAddress.Loopback, 0);
		free.Start();
		int port = ((IPEndPoint)free.LocalEndpoint).Port;
		free.Stop();
		using (var listener = new HttpListener()) {
			listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
			listener.Start();
			TestGame.Start();
			UseLogger.instance.loggerURL = "http://127.0.0.1:" + port + "/log";
			GameFiles.CreateGame("Logged", GlobalGameState.GameMode.Standard);
			GlobalGameState.unspentXP = 120;
			TestGame.Load("ProjectScene");
			UIDriver.Press("ReusableLaunch");
			UIDriver.Press("BuyButton");

			var request = listener.GetContextAsync();
			Assert.Same(request, await Task.WhenAny(request, Task.Delay(10000)));		// nothing posted in 10 s
			HttpListenerContext context = await request;
			string body = new StreamReader(context.Request.InputStream).ReadToEnd();
			context.Response.Close();
			GrfonCollection data = new GrfonDeserializer(new GrfonStringInput(body)).Parse();
			Assert.Equal("BuyProject", data.GetString("event"));
			Assert.Equal("ReusableLaunch", data.GetString("proj_key"));
			Assert.Equal(Constants.VersionString(), data.GetString("version"));
			Assert.Equal(20, data.GetInt("xp"));
			Assert.Equal(0, data.GetInt("sandbox"));
		}
	}
}
