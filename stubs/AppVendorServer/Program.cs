// Stand-in for the vendor's web server; it is not rebuilt from anything. It listens on this machine (port 8080,
// or the port given as its argument), where the program reaches it through the http_proxy setting: a GET serves
// a file of the folder www beside it, and POST /verifyIAB.php is the Google Play receipt check.
using System;
using System.IO;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Hosting;

public static class AppVendorServer {
	//The receipt check is a billing service: it answers unpaid unless a test's own call sets this.
	public static bool receiptsValid = false;
	
	public static WebApplication Start(int port) {
		WebApplication app = WebApplication.CreateSlimBuilder().Build();
		string folder = Path.Combine(AppContext.BaseDirectory, "www");
		app.MapGet("/{file}", (string file) => File.Exists(Path.Combine(folder, file)) ? Results.Text(File.ReadAllText(Path.Combine(folder, file))) : Results.NotFound());
		app.MapPost("/verifyIAB.php", async (HttpRequest request) => receiptsValid ? "VALID:" + (await request.ReadFormAsync())["id"] : "INVALID");
		app.Urls.Add("http://127.0.0.1:" + port);
		app.StartAsync().Wait();
		return app;
	}
	
	public static void Main(string[] args) {
		Start(args.Length > 0 ? int.Parse(args[0]) : 8080).WaitForShutdown();
	}
}
