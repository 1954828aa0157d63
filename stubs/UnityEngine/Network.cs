// Stand-in for the Unity engine: the legacy networking's types (NetworkPlayer, NetworkView, Network,
// MasterServer).
using System;
using System.Collections.Generic;

namespace UnityEngine {
	public enum RPCMode { Server = 0, Others = 1, OthersBuffered = 5, All = 2, AllBuffered = 6 }
	public enum NetworkPeerType { Disconnected = 0, Server = 1, Client = 2, Connecting = 3 }
	public enum NetworkConnectionError { NoError = 0, RSAPublicKeyMismatch = 21, CreateSocketOrThreadFailure = -2, IncorrectParameters = -3, AlreadyConnectedToAnotherServer = -5, ConnectionFailed = 15, TooManyConnectedPlayers = 18, InvalidPassword = 23 }
	public enum MasterServerEvent { RegistrationFailedGameName = 0, RegistrationFailedGameType = 1, RegistrationFailedNoServer = 2, RegistrationSucceeded = 3, HostListReceived = 4 }

	[AttributeUsage(AttributeTargets.Method)]
	public class RPC : Attribute { }

	public struct NetworkPlayer {
		internal int index;
		internal NetworkPlayer(int index) { this.index = index; }
		public string ipAddress { get { return "127.0.0.1"; } }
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

	public class NetworkView : Behaviour {
		public Component observed;
		public NetworkViewID viewID;
		public NetworkPlayer owner { get { return viewID.owner; } }
		public void RPC(string name, RPCMode mode, params object[] args) { }
		public void RPC(string name, NetworkPlayer target, params object[] args) { }
	}

	public static class Network {
		internal static int listenPort;
		public static string incomingPassword = "";
		public static int maxConnections = 32;
		public static bool isMessageQueueRunning = true;
		public static NetworkPlayer player { get { return new NetworkPlayer(0); } }
		public static NetworkPlayer[] connections { get { return new NetworkPlayer[0]; } }
		public static NetworkPeerType peerType { get { return NetworkPeerType.Disconnected; } }
		public static bool isServer { get { return peerType == NetworkPeerType.Server; } }
		public static bool isClient { get { return peerType == NetworkPeerType.Client; } }
		public static bool HavePublicAddress() { return false; }
		public static NetworkConnectionError InitializeServer(int connections, int listenPort, bool useNat) { return NetworkConnectionError.CreateSocketOrThreadFailure; }
		public static NetworkConnectionError Connect(string ip, int remotePort) { return Connect(ip, remotePort, ""); }
		public static NetworkConnectionError Connect(string ip, int remotePort, string password) { return NetworkConnectionError.ConnectionFailed; }
		public static void Disconnect() { Disconnect(200); }
		public static void Disconnect(int timeout) { }
		public static void CloseConnection(NetworkPlayer target, bool sendDisconnectionNotification) { }
		public static Object Instantiate(Object prefab, Vector3 position, Quaternion rotation, int group) { return Object.Instantiate(prefab, position, rotation); }
		public static void Destroy(GameObject gameObject) { Object.Destroy(gameObject); }
		public static void DestroyPlayerObjects(NetworkPlayer playerID) { }
		public static void RemoveRPCs(NetworkPlayer playerID) { }
		public static void RemoveRPCsInGroup(int group) { }
		public static void SetSendingEnabled(int group, bool enabled) { }
		public static void SetLevelPrefix(int prefix) { }
	}

	public static class MasterServer {
		public static void RegisterHost(string gameTypeName, string gameName, string comment) { }
		public static void UnregisterHost() { }
		public static void RequestHostList(string gameTypeName) { }
		public static HostData[] PollHostList() { return new HostData[0]; }
		public static void ClearHostList() { }
	}
}
