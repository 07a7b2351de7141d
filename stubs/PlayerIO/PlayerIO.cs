// Stand-in for the PlayerIO client SDK (authentication, errors, OneScore); the backend is simulated in memory.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace PlayerIOClient
{
    public delegate void Callback();
    public delegate void Callback<T>(T value);

    public enum ErrorCode { UnknownUser, InvalidPassword, InvalidRegistrationData, InvalidAuth, NetworkIssue, UnknownRoom, StaleVersion }

    public class PlayerIOError
    {
        public ErrorCode ErrorCode { get; private set; }
        public string Message { get; private set; }
        public PlayerIOError(ErrorCode code, string detail) { ErrorCode = code; Message = code + ": " + detail; }
        public override string ToString() { return Message; }
    }

    // All simulated backend state; cleared by Engine.OnBoot (kept on a restart) and PlayerIO.Reset().
    internal static class State
    {
        public static int Gen;
        public static readonly Dictionary<string, string> Users = new Dictionary<string, string>(); // gameId + "\n" + user -> password
        public static readonly Dictionary<string, Dictionary<string, DatabaseObject>> Tables = new Dictionary<string, Dictionary<string, DatabaseObject>>();
        public static readonly Dictionary<string, int> Scores = new Dictionary<string, int>();
        public static readonly Dictionary<string, RoomInfo> Rooms = new Dictionary<string, RoomInfo>();

        static State() { Engine.OnBoot += () => { if (Engine.Restarting) Restart(); else Clear(); }; }

        // The app closed: its connections are lost and replies still on their way are not delivered; the backend stays.
        static void Restart()
        {
            foreach (RoomInfo r in Rooms.Values)
                foreach (Connection c in new List<Connection>(r.Connections)) c.Drop();
            Gen++;
            Connection.Last = null;
        }

        public static void Clear()
        {
            foreach (RoomInfo r in new List<RoomInfo>(Rooms.Values)) Multiplayer.CloseRoom(r.Id); // its events are skipped (Gen++)
            Gen++;
            Users.Clear(); Tables.Clear(); Scores.Clear();
            Rooms.Clear();
            Connection.Last = null;
        }

        public static bool Offline { get { return Application.internetReachability == NetworkReachability.NotReachable; } }

        // Runs a callback on the next engine frame, unless state was reset in between.
        public static void Later(Action a)
        {
            // Each callback is tagged with the Gen current when it is queued, and Restart and
            // Clear raise Gen. For example, an Ok queued at Gen 3 followed by PlayerIO.Reset runs
            // at Gen 4 and does nothing.
            int g = Gen;
            Engine.Post(() => { if (g == Gen) a(); });
        }

        public static void Ok<T>(Callback<T> cb, T v) { if (cb != null) Later(() => cb(v)); }

        public static void Fail(Callback<PlayerIOError> cb, ErrorCode code, string detail)
        {
            if (cb != null) Later(() => cb(new PlayerIOError(code, detail)));
        }

        // Fails with NetworkIssue when the host is offline.
        public static bool CheckOnline(Callback<PlayerIOError> cb)
        {
            if (!Offline) return true;
            Fail(cb, ErrorCode.NetworkIssue, "the device is offline");
            return false;
        }
    }

    public static class PlayerIO
    {
        public static bool UseSecureApiRequests;
        // Set by the Facebook stand-in or the host: access token -> Facebook user id (null = invalid token).
        public static Func<string, string> FacebookTokenResolver;

        public static void Reset() { State.Clear(); }


        public static void Authenticate(string gameId, string connectionId, Dictionary<string, string> authenticationArguments,
            string[] playerInsightSegments, Callback<Client> successCallback, Callback<PlayerIOError> errorCallback)
        {
            if (!State.CheckOnline(errorCallback)) return;
            Dictionary<string, string> a = authenticationArguments ?? new Dictionary<string, string>();
            string token, user, pass, reg;
            // connectionId, playerInsightSegments and UseSecureApiRequests play no part in this
            // simulated authentication.
            if (a.TryGetValue("accessToken", out token))
            {
                // Facebook tokens are checked only through FacebookTokenResolver. With no resolver
                // set, every token fails with InvalidAuth, and a resolved id becomes the user id
                // "fb" plus that id.
                string fbId = FacebookTokenResolver == null || string.IsNullOrEmpty(token) ? null : FacebookTokenResolver(token);
                if (string.IsNullOrEmpty(fbId)) { State.Fail(errorCallback, ErrorCode.InvalidAuth, "invalid Facebook access token"); return; }
                State.Ok(successCallback, new Client("fb" + fbId));
                return;
            }
            a.TryGetValue("username", out user);
            a.TryGetValue("password", out pass);
            string k = gameId + "\n" + user;
            if (a.TryGetValue("register", out reg) && reg == "true")
            {
                if (string.IsNullOrEmpty(user) || string.IsNullOrEmpty(pass))
                    State.Fail(errorCallback, ErrorCode.InvalidRegistrationData, "username and password are required");
                else if (State.Users.ContainsKey(k))
                    State.Fail(errorCallback, ErrorCode.InvalidRegistrationData, "username '" + user + "' is already taken");
                else
                {
                    State.Users[k] = pass;
                    State.Ok(successCallback, new Client("simple" + user));
                }
                return;
            }
            string stored;
            if (string.IsNullOrEmpty(user) || !State.Users.TryGetValue(k, out stored))
                State.Fail(errorCallback, ErrorCode.UnknownUser, "unknown user '" + user + "'");
            else if (stored != pass)
                State.Fail(errorCallback, ErrorCode.InvalidPassword, "wrong password for '" + user + "'");
            else
                State.Ok(successCallback, new Client("simple" + user));
        }
    }

    public class Client
    {
        public string ConnectUserId { get; private set; }
        public BigDB BigDB { get; private set; }
        public Multiplayer Multiplayer { get; private set; }
        public OneScore OneScore { get; private set; }

        internal Client(string userId)
        {
            ConnectUserId = userId;
            BigDB = new BigDB(); Multiplayer = new Multiplayer(userId); OneScore = new OneScore(userId);
        }
    }

    public class OneScoreValue
    {
        public string ConnectUserId { get; set; }
        public int Score { get; set; }
    }

    public class OneScore
    {
        readonly string user;
        internal OneScore(string userId) { user = userId; }

        // Host/test-facing: score per connect user id (absent = 0).
        public static Dictionary<string, int> Scores { get { return State.Scores; } }

        public void Set(int score, Callback<OneScoreValue> successCallback, Callback<PlayerIOError> errorCallback)
        {
            if (!State.CheckOnline(errorCallback)) return;
            State.Scores[user] = score;
            State.Ok(successCallback, new OneScoreValue { ConnectUserId = user, Score = score });
        }

        public void Load(string[] userIds, Callback<OneScoreValue[]> successCallback, Callback<PlayerIOError> errorCallback)
        {
            if (!State.CheckOnline(errorCallback)) return;
            OneScoreValue[] r = new OneScoreValue[userIds.Length];
            for (int i = 0; i < userIds.Length; i++)
            {
                int s;
                // An unknown user id gives a score of 0 here rather than being left out.
                State.Scores.TryGetValue(userIds[i], out s);
                r[i] = new OneScoreValue { ConnectUserId = userIds[i], Score = s };
            }
            State.Ok(successCallback, r);
        }
    }
}
