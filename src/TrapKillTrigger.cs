/*
 * Passes any Player with a CharacterController entering this trigger to the assigned trap's
 * KillPlayer, which decides whether the kill applies.
 */
using UnityEngine;

public class TrapKillTrigger : MonoBehaviour {
	public Trap trap;
	
	void OnTriggerEnter (Collider collider) {
		Player player = collider.GetComponent<Player>();
		if (player != null) {
			CharacterController characterController = player.GetComponent<CharacterController>();
			if (characterController != null) {
				trap.KillPlayer(player);
			}
		}
	}
}
