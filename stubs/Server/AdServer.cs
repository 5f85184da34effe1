// Stand-in for the ad server (http://ad.adservice.example/rest/): sign-in, ad list and reports, sealed with the SDK's own cipher.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;
using Prironor.calnoNo.WindowsPhone.Tools.Security;

namespace Server
{
    public static class AdServer
    {
        public const string ResourceVersion = "2";
        private static readonly MtCalnoNoEntry Cipher = new MtCalnoNoEntry();
        private static readonly HashSet<string> Sessions = new HashSet<string>();
        private static readonly Dictionary<string, string> Steps = new Dictionary<string, string>
        {
            ["ads"] = "2", ["banner/show"] = "3", ["ad/show"] = "4", ["ad/finish"] = "5", ["geolocation/ll"] = "100", ["geolocation/pca"] = null
        };
        private static int next;

        public static void Answer(Exchange x, string action)
        {
            if (action != "online" && !Steps.ContainsKey(action))
            {
                x.Status = 404;
                return;
            }
            string data = x.Body.Substring(x.Body.IndexOf("data=") + 5).Split('&')[0];
            string json = Cipher.Decrypt(data);
            x.Note = " " + json;
            JsonNode request = JsonNode.Parse(json);
            string session = null;
            if (x.Headers.TryGetValue("Cookie", out string cookies))
            {
                foreach (string c in cookies.Split(';'))
                {
                    if (c.Trim().StartsWith("req="))
                    {
                        session = c.Trim().Substring(4);
                    }
                }
            }
            bool known;
            lock (Sessions)
            {
                known = session != null && Sessions.Contains(session);
            }
            var answer = new JsonObject();
            if (action == "online")
            {
                if (string.IsNullOrEmpty((string)request["AI"]))
                {
                    answer["CF"] = "3";
                }
                else
                {
                    session ??= Guid.NewGuid().ToString("N");
                    lock (Sessions)
                    {
                        Sessions.Add(session);
                    }
                    x.Cookie = "req=" + session + "; path=/";
                    answer["CF"] = "1";
                    answer["STEP"] = "1";
                    answer["HN"] = "http://ad.adservice.example/res/";
                    answer["FV"] = ResourceVersion;
                    if ((string)request["FV"] != ResourceVersion)
                    {
                        var list = new JsonObject();
                        foreach (string name in new[] { "ad_conner", "banner_fg", "banner_bg", "img_close", "close" })
                        {
                            list[name] = name + ".png";
                        }
                        answer["RL"] = list;
                    }
                }
            }
            else if (!known)
            {
                answer["CF"] = "2";
            }
            else
            {
                answer["CF"] = "1";
                if (Steps[action] != null)
                {
                    answer["STEP"] = Steps[action];
                }
                if (action == "ads")
                {
                    answer["HN"] = "http://ad.adservice.example/";
                    answer["IDL"] = Fill();
                }
            }
            x.Data = Encoding.UTF8.GetBytes(Cipher.Encrypt(answer.ToJsonString()));
        }

        private static JsonArray Fill()
        {
            string dir = Path.Combine(Program.WwwRoot, "ad.adservice.example", "banners");
            string[] pages = Directory.Exists(dir) ? Directory.GetFiles(dir, "*.html") : new string[0];
            Array.Sort(pages, StringComparer.Ordinal);
            var list = new JsonArray();
            if (pages.Length > 0)
            {
                string id = Path.GetFileNameWithoutExtension(pages[(Interlocked.Increment(ref next) - 1) % pages.Length]);
                list.Add(new JsonObject
                {
                    ["ID"] = id, ["AA"] = "1", ["BU"] = "banners/" + id + ".html", ["AU"] = new JsonObject { ["ADDR"] = "ads/" + id + ".html" }
                });
            }
            return list;
        }
    }
}
