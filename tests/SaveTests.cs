/*
 * Round-trips SaveFile through PlayerPrefs, through a quit and restart, and through serialization,
 * and checks how a stored level is clamped.
 */
using System.Runtime.Serialization;
using UnityEngine;
using Xunit;

public class SaveTests : SceneTest
{
	/// <summary>
	/// A tuple lets one Assert.Equal compare all five fields.
	/// </summary>
	static object Fields(SaveFile s) { return (s.UserEmail, s.UserKey, s.UserId, s.Locale, s.LastUnlockedLevel); }

	[Fact]
	public void SaveToPrefsThenLoadFromPrefsGivesTheSaveBack()
	{
		var save = new SaveFile("player@example.org", "key", 7, 3, Locale.Ru);
		save.SaveToPrefs();
		var loaded = new SaveFile();
		loaded.LoadFromPrefs();
		Assert.Equal(Fields(save), Fields(loaded));
	}

	[Fact]
	public void StoredLevelComesBackBetweenOneAndLevelsCount()
	{
		var save = new SaveFile();
		// Stored levels are clamped: LevelsCount + 1 reads back as LevelsCount, and 0 as 1.
		PlayerPrefs.SetInt("LastUnlockedLevel", MainData.LevelsCount + 1);
		save.LoadFromPrefs();
		Assert.Equal(MainData.LevelsCount, save.LastUnlockedLevel);
		PlayerPrefs.SetInt("LastUnlockedLevel", 0);
		save.LoadFromPrefs();
		Assert.Equal(1, save.LastUnlockedLevel);
	}

	[Fact]
	public void QuitSavesAndTheNextStartLoadsIt()
	{
		var main = Boot();
		main.SaveFile.UserEmail = "player@example.org";
		main.SaveFile.LastUnlockedLevel = 4;
		Application.Quit();
		// Quit lets MainData save to PlayerPrefs. Restart clears the scene and MainData.Instance
		// but not PlayerPrefs, so the next boot reads that save.
		Restart();
		Assert.Equal(Fields(main.SaveFile), Fields(Boot().SaveFile));
	}

	[Fact]
	public void SerialisedSaveCarriesEveryFieldAndBindsToThisVersion()
	{
		var save = new SaveFile("player@example.org", "key", 7, 3, Locale.Ru);
		var info = new SerializationInfo(typeof(SaveFile), new FormatterConverter());
		save.GetObjectData(info, new StreamingContext());
		Assert.Equal(Fields(save), Fields(new SaveFile(info, new StreamingContext())));
		var binder = new MainData.VersionDeserializationBinder();
		Assert.Equal(typeof(SaveFile), binder.BindToType("Assembly-CSharp, Version=0.9.0.0, Culture=neutral, PublicKeyToken=null", "SaveFile"));
	}
}
