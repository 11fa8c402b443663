// Stand-in for every marketplace and vendor web API: one HTTP server on 127.0.0.1 that answers from files.
// GET /walmart/v3/orders?limit=5 is answered with the body of <data>/GET/walmart/v3/orders?limit=5 if that file
// exists, else of <data>/GET/walmart/v3/orders (of its file "index" when that is a folder), else 404; a request with
// an Action field (in its query or form post) is answered first from <path>/<Action> (<data>/POST/Orders/2013-09-01/
// ListOrders), as is a SOAP request from <path>/<operation> (its SOAPAction's last part); an answer folder gives the
// answer of its file named element=value whose element the request's body holds with that value, else its "index".
// Every request
// is recorded as a file under <data>/received/ (first line "METHOD path?query", then the body).
// Usage: mono StandIn.exe <port> <data folder>
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace StandIn
{
    static class Program
    {
        static int requestCount;

        static void Main(string[] args)
        {
            int port = int.Parse(args[0]);
            string data = Path.GetFullPath(args[1]);
            Directory.CreateDirectory(Path.Combine(data, "received"));

            var listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            Console.WriteLine("stand-in on port " + port + ", data in " + data);
            while (true)
            {
                var context = listener.GetContext();
                ThreadPool.QueueUserWorkItem(_ => Answer(context, data));
            }
        }

        static void Answer(HttpListenerContext context, string data)
        {
            var request = context.Request;
            var response = context.Response;
            try
            {
                string path = Uri.UnescapeDataString(request.Url.AbsolutePath).TrimStart('/');
                string query = request.Url.Query;
                string body;
                using (var reader = new StreamReader(request.InputStream, request.ContentEncoding))
                {
                    body = reader.ReadToEnd();
                }

                int number = Interlocked.Increment(ref requestCount);
                string received = Path.Combine(data, "received", DateTime.Now.ToString("yyyyMMddHHmmss") + "_" + number.ToString("D5") + "_" + request.HttpMethod + "_" + path.Replace('/', '_'));
                File.WriteAllText(received, request.HttpMethod + " /" + path + query + "\n" + body);

                string folder = Path.Combine(data, request.HttpMethod);
                string file = Path.Combine(folder, path + Uri.UnescapeDataString(query));
                string action = System.Web.HttpUtility.ParseQueryString(query)["Action"] ??
                                ((request.ContentType ?? "").StartsWith("application/x-www-form-urlencoded") ? System.Web.HttpUtility.ParseQueryString(body)["Action"] : null);
                string soapAction = request.Headers["SOAPAction"];
                if (action == null && soapAction != null) action = soapAction.Trim('"').TrimEnd('/').Split('/').Last();
                if (!File.Exists(file) && action != null) file = Path.Combine(folder, path, action);
                if (!File.Exists(file) && !Directory.Exists(file)) file = Path.Combine(folder, path);
                if (Directory.Exists(file))
                    file = Directory.GetFiles(file).FirstOrDefault(f => Path.GetFileName(f).Contains("=") && Regex.IsMatch(body,
                        "<(\\w+:)?" + Regex.Escape(Path.GetFileName(f).Split('=')[0]) + ">" + Regex.Escape(Path.GetFileName(f).Split('=')[1]) + "</")) ?? Path.Combine(file, "index");
                if (!Path.GetFullPath(file).StartsWith(folder + Path.DirectorySeparatorChar) || !File.Exists(file))
                {
                    response.StatusCode = 404;
                }
                else
                {
                    byte[] content = File.ReadAllBytes(file);
                    string text = Encoding.UTF8.GetString(content).TrimStart();
                    response.ContentType = text.StartsWith("{") || text.StartsWith("[") ? "application/json" : text.StartsWith("<") ? "application/xml" : "text/plain";
                    response.OutputStream.Write(content, 0, content.Length);
                }
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine(ex);
                response.StatusCode = 500;
            }
            finally
            {
                response.Close();
            }
        }
    }
}
