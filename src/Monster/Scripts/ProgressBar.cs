using UnityEngine;

public class ProgressBar : MonoBehaviour {
	public Transform progressBarPlane;
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
		// Billboard: copies the camera rotation, then tilts −90° on X so the plane's face points
		// at the camera.
		progressBarPlane.rotation = Camera.main.transform.rotation;
		progressBarPlane.Rotate(-90,0,0);
	}
}
