/*
 * Holds clip lists; each FindInCurrentScene access searches the scene for the object named
 * GameServer.
 */
using UnityEngine;

public class SoundServer : MonoBehaviour {
	public AudioClip[] DeathSounds,HitSounds,EatSounds,RoarSounds;
	public static SoundServer FindInCurrentScene {
		get {
			return GameObject.Find("GameServer").GetComponent<SoundServer>();
		}
	}
}
