using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Adds two footstep events per run cycle in Start, once per clip. The events call PlayFootStep on this object.
/// </summary>
public class CharacterAudioController : MonoBehaviour {
    public List<AudioClip> walkSounds = new List<AudioClip>();

    public void Start() {
        // The clip is shared, so the first character to start adds the footsteps for all.
        if (System.Array.Exists(animation["Run"].clip.events, e => e.functionName == "PlayFootStep")) {
            return;
        }

        AnimationEvent footStepEvent = new AnimationEvent();
        footStepEvent.functionName = "PlayFootStep";          
        footStepEvent.time = 0.17f; 
        // AddEvent changes the shared clip, so every object using this clip gets these events.
        animation["Run"].clip.AddEvent(footStepEvent);

        AnimationEvent footStepEvent2 = new AnimationEvent();
        footStepEvent2.functionName = "PlayFootStep";          
        footStepEvent2.time = 0.53f;  
        animation["Run"].clip.AddEvent(footStepEvent2);
    }

    public void PlayFootStep() {
        // The int overload excludes the upper bound, so every index is valid. An empty list throws
        // on the indexer.
        int randomSound = Random.Range(0, walkSounds.Count);
        AudioSource.PlayClipAtPoint(walkSounds[randomSound], transform.position);
    }
}
