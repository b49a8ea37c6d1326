// Stand-in for the game's web server, on a loopback port: each path the client calls answers a
// <result status="..."> document from the data files it holds (the stuff config, the locales)
// and from what it has been sent (saves, players, reports).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace GameServer
{
    public class Player
    {
        public string Uid = string.Empty;
        public string Pwd = string.Empty;
        public string DeviceId = string.Empty;
        public string Nickname = string.Empty;
        public int Level;
        public int Elo;
        public string Data;
        public string FacebookId;
        public string Email;
        public string PushToken;
        public readonly List<XElement> Reports = new List<XElement>();
    }

    public class Server : IDisposable
    {
        /// <summary>
        /// Status codes: 1 nothing found, 2 bad credentials, 3 no version header.
        /// </summary>
        public const int NotFound = 1;
        public const int BadCredentials = 2;
        public const int NoVersion = 3;

        private readonly HttpListener listener = new HttpListener();
        private readonly object sync = new object();
        private readonly XElement stuff;
        private readonly XElement locales;
        private int nextUid = 1;

        public readonly List<Player> Players = new List<Player>();
        public readonly List<string> Abuses = new List<string>();

        public Server()
        {
            string folder = AppContext.BaseDirectory;
            stuff = XElement.Load(Path.Combine(folder, "stuff.xml"));
            locales = XElement.Load(Path.Combine(folder, "locales.xml"));
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Address = "http://127.0.0.1:" + port;
            listener.Prefixes.Add(Address + "/");
            listener.Start();
            Task.Run(Listen);
        }

        public string Address { get; private set; }

        public void Dispose()
        {
            listener.Close();
        }

        private async Task Listen()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await listener.GetContextAsync();
                }
                catch (Exception)
                {
                    return;
                }
                Answer(context);
            }
        }

        private void Answer(HttpListenerContext context)
        {
            string body;
            using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
            {
                body = reader.ReadToEnd();
            }
            XElement result;
            lock (sync)
            {
                result = Handle(context.Request.Url.AbsolutePath, context.Request.Headers, body);
            }
            byte[] bytes = Encoding.UTF8.GetBytes(result == null ? "Not found" : result.ToString(SaveOptions.DisableFormatting));
            context.Response.StatusCode = result == null ? 404 : 200;
            context.Response.ContentType = "text/xml; charset=utf-8";
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        private static Dictionary<string, string> ParseForm(string body)
        {
            var form = new Dictionary<string, string>();
            foreach (string pair in body.Split('&'))
            {
                string[] parts = pair.Split(new[] { '=' }, 2);
                if (parts.Length == 2)
                {
                    form[Uri.UnescapeDataString(parts[0].Replace('+', ' '))] = Uri.UnescapeDataString(parts[1].Replace('+', ' '));
                }
            }
            return form;
        }

        private static XElement Result(int status, params object[] content)
        {
            return new XElement("result", new XAttribute("status", status), content);
        }

        private XElement Handle(string path, System.Collections.Specialized.NameValueCollection headers, string body)
        {
            if (string.IsNullOrEmpty(headers["ver"]))
            {
                return Result(NoVersion, new XAttribute("message", "version required"));
            }
            string uid = headers["uid"] ?? string.Empty;
            Player user = Players.FirstOrDefault(p => uid != string.Empty && p.Uid == uid);
            if (uid != string.Empty && (user == null || user.Pwd != (headers["pwd"] ?? string.Empty)))
            {
                return Result(BadCredentials, new XAttribute("message", "bad credentials"));
            }
            Dictionary<string, string> form = path == "/api/report_combat" ? new Dictionary<string, string>() : ParseForm(body);
            string value;
            switch (path)
            {
                case "/api/get_settings":
                    return Result(0, new XAttribute("time", DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture)));
                case "/api/get_locales":
                    return Result(0, locales.Elements());
                case "/api/get_stuff":
                    return Result(0, stuff.Elements());
                case "/api/register":
                    var registered = new Player
                    {
                        Uid = (nextUid++).ToString(CultureInfo.InvariantCulture),
                        Pwd = Guid.NewGuid().ToString("N"),
                        Nickname = form.TryGetValue("nickname", out value) ? value : string.Empty,
                        DeviceId = form.TryGetValue("device_id", out value) ? value : string.Empty
                    };
                    Players.Add(registered);
                    return Result(0, new XAttribute("uid", registered.Uid), new XAttribute("pwd", registered.Pwd));
                case "/api/save_user_data":
                    Player saver = user ?? DevicePlayer(form["device_id"], true);
                    saver.Data = form["data"];
                    saver.Level = int.Parse(form["level"], CultureInfo.InvariantCulture);
                    saver.Nickname = form["nickname"];
                    saver.Elo = int.Parse(form["elo"], CultureInfo.InvariantCulture);
                    saver.DeviceId = form["device_id"];
                    return Result(0);
                case "/api/load_user_data":
                    return Saved(user);
                case "/api/load_device_data":
                    return Saved(DevicePlayer(form.TryGetValue("device_id", out value) ? value : string.Empty, false));
                case "/api/get_user_data":
                    return user == null ? Result(NotFound) : Result(0, Describe("user", user));
                case "/api/ladder":
                    int league = user == null ? 0 : user.Elo / 1000;
                    return Result(0,
                        new XElement("top", Players.OrderByDescending(p => p.Elo).Take(20).Select(p => Describe("player", p))),
                        new XElement("personal", Players.Where(p => p != user && p.Elo / 1000 == league).Select(p => Describe("player", p))));
                case "/api/get_friends":
                    string[] ids = form.TryGetValue("id", out value) ? value.Split(',') : new string[0];
                    return Result(0, Players.Where(p => p.FacebookId != null && ids.Contains(p.FacebookId)).Select(p => Describe("friend", p)));
                case "/api/report_combat":
                    XElement report = XElement.Parse(body);
                    if (user != null)
                    {
                        user.Elo = (int)float.Parse((string)report.Attribute("newElo"), CultureInfo.InvariantCulture);
                        user.Level = (int)report.Attribute("level");
                        user.Reports.Add(report);
                    }
                    return Result(user == null ? NotFound : 0);
                case "/api/abuse":
                    Abuses.Add(form["nickname"] + " in " + form["room"]);
                    return Result(0);
                case "/api/attach_facebook":
                    if (user == null)
                    {
                        return Result(NotFound);
                    }
                    user.FacebookId = form["id"];
                    user.Email = form.TryGetValue("email", out value) ? value : null;
                    return Result(0);
                case "/api/attach_pushid":
                    Player pushed = user ?? Players.FirstOrDefault(p => p.Uid == form["id"]);
                    if (pushed == null)
                    {
                        return Result(NotFound);
                    }
                    pushed.PushToken = form["token"];
                    return Result(0);
            }
            return null;
        }

        private Player DevicePlayer(string deviceId, bool create)
        {
            Player player = Players.FirstOrDefault(p => p.DeviceId == deviceId && deviceId != string.Empty);
            if (player == null && create)
            {
                player = new Player { DeviceId = deviceId };
                Players.Add(player);
            }
            return player;
        }

        private static XElement Saved(Player player)
        {
            if (player == null || player.Data == null)
            {
                return Result(NotFound, new XAttribute("message", "no saved data"));
            }
            return Result(0, new XAttribute("uid", player.Uid), new XElement("data", player.Data));
        }

        private static XElement Describe(string name, Player player)
        {
            return new XElement(name,
                new XAttribute("id", player.Uid == string.Empty ? "0" : player.Uid),
                new XAttribute("fb_id", player.FacebookId ?? string.Empty),
                new XAttribute("level", player.Level),
                new XAttribute("nickname", player.Nickname),
                new XAttribute("elo", player.Elo));
        }
    }
}
