// Stand-in for the servers the app and the ad SDK talk to: one loopback HTTP proxy answering by host and path.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Server
{
    public class Exchange
    {
        public Uri Uri;
        public Dictionary<string, string> Headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        public string Body = "";
        public int Status = 200;
        public string Type = "text/plain; charset=utf-8";
        public byte[] Data = new byte[0];
        public string Cookie;
        public string Note = "";
    }

    public static class Program
    {
        public static string WwwRoot;

        public static void Main(string[] args)
        {
            WwwRoot = args.Length > 1 ? Path.GetFullPath(args[1]) : Path.Combine(AppContext.BaseDirectory, "www");
            var listener = new TcpListener(IPAddress.Loopback, args.Length > 0 ? int.Parse(args[0]) : 0);
            listener.Start();
            Console.WriteLine("listening on " + ((IPEndPoint)listener.LocalEndpoint).Port);
            while (true)
            {
                TcpClient client = listener.AcceptTcpClient();
                new Thread(() => Handle(client)) { IsBackground = true }.Start();
            }
        }

        private static void Handle(TcpClient client)
        {
            using (client)
            {
                try
                {
                    NetworkStream stream = client.GetStream();
                    var head = new List<byte>();
                    while (head.Count < 4 || head[^1] != '\n' || head[^2] != '\r' || head[^3] != '\n')
                    {
                        int b = stream.ReadByte();
                        if (b < 0)
                        {
                            return;
                        }
                        head.Add((byte)b);
                    }
                    string[] lines = Encoding.UTF8.GetString(head.ToArray()).Split("\r\n", StringSplitOptions.RemoveEmptyEntries);
                    string[] first = lines[0].Split(' ');
                    var x = new Exchange();
                    for (int i = 1; i < lines.Length; i++)
                    {
                        int colon = lines[i].IndexOf(':');
                        x.Headers[lines[i].Substring(0, colon).Trim()] = lines[i].Substring(colon + 1).Trim();
                    }
                    x.Uri = new Uri(first[1].StartsWith("http://") ? first[1] : "http://" + x.Headers["Host"] + first[1]);
                    if (x.Headers.TryGetValue("Expect", out string expect) && expect.Equals("100-continue", StringComparison.OrdinalIgnoreCase))
                    {
                        stream.Write(Encoding.ASCII.GetBytes("HTTP/1.1 100 Continue\r\n\r\n"));
                    }
                    // A body is read only when Content-Length is sent, so a chunked request body
                    // is left unread here, unlike an HTTP/1.1 server, which must accept
                    // Transfer-Encoding: chunked.
                    if (x.Headers.TryGetValue("Content-Length", out string length))
                    {
                        var body = new byte[int.Parse(length)];
                        stream.ReadExactly(body);
                        x.Body = Encoding.UTF8.GetString(body);
                    }
                    Answer(x);
                    Console.WriteLine(first[0] + " " + x.Uri.Host + x.Uri.AbsolutePath + x.Note + (x.Status == 200 ? "" : " -> " + x.Status));
                    // Each reply closes the connection after one exchange, where an HTTP/1.1
                    // server keeps it open by default for further requests.
                    string reply = "HTTP/1.1 " + x.Status + (x.Status == 200 ? " OK" : x.Status == 404 ? " Not Found" : " Bad Request")
                        + "\r\nContent-Type: " + x.Type + "\r\nContent-Length: " + x.Data.Length
                        + (x.Cookie == null ? "" : "\r\nSet-Cookie: " + x.Cookie) + "\r\nConnection: close\r\n\r\n";
                    stream.Write(Encoding.ASCII.GetBytes(reply));
                    stream.Write(x.Data);
                }
                catch (IOException)
                {
                }
            }
        }

        private static void Answer(Exchange x)
        {
            string host = x.Uri.Host, path = x.Uri.AbsolutePath;
            try
            {
                if (host == "ad.adservice.example" && path.StartsWith("/rest/"))
                {
                    AdServer.Answer(x, path.Substring(6));
                }
                else if (host == "maps.google.com" && path == "/maps/api/geocode/xml")
                {
                    x.Type = "text/xml; charset=utf-8";
                    x.Data = Encoding.UTF8.GetBytes(Geocoder.Answer(System.Web.HttpUtility.ParseQueryString(x.Uri.Query)["latlng"]));
                }
                else
                {
                    string file = Path.Combine(WwwRoot, host, Uri.UnescapeDataString(path).TrimStart('/'));
                    x.Status = File.Exists(file) ? 200 : 404;
                    if (x.Status == 200)
                    {
                        x.Data = File.ReadAllBytes(file);
                        x.Type = Path.GetExtension(file) switch
                        {
                            ".html" => "text/html; charset=utf-8",
                            ".xml" => "text/xml; charset=utf-8",
                            ".png" => "image/png",
                            ".jpg" => "image/jpeg",
                            _ => "application/octet-stream"
                        };
                    }
                }
            }
            catch (Exception e)
            {
                x.Status = 400;
                x.Note += " " + e.Message;
                x.Data = new byte[0];
            }
        }
    }
}
