// Stand-in for the Unity engine (UnityEngine): objects, components and transforms, plain enough for the
// game's scripts to run under dotnet. Not Unity's code; only the members the game and the example call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Object
	{
		string _name;
		internal bool destroyed;

		public virtual string name { get { return _name; } set { _name = value; } }

		// A destroyed object compares equal to null and tests false, as in Unity.
		public static bool operator ==(Object a, Object b)
		{
			bool aNull = ReferenceEquals(a, null) || a.destroyed;
			bool bNull = ReferenceEquals(b, null) || b.destroyed;
			if (aNull || bNull)
				return aNull && bNull;
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return o != null; }
		public override bool Equals(object o) { return ReferenceEquals(this, o); }
		public override int GetHashCode() { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this); }
		/// <summary>
		/// Gives just the name; Unity's ToString appends the type in parentheses.
		/// </summary>
		public override string ToString() { return name; }

		public static void Destroy(Object o) { Engine.DestroyLater(o); }
		public static void DestroyImmediate(Object o) { Engine.DestroyNow(o); }
		public static Object FindObjectOfType(Type type) { return Engine.Find(type).FirstOrDefault(); }
		public static Object[] FindObjectsOfType(Type type) { return Engine.Find(type).ToArray(); }

		/// <summary>
		/// The rotation argument is ignored here, unlike Unity. For a component original this
		/// returns the clone's first component of the same type, while Unity returns the clone's
		/// counterpart of that exact component.
		/// </summary>
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			GameObject source = original as GameObject ?? ((Component)original).gameObject;
			GameObject clone = Engine.Clone(source, position);
			return original is GameObject ? (Object)clone : clone.GetComponent(original.GetType());
		}
	}

	public sealed class GameObject : Object
	{
		public string tag = "Untagged";
		public int layer;
		internal bool active = true;
		internal bool isPrefab;
		internal readonly List<Component> components = new List<Component>();

		public Transform transform { get; private set; }

		public GameObject() : this("New Game Object") { }

		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			transform = components.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform();
			Attach(transform);
			Engine.Register(this);
			foreach (Type type in components)
				if (type != typeof(RectTransform))
					AddComponent(type);
		}

		internal GameObject(string name, Transform transform)
		{
			this.name = name;
			this.transform = transform;
			Attach(transform);
		}

		internal void Attach(Component c)
		{
			c.gameObject = this;
			components.Add(c);
		}

		public bool activeSelf { get { return active; } }

		public bool activeInHierarchy
		{
			get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
		}

		public void SetActive(bool value)
		{
			if (value == active)
				return;
			var before = Engine.ActiveBehaviours(this);
			active = value;
			Engine.ActiveChanged(before);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component AddComponent(Type type)
		{
			var c = (Component)Activator.CreateInstance(type, true);
			Attach(c);
			Engine.Added(c);
			return c;
		}

		public Component GetComponent(Type type) { return components.FirstOrDefault(c => !c.destroyed && type.IsInstanceOfType(c)); }
		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public T[] GetComponents<T>() { return components.Where(c => !c.destroyed).OfType<T>().ToArray(); }
		public T GetComponentInChildren<T>() { return GetComponentsInChildren<T>().FirstOrDefault(); }

		public T[] GetComponentsInChildren<T>()
		{
			var found = new List<T>();
			Collect(transform, found);
			return found.ToArray();
		}

		static void Collect<T>(Transform t, List<T> found)
		{
			if (!t.gameObject.active)
				return;
			found.AddRange(t.gameObject.GetComponents<T>());
			foreach (Transform child in t.children.ToArray())
				Collect(child, found);
		}

		/// <summary>
		/// Any string is compared as it is; Unity reports an error for a tag that is not defined in
		/// the project.
		/// </summary>
		public bool CompareTag(string value) { return tag == value; }
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }
		public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
		public string tag { get { return gameObject.tag; } set { gameObject.tag = value; } }

		public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
		public T GetComponentInChildren<T>() { return gameObject.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>() { return gameObject.GetComponentsInChildren<T>(); }
		public bool CompareTag(string value) { return gameObject.CompareTag(value); }
	}

	public class Behaviour : Component
	{
		bool _enabled = true;

		public bool enabled
		{
			get { return _enabled; }
			set
			{
				if (value == _enabled)
					return;
				var before = Engine.ActiveBehaviours(gameObject);
				_enabled = value;
				Engine.ActiveChanged(before);
			}
		}

		public bool isActiveAndEnabled { get { return _enabled && !destroyed && gameObject.activeInHierarchy; } }
	}

	public class MonoBehaviour : Behaviour
	{
		public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine); }
	}

	public sealed class Coroutine { }

	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public class Transform : Component
	{
		[NotCloned] internal Transform parentField;
		[NotCloned] internal readonly List<Transform> children = new List<Transform>();
		public Vector3 localPosition;
		public Vector3 localScale = Vector3.one;

		public Vector3 position
		{
			// Only adds up the parents' positions: parent scale and rotation never apply here,
			// unlike Unity, where localPosition is scaled and rotated by the parent.
			get { return parentField == null ? localPosition : parentField.position + localPosition; }
			set { localPosition = parentField == null ? value : value - parentField.position; }
		}

		public Transform parent
		{
			get { return parentField; }
			set { SetParent(value, true); }
		}

		public void SetParent(Transform newParent, bool worldPositionStays)
		{
			Vector3 world = position;
			if (parentField != null)
				parentField.children.Remove(this);
			parentField = newParent;
			if (newParent != null)
				newParent.children.Add(this);
			if (worldPositionStays)
				position = world;
		}

		public int childCount { get { return children.Count; } }
		public Transform GetChild(int index) { return children[index]; }
		/// <summary>
		/// Subtracts the world position only; Unity's version also undoes rotation and scale.
		/// </summary>
		public Vector3 InverseTransformPoint(Vector3 point) { return point - position; }
	}

	public class RectTransform : Transform
	{
		public Vector2 anchoredPosition;
		public Vector2 sizeDelta;
	}

	/// <summary>Stand-in only: a field that Instantiate does not copy into the clone.</summary>
	[AttributeUsage(AttributeTargets.Field)]
	internal sealed class NotClonedAttribute : Attribute { }
}
