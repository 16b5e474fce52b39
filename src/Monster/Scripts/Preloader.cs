using UnityEngine;
using System.Collections;

public class Preloader : MonoBehaviour
{
	private bool ready;
	public Transform Loader;
	void Start()
	{
		if(Application.isEditor)
			Destroy(gameObject);
		if(MainData.Instance.SaveFile.Locale == Locale.NotSet)
			LoaderScript.Load("LanguageSelection");
		else 
			LoaderScript.Load("MainMenu");
	}
	IEnumerator Update ()
	{
		if(ready || !MainData.Instance.IsInitiated)
			yield return new WaitForSeconds(1);
		
		if(MainData.Instance.IsInitiated)
		{
			ready = true;
			if(MainData.Instance.SaveFile.Locale == Locale.NotSet)
				LoaderScript.Load("LanguageSelection");
			else 
				LoaderScript.Load("MainMenu");
			Destroy(gameObject);
		}
	}
}
