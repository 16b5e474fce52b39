/*
 * Waits until MainData is initialised, then loads language selection when no locale is saved, or
 * the main menu otherwise, and destroys itself; in the editor it destroys itself at once.
 */
using UnityEngine;
using System.Collections;

public class Preloader : MonoBehaviour
{
	private bool ready;
	public Transform Loader;
	void Start()
	{
		if(Application.isEditor)
		{
			ready = true;
			Destroy(gameObject);
		}
	}
	void Update ()
	{
		if(ready || !MainData.Instance.IsInitiated)
			return;
		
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
