using UnityEngine;

public class Muxoboyka : MonoBehaviour {
	void Start () {
		// Every animation clip on this object plays at 1.5× speed.
		foreach(AnimationState i in animation)
			i.speed = 1.5f;
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
