/*
 * Relays match messages between clients and the host over one NetworkView. Each CTS_ method sends
 * an RPC to Network.connections[0], the host as seen from a client. Each STC_ method sends to one
 * target, to the other peers, or to all peers including the sender. The private RPC targets hand
 * the call to the Server, the Client or the MultiplayerLevel found by object name. When that level
 * object is missing, the host goes back to the lobby and a client disconnects.
 */
using UnityEngine;

public class NetworkHandler : MonoBehaviour {

	/// <summary>
	/// Caps incoming connections at three, so a match has at most four players including the host.
	/// </summary>
	private const int MaxConnections = 3;

	public Client clientObject;
	public Server serverObject;

	// Use this for initialization
	void Start () {
		// Kept across scene loads so switching from lobby to match does not drop these RPC
		// endpoints.
		DontDestroyOnLoad(this);
		
		Network.maxConnections = MaxConnections;
	}

	// FROM CLIENT TO SERVER CALLS

	public void CTS_SetPlayerName(string playerName) {
		// Sends the caller's own NetworkPlayer along so the receiver knows whose name this is.
		networkView.RPC ("SetPlayerName", Network.connections[0], Network.player, playerName);
	}

	[RPC]
	private void SetPlayerName(NetworkPlayer player, string playerName) {
		serverObject.SetPlayerName(player, playerName);
	}

	public void CTS_SetLevelData(string levelData) {
		networkView.RPC ("SetLevelData", Network.connections[0], Network.player, levelData);
	}

	[RPC]
	private void SetLevelData(NetworkPlayer player, string levelData) {
		serverObject.SetPlayerLevelData(player, levelData);
	}

	public void CTS_OnLevelFinished() {
		networkView.RPC ("OnLevelFinished", Network.connections[0], Network.player);
	}

	[RPC]
	private void OnLevelFinished(NetworkPlayer finishedPlayer) {
		serverObject.OnPlayerFinished(finishedPlayer);
	}

	public void CTS_OnFinishedLoading() {
		networkView.RPC ("OnFinishedLoading", Network.connections[0], Network.player);
	}

	[RPC]
	private void OnFinishedLoading(NetworkPlayer finishedPlayer) {
		// Found by name because the level component lives in the match scene while this object
		// persists. Without it the match cannot continue.
		GameObject multiplayerLevelGameObject = GameObject.Find("MultiplayerLevel");
		if(multiplayerLevelGameObject == null) {
			if(serverObject.IsConnected) {
				serverObject.ReturnToLobby();
			}
			if(clientObject.IsConnected) {
				clientObject.Disconnect();
			}
			return;
		}

		MultiplayerLevel multiplayerLevel = multiplayerLevelGameObject.GetComponent<MultiplayerLevel>();
		multiplayerLevel.PlayerFinishedLoading(finishedPlayer);
	}






	// FROM SERVER TO CLIENT CALLS

	public void STC_SetPlayerData(NetworkPlayer target, NetworkPlayer networkPlayer, string playerName, string levelData, int playerIndex) {
		networkView.RPC ("SetPlayerData", target, networkPlayer, playerName, levelData, playerIndex);
	}

	/// <summary>
	/// Unlike the overload above, sends to every peer except the sender.
	/// </summary>
	public void STC_SetPlayerData(NetworkPlayer networkPlayer, string playerName, string levelData, int playerIndex) {
		networkView.RPC ("SetPlayerData", RPCMode.Others, networkPlayer, playerName, levelData, playerIndex);
	}

	[RPC]
	private void SetPlayerData(NetworkPlayer networkPlayer, string playerName, string levelData, int playerIndex) {
		clientObject.SetPlayerData(networkPlayer, playerName, levelData, playerIndex);
	}

	public void STC_PlayerDisconnected(NetworkPlayer disconnectedPlayer) {
		networkView.RPC ("PlayerDisconnected", RPCMode.Others, disconnectedPlayer);
	}

	[RPC]
	private void PlayerDisconnected(NetworkPlayer disconnectedPlayer) {
		clientObject.PlayerDisconnected(disconnectedPlayer);
	}

	public void STC_StartGame() {
		// RPCMode.All runs StartGame on the host too, so every peer loads the match scene.
		networkView.RPC ("StartGame", RPCMode.All);
	}

	[RPC]
	private void StartGame() {
		Application.LoadLevel("NewMultiplayerLevel");
	}

	public void STC_ReturnToLobby() {
		networkView.RPC ("ReturnToLobby", RPCMode.All);
	}

	[RPC]
	private void ReturnToLobby() {
		// Ignored when already in the lobby. Otherwise every player's level data is cleared, so
		// none carries over into the lobby.
		if(Application.loadedLevelName != "NewLobby") {
			if(serverObject.IsConnected) {
				foreach(PlayerData data in serverObject.playerData.Values) {
					data.levelData = string.Empty;
				}
			}
			if(clientObject.IsConnected) {
				foreach(PlayerData data in clientObject.playerData.Values) {
					data.levelData = string.Empty;
				}
			}

			Application.LoadLevel("NewLobby");
		}
	}

	public void STC_LoadLevelWithIndex(int index) {
		// Sent to all peers including the host, which reloads through the same path as the
		// clients.
		networkView.RPC("LoadLevelWithIndex", RPCMode.All, index);
	}

	[RPC]
	private void LoadLevelWithIndex(int levelIndex) {
		GameObject multiplayerLevelGameObject = GameObject.Find("MultiplayerLevel");
		if(multiplayerLevelGameObject == null) {
			if(serverObject.IsConnected) {
				serverObject.ReturnToLobby();
			}
			if(clientObject.IsConnected) {
				clientObject.Disconnect();
			}
			return;
		}

		MultiplayerLevel multiplayerLevel = multiplayerLevelGameObject.GetComponent<MultiplayerLevel>();
		multiplayerLevel.LoadLevelWithIndex(levelIndex);
	}

	public void STC_BroadcastScore(NetworkPlayer fastestPlayer, NetworkPlayer mostDeathsPlayer, NetworkPlayer mostKillsPlayer) {
		// The target name must match the private ReceiveScore RPC below, which forwards to
		// MultiplayerLevel.ReceiveScores.
		networkView.RPC("ReceiveScore", RPCMode.All, fastestPlayer, mostDeathsPlayer, mostKillsPlayer);
	}

	[RPC]
	private void ReceiveScore(NetworkPlayer fastestPlayer, NetworkPlayer mostDeathsPlayer, NetworkPlayer mostKillsPlayer) {
		GameObject multiplayerLevelGameObject = GameObject.Find("MultiplayerLevel");
		if(multiplayerLevelGameObject == null) {
			if(serverObject.IsConnected) {
				serverObject.ReturnToLobby();
			}
			if(clientObject.IsConnected) {
				clientObject.Disconnect();
			}
			return;
		}
		
		MultiplayerLevel multiplayerLevel = multiplayerLevelGameObject.GetComponent<MultiplayerLevel>();
		multiplayerLevel.ReceiveScores(fastestPlayer, mostDeathsPlayer, mostKillsPlayer);
	}
}
