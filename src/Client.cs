/*
 * Handles the client side of Unity's legacy networking. It connects with an address and port
 * remembered in PlayerPrefs and keeps per-player records keyed by NetworkPlayer. Requests to the
 * server are passed to networkHandler's CTS_ methods. On connecting, it sends the name read from
 * the scene's "Lobby" object. On losing the connection outside the lobby, it destroys the handler,
 * its server object and itself, then loads the lobby scene.
 */
using System.Collections.Generic;
using UnityEngine;

public class Client: MonoBehaviour {
  public NetworkHandler networkHandler;
  
  public string remoteIP = "127.0.0.1";
  public int remotePort = 25000;
  public string remotePassword = string.Empty;
  public Dictionary<NetworkPlayer, PlayerData> playerData = new Dictionary<NetworkPlayer, PlayerData>();
  
  void Start() {
    DontDestroyOnLoad(this);
    
    remoteIP = PlayerPrefs.GetString("remoteIP", "127.0.0.1");
    remotePort = PlayerPrefs.GetInt("remotePort", 25000);
  }
  
  public void ConnectToServer() {
    // The address and port are saved after the attempt, even when Network.Connect reports an
    // error.
    ConnectToServer(remoteIP, remotePort, remotePassword);
    PlayerPrefs.SetString("remoteIP", remoteIP);
    PlayerPrefs.SetInt("remotePort", remotePort);
    PlayerPrefs.Save();
  }
  
  public void ConnectToServer(string ipAddress, int port, string password = "") {
    remoteIP = ipAddress;
    remotePort = port;
    remotePassword = password;
    
    // The returned value only covers starting the attempt; a successful connection is reported
    // later through OnConnectedToServer.
    NetworkConnectionError error = Network.Connect(ipAddress, port, password);
    Debug.Log("Client connection response: "+error);
  }
  
  public void Disconnect() {
    Network.CloseConnection(Network.player, true);
    Network.Disconnect();
    playerData.Clear();
  }
  
  public bool IsConnected {
    get { return Network.isClient; }
  }
  
  void OnConnectedToServer() {
    GameObject lobby = GameObject.Find("Lobby");

    if (lobby != null) {
      Lobby lobbyScript = lobby.GetComponent<Lobby>();
      
      SetPlayerName(lobbyScript.playerName);
    }
  }

  void OnDisconnectedFromServer() {
    if (Application.loadedLevelName != "NewLobby") {
      // networkHandler and its serverObject must still exist here, since both are destroyed
      // through this reference.
      Destroy(networkHandler.serverObject.gameObject);
      Destroy(networkHandler.gameObject);
      Destroy(gameObject);
      
      Application.LoadLevel("NewLobby");
    }
  }
  
  public void SetPlayerData(NetworkPlayer networkPlayer, string playerName, string levelData, int playerIndex) {
    var playerData = new PlayerData();
    playerData.networkPlayer = networkPlayer;
    playerData.playerName = playerName;
    playerData.levelData = levelData;
    playerData.playerIndex = playerIndex;
    
    // The indexer replaces any earlier record for the same player instead of throwing, as Add
    // would.
    this.playerData[networkPlayer] = playerData;
  }

  public void PlayerDisconnected(NetworkPlayer disconnectedPlayer) {
    playerData.Remove(disconnectedPlayer);
    Network.RemoveRPCs(disconnectedPlayer);
    Network.DestroyPlayerObjects(disconnectedPlayer);
  }
  
  public void SetPlayerName(string playerName) {
    networkHandler.CTS_SetPlayerName(playerName);
  }
  
  public void SetLevelData(string levelData) {
    networkHandler.CTS_SetLevelData(levelData);
  }
  
  public void OnLevelFinished() {
    networkHandler.CTS_OnLevelFinished();
  }
  
  public void OnFinishedLoading() {
    networkHandler.CTS_OnFinishedLoading();
  }
}
