// Plays Unity's part: runs the game as its web page would, on the stand-ins, and prints what each screen shows.
using System;
using System.Linq;
using System.Threading;
using UnityEngine;
using Object = UnityEngine.Object;

using (var store = new StoreServer())
{
	// Player 42 has unlocked level 3 on another device; this one has saved nothing.
	var unlock = new WWW(store.Url + "/Product/SetLastUnlockedLevel?gameId=1&userId=42&userKey=secret&level=3");
	while (!unlock.isDone) Thread.Sleep(10);

	Application.isWebPlayer = true;
	Application.absoluteURL = store.Url + "/Game/Monsters";
	// Every page call is echoed. GetSettings is answered by sending SetSettings to the Main object
	// made in Scenes.Boot. Its &&&-joined fields include the userId 42 and userKey secret used for
	// the unlock.
	Host.WebPage = (function, args) =>
	{
		Console.WriteLine("page: " + function + "(" + string.Join(", ", args) + ")");
		if (function == "GetSettings")
			GameObject.Find("Main").SendMessage("SetSettings", "42&&&secret&&&ru&&&false&&&stand-in");
	};
	Host.Register("Boot", Scenes.Boot);
	Host.Register("MainMenu", Scenes.MainMenu);
	Host.Register("Level1", Scenes.Level1);
	Host.StreamProgress["MainMenu"] = 0;

	Application.LoadLevel("Boot");
	Host.Frame();
	// MainMenu's streamed progress rises one step a frame: 0.25, 0.5, 0.75, 1 and on. The loop
	// ends after the first frame on which the loaded level is no longer Boot.
	for (var progress = 0.25f; Application.loadedLevelName == "Boot"; progress += 0.25f)
	{
		Host.StreamProgress["MainMenu"] = progress;
		Host.Frame();
		// The loader on screen is an Instantiate copy, so its name carries the (Clone) suffix.
		var loader = GameObject.Find("Loader(Clone)");
		if (loader && loader.guiText.text != null)
			Console.WriteLine("[Boot] loader: " + loader.guiText.text + ", bar " + loader.guiTexture.pixelInset.width + " of 200 px");
	}

	var save = MainData.Instance.SaveFile;
	// Waits up to 500 frames, 10 ms apart, for the save to reach the level 3 set on the server.
	for (var i = 0; i < 500 && save.LastUnlockedLevel < 3; i++, Thread.Sleep(10)) Host.Frame();
	Host.Frame();
	Console.WriteLine("[MainMenu] title: " + GameObject.Find("Title").guiText.text);
	// Lock textures are recorded with null text. A button counts as locked when a lock's top-left
	// corner falls inside it.
	var locks = Host.Drawn.Where(d => d.Text == null).Select(d => d.Rect).ToList();
	foreach (var button in Host.Drawn.Where(d => d.Text != null))
		Console.WriteLine("[MainMenu] level " + button.Text + (locks.Any(l => button.Rect.Contains(new Vector2(l.x, l.y))) ? " locked" : " open"));

	var first = Host.Drawn.First(d => d.Text == "1").Rect;
	Host.Click = new Vector2(first.x + 1, first.y + 1);
	Console.WriteLine("click on level 1");
	Host.Frames(2);
	Console.WriteLine("[" + Application.loadedLevelName + "]");

	// Level1 gives its GameLevel exactly one spawn.
	var spawn = ((GameLevel)Object.FindObjectOfType(typeof(GameLevel))).Spawns[0];
	// Prints a line for each frame in which the spawn count grew.
	void Play(int frames)
	{
		for (var spawned = spawn.TotalSpawnedMobsCount; frames-- > 0; spawned = spawn.TotalSpawnedMobsCount)
		{
			Host.Frame();
			if (spawn.TotalSpawnedMobsCount > spawned)
				Console.WriteLine("[Level1] " + Time.time.ToString("F2") + " s: spawned monster " + spawn.TotalSpawnedMobsCount + ", " + spawn.SpawnedMobs.Count + " alive");
		}
	}
	Play(110);
	var monster = spawn.SpawnedMobs[0];
	var princess = GameObject.Find("Princess");
	monster.SendMessage("OnCollisionEnter", new Collision(princess.GetComponent<Collider>()));
	Play(80);
	Console.WriteLine("[Level1] monster eats: " + monster.animation.IsPlaying("eat") + ", princess HP " + princess.GetComponent<MobTarget>().HitPoints);
	monster.SendMessage("OnCollisionEnter", new Collision(GameObject.Find("Muxoboyka").GetComponent<Collider>()));
	Play(1);
	// monster == null becomes true once the monster is destroyed, because Object overloads ==.
	Console.WriteLine("[Level1] monster killed: " + (monster == null) + ", ragdoll: " + (GameObject.Find("ragdoll(Clone)") != null)
		+ ", score shown: " + GameObject.Find("Score").guiText.text);
	Play(300);

	Application.Quit();
}
