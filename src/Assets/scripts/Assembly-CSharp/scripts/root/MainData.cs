/*
 * Persistent singleton that owns the player's save data, external settings and the shared scene
 * loader. Start keeps the first instance across scene loads and loads the save from prefs or
 * builds a fresh one. In the web player it then asks the hosting page for settings, which arrive
 * later through SetSettings. Outside the web player it syncs the last unlocked level from the
 * server at once. Both paths end with IsInitiated set. Level progress is saved locally first and
 * sent to the server only for a nonzero UserId, with replies handled in coroutines that merge or
 * log the result.
 */
using System;
using System.Collections;
using System.Runtime.Serialization;
using UnityEngine;

public class MainData : MonoBehaviour
{
    public const string SaveFileName = "gamedata.save";
    
    public static ushort LevelsCount = 5;
    public static string StoreDomainUrl = "http://store.example";
    public static string PaymentProvider { get; private set; }

    public Transform LoaderPrefab;
    /// <summary>
    /// Created lazily by Loader and destroyed on the next level load, so each scene change gets a
    /// fresh loader.
    /// </summary>
    private LoaderScript loader;

    public bool IsInitiated;

    public static MainData Instance;

    public SaveFile SaveFile;
    public bool AccountChangeEnabled = true;

    void OnLevelWasLoaded(int level)
    {
        if(loader != null)
        {
            Destroy(loader.gameObject);
            loader = null;
        }
    }

    public LoaderScript Loader
    {
        get
        {
            if (loader != null)
                return loader;

            // Instantiates from Instance's prefab, not this object's, so the loader comes from the
            // surviving singleton.
            var loaderTransform = (Transform)Instantiate(Instance.LoaderPrefab);

            return loader = loaderTransform.GetComponent<LoaderScript>();
        }
    }

    private void LoadExternalSettings()
    {
        if (Application.isWebPlayer)
        {
            // Cuts the page URL at the first slash found from index 10 on, which skips the
            // scheme's double slash and keeps scheme plus host.
            StoreDomainUrl = Application.absoluteURL.Substring(0, Application.absoluteURL.IndexOf("/", 10));
            Debug.Log("StoreDomainUrl setted to " + StoreDomainUrl);
            Debug.Log("Getting settings");
            // Settings come back through SetSettings, so IsInitiated stays false until then.
            Application.ExternalCall("GetSettings");
        } else
        {
            UpdateLastUnlockedLevelFromServer();
            IsInitiated = true;
        }
    }
    
    public void UpdateLastUnlockedLevelFromServer()
    {
        // A zero UserId skips the request entirely, and the local level stays as saved.
        if(SaveFile.UserId == 0)
            return;

        var url = string.Format("{0}/Product/GetLastUnlockedLevel?gameId={1}&userId={2}&userKey={3}",
                StoreDomainUrl, 1, SaveFile.UserId, WWW.EscapeURL(SaveFile.UserKey));
        var www = new WWW(url);
        // Logs only the part before the query string, so the user key stays out of the log.
        Debug.Log("WWW request: " + url.Substring(0, url.IndexOf('?')));
        StartCoroutine(WaitForGetLastUnlockedLevelsRequest(www));
    }

    public void SetLastUnlockedLevel(ushort level, bool sendToServer)
    {
        // Saved locally before any network call, so progress is kept even if the request fails.
        SaveFile.LastUnlockedLevel = level;
        Instance.Save();
        
        if(!sendToServer || SaveFile.UserId == 0)
            return;

        var url = string.Format("{0}/Product/SetLastUnlockedLevel?gameId={1}&userId={2}&userKey={3}&level={4}",
                StoreDomainUrl, 1, SaveFile.UserId, WWW.EscapeURL(SaveFile.UserKey), level);
        var www = new WWW(url);

        Debug.Log("WWW request: " + url.Substring(0, url.IndexOf('?')));
        StartCoroutine(WaitForSetLastUnlockedLevelsRequest(www));
    }
    
    //Wait for load web request
    private IEnumerator WaitForGetLastUnlockedLevelsRequest(WWW request)
    {
        yield return request; // Wait until the download is done
        
        if (request.error == null)
        {
            var response = request.text;
            Debug.Log("WWW Ok!: " + response);
            // The expected reply is "OK <level>"; e.g. "OK 3" with a local level of 4 keeps 4,
            // because Math.Max never lowers progress.
            var split = response.Split(' ');

            if (split[0].Equals("OK", StringComparison.InvariantCultureIgnoreCase))
            {
                SaveFile.LastUnlockedLevel = Math.Max(ushort.Parse(split[1]), SaveFile.LastUnlockedLevel);
                Debug.Log("Get last unlocked levels OK: " + request.text + "; last unlocked level = " + SaveFile.LastUnlockedLevel);
                yield break;
            }

            Debug.Log("Get last unlocked levels request error: " + request.text);
            yield break;
        }
        
        Debug.Log("WWW Error: " + request.error);
    }

    private IEnumerator WaitForSetLastUnlockedLevelsRequest(WWW request)
    {
        yield return request; // Wait until the download is done

        if (request.error == null)
        {
            Debug.Log("Set last unlocked levels request ok: " + request.text);
            yield break;
        }
            
        Debug.Log("WWW Error: " + request.error);
    }

    public void SetSettings(string argString)
    {
        // The argument string is five fields joined by "&&&": user id, user key, case-insensitive
        // locale name, account-change flag and payment provider; a malformed field throws before
        // Save runs.
        var args = argString.Split(new[] { "&&&" }, StringSplitOptions.None);
        SaveFile.UserId = uint.Parse(args[0]);
        SaveFile.UserKey = args[1];
        SaveFile.Locale = (Locale)Enum.Parse(typeof(Locale), args[2], true);
        AccountChangeEnabled = bool.Parse(args[3]);
        PaymentProvider = args[4];
        
        Debug.Log("Settings getted successfully");

        Save();
        UpdateLastUnlockedLevelFromServer();
        IsInitiated = true;
    }
    
    public static Locale Locale
    {
        get
        {
            // Falls back to English until the singleton and its save exist, so components that
            // start before MainData still get a locale.
            return (Instance != null && Instance.SaveFile != null) ?
                Instance.SaveFile.Locale : Locale.En;
        }
    }

    // Use this for initialization
    public void Start()
    {
        if (Instance == null)
        {
            Instance = this;
            DontDestroyOnLoad(this);

            // A failed load returns null, so a new SaveFile with Locale.NotSet is used instead.
            SaveFile = Load() ?? new SaveFile(null, null, 0u, 1, Locale.NotSet);
            
            LoadExternalSettings();
            
            return;
        }

        Debug.Log("Only one instance of MainData can exist");
        Destroy(gameObject);
    }

    void OnApplicationQuit()
    {
        Save(SaveFile);
    }

    public void Save()
    {
        Save(SaveFile);
    }

    public void Save(SaveFile saveFile)
    {
        saveFile.SaveToPrefs();
        
        Debug.Log("SaveFile succesfully saved");
    }

    public SaveFile Load()
    {
        try
        {
            // Any exception while reading prefs is logged and turned into null, which Start
            // replaces with a fresh save.
            var saveFile = new SaveFile();
            saveFile.LoadFromPrefs();

            Debug.Log("Save loaded: userId=" + saveFile.UserEmail + ", lastLevel: " + saveFile.LastUnlockedLevel
                + ", locale: " + saveFile.Locale);
            
            return saveFile;
        }
        catch (Exception e)
        {
            Debug.LogError("Save cannot be loaded: " + e.Message);
        }

        return null;
    }

    public sealed class VersionDeserializationBinder : SerializationBinder
    {
        public override Type BindToType(string assemblyName, string typeName)
        {
            if (!string.IsNullOrEmpty(assemblyName) && !string.IsNullOrEmpty(typeName))
            {
                // Ignores the stored assembly name and resolves the type name against the
                // executing assembly, so recorded types bind whatever assembly name they were
                // saved with.
                assemblyName = System.Reflection.Assembly.GetExecutingAssembly().FullName;

                // The following line of code returns the type.
                return Type.GetType(String.Format("{0}, {1}", typeName, assemblyName));
            }
            return null;
        }
    }
}
