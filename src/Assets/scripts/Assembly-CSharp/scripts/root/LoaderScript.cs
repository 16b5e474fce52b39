/*
 * Streams a scene in and shows its download progress before switching to it. The static Load
 * overloads go through MainData's shared loader. LoadScene either loads at once when the scene is
 * already streamable or records the target and a delegate that reads its progress. Update then
 * polls that delegate each frame and pushes the percentage through Value, which updates the label
 * and bar width. When progress reaches 1, Update destroys its own object and loads the scene by
 * name or, when there is no name, by id.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;

public class LoaderScript : MonoBehaviour
{
    /// <summary>
    /// Progress is kept as a whole percentage from 0 to 100; a Value of 50 gives half of the bar's
    /// starting width.
    /// </summary>
    private const int maxValue = 100;
    private int currentValue;
    private Func<float> CheckLoadedFunction;
    /// <summary>
    /// Set only once LoadScene has a delayed load pending; until then Update returns early, so
    /// CheckLoadedFunction is never invoked while it is still null.
    /// </summary>
    private bool isSetted;

    public string SceneNameToLoad;
    public int? SceneIdToLoad;

    public GUIText ProgressText;

    private float defaultWidth;
    public GUITexture ProgressBar;

    public static void Load(string sceneName)
    {
        MainData.Instance.Loader.LoadScene(sceneName);
    }

    public static void Load(int sceneId)
    {
        MainData.Instance.Loader.LoadScene(sceneId);
    }

    public void LoadScene(string sceneName)
    {
        //if scene can load now - load it
        if (Application.CanStreamedLevelBeLoaded(sceneName))
        {
            transform.RecurseActivate(false);
            Application.LoadLevel(sceneName);
            return;
        }

        transform.RecurseActivate(true);

        SceneNameToLoad = sceneName;
        SceneIdToLoad = null;

        isSetted = true;
        CheckLoadedFunction = () => Application.GetStreamProgressForLevel(sceneName);
    }

    public void LoadScene(int sceneId)
    {
        //if scene can load now - load it
        if (Application.CanStreamedLevelBeLoaded(sceneId))
        {
            Application.LoadLevel(sceneId);
            return;
        }

        transform.RecurseActivate(true);

        SceneNameToLoad = null;
        SceneIdToLoad = sceneId;

        isSetted = true;
        CheckLoadedFunction = () => Application.GetStreamProgressForLevel(sceneId);
    }

    // Update is called once per frame
    void Update()
    {
        if (!isSetted)
            return;
        
        var loadedPercent = CheckLoadedFunction.Invoke();
        
        if(loadedPercent >= 1)
        {
            Destroy(gameObject);
            
            if (!string.IsNullOrEmpty(SceneNameToLoad))
                Application.LoadLevel(SceneNameToLoad);
            else
                Application.LoadLevel(SceneIdToLoad.Value);

            return;
        }
        
        // The cast truncates, so a progress of 0.999 shows 99, not 100.
        Value = (int)(loadedPercent * maxValue);
    }

    // Use this for initialization
    void Start()
    {
        // The full bar width is captured once at start; Value scales from this and not from the
        // current, already narrowed inset.
        defaultWidth = ProgressBar.pixelInset.width;
    }

    public int Value
    {
        get { return currentValue; }
        set
        {
            if (currentValue == value)
                return;

            currentValue = value;

            ProgressText.text = value + "%";

            float progressWidthValue = value * defaultWidth / maxValue;
            var pixelInset = ProgressBar.pixelInset;
            if (progressWidthValue != pixelInset.width)
                ProgressBar.pixelInset = new Rect(pixelInset.x, pixelInset.y, progressWidthValue, pixelInset.height);
        }
    }
}
