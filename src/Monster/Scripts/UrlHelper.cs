/*
 * In the web player, opens the URL in a new window through JavaScript after escaping backslashes
 * and quotes and dropping line breaks.
 */
using UnityEngine;

public static class UrlHelper {
	public static void OpenURL(string url){
		if(Application.isWebPlayer){
			string safeUrl = url == null ? "" : url.Replace("\\", "\\\\").Replace("'", "\\'").Replace("\r", "").Replace("\n", "");
			Application.ExternalEval("window.open('" + safeUrl + "','_blank')");
		}
		else Application.OpenURL(url);
	}
}
