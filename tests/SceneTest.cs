/*
 * Base of the scene tests. It resets the stub host, boots, runs frames until a condition holds,
 * clicks drawn buttons and builds colliders. Host, PlayerPrefs, MainData.Instance and the console
 * are static, so tests must not run in parallel.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts from an empty scene and empty PlayerPrefs, with the log captured.
public abstract class SceneTest : IDisposable
{
	readonly StringWriter log = new StringWriter();
	readonly TextWriter console = Console.Out;

	protected SceneTest()
	{
		Restart();
		PlayerPrefs.DeleteAll();
		// Console output is captured from here on; Log returns it so tests can look for game
		// messages.
		Console.SetOut(log);
	}

	protected string Log => log.ToString();

	protected static void Restart()
	{
		Host.Reset();
		// Cleared so that the next boot's MainData is not refused as a second instance.
		MainData.Instance = null;
	}

	// The boot scene as the example lays it out, then the frame in which its scripts start.
	protected static MainData Boot()
	{
		Host.Register("Boot", Scenes.Boot);
		Application.LoadLevel("Boot");
		// Frame one only loads Boot at its end, since a level load waits until then; frame two
		// runs Start.
		Host.Frames(2);
		return MainData.Instance;
	}

	protected static void RunUntil(Func<bool> done)
	{
		// Up to 500 frames with 5 ms sleeps give outside work, such as the loopback store, about
		// 2.5 s of real time.
		for (var i = 0; i < 500 && !done(); i++, Thread.Sleep(5)) Host.Frame();
		Assert.True(done());
	}

	protected static void ClickOn(string text)
	{
		var button = Host.Drawn.First(d => d.Text == text).Rect;
		// One pixel inside the button's top-left corner. The next frame's OnGUI sees the click,
		// then it is cleared.
		Host.Click = new Vector2(button.x + 1, button.y + 1);
		Host.Frame();
	}

	protected static void Hit(MonsterBehaviour monster, Collider other) { monster.gameObject.SendMessage("OnCollisionEnter", new Collision(other)); }

	protected static Collider Body(float speed)
	{
		var body = new GameObject("Stone");
		body.AddComponent<Rigidbody>().velocity = new Vector3(speed, 0, 0);
		return body.AddComponent<Collider>();
	}

	protected static Collider Weapon(bool inHand)
	{
		var weapon = Body(9);
		weapon.gameObject.AddComponent<Weapon>().IsInHand = inHand;
		return weapon;
	}

	public void Dispose() { Console.SetOut(console); }
}
