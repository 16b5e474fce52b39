using UnityEngine;

public class ScaleDown : MonoBehaviour {
	Vector3 desiredScale;
	public float Speed = 6.0f;
	// Use this for initialization
	void Start () {
		desiredScale = new Vector3(0,0,0);
	}
	
	// Update is called once per frame
	void Update () 
	{
		// Shrinks toward zero. Only the component is removed once the scale matches within Vector3
		// equality tolerance.
		transform.localScale = Vector3.Slerp(transform.localScale, desiredScale, Time.deltaTime * Speed);
		if(transform.localScale == desiredScale){
			Destroy(this);
			return;
		}
	}
}
