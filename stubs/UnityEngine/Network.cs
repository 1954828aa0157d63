// Stand-in for the Unity engine: the legacy networking over TCP on loopback only, and a master server
// that is a folder of host files under the temp folder, read by every copy on this machine. The server
// relays and buffers; messages are read once a frame, in the frame loop.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;

namespace UnityEngine {
	public enum RPCMode { Server = 0, Others = 1, OthersBuffered = 5, All = 2, AllBuffered = 6 }
	public enum NetworkPeerType { Disconnected = 0, Server = 1, Client = 2, Connecting = 3 }
	public enum NetworkConnectionError { NoError = 0, CreateSocketOrThreadFailure = -2, IncorrectParameters = -3, AlreadyConnectedToAnotherServer = -5, ConnectionFailed = 15, TooManyConnectedPlayers = 18, InvalidPassword = 23 }
	public enum MasterServerEvent { RegistrationFailedGameName = 0, RegistrationFailedGameType = 1, RegistrationFailedNoServer = 2, RegistrationSucceeded = 3, HostListReceived = 4 }

	[AttributeUsage(AttributeTargets.Method)]
	public class RPC : Attribute { }

	/// <summary>The server is 0; clients are numbered from 1 as they join.</summary>
	public struct NetworkPlayer {
		internal int index;
		internal NetworkPlayer(int index) { this.index = index; }
		/// <summary>
		/// Always the loopback address here, as every peer runs on this machine; Unity gives each
		/// player's own address.
		/// </summary>
		public string ipAddress { get { return "127.0.0.1"; } }
		/// <summary>
		/// Clients report port 0 here; in Unity a client's NetworkPlayer gives the port it connects
		/// from.
		/// </summary>
		public int port { get { return index == 0 ? Network.listenPort : 0; } }
		public static bool operator ==(NetworkPlayer a, NetworkPlayer b) { return a.index == b.index; }
		public static bool operator !=(NetworkPlayer a, NetworkPlayer b) { return a.index != b.index; }
		public override bool Equals(object o) { return o is NetworkPlayer && ((NetworkPlayer)o).index == index; }
		public override int GetHashCode() { return index; }
		public override string ToString() { return index.ToString(); }
	}

	public struct NetworkViewID {
		internal int id;
		internal NetworkPlayer ownerPlayer;
		public bool isMine { get { return ownerPlayer == Network.player; } }
		public NetworkPlayer owner { get { return ownerPlayer; } }
		public override string ToString() { return "AllocatedID: " + id; }
	}

	public class HostData {
		public string gameName;
		public string[] ip;
		public int port;
		public bool passwordProtected;
	}

	/// <summary>
	/// A view made by Network.Instantiate has the id its owner allocated; the others take one from their
	/// object's name, so that objects of the same name pair up across copies.
	/// </summary>
	public class NetworkView : Behaviour {
		public Component observed;
		internal NetworkViewID allocated;
		internal int group;
		internal Vector3 sentPosition;
		internal Quaternion sentRotation;
		public NetworkViewID viewID {
			get {
				if (allocated.id != 0) { return allocated; }
				int hash = -2128831035;
				foreach (char c in gameObject.name) { hash = (hash ^ c) * 16777619; }
				return new NetworkViewID { id = hash | int.MinValue, ownerPlayer = new NetworkPlayer(0) };
			}
		}
		public NetworkPlayer owner { get { return viewID.owner; } }

		public void RPC(string name, RPCMode mode, params object[] args) {
			bool toAll = mode == RPCMode.All || mode == RPCMode.AllBuffered;
			bool buffered = mode == RPCMode.AllBuffered || mode == RPCMode.OthersBuffered;
			if (toAll) { Network.Invoke(this, name, args); }
			if (mode == RPCMode.Server) {
				if (Network.isServer) { Network.Invoke(this, name, args); } else { Network.SendRpc(this, "S", false, name, args); }
			} else {
				Network.SendRpc(this, "O", buffered, name, args);
			}
		}
		public void RPC(string name, NetworkPlayer target, params object[] args) {
			if (target == Network.player) { Network.Invoke(this, name, args); } else { Network.SendRpc(this, "P" + target.index, false, name, args); }
		}
	}

	public static class Network {
		/// <summary>One TCP connection; a thread reads its lines into a queue that the frame loop drains.</summary>
		class Connection {
			public int player;
			public bool welcomed;
			public TcpClient socket;
			public StreamWriter writer;
			public ConcurrentQueue<string> lines = new ConcurrentQueue<string>();
			public volatile bool closed;
			public Connection(TcpClient socket) {
				this.socket = socket;
				NetworkStream stream = socket.GetStream();
				writer = new StreamWriter(stream, new UTF8Encoding(false)) { AutoFlush = true, NewLine = "\n" };
				StreamReader reader = new StreamReader(stream, Encoding.UTF8);
				Thread t = new Thread(() => {
					try {
						string line;
						while ((line = reader.ReadLine()) != null) { lines.Enqueue(line); }
					} catch (Exception) { }
					closed = true;
				});
				t.IsBackground = true;
				t.Start();
			}
			public void Send(string line) {
				try { writer.WriteLine(line); } catch (Exception) { closed = true; }
			}
			public void Close() {
				closed = true;
				try { socket.Close(); } catch (Exception) { }
			}
		}
		class Buffered { public int sender; public int group; public int viewId; public string line; }

		internal static int listenPort;
		static NetworkPeerType state = NetworkPeerType.Disconnected;
		static int me;
		static int nextPlayer = 1;
		static int nextViewId = 1;
		static TcpListener listener;
		static ConcurrentQueue<TcpClient> accepted = new ConcurrentQueue<TcpClient>();
		static List<Connection> clients = new List<Connection>();
		static Connection server;
		static List<Buffered> buffer = new List<Buffered>();
		static List<string> localEvents = new List<string>();

		public static string incomingPassword = "";
		public static int maxConnections = 32;
		public static bool isMessageQueueRunning = true;
		static int levelPrefix;
		static HashSet<int> sendingDisabled = new HashSet<int>();

		public static NetworkPlayer player { get { return new NetworkPlayer(me); } }
		public static NetworkPeerType peerType { get { return state; } }
		public static bool isServer { get { return state == NetworkPeerType.Server; } }
		public static bool isClient { get { return state == NetworkPeerType.Client; } }
		/// <summary>The server's clients; a client's server.</summary>
		public static NetworkPlayer[] connections {
			get {
				if (isClient) { return new NetworkPlayer[] { new NetworkPlayer(0) }; }
				List<NetworkPlayer> list = new List<NetworkPlayer>();
				foreach (Connection c in clients) { if (c.welcomed) { list.Add(new NetworkPlayer(c.player)); } }
				return list.ToArray();
			}
		}
		/// <summary>
		/// Fixed false here; Unity checks the machine's own addresses.
		/// </summary>
		public static bool HavePublicAddress() { return false; }
		/// <summary>
		/// The set is never read when sending here, so a disabled group still sends RPCs and
		/// states; in Unity this stops sending in that group.
		/// </summary>
		public static void SetSendingEnabled(int group, bool enabled) { if (enabled) { sendingDisabled.Remove(group); } else { sendingDisabled.Add(group); } }
		/// <summary>
		/// The prefix is only stored here and is not put on or checked against any message; in
		/// Unity it is attached to RPCs and state so that those sent under another level prefix are
		/// dropped.
		/// </summary>
		public static void SetLevelPrefix(int prefix) { levelPrefix = prefix; }

		/// <summary>Listens on 127.0.0.1 only; the count given becomes maxConnections.</summary>
		public static NetworkConnectionError InitializeServer(int connections, int port, bool useNat) {
			// useNat is ignored here; Unity would use NAT punchthrough when it is true.
			if (state != NetworkPeerType.Disconnected) { return NetworkConnectionError.AlreadyConnectedToAnotherServer; }
			try {
				listener = new TcpListener(IPAddress.Loopback, port);
				listener.Start();
			} catch (SocketException e) {
				Debug.Log("Failed to initialize network interface. Is the listen port already in use? " + e.Message);
				listener = null;
				return NetworkConnectionError.CreateSocketOrThreadFailure;
			}
			TcpListener l = listener;
			Thread t = new Thread(() => {
				try { while (true) { accepted.Enqueue(l.AcceptTcpClient()); } } catch (Exception) { }
			});
			t.IsBackground = true;
			t.Start();
			maxConnections = connections;
			listenPort = port;
			state = NetworkPeerType.Server;
			me = 0;
			nextPlayer = 1;
			buffer.Clear();
			return NetworkConnectionError.NoError;
		}

		static bool IsLoopback(string address) {
			IPAddress ip;
			return address == "localhost" || IPAddress.TryParse(address, out ip) && ip.AddressFamily == AddressFamily.InterNetwork && ip.GetAddressBytes()[0] == 127;
		}

		public static NetworkConnectionError Connect(string ip, int remotePort) { return Connect(ip, remotePort, ""); }
		/// <summary>Loopback addresses only; any other fails at once and nothing is sent.</summary>
		public static NetworkConnectionError Connect(string ip, int remotePort, string password) {
			if (state != NetworkPeerType.Disconnected) { return NetworkConnectionError.AlreadyConnectedToAnotherServer; }
			if (!IsLoopback(ip)) {
				Debug.Log("Failed to connect to " + ip + ":" + remotePort + ": only loopback addresses are allowed here");
				return NetworkConnectionError.ConnectionFailed;
			}
			try {
				// The TCP connection is made before Connect returns, so a closed port gives
				// ConnectionFailed at once; in Unity Connect returns first and a failure arrives
				// later through OnFailedToConnect.
				TcpClient socket = new TcpClient();
				socket.Connect(IPAddress.Loopback, remotePort);
				server = new Connection(socket);
			} catch (SocketException e) {
				Debug.Log("Failed to connect to " + ip + ":" + remotePort + ": " + e.Message);
				return NetworkConnectionError.ConnectionFailed;
			}
			state = NetworkPeerType.Connecting;
			server.Send("HELLO " + Encode(password ?? ""));
			return NetworkConnectionError.NoError;
		}

		public static void Disconnect() { Disconnect(200); }
		/// <summary>A server says goodbye to its clients and stops listening; a client leaves; either hears OnDisconnectedFromServer.</summary>
		public static void Disconnect(int timeout) {
			// The timeout is not used: BYE is written and each socket closed at once, while Unity
			// waits up to that many milliseconds for the notification to go out.
			if (state == NetworkPeerType.Server) {
				foreach (Connection c in clients) { c.Send("BYE"); c.Close(); }
				clients.Clear();
				listener.Stop();
				listener = null;
				localEvents.Add("OnDisconnectedFromServer");
			} else if (server != null) {
				server.Send("BYE");
				server.Close();
				server = null;
				if (state == NetworkPeerType.Client) { localEvents.Add("OnDisconnectedFromServer"); }
			}
			state = NetworkPeerType.Disconnected;
			me = 0;
			buffer.Clear();
		}

		public static void CloseConnection(NetworkPlayer target, bool sendDisconnectionNotification) {
			if (!isServer) {
				if (target == player) { Disconnect(); }
				return;
			}
			Connection c = clients.Find(x => x.player == target.index);
			if (c == null) { return; }
			if (sendDisconnectionNotification) { c.Send("BYE"); }
			c.Close();
			Dropped(c);
		}

		static void Dropped(Connection c) {
			clients.Remove(c);
			if (c.welcomed) { Scene.Broadcast("OnPlayerDisconnected", new NetworkPlayer(c.player)); }
		}

		// ---- messages

		static string Encode(string s) { return Convert.ToBase64String(Encoding.UTF8.GetBytes(s)); }
		static string Decode(string s) { return Encoding.UTF8.GetString(Convert.FromBase64String(s)); }
		static string F(float f) { return f.ToString("R", CultureInfo.InvariantCulture); }
		static float F(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }
		/// <summary>
		/// Only NetworkPlayer, int, float, bool and string arguments go over the wire here; Unity
		/// also sends types such as Vector3, Quaternion and NetworkViewID.
		/// </summary>
		static string Arg(object o) {
			if (o is NetworkPlayer) { return "p" + ((NetworkPlayer)o).index; }
			if (o is int) { return "i" + o; }
			if (o is float) { return "f" + F((float)o); }
			if (o is bool) { return "b" + ((bool)o ? 1 : 0); }
			if (o is string) { return "s" + Encode((string)o); }
			throw new ArgumentException("RPC argument of type " + o.GetType() + " is not supported");
		}
		static object Arg(string s) {
			string v = s.Substring(1);
			switch (s[0]) {
				case 'p': return new NetworkPlayer(int.Parse(v));
				case 'i': return int.Parse(v);
				case 'f': return F(v);
				case 'b': return v == "1";
				default: return Decode(v);
			}
		}
		static string Pose(Transform t) {
			Vector3 p = t.position;
			Quaternion q = t.rotation;
			return F(p.x) + " " + F(p.y) + " " + F(p.z) + " " + F(q.x) + " " + F(q.y) + " " + F(q.z) + " " + F(q.w);
		}
		static void SetPose(Transform t, string[] w, int at) {
			t.position = new Vector3(F(w[at]), F(w[at + 1]), F(w[at + 2]));
			t.rotation = new Quaternion(F(w[at + 3]), F(w[at + 4]), F(w[at + 5]), F(w[at + 6]));
		}

		static void SendToServer(string line) { if (server != null && state == NetworkPeerType.Client) { server.Send(line); } }
		static void SendToClients(string line, int except) {
			foreach (Connection c in clients) { if (c.welcomed && c.player != except) { c.Send(line); } }
		}
		/// <summary>From the server to the clients it concerns, or from a client to the server to relay.</summary>
		static void Send(string line, int except) {
			if (isServer) { SendToClients(line, except); } else { SendToServer(line); }
		}

		static NetworkView FindView(int id) {
			foreach (NetworkView v in Object.FindObjectsOfType(typeof(NetworkView))) {
				if (v.viewID.id == id) { return v; }
			}
			return null;
		}

		/// <summary>Calls the [RPC] method of that name on the view's object's scripts; an IEnumerator starts as a coroutine.</summary>
		internal static void Invoke(NetworkView view, string name, object[] args) {
			foreach (Component c in view.gameObject.components.ToArray()) {
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb == null || mb.destroyed) { continue; }
				MethodInfo m = null;
				for (Type t = mb.GetType(); m == null && t != typeof(MonoBehaviour); t = t.BaseType) {
					m = Array.Find(t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly),
						x => x.Name == name && x.GetParameters().Length == args.Length && x.IsDefined(typeof(RPC), true));
				}
				if (m == null) { continue; }
				object result;
				try {
					result = m.Invoke(mb, args);
				} catch (TargetInvocationException e) {
					Debug.LogException(e.InnerException);
					continue;
				}
				if (result is System.Collections.IEnumerator) { mb.StartCoroutine((System.Collections.IEnumerator)result); }
			}
		}

		internal static void SendRpc(NetworkView view, string target, bool buffered, string name, object[] args) {
			if (state != NetworkPeerType.Server && state != NetworkPeerType.Client) { return; }
			StringBuilder line = new StringBuilder("RPC " + me + " " + target + " " + (buffered ? 1 : 0) + " " + view.group + " " + view.viewID.id + " " + name);
			foreach (object a in args) { line.Append(" " + Arg(a)); }
			if (!isServer) { SendToServer(line.ToString()); return; }
			if (target.StartsWith("P")) {
				Connection c = clients.Find(x => x.player == int.Parse(target.Substring(1)));
				if (c != null) { c.Send(line.ToString()); }
				return;
			}
			SendToClients(line.ToString(), -1);
			if (buffered) { buffer.Add(new Buffered { sender = me, group = view.group, viewId = view.viewID.id, line = line.ToString() }); }
		}

		/// <summary>Made here and, buffered for later joiners, on every other peer from the prefab of the same name.</summary>
		public static Object Instantiate(Object prefab, Vector3 position, Quaternion rotation, int group) {
			Object made = Object.Instantiate(prefab, position, rotation);
			GameObject go = made is Component ? ((Component)made).gameObject : (GameObject)made;
			GameObject source = prefab is Component ? ((Component)prefab).gameObject : (GameObject)prefab;
			int first = me * 100000 + nextViewId;
			Allocate(go, first, me, group);
			if (isServer || isClient) {
				string line = "INST " + me + " " + Encode(source.name) + " " + first + " " + group + " " + Pose(go.transform);
				Send(line, -1);
				if (isServer) { buffer.Add(new Buffered { sender = me, group = group, viewId = first, line = line }); }
			}
			return made;
		}
		static void Allocate(GameObject go, int first, int owner, int group) {
			int id = first;
			foreach (NetworkView v in go.GetComponentsInChildren<NetworkView>()) {
				v.allocated = new NetworkViewID { id = id++, ownerPlayer = new NetworkPlayer(owner) };
				v.group = group;
				v.sentPosition = v.transform.position;
				v.sentRotation = v.transform.rotation;
			}
			if (owner == me) { nextViewId = Math.Max(nextViewId, id - me * 100000); }
		}

		/// <summary>Destroys the object everywhere.</summary>
		public static void Destroy(GameObject gameObject) {
			NetworkView view = gameObject.GetComponent<NetworkView>();
			Object.Destroy(gameObject);
			if (view == null || view.allocated.id == 0) { return; }
			Send("DESTROY " + view.allocated.id, -1);
			// Buffered INST and RPC lines of that view are dropped here too; Unity's
			// Network.Destroy leaves its buffered RPCs for RemoveRPCs to clear.
			buffer.RemoveAll(b => b.viewId == view.allocated.id);
		}

		/// <summary>Destroys that player's objects here, and from the server everywhere.</summary>
		public static void DestroyPlayerObjects(NetworkPlayer playerID) {
			foreach (NetworkView v in Object.FindObjectsOfType(typeof(NetworkView))) {
				if (v.allocated.id != 0 && v.allocated.ownerPlayer == playerID && v.gameObject.GetComponent<NetworkView>() == v) {
					if (isServer) { Destroy(v.gameObject); } else { Object.Destroy(v.gameObject); }
				}
			}
		}

		public static void RemoveRPCs(NetworkPlayer playerID) { buffer.RemoveAll(b => b.sender == playerID.index); }
		public static void RemoveRPCsInGroup(int group) { buffer.RemoveAll(b => b.group == group); }

		// ---- the frame loop's part

		/// <summary>Accepts, reads and handles what came in, then sends the moves of this peer's observed transforms.</summary>
		internal static void Poll() {
			foreach (string e in localEvents.ToArray()) { Scene.Broadcast(e, null); }
			localEvents.Clear();
			TcpClient socket;
			while (accepted.TryDequeue(out socket)) {
				if (isServer) { clients.Add(new Connection(socket)); } else { socket.Close(); }
			}
			if (server != null) { Drain(server); }
			foreach (Connection c in clients.ToArray()) { Drain(c); }
			SendMoves();
			MasterServer.Poll();
		}

		static void Drain(Connection c) {
			string line;
			while (isMessageQueueRunning && !Scene.Loading && c.lines.TryDequeue(out line)) {
				try {
					Handle(c, line);
				} catch (Exception e) {
					Debug.LogException(e);
				}
				if (c.closed && c.lines.IsEmpty) { break; }
			}
			if (c.closed && c.lines.IsEmpty) {
				if (c == server) {
					server = null;
					bool was = state == NetworkPeerType.Client;
					state = NetworkPeerType.Disconnected;
					me = 0;
					if (was) { Scene.Broadcast("OnDisconnectedFromServer", null); }
				} else if (clients.Contains(c)) {
					Dropped(c);
				}
			}
		}

		static void Handle(Connection c, string line) {
			string[] w = line.Split(' ');
			switch (w[0]) {
				case "HELLO":
					if (Decode(w[1]) != incomingPassword) { Refuse(c, NetworkConnectionError.InvalidPassword); return; }
					if (connections.Length >= maxConnections) { Refuse(c, NetworkConnectionError.TooManyConnectedPlayers); return; }
					c.player = nextPlayer++;
					c.welcomed = true;
					c.Send("WELCOME " + c.player);
					foreach (Buffered b in buffer) { c.Send(b.line); }
					Scene.Broadcast("OnPlayerConnected", new NetworkPlayer(c.player));
					break;
				case "WELCOME":
					me = int.Parse(w[1]);
					state = NetworkPeerType.Client;
					Scene.Broadcast("OnConnectedToServer", null);
					break;
				case "REFUSE":
					// A refused password or full server is only logged here and no event is sent;
					// Unity reports it to the client through OnFailedToConnect.
					Debug.Log("Failed to connect: " + w[1]);
					c.Close();
					break;
				case "BYE":
					c.Close();
					break;
				case "RPC": HandleRpc(c, line, w); break;
				case "INST": {
					GameObject prefab = Scene.FindPrefab(Decode(w[2]));
					if (prefab == null) { Debug.Log("Network.Instantiate: no prefab named " + Decode(w[2])); return; }
					GameObject go = (GameObject)Object.Instantiate(prefab);
					SetPose(go.transform, w, 5);
					Allocate(go, int.Parse(w[3]), int.Parse(w[1]), int.Parse(w[4]));
					if (isServer) {
						SendToClients(line, c.player);
						buffer.Add(new Buffered { sender = c.player, group = int.Parse(w[4]), viewId = int.Parse(w[3]), line = line });
					}
					break;
				}
				case "DESTROY": {
					int id = int.Parse(w[1]);
					NetworkView v = FindView(id);
					if (v != null) { Object.Destroy(v.gameObject); }
					if (isServer) {
						SendToClients(line, c.player);
						buffer.RemoveAll(b => b.viewId == id);
					}
					break;
				}
				case "STATE": {
					NetworkView v = FindView(int.Parse(w[1]));
					if (v != null && v.observed is Transform) {
						SetPose((Transform)v.observed, w, 2);
						v.sentPosition = v.observed.transform.position;
						v.sentRotation = v.observed.transform.rotation;
					}
					if (isServer) { SendToClients(line, c.player); }
					break;
				}
			}
		}

		static void Refuse(Connection c, NetworkConnectionError why) {
			c.Send("REFUSE " + why);
			c.Close();
			clients.Remove(c);
		}

		/// <summary>RPC SENDER TARGET BUFFERED GROUP VIEW NAME ARGS: the server runs what is for it and relays the rest.</summary>
		static void HandleRpc(Connection c, string line, string[] w) {
			string target = w[2];
			bool here = !isServer || target == "S" || target == "O" || target == "P0";
			if (isServer && target == "O") {
				SendToClients(line, c.player);
				if (w[3] == "1") { buffer.Add(new Buffered { sender = c.player, group = int.Parse(w[4]), viewId = int.Parse(w[5]), line = line }); }
			} else if (isServer && target.StartsWith("P") && target != "P0") {
				Connection to = clients.Find(x => x.player == int.Parse(target.Substring(1)));
				if (to != null) { to.Send(line); }
			}
			if (!here) { return; }
			NetworkView view = FindView(int.Parse(w[5]));
			if (view == null) {
				Debug.Log("View ID " + w[5] + " not found during RPC " + w[6]);
				return;
			}
			object[] args = new object[w.Length - 7];
			for (int i = 0; i < args.Length; i++) { args[i] = Arg(w[7 + i]); }
			Invoke(view, w[6], args);
		}

		/// <summary>A view whose observed is a Transform sends its owner's position and rotation when they change.</summary>
		static void SendMoves() {
			// Only observed Transforms are synchronised here, sent in every frame they change with
			// no sendRate limit; Unity also serializes observed scripts through
			// OnSerializeNetworkView and sends at Network.sendRate.
			if (!isServer && !isClient) { return; }
			foreach (NetworkView v in Object.FindObjectsOfType(typeof(NetworkView))) {
				Transform t = v.observed as Transform;
				if (t == null || v.allocated.id == 0 || !v.allocated.isMine) { continue; }
				if (t.position == v.sentPosition && t.rotation == v.sentRotation) { continue; }
				v.sentPosition = t.position;
				v.sentRotation = t.rotation;
				Send("STATE " + v.allocated.id + " " + Pose(t), -1);
			}
		}
	}

	/// <summary>A registry that every copy on this machine reads: a file a host in a folder under the temp folder.</summary>
	public static class MasterServer {
		static string Folder { get { return Path.Combine(Path.GetTempPath(), "master-server"); } }
		static string registered;
		static bool requested;
		static string requestedType;
		static List<HostData> hosts = new List<HostData>();

		public static void RegisterHost(string gameTypeName, string gameName, string comment) {
			if (!Network.isServer) { Scene.Broadcast("OnMasterServerEvent", MasterServerEvent.RegistrationFailedNoServer); return; }
			Directory.CreateDirectory(Folder);
			registered = Path.Combine(Folder, Network.listenPort + ".host");
			// The comment is not stored and no RegistrationSucceeded event follows; Unity's host
			// entries carry the comment, and a successful registration is reported through
			// OnMasterServerEvent.
			File.WriteAllLines(registered, new string[] { gameTypeName, gameName, "127.0.0.1", Network.listenPort.ToString(), (Network.incomingPassword != "").ToString(), Process.GetCurrentProcess().Id.ToString() });
		}
		public static void UnregisterHost() {
			if (registered != null && File.Exists(registered)) { File.Delete(registered); }
			registered = null;
		}
		/// <summary>Answered in a later frame with OnMasterServerEvent(HostListReceived) to every object.</summary>
		public static void RequestHostList(string gameTypeName) {
			requested = true;
			requestedType = gameTypeName;
		}
		public static HostData[] PollHostList() { return hosts.ToArray(); }
		public static void ClearHostList() { hosts.Clear(); }

		internal static void Poll() {
			if (!requested) { return; }
			requested = false;
			hosts.Clear();
			if (Directory.Exists(Folder)) {
				foreach (string file in Directory.GetFiles(Folder, "*.host")) {
					string[] f;
					try { f = File.ReadAllLines(file); } catch (IOException) { continue; }
					if (f.Length < 6 || f[0] != requestedType || !Alive(int.Parse(f[5]))) { continue; }
					hosts.Add(new HostData { gameName = f[1], ip = new string[] { f[2] }, port = int.Parse(f[3]), passwordProtected = bool.Parse(f[4]) });
				}
			}
			Scene.Broadcast("OnMasterServerEvent", MasterServerEvent.HostListReceived);
		}
		static bool Alive(int pid) {
			try { return !Process.GetProcessById(pid).HasExited; } catch (ArgumentException) { return false; }
		}
	}
}
