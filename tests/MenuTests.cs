/*
 * Drives the main menu and the localizable GUI scripts: which level buttons are drawn and answer
 * clicks, the editor-only unlock buttons, and which text or texture each locale shows.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class MenuTests : SceneTest
{
	/// <summary>
	/// Each texture has its own size, so a pixelInset reveals which one was picked.
	/// </summary>
	readonly Texture2D en = new Texture2D(100, 50), enHover = new Texture2D(110, 55), ru = new Texture2D(80, 40);

	static void MainMenu(ushort lastUnlockedLevel, Locale locale)
	{
		new SaveFile(null, null, 0, lastUnlockedLevel, locale).SaveToPrefs();
		Host.Register("MainMenu", Scenes.MainMenu);
		Boot();
		// Boot already ends on MainMenu. This frame starts the menu's scripts and runs their first
		// OnGUI pass.
		Host.Frame();
	}

	T Image<T>() where T : LocalizableImage, new()
	{
		var image = new GameObject("Image");
		// The GUITexture is added before the script so the script finds it. The frame then runs
		// its Start, after which the English texture shows.
		image.AddComponent<GUITexture>();
		var script = image.AddComponent<T>();
		script.Textures = new LocalizableImage.LocalizedTextures
		{
			En = en, EnHover = enHover, EnOffset = new Vector2(1, 2), Ru = ru, RuOffset = new Vector2(3, 4), CommonOffset = new Vector2(10, 10)
		};
		Host.Frame();
		return script;
	}

	[Fact]
	public void LevelMenuLocksLevelsAboveTheLastUnlockedAndLoadsOnlyOpenOnes()
	{
		MainMenu(2, Locale.En);
		// With level 2 the last unlocked, three texture draws go with locked levels 3 to 5. Button
		// 4 is drawn lower than button 3, on another row.
		var buttons = Host.Drawn.Where(d => d.Text != null).ToList();
		Assert.Equal(new[] { "1", "2", "3", "4", "5" }, buttons.Select(b => b.Text));
		Assert.True(buttons[3].Rect.y > buttons[2].Rect.y);
		Assert.Equal(3, Host.Drawn.Count(d => d.Text == null));
		// A locked level only logs a message; an open one loads Level2.
		ClickOn("3");
		Assert.Contains("Level 3 is closed", Log);
		Assert.Equal("MainMenu", Application.loadedLevelName);
		ClickOn("2");
		Assert.Equal("Level2", Application.loadedLevelName);
	}

	[Fact]
	public void InTheEditorEveryLevelIsOpenAndTheTestButtonsUnlockAndLock()
	{
		Application.isEditor = true;
		Application.isPlaying = false;
		MainMenu(1, Locale.En);
		// In the editor the preloader leaves the player on Boot; the developer opens the menu.
		Application.LoadLevel("MainMenu");
		Host.Frames(2);
		// In the editor no texture is drawn, so every level shows as open.
		Assert.DoesNotContain(Host.Drawn, d => d.Text == null);
		ClickOn("UNLOCK LEVELS TEST");
		Assert.Equal(15, MainData.Instance.SaveFile.LastUnlockedLevel);
		ClickOn("LOCK LEVELS TEST");
		Assert.Equal(1, MainData.Instance.SaveFile.LastUnlockedLevel);
	}

	[Fact]
	public void LocalizableTextShowsTheTextOfItsLocale()
	{
		MainMenu(1, Locale.Ru);
		var title = GameObject.Find("Title");
		Assert.Equal("Монстры", title.guiText.text);
		var text = title.GetComponent<LocalizableText>();
		// NotSet falls back to the English text.
		text.currentLocale = Locale.NotSet;
		text.UpdateText();
		Assert.Equal("Monsters", title.guiText.text);
	}

	[Fact]
	public void LocalizableImageShowsTheLocalesTextureAtItsOffset()
	{
		var image = Image<LocalizableImage>();
		Assert.Same(en, image.guiTexture.texture);
		// Offsets add up. En's (1, 2) plus the common (10, 10) puts it at (11, 12) at its 100 by
		// 50 size; Ru's (3, 4) gives (13, 14) at 80 by 40.
		Assert.Equal(new Rect(11, 12, 100, 50), image.guiTexture.pixelInset);
		image.CurrentLocale = Locale.Ru;
		Assert.Same(ru, image.guiTexture.texture);
		Assert.Equal(new Rect(13, 14, 80, 40), image.guiTexture.pixelInset);
		image.Textures.En = null;
		// Without a default texture, switching to English throws with this exact message.
		Assert.Equal("Not setted default texture for Image", Assert.Throws<Exception>(() => image.CurrentLocale = Locale.En).Message);
	}

	[Fact]
	public void LocalizableImageRefreshesOnGUIOnlyWhileEditing()
	{
		var image = Image<LocalizableImage>();
		// A texture swapped after Start shows on the next frame only when the editor is not
		// playing, where OnGUI refreshes the image.
		image.Textures.En = enHover;
		Host.Frame();
		Assert.Same(en, image.guiTexture.texture);
		Application.isEditor = true;
		Application.isPlaying = false;
		Host.Frame();
		Assert.Same(enHover, image.guiTexture.texture);
	}

	[Fact]
	public void LocalizableButtonShowsItsHoverTextureUnderTheMouse()
	{
		var button = Image<LocalizableButton>();
		button.gameObject.SendMessage("OnMouseEnter");
		Assert.Same(enHover, button.guiTexture.texture);
		button.gameObject.SendMessage("OnMouseExit");
		Assert.Same(en, button.guiTexture.texture);
		button.Textures.EnHover = null;
		// Start also throws when the hover texture is missing.
		Assert.Throws<Exception>(() => button.Start());
	}

	[Fact]
	public void ScoreScriptShowsTheScore()
	{
		var score = new GameObject("Score");
		score.AddComponent<GUIText>();
		score.AddComponent<ScoreScript>().DisplayScore(7);
		Assert.Equal("7", score.guiText.text);
	}
}
