/*
 * Holds a lazily created singleton with three audio sources: the first for music, the second for
 * one-shot effects, and the third for the magnet or looped effect. Every static entry point first
 * calls init, which builds an object with three sources and this component if no instance exists.
 * Awake then claims the instance and keeps it across scene loads. Playback follows the music and
 * effect switches in StateManager.
 */
using UnityEngine;

public class SoundManager : MonoBehaviour {

	public static SoundManager instance = null;	
	public AudioSource AudioSourceMusic;
	public AudioSource AudioSourceFX;
	public AudioSource AudioSourceMagnet;

	public SoundManager(){}
	
	void Awake()
	{
		// Any later copy destroys its whole object, so the first instance stays in use.
		if (instance != null) {
			Destroy (gameObject);
			return;
		}
		DontDestroyOnLoad (gameObject);
		instance = this;

		AudioSource[] sources = GetComponents<AudioSource> ();

		// Relies on component order: this object needs at least three AudioSources, and they are
		// matched to roles by index.
		AudioSourceMusic = sources [0];
		AudioSourceFX = sources [1];
		AudioSourceMagnet = sources [2];
		
		AudioSourceMusic.volume = 0.5f;
		AudioSourceFX.volume = 0.8f;
		AudioSourceMagnet.volume = 0.75f;


		Debug.Log("SoundManager awake done");
	}

	private static void init(){
		if (instance == null) {
			// AddComponent runs Awake immediately, so instance is already set when init returns
			// and callers can use it at once.
			GameObject obj = new GameObject(); 
			obj.AddComponent<AudioSource>();
			obj.AddComponent<AudioSource>();
			obj.AddComponent<AudioSource>();
			obj.AddComponent<SoundManager>();

		}
	}

	public static void PauseMusic(){
		init ();
		if (instance.AudioSourceMusic.isPlaying)
			instance.AudioSourceMusic.Pause ();
	}

	public static void ResumeMusic(){
		init ();
		if (StateManager.Instance.musicOn)
			instance.AudioSourceMusic.Play(); 
	}
	
	public static void PlayMusic(AudioClip music){
		init ();
		if (instance.AudioSourceMusic.isPlaying ) {
			if( !StateManager.Instance.musicOn ) {
				instance.AudioSourceMusic.Stop();
			}
			else if( instance.AudioSourceMusic.clip == null || ( music != null && music.name != instance.AudioSourceMusic.clip.name ) ) {
				instance.AudioSourceMusic.Stop();
				instance.AudioSourceMusic.clip = music;
				instance.AudioSourceMusic.loop = true;
				instance.AudioSourceMusic.Play();
			}
		}
		else if( StateManager.Instance.musicOn )
		{
			instance.AudioSourceMusic.clip = music;
			instance.AudioSourceMusic.loop = true;
			instance.AudioSourceMusic.Play();
		}
	}

	public static void PlaySoundFX(AudioClip fx , float volume = 1f){
		init ();
		// A playing effect source is stopped before the new effect starts, and with effects off it
		// is left silent.
		if (instance.AudioSourceFX.isPlaying)
			instance.AudioSourceFX.Stop();
		if (StateManager.Instance.effectOn) {
			instance.AudioSourceFX.volume = volume;
			instance.AudioSourceFX.PlayOneShot(fx);
		}
	}

	public static void PlaySoundFXAsLoop(AudioClip fx , float volume = 1f){
		init ();
		if (instance.AudioSourceMagnet.isPlaying)
			instance.AudioSourceMagnet.Stop();
		if (StateManager.Instance.effectOn) {
			instance.AudioSourceMagnet.clip = fx;
			instance.AudioSourceMagnet.loop = true;
			instance.AudioSourceMagnet.volume = volume;
			instance.AudioSourceMagnet.Play();
		}
	}

	public static void StopSoundFXAsLoop()
	{
		init ();
		if (instance.AudioSourceMagnet.isPlaying)
			instance.AudioSourceMagnet.Stop ();
	}

	public static void PlayMagnet(AudioClip fx, float volume = 1f){
		init ();
		if (instance.AudioSourceMagnet.isPlaying)
			instance.AudioSourceMagnet.Stop();
		if (StateManager.Instance.effectOn) {
			instance.AudioSourceMagnet.volume = volume;
			instance.AudioSourceMagnet.PlayOneShot(fx);
		}
	}

	public static void PlayMagnetIfNotPlaying(AudioClip magnet){
		init ();
		if (StateManager.Instance.effectOn) {
			if( !instance.AudioSourceMagnet.isPlaying ) {
				instance.AudioSourceMagnet.clip = magnet;
				instance.AudioSourceMagnet.Play();
			}
		}		
	}

	public static void StopMagnetNow( AudioClip magnet ) {
		init ();
		if (StateManager.Instance.effectOn) {
				if( instance.AudioSourceMagnet.isPlaying )
				instance.AudioSourceMagnet.Stop();
		}		
	}
	
}
