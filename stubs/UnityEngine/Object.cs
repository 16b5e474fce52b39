// Stand-in for Unity's object model (Unity is not rebuilt here): objects, game objects, components, transforms.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		internal bool destroyed;
		public virtual string name { get; set; }

		public static implicit operator bool(Object o) { return !ReferenceEquals(o, null) && !o.destroyed; }
		public static bool operator ==(Object a, Object b) { return a ? ReferenceEquals(a, b) : !b; }
		public static bool operator !=(Object a, Object b) { return !(a == b); }

		public static void Destroy(Object obj, float t = 0) { if (obj) Host.destroys.Add((obj, Time.time + t)); }

		internal virtual void Kill() { destroyed = true; }

		public static void DontDestroyOnLoad(Object target)
		{
			var t = (target as GameObject ?? ((Component)target).gameObject).transform;
			while (t.parent != null) t = t.parent;
			t.gameObject.kept = true;
		}

		public static Object FindObjectOfType(Type type)
		{
			return Host.objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components).FirstOrDefault(type.IsInstanceOfType);
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			// The copy is always made active, even from an inactive prefab. Unity keeps the
			// original's active state.
			var copy = Instantiate(original);
			var t = (copy as GameObject)?.transform ?? ((Component)copy).transform;
			t.position = position;
			t.rotation = rotation;
			return copy;
		}

		public static Object Instantiate(Object original)
		{
			var go = original as GameObject ?? ((Component)original).gameObject;
			var map = new Dictionary<Object, Object>();
			var copy = CopyTree(go, null, map);
			// Every field, serialized or not, is copied as is. Arrays stay shared between original
			// and copy, while other collections are rebuilt with the same items. Unity clones
			// through serialization, so it gives copies new arrays and leaves unserialized fields
			// at their defaults.
			foreach (var c in map.Values.OfType<Component>().Where(c => !(c is Transform)))
				for (var type = c.GetType(); type != typeof(Object); type = type.BaseType)
					foreach (var f in type.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
					{
						var v = f.GetValue(c);
						if (v is Object o && map.TryGetValue(o, out var inCopy)) f.SetValue(c, inCopy);
						else if (v is ICollection && !(v is Array)) f.SetValue(c, Activator.CreateInstance(v.GetType(), v));
					}
			copy.name = go.name + "(Clone)";
			copy.SetActive(true);
			return map[original];
		}

		static GameObject CopyTree(GameObject go, Transform parent, Dictionary<Object, Object> map)
		{
			var copy = new GameObject(go.name) { tag = go.tag, active = go.active };
			map[go] = copy;
			map[go.transform] = copy.transform;
			copy.transform.position = go.transform.position;
			copy.transform.rotation = go.transform.rotation;
			copy.transform.localScale = go.transform.localScale;
			copy.transform.parent = parent;
			foreach (var c in go.components.Where(c => !(c is Transform)))
			{
				var k = (Component)c.MemberwiseClone();
				k.gameObject = copy;
				if (k is MonoBehaviour b) b.started = false;
				copy.components.Add(k);
				map[c] = k;
			}
			foreach (Transform child in go.transform)
				CopyTree(child.gameObject, copy.transform, map);
			return copy;
		}
	}

	public class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool active = true, kept;
		public string tag = "Untagged";
		public Transform transform { get; }

		public GameObject(string name)
		{
			this.name = name;
			transform = AddComponent<Transform>();
			Host.objects.Add(this);
		}

		public bool activeInHierarchy => !destroyed && active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
		public void SetActive(bool value) { active = value; }

		public T AddComponent<T>() where T : Component, new()
		{
			var c = new T { gameObject = this };
			components.Add(c);
			return c;
		}

		public T GetComponent<T>() where T : Component { return components.OfType<T>().FirstOrDefault(); }
		public T[] GetComponents<T>() where T : Component { return components.OfType<T>().ToArray(); }

		public Rigidbody rigidbody => GetComponent<Rigidbody>();
		public Renderer renderer => GetComponent<Renderer>();
		public Animation animation => GetComponent<Animation>();
		public AudioSource audio => GetComponent<AudioSource>();
		public GUIText guiText => GetComponent<GUIText>();
		public GUITexture guiTexture => GetComponent<GUITexture>();

		/// <summary>
		/// Matches the exact name only. Unity also accepts a path with / separators.
		/// </summary>
		public static GameObject Find(string name) { return Host.objects.FirstOrDefault(o => o.name == name && o.activeInHierarchy); }
		public static GameObject[] FindGameObjectsWithTag(string tag) { return Host.objects.Where(o => o.tag == tag && o.activeInHierarchy).ToArray(); }

		public void SendMessage(string methodName, object value = null)
		{
			if (activeInHierarchy)
				foreach (var b in GetComponents<MonoBehaviour>())
					Host.Send(b, methodName, value);
		}

		internal override void Kill()
		{
			if (destroyed) return;
			base.Kill();
			foreach (Transform child in transform) child.gameObject.Kill();
			foreach (var c in components) c.destroyed = true;
			transform.parent = null;
			Host.objects.Remove(this);
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform => gameObject.transform;
		public override string name { get => gameObject.name; set => gameObject.name = value; }
		public bool CompareTag(string tag) { return gameObject.tag == tag; }
		public T GetComponent<T>() where T : Component { return gameObject.GetComponent<T>(); }
		public T[] GetComponents<T>() where T : Component { return gameObject.GetComponents<T>(); }

		public Rigidbody rigidbody => gameObject.rigidbody;
		public Renderer renderer => gameObject.renderer;
		public Animation animation => gameObject.animation;
		public AudioSource audio => gameObject.audio;
		public GUIText guiText => gameObject.guiText;
		public GUITexture guiTexture => gameObject.guiTexture;

		internal override void Kill()
		{
			base.Kill();
			gameObject.components.Remove(this);
		}
	}

	public class Behaviour : Component
	{
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool started;
		public void StartCoroutine(IEnumerator routine) { Host.StartCoroutine(this, routine); }
	}

	public class Transform : Component, IEnumerable
	{
		readonly List<Transform> children = new List<Transform>();
		Transform parentTransform;
		Vector3 pos;
		/// <summary>
		/// A plain field in this stub, so setting it leaves children's positions and rotations
		/// unchanged. In Unity, rotating a parent turns its children with it.
		/// </summary>
		public Quaternion rotation = Quaternion.identity;
		public Vector3 localScale = Vector3.one;

		// Moving a transform moves its children with it.
		public Vector3 position
		{
			get => pos;
			set
			{
				foreach (var child in children) child.position += value - pos;
				pos = value;
			}
		}

		public Vector3 forward => rotation * Vector3.forward;

		public Transform parent
		{
			get => parentTransform;
			set
			{
				parentTransform?.children.Remove(this);
				parentTransform = value;
				value?.children.Add(this);
			}
		}

		public Transform GetChild(int index) { return children[index]; }
		/// <summary>
		/// Looks only at direct children by exact name. Unity's Find also follows paths.
		/// </summary>
		public Transform Find(string name) { return children.FirstOrDefault(c => c.name == name); }
		public IEnumerator GetEnumerator() { return children.ToList().GetEnumerator(); }
		public void Rotate(float x, float y, float z) { rotation = rotation * Quaternion.Euler(x, y, z); }
		public void LookAt(Transform target) { rotation = Quaternion.LookRotation(target.position - position, Vector3.up); }
	}
}
