// Stand-in for the game's HTTP server (json.php): answers `ul` (login by device id), `mn` (change nickname)
// and `l` (unpack a box) from the request's own parameters, keeping its users in memory. It listens on
// http://+:PORT/ so that a client whose http_proxy setting points at this machine reaches it with the
// game's own endpoint URL.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading.Tasks;

namespace GameServerStandIn
{
    public class GameServer
    {
        public const int BOX_PRICE = 100;

        private readonly HttpListener mListener = new HttpListener();
        private readonly Dictionary<string, JsonObject> mUsersByDevice = new Dictionary<string, JsonObject>();
        private readonly Dictionary<long, int> mBoxesOpened = new Dictionary<long, int>();
        private readonly object mLock = new object();
        private long mNextUid = 10001;
        private int mNextRoleId = 1;

        // The oldest client version allowed to play, and the newest one released.
        public Version MinVersion { get; set; } = new Version(0, 0);
        public Version LatestVersion { get; set; } = new Version(0, 0);
        public string UpgradeUrl { get; } = "https://game.example/download";

        public void Start(int port)
        {
            mListener.Prefixes.Add(string.Format("http://+:{0}/", port));
            mListener.Start();
            Task.Run(serve);
        }

        private async Task serve()
        {
            while (mListener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await mListener.GetContextAsync();
                }
                catch (Exception)
                {
                    return;
                }
                var query = context.Request.QueryString;
                int status = 200;
                JsonNode answer;
                lock (mLock)
                {
                    answer = Answer(query["_cs"], query["_v"], out status);
                }
                var body = Encoding.UTF8.GetBytes(answer?.ToJsonString() ?? "{}");
                context.Response.StatusCode = status;
                context.Response.ContentType = "application/json";
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            }
        }

        // The answer to one request: `_cs` is a JSON array whose first object holds `cmd` and its parameters.
        public JsonNode Answer(string cs, string version, out int status)
        {
            status = 200;
            var command = (JsonNode.Parse(cs ?? "[]") as JsonArray)?.FirstOrDefault() as JsonObject;
            var cmd = command?["cmd"]?.ToString();
            switch (cmd)
            {
                case "ul":
                    return login(command, version);
                case "mn":
                    return forUser(command, user => changeNickname(command, user));
                case "l":
                    return forUser(command, unpackBox);
                default:
                    status = 404;
                    return new JsonObject { ["error"] = "unknown command" };
            }
        }

        private JsonObject login(JsonObject command, string version)
        {
            var deviceId = command["deviceId"]?.ToString() ?? string.Empty;
            if (!mUsersByDevice.TryGetValue(deviceId, out var user))
            {
                long uid = mNextUid++;
                long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
                user = new JsonObject
                {
                    ["uid"] = uid.ToString(),
                    ["nickname"] = "Player" + uid,
                    ["points"] = "0",
                    ["score"] = "1000",
                    ["rainbow"] = "0",
                    ["tutorialstage"] = "1",
                    ["reg_time"] = now.ToString(),
                    ["user_maps"] = new JsonArray(new JsonObject { ["uid"] = uid, ["pos"] = 0, ["mapid"] = 1, ["end_time"] = 0, ["max_score"] = 0, ["score"] = 0 }),
                    ["user_roles"] = new JsonArray(newRole(uid, 1)),
                };
                mUsersByDevice[deviceId] = user;
            }
            Version.TryParse(version, out var clientVersion);
            clientVersion = clientVersion ?? new Version(0, 0);
            var answer = (JsonObject)user.DeepClone();
            answer["rs"] = new JsonArray(new JsonObject { ["force_update"] = clientVersion < MinVersion ? 1 : 0, ["url"] = UpgradeUrl });
            answer["tip_update"] = clientVersion < LatestVersion ? 1 : 0;
            answer["url"] = UpgradeUrl;
            return answer;
        }

        private JsonObject newRole(long uid, int roleId)
        {
            long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            return new JsonObject
            {
                ["id"] = mNextRoleId++, ["uid"] = uid, ["roleid"] = roleId, ["attack_level"] = 1, ["life_level"] = 1,
                ["power_level"] = 1, ["create_time"] = now, ["update_time"] = now,
            };
        }

        // The user the command names by `uid`, given to answer; an unknown user is answered code 404.
        private JsonObject forUser(JsonObject command, Func<JsonObject, JsonObject> answer)
        {
            var uid = command["uid"]?.ToString();
            var user = mUsersByDevice.Values.FirstOrDefault(u => u["uid"].ToString() == uid);
            return user == null ? new JsonObject { ["code"] = 404 } : answer(user);
        }

        // A nickname another user already has is refused (code 56).
        private JsonObject changeNickname(JsonObject command, JsonObject user)
        {
            var nickname = command["nickname"]?.ToString() ?? string.Empty;
            if (mUsersByDevice.Values.Any(other => other != user && string.Equals(other["nickname"].ToString(), nickname, StringComparison.OrdinalIgnoreCase)))
            {
                return new JsonObject { ["code"] = 56 };
            }
            user["nickname"] = nickname;
            return new JsonObject { ["nickname"] = nickname };
        }

        // A box costs BOX_PRICE of the score; the boxes of a user give score and a role in turn.
        private JsonObject unpackBox(JsonObject user)
        {
            long uid = long.Parse(user["uid"].ToString());
            float score = float.Parse(user["score"].ToString(), System.Globalization.CultureInfo.InvariantCulture);
            if (score < BOX_PRICE)
            {
                return new JsonObject { ["code"] = 400 };
            }
            user["score"] = (score - BOX_PRICE).ToString(System.Globalization.CultureInfo.InvariantCulture);
            mBoxesOpened.TryGetValue(uid, out var opened);
            mBoxesOpened[uid] = opened + 1;
            var answer = new JsonObject { ["cost"] = BOX_PRICE };
            if (opened % 2 == 0)
            {
                int count = 50;
                user["score"] = (score - BOX_PRICE + count).ToString(System.Globalization.CultureInfo.InvariantCulture);
                answer["hit"] = new JsonObject { ["item_id"] = 1, ["item_count"] = count };
                answer["add"] = new JsonObject { ["type"] = "score", ["value"] = count };
            }
            else
            {
                var role = newRole(uid, 2);
                ((JsonArray)user["user_roles"]).Add(role);
                answer["hit"] = new JsonObject { ["item_id"] = 2, ["item_count"] = 1 };
                answer["add"] = new JsonObject { ["type"] = "role", ["value"] = role.DeepClone() };
            }
            return answer;
        }
    }
}
