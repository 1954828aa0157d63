using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Hosts a legacy-networking game, lists it on the master server and keeps per-player name, map
/// choice and join order keyed by NetworkPlayer.
/// </summary>
public class Server : MonoBehaviour {

	public NetworkHandler networkHandler = null;

	/// <summary>
	/// Only ever increments, so indices stay unique and reflect join order even after players
	/// leave; the host always gets 0.
	/// </summary>
	private int allocatedIndex = 0;
	public string requiredPassword = string.Empty;
	public int listenPort = 25000;
	
	public bool useNAT = true;
	
	public Dictionary<NetworkPlayer, PlayerData> playerData = new Dictionary<NetworkPlayer, PlayerData>();
	
	private void Start() {
		// Kept across scene loads so the connection and player table survive moving from lobby to
		// level.
		DontDestroyOnLoad(this);
	}
	
	// The connection is ended when this object is destroyed.
	private void OnDestroy() {
		EndConnection();
	}

	/// <summary>
	/// The host is added to playerData and the game is registered even when InitializeServer fails;
	/// only the return value reports the failure.
	/// </summary>
	public bool StartServer(string serverName) {
		// Check if the device has a public IP address, if this isn't true then NAT
		// will be used. Otherwise if this is set to false then it isn't necessary.
		useNAT = !Network.HavePublicAddress();
		
		// Specify a required password to connect to this server (optional)
		Network.incomingPassword = requiredPassword;
		
		// Start the server with the specific properties
		// (the connection limit that NetworkHandler set, listen on the specific port, and use NAT)
		NetworkConnectionError result = Network.InitializeServer(Network.maxConnections, listenPort, useNAT);
		Debug.Log("Server connection response: " + result);
		
		// Register the game on the master server.
		MasterServer.RegisterHost("TowerMaster", serverName, "TowerMaster");
		
		// Add this player to the list so it gets a name.
		PlayerData player = new PlayerData();
		player.networkPlayer = Network.player;
		player.playerName = "Player 0";
		player.levelData = string.Empty;
		player.playerIndex = allocatedIndex++;
		
		playerData[Network.player] = player;
		
		if (result == NetworkConnectionError.NoError) {
			return true;
		}
		
		return false;
	}

	public void StopServer() {
		EndConnection();
	}
	
	private void EndConnection() {
		Debug.Log("Unregistering server");
		Network.Disconnect();
		MasterServer.UnregisterHost();
		playerData.Clear();
	}
	
	public bool IsConnected {
		get {
			return Network.isServer;
		}
	}
	
	/// <summary>
	/// True on an empty table; a player counts as not ready only while levelData is exactly empty.
	/// </summary>
	public bool AllPlayersSelectedMap {
		get {
			foreach (KeyValuePair<NetworkPlayer, PlayerData> data in playerData) {
				if (data.Value.levelData == string.Empty) {
					return false;
				}
			}
			
			return true;
		}
	}
	
	void OnPlayerConnected(NetworkPlayer connectedPlayer) {
		Debug.Log("Client connected, nr connections: " + Network.connections.Length);
		
		// Add this player to the list so it gets a name.
		PlayerData player = new PlayerData();
		player.networkPlayer = connectedPlayer;
		// Read after the new connection is counted, so the first client is "Player 1"; after
		// disconnects this name can repeat an existing one.
		player.playerName = "Player " + Network.connections.Length;
		player.levelData = string.Empty;
		player.playerIndex = allocatedIndex++;
		
		playerData[connectedPlayer] = player;
		
		UpdateClients();
	}
	
	void OnPlayerDisconnected(NetworkPlayer disconnectedPlayer) {
		// Removed before UpdateClients so the leaver's entry is not re-sent to the remaining
		// clients.
		playerData.Remove(disconnectedPlayer);
		
		Network.RemoveRPCs(disconnectedPlayer);
		Network.DestroyPlayerObjects(disconnectedPlayer);	
		networkHandler.STC_PlayerDisconnected(disconnectedPlayer);
		
		UpdateClients();
		
		Debug.Log("Player disconnected, nr connections: " + Network.connections.Length + ", data " + playerData.Count);
	}
	
	public void SetPlayerName(NetworkPlayer player, string playerName) {
		// Throws KeyNotFoundException if the player is not in playerData, for example after
		// disconnecting.
		playerData[player].playerName = playerName;
		UpdateClients();
	}
	
	public void SetPlayerLevelData(NetworkPlayer player, string levelData) {
		playerData[player].levelData = levelData;
		UpdateClients();
	}
	
	public void OnPlayerFinished(NetworkPlayer finishedPlayer) {
	}

	public void UpdateClient(NetworkPlayer target) {
		// Sends every entry, including the target's own, one call per player.
		foreach (KeyValuePair<NetworkPlayer, PlayerData> data in playerData) {
			UpdateClientWithPlayerData(target, data.Value);
		}
	}
	
	public void UpdateClientWithPlayerData(NetworkPlayer target, PlayerData playerData) {
		networkHandler.STC_SetPlayerData(target, playerData.networkPlayer, playerData.playerName, playerData.levelData, playerData.playerIndex);
	}
	
	public void UpdateClients() {
		foreach (KeyValuePair<NetworkPlayer, PlayerData> data in playerData) {
			UpdateClientsWithPlayerData(data.Value);
		}
	}
	
	public void UpdateClientsWithPlayerData(PlayerData playerData) {
		networkHandler.STC_SetPlayerData(playerData.networkPlayer, playerData.playerName, playerData.levelData, playerData.playerIndex);	
	}
	
	public void StartGame() {
		networkHandler.STC_StartGame();
	}
	
	public void LoadLevelWithIndex(int index) {
		networkHandler.STC_LoadLevelWithIndex(index);
	}
	
	public void ReturnToLobby() {
		networkHandler.STC_ReturnToLobby();
	}
}
