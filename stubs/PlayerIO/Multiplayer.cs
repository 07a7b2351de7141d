// Stand-in for the PlayerIO Multiplayer client (rooms, connections, messages); no game-server logic, the host delivers.
using System;
using System.Collections.Generic;
using System.Linq;

namespace PlayerIOClient
{
    public class Message
    {
        readonly List<object> values = new List<object>();
        public string Type { get; set; }
        public int Count { get { return values.Count; } }
        public object this[int index] { get { return values[index]; } }

        public Message(string type, params object[] args) { Type = type; Add(args); }
        public static Message Create(string type, params object[] args) { return new Message(type, args); }
        public void Add(params object[] args) { if (args != null) values.AddRange(args); }

        public string GetString(int index) { return Val.Str(values[index]); }
        public int GetInt(int index) { return Convert.ToInt32(values[index], System.Globalization.CultureInfo.InvariantCulture); }
        public bool GetBoolean(int index) { return Convert.ToBoolean(values[index], System.Globalization.CultureInfo.InvariantCulture); }

        public override string ToString() { return Type + "(" + string.Join(", ", values.Select(Val.Show)) + ")"; }
    }

    public delegate void MessageReceivedEventHandler(object sender, Message e);
    public delegate void DisconnectEventHandler(object sender, string message);

    public class Connection
    {
        // Host/test-facing: the most recently opened connection, what the game sent on it.
        public static Connection Last;
        public readonly List<Message> Sent = new List<Message>();
        public RoomInfo Room { get; private set; }
        public string ConnectUserId { get; private set; }
        public Dictionary<string, string> JoinData { get; private set; }
        public bool Connected { get; private set; }

        public event MessageReceivedEventHandler OnMessage;
        public event DisconnectEventHandler OnDisconnect;

        internal Connection(RoomInfo room, string userId, Dictionary<string, string> joinData)
        {
            Room = room; ConnectUserId = userId; JoinData = joinData ?? new Dictionary<string, string>();
            Connected = true;
        }

        // Recorded while connected; a closed connection drops what is sent.
        public void Send(string type, params object[] args) { if (Connected) Sent.Add(new Message(type, args)); }

        public void Disconnect() { Close("Disconnected by client"); }

        // Host/test-facing: a message from the server, raised as OnMessage on the next frame.
        public void Deliver(Message m)
        {
            if (!Connected) return;
            State.Later(() => { MessageReceivedEventHandler h = OnMessage; if (h != null) h(this, m); });
        }

        public void Deliver(string type, params object[] args) { Deliver(new Message(type, args)); }

        // Host/test-facing: the connection is lost; OnDisconnect is raised on the next frame.
        public void Drop(string reason = "Connection lost") { Close(reason); }

        void Close(string reason)
        {
            if (!Connected) return;
            // The connection leaves the room at once, but OnDisconnect waits for the next frame
            // and is skipped if State is reset in between. A client's own Disconnect raises it
            // too, with the reason "Disconnected by client".
            Connected = false;
            Room.Connections.Remove(this);
            State.Later(() => { DisconnectEventHandler h = OnDisconnect; if (h != null) h(this, reason); });
        }
    }

    public class RoomInfo
    {
        public string Id { get; set; }
        public string RoomType { get; set; }
        public bool Visible { get; set; }
        public Dictionary<string, string> RoomData { get; set; }
        // Host/test-facing: the open connections of this room.
        public readonly List<Connection> Connections = new List<Connection>();

        internal RoomInfo Snapshot() { return new RoomInfo { Id = Id, RoomType = RoomType, Visible = Visible, RoomData = new Dictionary<string, string>(RoomData) }; }
    }

    public class Multiplayer
    {
        readonly string user;
        internal Multiplayer(string userId) { user = userId; }

        // Host/test-facing: open rooms by id. Rooms stay until CloseRoom or Reset.
        public static Dictionary<string, RoomInfo> Rooms { get { return State.Rooms; } }

        public static RoomInfo AddRoom(string roomId, string roomType, bool visible = true, Dictionary<string, string> roomData = null)
        {
            RoomInfo r = new RoomInfo { Id = roomId, RoomType = roomType, Visible = visible, RoomData = roomData != null ? new Dictionary<string, string>(roomData) : new Dictionary<string, string>() };
            State.Rooms[roomId] = r;
            return r;
        }

        // Host/test-facing: removes the room and drops its connections.
        public static void CloseRoom(string roomId)
        {
            RoomInfo r;
            if (!State.Rooms.TryGetValue(roomId, out r)) return;
            State.Rooms.Remove(roomId);
            foreach (Connection c in r.Connections.ToList()) c.Drop("Room closed");
        }

        public void ListRooms(string roomType, Dictionary<string, string> searchCriteria, int resultLimit, int resultOffset,
            Callback<RoomInfo[]> successCallback, Callback<PlayerIOError> errorCallback)
        {
            if (!State.CheckOnline(errorCallback)) return;
            IEnumerable<RoomInfo> q = State.Rooms.Values.Where(r => r.Visible && r.RoomType == roomType);
            if (searchCriteria != null)
                q = q.Where(r => searchCriteria.All(c => { string v; return r.RoomData.TryGetValue(c.Key, out v) && v == c.Value; }));
            q = q.Skip(Math.Max(0, resultOffset));
            if (resultLimit > 0) q = q.Take(resultLimit);
            State.Ok(successCallback, q.Select(r => r.Snapshot()).ToArray());
        }

        public void CreateJoinRoom(string roomId, string roomType, bool visible, Dictionary<string, string> roomData,
            Dictionary<string, string> joinData, Callback<Connection> successCallback, Callback<PlayerIOError> errorCallback)
        {
            if (!State.CheckOnline(errorCallback)) return;
            if (string.IsNullOrEmpty(roomId)) roomId = Guid.NewGuid().ToString("N");
            RoomInfo r;
            // When a room with this id already exists it is joined as is, and the roomType,
            // visible and roomData arguments are ignored.
            if (!State.Rooms.TryGetValue(roomId, out r)) r = AddRoom(roomId, roomType, visible, roomData);
            State.Ok(successCallback, Open(r, joinData));
        }

        public void JoinRoom(string roomId, Dictionary<string, string> joinData, Callback<Connection> successCallback, Callback<PlayerIOError> errorCallback)
        {
            if (!State.CheckOnline(errorCallback)) return;
            RoomInfo r;
            if (roomId == null || !State.Rooms.TryGetValue(roomId, out r)) { State.Fail(errorCallback, ErrorCode.UnknownRoom, "no room with id '" + roomId + "'"); return; }
            State.Ok(successCallback, Open(r, joinData));
        }

        Connection Open(RoomInfo r, Dictionary<string, string> joinData)
        {
            Connection c = new Connection(r, user, joinData);
            r.Connections.Add(c);
            Connection.Last = c;
            return c;
        }
    }
}
