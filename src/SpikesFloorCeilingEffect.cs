/*
 * Plays the left and right spark particle systems together; both must be assigned.
 */
using UnityEngine;

public class SpikesFloorCeilingEffect : MonoBehaviour {
	
	public ParticleSystem sparksLeft = null;
	public ParticleSystem sparksRight = null;
	
	void StartParticleSystem() {
		sparksLeft.Play();
		sparksRight.Play();
	}
}
