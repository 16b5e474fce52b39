// What the game's scenes hold, laid out in code as Unity would load them.
using UnityEngine;

public static class Scenes
{
	/// <summary>
	/// Loader stays an inactive prefab and is marked to survive scene loads. Its LoaderScript draws
	/// through the GUIText and a 200 by 20 GUITexture, whose inset width Program prints against 200
	/// px. Main holds the prefab's transform as LoaderPrefab.
	/// </summary>
	public static void Boot()
	{
		var loader = Prefab("Loader");
		Object.DontDestroyOnLoad(loader);
		var script = loader.AddComponent<LoaderScript>();
		script.ProgressText = loader.AddComponent<GUIText>();
		script.ProgressBar = loader.AddComponent<GUITexture>();
		script.ProgressBar.texture = new Texture2D(200, 20);
		script.ProgressBar.pixelInset = new Rect(0, 0, 200, 20);
		// Main is the object the page's SetSettings reply is sent to.
		new GameObject("Main").AddComponent<MainData>().LoaderPrefab = loader.transform;
		new GameObject("Preloader").AddComponent<Preloader>();
	}

	public static void MainMenu()
	{
		var menu = new GameObject("LevelMenu").AddComponent<SelectLevelMenuScript>();
		menu.LevelsBoxPosition = new Rect(0, -200, 250, 200);
		menu.LevelBtnSize = new Rect(0, 0, 60, 60);
		menu.LevelBtnAfterPadding = new Rect(0, 0, 20, 20);
		menu.LockedTexture = new Texture2D(40, 40);
		menu.LockedTextureOffsetAndSise = new Rect(10, 10, 40, 40);
		menu.UnlockAllLevelsRect = new Rect(0, 160, 150, 30);
		menu.LockAllLevelsRect = new Rect(200, 160, 150, 30);
		var title = new GameObject("Title");
		title.AddComponent<GUIText>();
		title.AddComponent<LocalizableText>().Text = new LocalizationText { Ru = "Монстры", En = "Monsters" };
	}

	/// <summary>
	/// Both targets are tagged MobTarget and have 3 hit points, but only the princess is the
	/// spawn's target. The health bar is her child, so it follows her, because Transform moves
	/// children with their parent.
	/// </summary>
	public static void Level1()
	{
		var level = Arena();
		var princess = Target("Princess", new Vector3(0, 0, 10));
		Target("Treasure", new Vector3(10, 0, 10));
		var bar = new GameObject("HealthBar");
		bar.transform.parent = princess.transform;
		bar.AddComponent<ProgressBar>().progressBarPlane = bar.transform;
		var swatter = new GameObject("Muxoboyka");
		// Indexing Animation creates the swing state on first use, so setting its speed also
		// registers it.
		swatter.AddComponent<Rigidbody>().isKinematic = true;
		swatter.AddComponent<Collider>();
		swatter.AddComponent<Weapon>().IsInHand = true;
		swatter.AddComponent<Animation>()["swing"].speed = 1;
		swatter.AddComponent<Muxoboyka>();
		var zone = new GameObject("SpawnZone").transform;
		zone.position = new Vector3(0, 0, -20);
		// One spawn of at most 3 monsters, built from the single Monster prefab and placed at the
		// zone at (0, 0, -20).
		level.Spawns = new[] { new Spawn { MobTypes = new[] { Monster() }, MobTarget = princess.transform, SpawnZone = zone, MaxMobs = 3 } };
	}

	// A level's frame: the sound server, a main camera, the score and a GameLevel with no spawns.
	public static GameLevel Arena()
	{
		var sounds = new GameObject("GameServer").AddComponent<SoundServer>();
		sounds.DeathSounds = Clips("death");
		sounds.HitSounds = Clips("hit");
		sounds.EatSounds = Clips("eat");
		sounds.RoarSounds = Clips("roar");
		new GameObject("Camera") { tag = "MainCamera" }.AddComponent<Camera>();
		var score = new GameObject("Score");
		score.AddComponent<GUIText>();
		var level = new GameObject("Level").AddComponent<GameLevel>();
		level.ScoreScript = score.AddComponent<ScoreScript>();
		level.Spawns = new Spawn[0];
		return level;
	}

	/// <summary>
	/// Returns the MobTarget script, not the GameObject, with 3 hit points at most.
	/// </summary>
	public static MobTarget Target(string name, Vector3 position)
	{
		var target = new GameObject(name) { tag = "MobTarget" };
		target.transform.position = position;
		target.AddComponent<Collider>();
		var script = target.AddComponent<MobTarget>();
		script.HitPointsMax = 3;
		return script;
	}

	/// <summary>
	/// BloodSplash, BloodSpot and ragdoll are separate inactive prefabs, not children of the
	/// monster. Instantiate therefore leaves each copy's references pointing at them instead of
	/// remapping them. Program later looks for ragdoll(Clone), the name Instantiate gives a copy of
	/// this prefab.
	/// </summary>
	public static GameObject Monster()
	{
		var monster = Prefab("Monster");
		monster.tag = "Mob";
		monster.AddComponent<Collider>();
		monster.AddComponent<Rigidbody>();
		monster.AddComponent<Animation>();
		// The skin renderer sits on a child, so the monster prefab is a two-level tree that
		// Instantiate copies whole.
		Child(monster, "skin").AddComponent<Renderer>().material = new Material { name = "skin" };
		var behaviour = monster.AddComponent<MonsterBehaviour>();
		behaviour.NotIlliminatedMaterial = new Material { name = "not illuminated" };
		behaviour.BloodSplash = Prefab("BloodSplash").transform;
		behaviour.BloodSpot = Prefab("BloodSpot").transform;
		var ragdoll = Prefab("ragdoll");
		ragdoll.AddComponent<Rigidbody>();
		ragdoll.AddComponent<Collider>();
		Child(ragdoll, "skin").AddComponent<Renderer>();
		behaviour.DeadReplacement = ragdoll.transform;
		return monster;
	}

	// The host keeps a prefab inactive.
	static GameObject Prefab(string name)
	{
		var prefab = new GameObject(name);
		prefab.SetActive(false);
		return prefab;
	}

	static GameObject Child(GameObject parent, string name)
	{
		var child = new GameObject(name);
		child.transform.parent = parent.transform;
		return child;
	}

	/// <summary>
	/// One clip per sound kind, named after it.
	/// </summary>
	static AudioClip[] Clips(string name) { return new[] { new AudioClip { name = name } }; }
}
