/// <summary>
/// Shows a score as plain decimal text in the attached GUIText.
/// </summary>
public class ScoreScript : UnityEngine.MonoBehaviour{

    public void DisplayScore(uint score)
    {
        guiText.text = score.ToString();
    }
}
