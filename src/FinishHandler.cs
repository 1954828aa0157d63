/*
 * Holds a finish counter, a win counter and a NetworkPlayer; Start zeroes both counters.
 */
using UnityEngine;

public class FinishHandler : MonoBehaviour {
	public int finishedPlayer;
  public int wins;
  public NetworkPlayer specPlayer;

	void Start () {
		finishedPlayer = 0;
    wins = 0;
	}
}
