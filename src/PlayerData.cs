/*
 * Holds one player's network identity, name, level string and playerIndex, and orders players by
 * ascending playerIndex, which sets the order in which floors are played.
 */
using System;
using UnityEngine;

[Serializable]
public class PlayerData : IComparable {

	public NetworkPlayer networkPlayer;
	public string playerName;
	public string levelData;
	public int playerIndex;

	#region IComparable implementation

	public int CompareTo(object obj) {
		if(obj.GetType() != typeof(PlayerData)) {
			return 0;
		}

		PlayerData otherData = (PlayerData) obj;
		if(this.playerIndex > otherData.playerIndex) {
			return 1;
		} else if(this.playerIndex < otherData.playerIndex) {
			return -1;
		} else {
			return 0;
		}
	}

	#endregion

	
}
