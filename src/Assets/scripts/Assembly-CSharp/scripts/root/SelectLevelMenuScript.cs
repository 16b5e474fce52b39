/*
 * Draws a grid of numbered level buttons inside a GUI group placed relative to the screen centre.
 * Buttons up to the last unlocked level load that level, and later ones only log and get a lock
 * texture drawn over them. Buttons fill a row left to right and wrap when the next one would pass
 * the box width. In the editor, two extra buttons set the saved progress directly.
 */
using UnityEngine;

[ExecuteInEditMode]
public class SelectLevelMenuScript : MonoBehaviour 
{
	public Rect LevelsBoxPosition;
	public Rect LevelBtnSize;
	public Rect LevelBtnAfterPadding;
	public Texture2D LockedTexture;
	public Rect LockedTextureOffsetAndSise;
	public Rect UnlockAllLevelsRect;
	public Rect LockAllLevelsRect;
	public GUIStyle ButtonLevelStyle;
	public GUIStyle BoxLevelsStyle;
	public Transform SelectLevelTransform;
	
	[HideInInspector]
	public int LevelsCount;
	
	// Use this for initialization
	public void Start () 
	{
		LevelsCount = MainData.LevelsCount;
	}
	
	private void OnGUI(){
		Rect size = LevelsBoxPosition;
		GUI.BeginGroup(new Rect(
			Screen.width/2f-size.width/2+size.x, 
		    Screen.height/2f+                                                                size.height/2+size.y, 
			size.width,
		 	size.height));
		float curX = 0;
		float curY = 0;
		float levelsBoxWidth = size.width;
		Rect siz = LevelBtnSize;
		
		Rect padd = LevelBtnAfterPadding;
		Rect tpos = LockedTextureOffsetAndSise;
		
		// Outside play mode in the editor every level counts as unlocked, so the save file is not
		// read there.
		ushort lastUnlocked = Application.isEditor && !Application.isPlaying ? MainData.LevelsCount: MainData.Instance.SaveFile.LastUnlockedLevel;
		for(int i=1;i<=LevelsCount;i++){
			if(GUI.Button(new Rect(curX,curY,siz.width,siz.height),i.ToString(), ButtonLevelStyle)){
				if(i <= lastUnlocked)
					LoaderScript.Load("Level"+i);
				else
					Debug.Log("Level "+i+" is closed");
			}
			// The lock texture is drawn after the button so it sits on top, offset from the
			// button's corner by the x and y of LockedTextureOffsetAndSise.
			if(i>lastUnlocked)
				GUI.DrawTexture(new Rect(tpos.x+curX,tpos.y+curY,tpos.width,tpos.height),LockedTexture);
			// Step right by padding plus button width, then wrap if another button would not fit;
			// e.g. box 300, button 80, padding 10: curX becomes 90, 180, then 270, and
			// 270+80=350>300, so three buttons fit per row.
			if((curX+=padd.width+siz.width) + siz.width>levelsBoxWidth){
				curX = 0;
				curY += siz.height + padd.height;
			}
			
		}
		if(Application.isEditor)
		{

			if(GUI.Button(UnlockAllLevelsRect, "UNLOCK LEVELS TEST"))
			{
				MainData.Instance.SaveFile.LastUnlockedLevel = 15;
			}
			if(GUI.Button(LockAllLevelsRect, "LOCK LEVELS TEST"))
			{
				MainData.Instance.SaveFile.LastUnlockedLevel = 1;
			}
		}
		GUI.EndGroup();
	}
}
