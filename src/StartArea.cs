/*
 * Network-spawns spawnLocation at this area's pose once the level loads.
 */
using UnityEngine;

public class StartArea : LevelObject {
	
	public Transform spawnLocation;
	
	void OnNetworkLoadedLevel() {
		Network.Instantiate(spawnLocation, this.transform.position, this.transform.rotation, 0);
	}
}
