/*
 * Keeps a list of hosts from the master server that is refreshed every refreshTime seconds. The
 * timer starts at zero, so the first Update requests a list at once. Replies arrive through
 * OnMasterServerEvent, and GetServerDataWithIP searches them.
 */
using UnityEngine;
using System.Collections.Generic;

public class ServerList : MonoBehaviour {
	
	private float timeTillRefresh = 0.0f;
	
	public List<HostData> hostData = new List<HostData>();
	
	public float refreshTime = 10.0f;
	
	private void Update() {
		timeTillRefresh -= Time.deltaTime;
		
		if (timeTillRefresh <= 0.0f) {
			Refresh();
		}
	}
	
	private void OnMasterServerEvent (MasterServerEvent msEvent) {
		if (msEvent == MasterServerEvent.HostListReceived) {
			hostData.Clear();
			hostData.AddRange(MasterServer.PollHostList());
			Debug.Log("Tracking " + hostData.Count + " servers");
		}
	}
	
	public void Refresh() {
        MasterServer.ClearHostList();
		MasterServer.RequestHostList("TowerMaster");
		timeTillRefresh = refreshTime;
	}
	
	public HostData GetServerDataWithIP(string serverIP) {
		foreach (HostData server in hostData) {
			// Only the first address of each host is compared; null is returned when nothing
			// matches.
			if (server.ip[0] == serverIP) {
				return server;
			}
		}
		
		return null;
	}
}
