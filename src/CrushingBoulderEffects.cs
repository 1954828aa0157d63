/*
 * Plays the assigned dust particle system when TriggerImpactParticles runs.
 */
using UnityEngine;

public class CrushingBoulderEffects : MonoBehaviour {
	public ParticleSystem dustParticleSystem;
	
	private void TriggerImpactParticles() {
		dustParticleSystem.Play();
	}
}
