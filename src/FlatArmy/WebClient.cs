/*
 * Wraps the game's web API calls as static helpers that all run as coroutines on the single
 * Instance set in Awake, so Awake must run before any request. Each helper builds a WWWForm or XML
 * body and passes it down a chain of Request overloads to the byte[] version. That version posts
 * to Options.WebServer with credential headers, retries on timeout, parses the reply's result
 * element and reports a status to the caller's callback. A server status of 0 means success, -1 a
 * network failure or timeout, and -2 an unparseable reply; unless a call suppresses server errors,
 * failures also raise a message box.
 */
using System;
using System.Xml;
using DalriVex.Center;
using System.Linq;
using System.Collections.Generic;
using System.Collections;
using System.Diagnostics;
using System.Xml.Linq;
using UnityEngine;
using Debug = UnityEngine.Debug;
using Xml = System.Xml.Linq.XElement;

namespace DalriVex.FlatArmy
{
    internal class WebClient : BaseBindableBehaviour
    {
        /// <summary>
        /// Paths appended to Options.WebServer. GetErrorCode scans these public constants by
        /// reflection, so changing the field list can change the error codes shown to users.
        /// </summary>
        public static class RequestUrls
        {
			public const string Stuff			= "/api/get_stuff";
			public const string Ladder			= "/api/ladder";
			public const string Login			= "/api/login";
			public const string GetLegacyUserData = "/api/get_user_data";
			public const string ReportCombat	= "/api/report_combat";
			public const string Register		= "/api/register";
			public const string GetLocalizations = "/api/get_locales";
			public const string Abuse = "/api/abuse";
			public const string AttachFacebook = "/api/attach_facebook";
            public const string AttachPushId = "/api/attach_pushid";
			public const string GetTeamInfo		= "/api/get_team_info";
            public const string GetFbFriends = "/api/get_friends";
            public const string LoadUserData = "/api/load_user_data";
            public const string SaveUserData = "/api/save_user_data";
            public const string GetSettings = "/api/get_settings";
            public const string LoadDeviceData = "/api/load_device_data";

            /// <summary>
            /// Builds a user-facing error code as (position of the matching constant + 1) * 100 +
            /// status, with positions taken in the order GetFields returns the fields; for example,
            /// a match at position 1 with status 5 gives 205. A url that matches no constant
            /// returns 0.
            /// </summary>
            public static int GetErrorCode(string url, int status)
            {
                System.Reflection.FieldInfo[] fields = typeof(RequestUrls).GetFields();
                for (int i = 0; i < fields.Length; i++)
                    if (fields[i].GetValue(null).ToString() == url) return ((i + 1) * 100) + status;

                return 0;
            }
        }
        
        /// <summary>
        /// Set by Awake. Every static request helper starts its coroutine on this instance, so
        /// calling one before Awake has run throws a NullReferenceException.
        /// </summary>
        public static WebClient Instance { get; private set; }
        /// <summary>
        /// Estimated server clock: local UTC plus the offset measured by GetServerSettings. Until
        /// that call succeeds, the offset is the default TimeSpan of zero.
        /// </summary>
        public DateTime ServerTime {
            get { return DateTime.UtcNow + ServerDeltaTime; }
        }

        public List<TeamInfo> RecommendedTeams { get; set; }
        public List<TeamInfo> SearchTeams { get; set; }
        
        public static string session = string.Empty;

		private const string colorError = "#F55";
		private const string colorWarning = "#FC9";
		private const string colorSucces = "#CCF";
		/// <summary>
		/// Retry count used by most helpers: up to this many extra attempts after a timed-out first
		/// try, so 2 allows three attempts of up to ten seconds each.
		/// </summary>
		private static int defaultRetries = 2;

        public TimeSpan ServerDeltaTime { get; set; } 


        /// <summary>
        /// Registers this component as the shared instance and starts both team lists empty.
        /// </summary>
        private void Awake()
        {
            Instance = this;
            RecommendedTeams = new List<TeamInfo>();
			SearchTeams = new List<TeamInfo>();
        }

		/// <summary>
		/// Passes the reply node to the callback on status 0 and null on any failure; this overload
		/// suppresses error message boxes.
		/// </summary>
		public static void RequestStuff(Action<XmlNode> callback)
		{
            Instance.StartCoroutine(WebClient.Request(RequestUrls.Stuff, null, WebClient.defaultRetries, (int status, XmlNode node) =>
				{
					if (status == 0)
						callback(node);
					else
						callback(null);
				}));
		}

		/// <summary>
		/// Hands the reply to LoadLadder, which ignores failed replies, so the stored ladders stay
		/// unchanged on error.
		/// </summary>
		public static void RequestLadder()
		{
            Instance.StartCoroutine(WebClient.Request(RequestUrls.Ladder, null, WebClient.defaultRetries, Instance.LoadLadder));
		}

        /// <summary>
        /// Returns through the callback only the accounts whose fb_id matches a requested friend,
        /// filling in that friend's Facebook name. Failures show a message box and yield an empty
        /// list rather than null.
        /// </summary>
        public static void GetFriends(List<FbFriend> friends, Action<List<PhotonAccountInfo>> callback)
        {
            WWWForm form = new WWWForm();
            // All ids go in one field; for example, ids 11 and 22 become the value 11,22.
            string idResultList = string.Join(",", friends.Select(o => o.Id).ToArray());
            Debug.Log("GetFriends result list: " + idResultList);
            form.AddField("id", idResultList);
            
            Instance.StartCoroutine(WebClient.Request(RequestUrls.GetFbFriends, form, WebClient.defaultRetries, false,
                (int status, XmlNode node) =>
                {
                    List<PhotonAccountInfo> result = new List<PhotonAccountInfo>();
                    if (status == 0)
                    {
                        foreach(XmlNode childNode in node.ChildNodes)
                        {
                            PhotonAccountInfo ai = new PhotonAccountInfo();
                            ai.FacebookId = childNode.GetAttrStr("fb_id");
                            ai.Id = childNode.GetAttrInt("id");
                            ai.Level = childNode.GetAttrInt("level");
                            ai.Nickname = childNode.GetAttrStr("nickname");
                            ai.Rating.Elo = childNode.GetAttrFloat("elo");
                            // Accounts the server returns for ids that were not asked for are
                            // logged and left out of the result.
                            var friend = friends.FirstOrDefault(o => o.Id == ai.FacebookId);
                            if (friend != null)
                            {
                                ai.FacebookName = friend.Name;
                                result.Add(ai);
                            }
                            else
                                Debug.LogError("[GetFriends] Recived not requested friend! "+ai.Nickname);
                        }
                    }
                    callback(result);
                }));
        }

		/// <summary>
		/// Stores the top 20 of the global list and a top 100 personal list. The local player is
		/// appended to the personal list when no entry shares their nickname, so they are ranked
		/// there even if the server left them out.
		/// </summary>
		private void LoadLadder(int status, XmlNode node)
		{
			if (status != 0) 
				return;

			Main.Instance.Data.Set("top_players_global", OrderPlayers(GetPlayers(node["top"]), 20));

			var list = GetPlayers(node["personal"]);
			if (!list.Any(ai => ai.Nickname == CharacterData.Instance.Nickname)) 
				list.Add(CharacterData.Instance);

			Main.Instance.Data.Set("top_players_league", OrderPlayers(list, 100));
		}

		/// <summary>
		/// Sorts by Elo descending, keeps the first count entries and writes 1-based places onto
		/// the player objects themselves. For Elo 1500, 1700 and 1600 with count 2, 1700 gets place
		/// 1 and 1600 place 2, and 1500 is dropped with its Place untouched.
		/// </summary>
		private List<AccountInfo> OrderPlayers(List<AccountInfo> players, int count)
		{
			int i = 1;
            players = players.OrderByDescending(o => o.Rating.Elo.Value).Take(count).ToList();
			foreach (var player in players)
				player.Place = i++;

			return players;
		}

		/// <summary>
		/// Turns each child element into an AccountInfo from its id, level, nickname and elo
		/// attributes; the given node must exist, since its ChildNodes are read directly.
		/// </summary>
		private static List<AccountInfo> GetPlayers(XmlNode node)
		{
			List<AccountInfo> players = new List<AccountInfo>();

			foreach (XmlNode childNode in node.ChildNodes)
			{
				AccountInfo ai = new AccountInfo();
				ai.Id = childNode.GetAttrInt("id");
				ai.Level = childNode.GetAttrInt("level");
				ai.Nickname = childNode.GetAttrStr("nickname");
				ai.Rating.Elo = childNode.GetAttrFloat("elo");
				players.Add(ai);
			}

			return players;
		}

		/// <summary>
		/// Uses 0 retries, so one timed-out attempt ends the request, and shows server errors to
		/// the user; the device identifier is sent alongside the nickname.
		/// </summary>
		public static void Register(string nickname, Action<int, XmlNode> callback)
		{
			WWWForm form = new WWWForm();
			form.AddField("nickname", nickname);
			form.AddField("flag", "1");
            form.AddField("device_id", SystemInfo.deviceUniqueIdentifier);

            Instance.StartCoroutine(WebClient.Request(RequestUrls.Register, form, 0, false, (int status, XmlNode data) => callback(status, data))); 
		}

        public static void GetServerSettings(Action<XmlNode> callback)
        {
            // Times the whole request so that half the elapsed time can stand in for the one-way
            // delay; this span also covers any retries.
            var sw = new Stopwatch();
            sw.Start();
            Instance.StartCoroutine(WebClient.Request(RequestUrls.GetSettings, null, WebClient.defaultRetries, (status, resultNode) =>
                {
                    if (status == (int)ResultCode.ResultOk) 
                    {
                        // The callback runs before the offset is updated, so ServerTime read
                        // inside it still uses the previous offset.
                        callback(resultNode);
                        // The server's reported time plus half the round trip estimates the server
                        // clock on arrival. For a 200 ms round trip the reported time is moved 100
                        // ms later, and its difference from local UTC becomes ServerDeltaTime.
                        var t = DateTime.Parse(resultNode.GetAttrStr("time", string.Empty)) + new TimeSpan((int)(sw.Elapsed.Ticks * 0.5));
                        Instance.ServerDeltaTime = t - DateTime.UtcNow;
                    }
                    else 
                        callback(null);
                    sw.Stop();
                }));
        }

		public static void RequestLegacyData(Action<XmlNode> callback)
		{
			Instance.StartCoroutine(WebClient.Request(RequestUrls.GetLegacyUserData, null, WebClient.defaultRetries, (status, resultNode) =>
				{
					if (status == (int)ResultCode.ResultOk)
						callback(resultNode);
					else
						callback(null);
				}));
		}

        /// <summary>
        /// Identifies the caller by device identifier alone, posted as device_id.
        /// </summary>
        public static void LoadDeviceData(Action<XmlNode> callback)
        {
            WWWForm form = new WWWForm();
            form.AddField("device_id", SystemInfo.deviceUniqueIdentifier);
            Instance.StartCoroutine(WebClient.Request(RequestUrls.LoadDeviceData, form, WebClient.defaultRetries, (status, resultNode) =>
                {
                    if (status == (int)ResultCode.ResultOk)
                        callback(resultNode);
                    else
                        callback(null);
                }));
        }

        /// <summary>
        /// Uploads the save data with level, nickname, Elo truncated to int, and build and device
        /// details; forcePush is sent as 1 or 0. Only status 2 gets a reaction, a fatal message
        /// box; other failures stay silent because this overload suppresses server errors.
        /// </summary>
        public static void SendSavedData(string data, CharacterData dataInst, bool forcePush = false)
		{
			string deviceId = SystemInfo.deviceUniqueIdentifier;

			WWWForm form = new WWWForm();
			form.AddField("data", data);
            form.AddField("level", dataInst.Level);
            form.AddField("nickname", dataInst.Nickname);
            form.AddField("device_id", deviceId);
            form.AddField("elo", (int)dataInst.Rating.Elo);
            form.AddField("force", forcePush ? 1 : 0);
            form.AddField("version", Bundle.buildNuimberAndroid);
            form.AddField("version_str", Bundle.version);
            form.AddField("platform", Application.platform.ToString());
            form.AddField("device_model", SystemInfo.deviceModel.ToString());
            // Keeps only the text before the first slash of the operating system string; a string
            // with no slash is sent whole.
            form.AddField("device_os", SystemInfo.operatingSystem.Split('/')[0]);

			Instance.StartCoroutine(WebClient.Request(RequestUrls.SaveUserData, form, WebClient.defaultRetries, (status, resultNode) =>
				{
					if (status == 2)
						Main.Send("messagebox_show", WebClient.Instance, MessageContent.GetWindow("fatal", L._("connection_problem"), "ok"));
				}));
		}

        public static void LoadSavedData(CredentialsInfo credentials, Action<XmlNode> callback)
		{
            // Calls the byte[] overload directly with a null body, unlike the WWWForm overloads,
            // and passes the given credentials so they replace Options.Credentials in the headers.
            Instance.StartCoroutine(WebClient.Request(RequestUrls.LoadUserData, data: null, retries: WebClient.defaultRetries, suppressServerErrors: true, callback: (status, resultNode) =>
				{
                    if (status == (int)ResultCode.ResultOk)
                        callback(resultNode);
                    else
                        callback(null);
                }, credentials: credentials));
        }

		public static void ReportCombat(EndGameStat stat, IEnumerable<IRewardItem> rewards)
		{
            // Serialises the match as a result element; player_index is -1 when the local player
            // is not in the players list, and the Elo values use the invariant culture so the
            // decimal separator is always a dot.
            Xml xml = new Xml("result",
                new XAttribute("room", stat.roomName),
                new XAttribute("game_type", (int)stat.gameType),
                new XAttribute("offline_mode", stat.isOfflineMode ? 1 : 0),
                new XAttribute("map_key", stat.mapKey),
                new XAttribute("master", stat.isMaster ? 1 : 0),
                new XAttribute("player_index", stat.players.IndexOf(stat.localPlayer)),

                new XAttribute("scores", stat.localPlayer.realScore),
                new XAttribute("kills", stat.kills),
                new XAttribute("deaths", stat.deaths),
                new XAttribute("assists", stat.assists),
                new XAttribute("headshots", stat.headshots),
                new XAttribute("killstreak", stat.killstreak),

                new XAttribute("exp", stat.expChange),
                new XAttribute("elo", stat.localPlayer.eloChange.ToString(System.Globalization.CultureInfo.InvariantCulture)),
                new XAttribute("newElo", stat.newElo.ToString(System.Globalization.CultureInfo.InvariantCulture)),
                new XAttribute("keys", stat.localPlayer.keys),
                new XAttribute("level", stat.newLevel)
            );

            Xml items = new Xml("items");
            foreach (IRewardItem reward in rewards)
            {
                Xml item = new Xml("item");
                int amount = 0;

                int subtype = 0;
                // Currency rewards contribute their amount and currency type, inventory rewards
                // only their item type narrowed to a byte, and any other reward sends amount and
                // subtype 0; type is the runtime class name.
                if (reward is CurrencyItem)
                {
                    amount = (reward as CurrencyItem).Amount;
                    subtype = (int)(reward as CurrencyItem).CurrencyType;
                }

                if (reward is InventoryItem)
                {
                    subtype = (byte)(reward as InventoryItem).ItemType;
                }

                item.Add(new XAttribute("type", reward.GetType().Name));
                item.Add(new XAttribute("subtype", subtype));
                item.Add(new XAttribute("rarity", (int)reward.Rarity));
                item.Add(new XAttribute("amount", amount));

                items.Add(item);
            }
            xml.Add(items);

            byte[] data = xml.ToByteArray();

            // Sent once, with no retries and no callback, so a lost report produces no status for
            // any caller.
            Instance.StartCoroutine(WebClient.Request(RequestUrls.ReportCombat, data, 0, true, null));
        }

        public static void GetLocalizations(Action<XmlNode> resultCallback)
        {
            WWWForm form = new WWWForm();
            // A placeholder field keeps the form non-empty; a null resultCallback is allowed and
            // is simply skipped.
            form.AddField("none", "none");

            Instance.StartCoroutine(WebClient.Request(RequestUrls.GetLocalizations, form, WebClient.defaultRetries, (status, resultNode) =>
            {
                if (resultCallback != null)
                {
                    if(status == 0)
                        resultCallback(resultNode);
                    else
                        resultCallback(null);
                }
            }));
        }

		/// <summary>
		/// Fire-and-forget report with default retries and suppressed errors.
		/// </summary>
		public static void Abuse(string nickname, string room)
		{
			WWWForm form = new WWWForm();
			form.AddField("nickname", nickname);
			form.AddField("room", room);

            Instance.StartCoroutine(WebClient.Request(RequestUrls.Abuse, form));
		}

        /// <summary>
        /// Uses a fixed two retries; the email field is sent only when it is non-empty.
        /// </summary>
        public static void AttachFacebook(string id, string email, DResponse callback)
		{
			WWWForm form = new WWWForm();
			form.AddField("id", id);
			if (!string.IsNullOrEmpty(email)) 
				form.AddField("email", email);

			Instance.StartCoroutine(WebClient.Request(RequestUrls.AttachFacebook, form, 2, callback));
		}

        public static void AttachPushId(string id, string token)
        {
            WWWForm form = new WWWForm();
            form.AddField("id", id);
            form.AddField("token", token);
            Instance.StartCoroutine(WebClient.Request(RequestUrls.AttachPushId, form));
        }

        /// <summary>
        /// These overloads fill in defaults and wait on the next overload as a nested coroutine;
        /// both of the first two suppress server errors.
        /// </summary>
        public static IEnumerator Request(string url, WWWForm form)
        {
            yield return Instance.StartCoroutine(Request(url, form, defaultRetries, true, null));
        }

        public static IEnumerator Request(string url, WWWForm form, int retries, DResponse callback)
        {
            yield return Instance.StartCoroutine(Request(url, form, retries, true, callback));
        }

        public static IEnumerator Request(string url, WWWForm form, int retries, bool suppressServerErrors, DResponse callback)
		{
            // A null form becomes a one-byte body instead of null data.
            byte[] data = form == null ? new byte[1] : form.data;
            yield return Instance.StartCoroutine(WebClient.Request(url, data, retries, suppressServerErrors, callback));
        }

        /// <summary>
        /// Attaches uid, pwd and ver headers, retries timeouts, validates the XML reply, and sends
        /// the outcome of each exit path through internalCallback.
        /// </summary>
        public static IEnumerator Request(string url, byte[] data, int retries, bool suppressServerErrors, DResponse callback, CredentialsInfo credentials = null)
        {
            // Logs the outcome, calls the caller's callback (the node is null for -1 and -2),
            // then, unless errors are suppressed, shows a message box: statuses below ResultOk get
            // the connection message, and others a request error carrying GetErrorCode.
            Action<int, string, XmlNode> internalCallback = (status, text, node) =>
            {
                if (status != (int)ResultCode.ResultOk)
                    Debug.LogWarning(string.Format("Request:{0} => {1} (`{2}`)", url, status, text));
                else
                    Debug.Log(string.Format("Request: {0} => {1}", url, text));

                if (callback != null) callback(status, node);

                if (status != (int)ResultCode.ResultOk && !suppressServerErrors)
                {
                    if (status < (int)ResultCode.ResultOk)
                        Main.Send("messagebox_show", Instance, MessageContent.GetWindow("notify", L._("connection_problem"), "ok"));
                    else
                        Main.Send("messagebox_show", Instance, MessageContent.GetWindow("notify", L._("request_error", RequestUrls.GetErrorCode(url, status)), "ok"));
                }
            };

            Debug.LogFormat("[WebRequest] url: {0}, suppressServerErrors: {1}", url, suppressServerErrors);

            Dictionary<string, string> headers = new Dictionary<string, string>();
            // Without explicit credentials the stored Options.Credentials are used; either way,
            // Uid and Pwd travel in request headers rather than the body.
            if (credentials == null)
                credentials = Options.Credentials;
            headers.Add("uid", credentials.Uid);
            headers.Add("pwd", credentials.Pwd);
            headers.Add("ver", Bundle.version);

            WWW www = null;

            int retryIndex = 0;
            // Each pass makes a fresh WWW and waits up to 10 seconds. A reported error stops at
            // once without retrying, while a timeout retries until retryIndex exceeds retries.
            // With retries 2, timeouts on passes 1, 2 and 3 raise retryIndex to 1, 2 and 3, and 3
            // exceeds 2, so at most three attempts run.
            while (www == null || !www.isDone)
            {
                www = new WWW(Options.WebServer + url, data, headers);
                yield return WaitFor(www, 10f);

                if (!string.IsNullOrEmpty(www.error))
                {
                    Debug.LogWarningFormat("<color={3}>{0}{1}</color> fail. Error: <color=#DDD>`{2}`</color>", Options.WebServer, url, www.error, colorError);
                    SGAnalytics.LogEvent("NetworkError", url, www.error);
                    break;
                }

                if (!www.isDone)
                {
                    retryIndex++;
                    if (retryIndex > retries)
                    {
                        Debug.LogWarningFormat("<color={2}>{0}{1}</color> timed out. stop trying.", Options.WebServer, url, colorError);
                        SGAnalytics.LogEvent("NetworkError", url, "Timeout");
                        break;
                    }
                    Debug.LogWarningFormat("<color={4}>{0}{1}</color> timed out. retry: {2}/{3}", Options.WebServer, url, retryIndex, retries, colorWarning);
                    // Clearing www keeps the loop condition true so that a new attempt starts; the
                    // unfinished request is left behind, not awaited.
                    www = null;
                }
            }

            // Either break leaves an error or an unfinished request, and both become status -1.
            if (!www.isDone || !string.IsNullOrEmpty(www.error))
            {
                internalCallback(-1, "Connection error", null);
                yield break;
            }

            XmlDocument xml = new XmlDocument();
            bool badXml = false;
            // A reply that is not well-formed XML, or that lacks a root result element, becomes
            // status -2.
            try
            {
                xml.LoadXml(www.text);
            }
            catch (XmlException xmlException)
            {
                badXml = true;
            }

            XmlNode resultNode = xml["result"];
            if (badXml || resultNode == null)
            {
                internalCallback(-2, "Bad response", null);
                SGAnalytics.LogEvent("NetworkError", url, "Bad response");
                yield break;
            }

            // The result element's status attribute becomes the final status, and its message
            // attribute becomes the log text when the status is non-zero.
            int responseStatus = resultNode.GetAttrInt("status");
            if (responseStatus != 0)
            {
                SGAnalytics.LogEvent("NetworkError", url, "result " + responseStatus);
            }
            internalCallback(responseStatus, responseStatus == 0 ? "Ok" : resultNode.GetAttrStr("message"), resultNode);
        }

        /// <summary>
        /// Polls once per fixed-update step until the request finishes or waitTime seconds of
        /// Time.time pass. Time.time is scaled game time, so time scale changes stretch or shrink
        /// this timeout. A request still not done on return is how the caller detects a timeout.
        /// </summary>
        private static IEnumerator WaitFor(WWW www, float waitTime)
        {
            float startTime = Time.time;
            while (!www.isDone && ((Time.time - startTime) < waitTime))
            {
                yield return new WaitForFixedUpdate();
            }
        }
    }
}
