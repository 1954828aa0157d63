/*
 * Plain serializable record pairing a network player with a trap index and countdown.
 */
using UnityEngine;

[System.Serializable]
public class DeathNotification {
	public NetworkPlayer player;
	public int trapIndex;
	public float timeRemaining = 4.0f;
}
