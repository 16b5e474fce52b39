/*
 * Runs MainData against a loopback StoreServer. It covers web-player settings taken from the page,
 * merging the store's level with the saved one, when requests go out, how errors are logged, and
 * how UrlHelper opens URLs through the page.
 */
using System;
using System.Threading;
using UnityEngine;
using Xunit;

public class StoreTests : SceneTest, IDisposable
{
	readonly StoreServer store = new StoreServer();

	/// <summary>
	/// Each test gets its own server, and MainData is pointed at it before booting.
	/// </summary>
	public StoreTests() { MainData.StoreDomainUrl = store.Url; }

	/// <summary>
	/// IDisposable is restated so that this method runs. It stops the server, then restores the
	/// console through the base Dispose.
	/// </summary>
	void IDisposable.Dispose()
	{
		store.Dispose();
		Dispose();
	}

	string Get(string query)
	{
		// Blocks until the request ends; the tests use it to seed or read the store directly.
		var www = new WWW(store.Url + "/Product/" + query);
		while (!www.isDone) Thread.Sleep(5);
		return www.text;
	}

	MainData BootPlayer(uint userId, ushort level)
	{
		// A user id of 0 counts as no user, and then no request reaches the store.
		new SaveFile(null, "secret", userId, level, Locale.En).SaveToPrefs();
		return Boot();
	}

	[Fact]
	public void WebPlayerTakesItsSettingsFromThePageAndItsLevelFromTheStore()
	{
		Get("SetLastUnlockedLevel?gameId=1&userId=42&userKey=secret&level=3");
		Application.isWebPlayer = true;
		Application.absoluteURL = store.Url + "/Game/Monsters";
		// A wrong domain on purpose. In a web player the store domain is expected to come from the
		// page's URL, store.Url here.
		MainData.StoreDomainUrl = "http://store.example";
		// Plays the page: it answers GetSettings by sending the settings string back to the object
		// named Main.
		Host.WebPage = (function, args) =>
		{
			if (function == "GetSettings")
				GameObject.Find("Main").SendMessage("SetSettings", "42&&&secret&&&ru&&&false&&&shop");
		};
		var main = Boot();
		Assert.Equal(store.Url, MainData.StoreDomainUrl);
		Assert.Equal((42u, "secret", Locale.Ru), (main.SaveFile.UserId, main.SaveFile.UserKey, main.SaveFile.Locale));
		Assert.Equal(42, PlayerPrefs.GetInt("UserId"));
		Assert.Equal((false, "shop", true), (main.AccountChangeEnabled, MainData.PaymentProvider, main.IsInitiated));
		RunUntil(() => main.SaveFile.LastUnlockedLevel == 3);
	}

	[Fact]
	public void StoreLevelIsKeptOnlyWhenLarger()
	{
		Get("SetLastUnlockedLevel?gameId=1&userId=42&userKey=secret&level=2");
		// The store says 2 but the save holds 4, so the save keeps 4.
		var main = BootPlayer(42, 4);
		RunUntil(() => Log.Contains("Get last unlocked levels OK: OK 2"));
		Assert.Equal(4, main.SaveFile.LastUnlockedLevel);
	}

	[Fact]
	public void NothingIsAskedWithoutAUserAndErrorsLeaveTheLevel()
	{
		BootPlayer(0, 2);
		Assert.Equal(0, store.Requests);
		Restart();
		var main = BootPlayer(42, 2);
		// An empty key makes the store answer with an error, and a closed server makes the request
		// fail. Both leave the level at 2.
		main.SaveFile.UserKey = "";
		main.UpdateLastUnlockedLevelFromServer();
		RunUntil(() => Log.Contains("Get last unlocked levels request error: ERROR"));
		store.Dispose();
		main.UpdateLastUnlockedLevelFromServer();
		RunUntil(() => Log.Contains("WWW Error"));
		Assert.Equal(2, main.SaveFile.LastUnlockedLevel);
	}

	[Fact]
	public void SetLastUnlockedLevelSavesAndTellsTheStoreOnlyWhenAsked()
	{
		var main = BootPlayer(42, 1);
		main.SetLastUnlockedLevel(4, true);
		RunUntil(() => Log.Contains("Set last unlocked levels request ok"));
		Assert.Equal("OK 4", Get("GetLastUnlockedLevel?gameId=1&userId=42&userKey=secret"));
		var requests = store.Requests;
		// Neither a false flag nor a user id of 0 sends a request, yet the level still reaches
		// PlayerPrefs.
		main.SetLastUnlockedLevel(5, false);
		main.SaveFile.UserId = 0;
		main.SetLastUnlockedLevel(5, true);
		Host.Frames(5);
		Assert.Equal(requests, store.Requests);
		Assert.Equal(5, PlayerPrefs.GetInt("LastUnlockedLevel"));
	}

	[Fact]
	public void OpenURLGoesThroughThePageInAWebPlayer()
	{
		object[] call = null;
		Host.WebPage = (function, args) => call = new object[] { function, args[0] };
		Application.isWebPlayer = true;
		UrlHelper.OpenURL("http://example.org/a'b\\c\r\n");
		Assert.Equal(new object[] { "eval", "window.open('http://example.org/a\\'b\\\\c','_blank')" }, call);
		Application.isWebPlayer = false;
		UrlHelper.OpenURL("http://example.org/");
		Assert.Equal(new[] { "http://example.org/" }, Host.OpenedUrls);
	}
}
