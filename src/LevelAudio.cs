using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LevelAudio : MonoBehaviour {
	public List<string> scenesWithGameMusic = new List<string>();
	
	// Use this for initialization
	void Start () {
		UnityEngine.Object[] levelAudios = FindObjectsOfType( typeof( LevelAudio ) );
		// A music object kept from an earlier scene is already playing, so this copy goes; even after
		// Destroy the rest of Start still runs this frame.
		if ( levelAudios.Length > 1 ) {
			Destroy( gameObject );
		}
		
		DontDestroyOnLoad( this );
		StartCoroutine( "FadeIn" );
	}
	
	// Update is called once per frame
	void Update () {
		if ( !scenesWithGameMusic.Contains( Application.loadedLevelName ) ) {
			// Starts the fade-out once: the disabled behaviour updates no more, while its
			// FadeOut coroutine goes on until the object is destroyed.
			enabled = false;
			StartCoroutine( "FadeOut" );
		}
	}
	
	private IEnumerator FadeIn() {
		float startVolume = audio.volume;
		
		audio.volume = 0.0f;
		
		// Fades over 100 frames, so the length depends on the frame rate.
		for ( int i = 0; i < 100; ++i ) {
			audio.volume = startVolume * ( i / 100f );
			yield return 0;
		}
	}
	
	private IEnumerator FadeOut() {
		float startVolume = audio.volume;
			
		for ( int i = 0; i <= 100; ++i ) {
			audio.volume = startVolume * ( ( 100 - i ) / 100f );
			yield return 0;
		}
		
		Destroy( gameObject );
		
	}
}
