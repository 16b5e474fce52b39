/*
 * Boots the Boot scene under different saves and host flags, then checks where the preloader and
 * loader send the player and that MainData outlives a level load.
 */
using UnityEngine;
using Xunit;

public class BootTests : SceneTest
{
	[Fact]
	public void MainDataLoadsTheSaveIsInitiatedAndStaysAcrossLevels()
	{
		new SaveFile("player@example.org", null, 0, 2, Locale.En).SaveToPrefs();
		var main = Boot();
		Assert.True(main.IsInitiated);
		Assert.Equal(2, main.SaveFile.LastUnlockedLevel);
		// Loading Boot again runs its builder a second time. The first MainData must stay alive
		// and remain the Instance, and the log must report the refused second one.
		Application.LoadLevel("Boot");
		Host.Frames(2);
		Assert.True(main);
		Assert.Same(main, MainData.Instance);
		Assert.Contains("Only one instance of MainData can exist", Log);
	}

	[Theory]
	[InlineData(Locale.NotSet, "LanguageSelection")]
	[InlineData(Locale.Ru, "MainMenu")]
	public void PreloaderSendsThePlayerOnByLocale(Locale locale, string level)
	{
		new SaveFile(null, null, 0, 1, locale).SaveToPrefs();
		Boot();
		Assert.Equal(level, Application.loadedLevelName);
	}

	[Fact]
	public void PreloaderWaitsForTheWebPagesSettings()
	{
		Application.isWebPlayer = true;
		Application.absoluteURL = "http://localhost/Game/Monsters";
		var main = Boot();
		Assert.Equal("Boot", Application.loadedLevelName);
		// Fields are split by &&&. StoreTests shows their order: user id, user key, locale,
		// account-change flag and payment provider.
		main.SetSettings("0&&&key&&&ru&&&true&&&none");
		Host.Frame();
		Assert.Equal("MainMenu", Application.loadedLevelName);
	}

	[Fact]
	public void PreloaderLoadsNothingInTheEditor()
	{
		Application.isEditor = true;
		Boot();
		Assert.Equal("Boot", Application.loadedLevelName);
		Assert.False(GameObject.Find("Preloader"));
	}

	[Fact]
	public void LoaderLoadsAStreamedLevelAtOnceByNameOrIndex()
	{
		Boot();
		Host.Register("Level1", () => { });
		LoaderScript.Load(1);
		Host.Frame();
		Assert.Equal("Level1", Application.loadedLevelName);
		LoaderScript.Load("MainMenu");
		Host.Frame();
		Assert.Equal("MainMenu", Application.loadedLevelName);
	}

	[Fact]
	public void LoaderShowsTheProgressOfALevelStillStreamingUntilItLoads()
	{
		new SaveFile(null, null, 0, 1, Locale.En).SaveToPrefs();
		// At 0.3 the loader should read 30% with a bar 60 pixels wide. Once progress reaches 1 the
		// level loads and the loader object is gone.
		Host.StreamProgress["MainMenu"] = 0.3f;
		Boot();
		var loader = GameObject.Find("Loader(Clone)");
		Host.Frame();
		Assert.Equal("30%", loader.guiText.text);
		Assert.Equal(60, loader.guiTexture.pixelInset.width, 3);
		Host.StreamProgress["MainMenu"] = 1;
		Host.Frame();
		Assert.Equal("MainMenu", Application.loadedLevelName);
		Assert.False(loader);
	}
}
