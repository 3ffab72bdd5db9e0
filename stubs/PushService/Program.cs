// Stand-in for the push service (the phones' push gateway), which can't be had here. It listens on
// the loopback address given first on its command line, e.g. http://127.0.0.1:5055/, refuses a POST
// without a key, appends each notification (token, type, payload) as one line to the file given
// second and prints it, and answers success.
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Text.Json;

namespace PushService
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            HttpListener ocListener = new HttpListener();
            ocListener.Prefixes.Add(args[0]);
            ocListener.Start();
            Console.WriteLine("push service listening on " + args[0]);
            while (true)
            {
                HttpListenerContext ocContext = ocListener.GetContext();
                int vStatus = 200;
                string vAnswer = "{\"success\":1}";
                string vKey = Convert.ToString(ocContext.Request.Headers["Authorization"]);
                if (ocContext.Request.HttpMethod != "POST" || !vKey.StartsWith("key=") || vKey.Length == 4)
                {
                    vStatus = 401;
                    vAnswer = "{\"success\":0,\"error\":\"a POST with a key is needed\"}";
                }
                else
                {
                    string vBody = new StreamReader(ocContext.Request.InputStream, Encoding.UTF8).ReadToEnd();
                    using (JsonDocument ocBody = JsonDocument.Parse(vBody))
                    {
                        JsonElement ocRoot = ocBody.RootElement;
                        string vLine = ocRoot.GetProperty("token").GetString() + "\t" + ocRoot.GetProperty("type").GetString() + "\t" + ocRoot.GetProperty("payload").GetString();
                        File.AppendAllText(args[1], vLine + Environment.NewLine);
                        Console.WriteLine(vLine);
                    }
                }
                byte[] vBytes = Encoding.UTF8.GetBytes(vAnswer);
                ocContext.Response.StatusCode = vStatus;
                ocContext.Response.ContentType = "application/json";
                ocContext.Response.OutputStream.Write(vBytes, 0, vBytes.Length);
                ocContext.Response.Close();
            }
        }
    }
}
