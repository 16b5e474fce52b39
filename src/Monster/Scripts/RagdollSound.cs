/*
 * Adds an AudioSource if missing, plays hit and death sounds on start, and a hit sound on every
 * collision.
 */
using UnityEngine;

public class RagdollSound : MonoBehaviour
{
	void Start ()
	{
		if(null == audio)
			gameObject.AddComponent<AudioSource>();
		audio.PlayOneShot(SoundServer.FindInCurrentScene.HitSounds.TakeByRandom());
		audio.PlayOneShot(SoundServer.FindInCurrentScene.DeathSounds.TakeByRandom());
	}
	void OnCollisionEnter(Collision collision)
	{
		audio.PlayOneShot(SoundServer.FindInCurrentScene.HitSounds.TakeByRandom());
	}
	
}
