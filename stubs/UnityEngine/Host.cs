// Stand-in for Unity's player (Unity is not rebuilt here): the scene, the frame loop, levels and the host's input.
// The example and the tests play the host: they register levels, run frames, click and answer as the web page.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Host
	{
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<(Object obj, float due)> destroys = new List<(Object, float)>();
		static readonly List<Routine> routines = new List<Routine>();
		static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
		static int frameCount;
		internal static string pendingLevel;

		public static readonly List<string> Levels = new List<string>();
		public static readonly Dictionary<string, float> StreamProgress = new Dictionary<string, float>();
		public static readonly List<string> OpenedUrls = new List<string>();
		// What the last OnGUI pass drew: a button's text (null for a texture) and its screen rect.
		public static readonly List<(string Text, Rect Rect)> Drawn = new List<(string, Rect)>();
		// The web page: ExternalCall(function, args) calls it with both, ExternalEval(script) as ("eval", script).
		public static Action<string, object[]> WebPage;
		// A click for the next OnGUI pass.
		public static Vector2? Click;

		class Routine { public MonoBehaviour Owner; public IEnumerator Body; public int Frame; public float Wake; }

		public static void Register(string level, Action build)
		{
			Levels.Add(level);
			builders[level] = build;
		}

		public static void Reset()
		{
			foreach (var o in objects.ToList()) o.Kill();
			destroys.Clear(); routines.Clear(); builders.Clear(); Levels.Clear(); StreamProgress.Clear();
			OpenedUrls.Clear(); Drawn.Clear();
			WebPage = null; Click = null; pendingLevel = null; Time.time = 0;
			Application.isWebPlayer = Application.isEditor = false;
			Application.isPlaying = true;
			Application.absoluteURL = Application.loadedLevelName = null;
		}

		internal static List<MonoBehaviour> Behaviours()
		{
			return objects.Where(o => o.activeInHierarchy).SelectMany(o => o.GetComponents<MonoBehaviour>()).ToList();
		}

		static bool Runs(MonoBehaviour b) { return b.enabled && b.gameObject.activeInHierarchy && !b.destroyed; }

		static void Run(string message)
		{
			foreach (var b in Behaviours())
				if (b.started && Runs(b)) Send(b, message);
		}

		public static void Frame()
		{
			frameCount++;
			// Each frame advances Time.time by exactly fixedDeltaTime and runs FixedUpdate once.
			// Unity's frames vary in length and may run FixedUpdate zero or several times.
			Time.time += Time.fixedDeltaTime;
			foreach (var b in Behaviours())
				if (!b.started && Runs(b))
				{
					b.started = true;
					Send(b, "Start");
				}
			Run("FixedUpdate");
			// Bodies only move by their velocity here, with no gravity, drag or collisions, unlike
			// Unity's physics.
			foreach (var body in objects.Where(o => o.activeInHierarchy).Select(o => o.rigidbody).Where(r => r && !r.isKinematic).ToList())
				body.position += body.velocity * Time.fixedDeltaTime;
			Run("Update");
			foreach (var r in routines.ToList())
			{
				if (!r.Owner || !r.Owner.gameObject.activeInHierarchy) routines.Remove(r);
				else if (Ready(r) && !Step(r)) routines.Remove(r);
			}
			Run("LateUpdate");
			Drawn.Clear();
			Run("OnGUI");
			Click = null;
			foreach (var d in destroys.ToList())
				if (Reached(d.due))
				{
					destroys.Remove(d);
					d.obj.Kill();
				}
			if (pendingLevel != null) LoadPending();
		}

		public static void Frames(int count)
		{
			for (var i = 0; i < count; i++) Frame();
		}

		static void LoadPending()
		{
			var level = pendingLevel;
			pendingLevel = null;
			foreach (var o in objects.Where(o => !o.kept && o.transform.parent == null).ToList()) o.Kill();
			Application.loadedLevelName = level;
			if (builders.TryGetValue(level, out var build)) build();
			foreach (var b in Behaviours()) Send(b, "OnLevelWasLoaded", Levels.IndexOf(level));
		}

		// A message is found by name on the class and its bases; one that returns IEnumerator runs as a coroutine,
		// except the per-frame ones, which Unity refuses to call.
		internal static void Send(MonoBehaviour b, string message, object value = null)
		{
			for (var type = b.GetType(); type != typeof(MonoBehaviour); type = type.BaseType)
			{
				var m = type.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
					.FirstOrDefault(x => x.Name == message);
				if (m == null) continue;
				if (m.ReturnType == typeof(IEnumerator) && message.EndsWith("Update"))
				{
					Debug.LogError("Script error (" + b.GetType().Name + "): " + message + "() can not be a coroutine.");
					return;
				}
				try
				{
					if (m.Invoke(b, m.GetParameters().Length == 0 ? null : new[] { value }) is IEnumerator routine)
						b.StartCoroutine(routine);
				}
				catch (TargetInvocationException e)
				{
					Debug.LogError(e.InnerException);
				}
				return;
			}
		}

		internal static void StartCoroutine(MonoBehaviour owner, IEnumerator body)
		{
			var r = new Routine { Owner = owner, Body = body };
			if (Step(r)) routines.Add(r);
		}

		static bool Step(Routine r)
		{
			if (!r.Body.MoveNext()) return false;
			r.Frame = frameCount;
			if (r.Body.Current is WaitForSeconds w) r.Wake = Time.time + w.seconds;
			return true;
		}

		// Game time adds up in float steps: a moment counts as reached within a small tolerance.
		static bool Reached(float time) { return Time.time >= time - 1e-4f; }

		static bool Ready(Routine r)
		{
			switch (r.Body.Current)
			{
				case WWW www: return www.isDone;
				case WaitForSeconds _: return Reached(r.Wake);
				default: return frameCount > r.Frame;
			}
		}
	}

	public class WaitForSeconds
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public static class Time
	{
		public static float time;
		public static float fixedDeltaTime = 0.02f;
		/// <summary>
		/// deltaTime always equals fixedDeltaTime in this stub, while Unity's follows the real
		/// length of each frame.
		/// </summary>
		public static float deltaTime => fixedDeltaTime;
	}

	public static class Screen
	{
		/// <summary>
		/// A fixed, writable 800 by 600 screen, while Unity's Screen.width and height are read-only
		/// and follow the real window.
		/// </summary>
		public static int width = 800, height = 600;
	}

	public static class Application
	{
		public static bool isWebPlayer, isEditor, isPlaying = true;
		public static string absoluteURL, loadedLevelName;

		public static void LoadLevel(string name) { Host.pendingLevel = name; }
		public static void LoadLevel(int index) { LoadLevel(Host.Levels[index]); }
		public static bool CanStreamedLevelBeLoaded(string name) { return GetStreamProgressForLevel(name) >= 1; }
		public static bool CanStreamedLevelBeLoaded(int index) { return CanStreamedLevelBeLoaded(Host.Levels[index]); }
		public static float GetStreamProgressForLevel(string name) { return Host.StreamProgress.TryGetValue(name, out var p) ? p : 1; }
		public static float GetStreamProgressForLevel(int index) { return GetStreamProgressForLevel(Host.Levels[index]); }
		public static void ExternalCall(string functionName, params object[] args) { Host.WebPage?.Invoke(functionName, args); }
		public static void ExternalEval(string script) { Host.WebPage?.Invoke("eval", new object[] { script }); }
		/// <summary>
		/// Only records the URL, while Unity opens it in a browser.
		/// </summary>
		public static void OpenURL(string url) { Host.OpenedUrls.Add(url); }

		public static void Quit()
		{
			foreach (var b in Host.Behaviours()) Host.Send(b, "OnApplicationQuit");
		}
	}

	public class HideInInspector : Attribute { }
	/// <summary>
	/// Has no effect here: Host.Frame runs every enabled script even when Application.isPlaying is
	/// false. Unity runs a script in edit mode only when its class has this attribute.
	/// </summary>
	public class ExecuteInEditMode : Attribute { }
}
