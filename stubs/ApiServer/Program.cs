// Stand-in for the game's server: listens on 127.0.0.1 at the port given first on the command line and answers
// every /api/<name> call with {"common":{"status":0},"data":...}, data being data/<name>.json ({} where there is none).
// A data file that holds "common" is the whole answer instead (e.g. {"common":{"status":-3}}, a refused call).
// "{this_server}" in a data file becomes this server's own address (http://127.0.0.1:<port>), "{request.<key>}" the
// request's value of that key (e.g. the privacy type the client sends, answered back).
// GET /<path> answers the file <path> of the data folder as it is (a terms text, a resource bundle), 404 where there is none.
// The data folder is the second argument, or the copy of data/ beside the program.
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Threading;

namespace ApiServer
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			if (args.Length < 1)
			{
				Console.Error.WriteLine("usage: ApiServer <port> [data folder]");
				return 1;
			}
			string dataFolder = args.Length > 1 ? args[1] : Path.Combine(AppContext.BaseDirectory, "data");
			Start(int.Parse(args[0]), dataFolder);
			Console.WriteLine("ApiServer on http://127.0.0.1:" + args[0] + "/ with data from " + dataFolder);
			Thread.Sleep(Timeout.Infinite);
			return 0;
		}

		/// <summary>
		/// Starts listening and answers requests one at a time on a background thread until the listener is stopped.
		/// </summary>
		public static HttpListener Start(int port, string dataFolder)
		{
			HttpListener listener = new HttpListener();
			listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
			listener.Start();
			Thread thread = new Thread(() =>
			{
				while (listener.IsListening)
				{
					HttpListenerContext context;
					try
					{
						context = listener.GetContext();
					}
					catch (Exception)
					{
						return;
					}
					Answer(context, dataFolder);
				}
			});
			thread.IsBackground = true;
			thread.Start();
			return listener;
		}

		static void Answer(HttpListenerContext context, string dataFolder)
		{
			string path = context.Request.Url.AbsolutePath;
			string request;
			using (StreamReader reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
			{
				request = reader.ReadToEnd();
			}
			int status = 404;
			string answer = string.Empty;
			byte[] bytes = null;
			string served = Path.GetFullPath(Path.Combine(dataFolder, Uri.UnescapeDataString(path).TrimStart('/')));
			if (context.Request.HttpMethod == "GET" && served.StartsWith(Path.GetFullPath(dataFolder)) && File.Exists(served))
			{
				bytes = File.ReadAllBytes(served);
				status = 200;
			}
			else if (path.StartsWith("/api/") && path.Length > "/api/".Length)
			{
				string file = Path.Combine(dataFolder, path.Substring("/api/".Length) + ".json");
				string data = File.Exists(file) ? File.ReadAllText(file).Trim().Replace("{this_server}", "http://" + context.Request.Url.Authority) : "{}";
				data = Regex.Replace(data, "\\{request\\.(\\w+)\\}", key => JsonDocument.Parse(request).RootElement.GetProperty(key.Groups[1].Value).ToString());
				answer = JsonDocument.Parse(data).RootElement.TryGetProperty("common", out _) ? data : "{\"common\":{\"status\":0},\"data\":" + data + "}";
				status = 200;
			}
			Console.WriteLine(context.Request.HttpMethod + " " + path + " " + status + " " + request.Replace('\r', ' ').Replace('\n', ' '));
			context.Response.StatusCode = status;
			context.Response.ContentType = bytes != null ? "application/octet-stream" : "application/json; charset=utf-8";
			if (bytes == null) bytes = Encoding.UTF8.GetBytes(answer);
			context.Response.ContentLength64 = bytes.Length;
			context.Response.OutputStream.Write(bytes, 0, bytes.Length);
			context.Response.Close();
		}
	}
}
