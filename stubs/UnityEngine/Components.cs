// Stand-in for Unity's built-in components, GUI, media, web requests, prefs and log (Unity is not rebuilt here).
// Physics has no collision detection: the host sends the collision and trigger messages itself.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
	public enum ForceMode { Force, Impulse }

	public class Rigidbody : Component
	{
		public Vector3 velocity;
		public float mass = 1;
		public bool isKinematic;
		public Vector3 position { get => transform.position; set => transform.position = value; }

		/// <summary>
		/// isKinematic is ignored here, so forces still change velocity. Unity's forces have no
		/// effect on a kinematic body.
		/// </summary>
		public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
		{
			velocity += force / mass * (mode == ForceMode.Impulse ? 1 : Time.fixedDeltaTime);
		}

		public void AddRelativeForce(Vector3 force) { AddForce(transform.rotation * force); }
		public void MovePosition(Vector3 position) { this.position = position; }
	}

	public class Collider : Component
	{
		public Rigidbody attachedRigidbody
		{
			get
			{
				for (var t = transform; t != null; t = t.parent)
					if (t.rigidbody) return t.rigidbody;
				return null;
			}
		}
	}

	public class CharacterController : Collider
	{
		public void Move(Vector3 motion) { transform.position += motion; }
	}

	public class CharacterJoint : Component { }

	public struct ContactPoint
	{
		public Collider otherCollider;
	}

	public class Collision
	{
		public ContactPoint[] contacts;
		public Collision(params Collider[] others) { contacts = others.Select(o => new ContactPoint { otherCollider = o }).ToArray(); }
	}

	public class GUIText : Component
	{
		public string text;
	}

	public class GUITexture : Component
	{
		public Texture texture;
		public Rect pixelInset;
	}

	public class Texture : Object
	{
		public int width, height;
	}

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
	}

	public class GUIStyle { }
	public class Material : Object { }
	public class AudioClip : Object { }

	public class Renderer : Component
	{
		public Material material;
	}

	public class AudioSource : Behaviour
	{
		public readonly List<AudioClip> Played = new List<AudioClip>();
		/// <summary>
		/// Plays nothing and only records the clip in Played, unlike Unity, which plays the sound.
		/// </summary>
		public void PlayOneShot(AudioClip clip) { Played.Add(clip); }
	}

	public class AnimationState
	{
		public string name;
		public float speed = 1;
	}

	public class Animation : Behaviour, IEnumerable
	{
		readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();
		string playing;

		/// <summary>
		/// An unknown state name creates a new state in this stub. Unity returns null instead.
		/// </summary>
		public AnimationState this[string name] => states.TryGetValue(name, out var s) ? s : states[name] = new AnimationState { name = name };
		public void CrossFade(string animation) { playing = this[animation].name; }
		public bool IsPlaying(string name) { return playing == name; }
		public IEnumerator GetEnumerator() { return states.Values.ToList().GetEnumerator(); }
	}

	public class Camera : Behaviour
	{
		/// <summary>
		/// Ignores the enabled flag, unlike Unity, which returns the first enabled camera tagged
		/// MainCamera.
		/// </summary>
		public static Camera main => GameObject.FindGameObjectsWithTag("MainCamera").Select(o => o.GetComponent<Camera>()).FirstOrDefault(c => c);
	}

	public static class GUI
	{
		static Vector2 offset;
		static readonly Stack<Vector2> groups = new Stack<Vector2>();

		public static void BeginGroup(Rect position)
		{
			groups.Push(offset);
			offset += new Vector2(position.x, position.y);
		}

		public static void EndGroup() { offset = groups.Pop(); }

		static Rect OnScreen(Rect r) { return new Rect(r.x + offset.x, r.y + offset.y, r.width, r.height); }

		public static bool Button(Rect position, string text, GUIStyle style = null)
		{
			var r = OnScreen(position);
			Host.Drawn.Add((text, r));
			return Host.Click is Vector2 click && r.Contains(click);
		}

		public static void DrawTexture(Rect position, Texture image) { Host.Drawn.Add((null, OnScreen(position))); }
	}

	// A real HTTP GET.
	public class WWW
	{
		static readonly HttpClient client = new HttpClient();
		readonly Task request;

		public WWW(string url) { request = Get(url); }

		async Task Get(string url)
		{
			try
			{
				var response = await client.GetAsync(url);
				text = await response.Content.ReadAsStringAsync();
				if (!response.IsSuccessStatusCode) error = (int)response.StatusCode + " " + response.ReasonPhrase;
			}
			catch (Exception e)
			{
				error = e.Message;
			}
		}

		public bool isDone => request.IsCompleted;
		public string text { get; private set; }
		public string error { get; private set; }
		public static string EscapeURL(string s) { return Uri.EscapeDataString(s); }
	}

	// Kept in memory.
	public static class PlayerPrefs
	{
		static readonly Dictionary<string, object> prefs = new Dictionary<string, object>();
		public static string GetString(string key) { return prefs.TryGetValue(key, out var v) ? (string)v : ""; }
		public static int GetInt(string key) { return prefs.TryGetValue(key, out var v) ? (int)v : 0; }
		public static void SetString(string key, string value) { prefs[key] = value; }
		public static void SetInt(string key, int value) { prefs[key] = value; }
		public static void DeleteAll() { prefs.Clear(); }
	}

	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message); }
		public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
		public static void LogError(object message) { Console.WriteLine("Error: " + message); }
		/// <summary>
		/// Draws nothing, unlike Unity, which shows the line in the Scene view.
		/// </summary>
		public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
	}
}
