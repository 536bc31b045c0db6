// Stand-in for Unity's object model (UnityEngine.Object, GameObject, Component, Behaviour,
// MonoBehaviour, ScriptableObject, Transform): only the members that src/ calls. The lifecycle
// itself is run by World.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		internal bool destroyed;
		internal readonly int generation = World.Generation;

		public virtual string name { get; set; }

		// As in Unity, a destroyed object, or one left from an earlier start, compares equal to null.
		internal static bool Alive(Object o)
		{
			return !ReferenceEquals(o, null) && !o.destroyed && o.generation == World.Generation;
		}

		public static implicit operator bool(Object o) { return Alive(o); }

		public static bool operator ==(Object a, Object b)
		{
			bool aNull = !Alive(a), bNull = !Alive(b);
			return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) { return !(a == b); }

		public override string ToString() { return name + " (" + GetType().Name + ")"; }

		public static void Destroy(Object obj) { World.Destroy(obj); }

		/// <summary>
		/// The original is cast to GameObject, so passing a component or a ScriptableObject throws
		/// InvalidCastException. Unity's Object.Instantiate clones any object, and for a component
		/// it returns the matching component of the clone.
		/// </summary>
		public static Object Instantiate(Object original) { return World.Instantiate((GameObject)original); }
	}

	public class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool asset;
		bool m_bActive = true;
		public int layer;
		public Transform transform { get; private set; }
		public GameObject gameObject { get { return this; } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }

		public GameObject(string name)
		{
			this.name = name;
			transform = new Transform();
			transform.go = this;
			components.Add(transform);
			World.Roots.Add(this);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		internal Component AddComponent(Type type)
		{
			Component c = (Component)Activator.CreateInstance(type, true);
			c.go = this;
			components.Add(c);
			if (World.Live(this))
				World.Wake(c as MonoBehaviour);
			return c;
		}

		internal void RemoveNow(Component c)
		{
			components.Remove(c);
			c.destroyed = true;
		}

		public T GetComponent<T>() where T : Component { return (T)GetComponent(typeof(T)); }

		internal Component GetComponent(Type type)
		{
			foreach (Component c in components)
				if (type.IsInstanceOfType(c) && !c.destroyed)
					return c;
			return null;
		}

		internal IEnumerable<T> GetComponents<T>() where T : Component
		{
			foreach (Component c in components.ToArray())
				if (c is T t && !c.destroyed)
					yield return t;
		}

		public bool activeSelf { get { return m_bActive; } }

		public bool activeInHierarchy
		{
			get { return m_bActive && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
		}

		public void SetActive(bool bActive)
		{
			if (bActive == m_bActive)
				return;
			bool bWasActive = activeInHierarchy;
			m_bActive = bActive;
			if (!World.Live(this))
				return;
			if (bWasActive && !activeInHierarchy)
				World.Deactivate(this);
			else if (!bWasActive && activeInHierarchy)
				World.Activate(this);
		}

		public void SendMessage(string methodName) { SendMessage(methodName, null); }

		/// <summary>
		/// A method name that no component has is skipped silently here, whereas Unity's
		/// SendMessage with its default options logs an error when nothing receives the message.
		/// </summary>
		public void SendMessage(string methodName, object value)
		{
			foreach (Component c in components.ToArray())
				if (Alive(c))
					World.Call(c, methodName, value);
		}
	}

	public class Component : Object
	{
		internal GameObject go;

		public GameObject gameObject { get { return go; } }
		public Transform transform { get { return go.transform; } }
		public override string name { get { return go.name; } set { go.name = value; } }

		public T GetComponent<T>() where T : Component { return go.GetComponent<T>(); }

		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
	}

	public class Behaviour : Component
	{
		bool m_bEnabled = true;

		public bool enabled
		{
			get { return m_bEnabled; }
			set
			{
				if (value == m_bEnabled)
					return;
				m_bEnabled = value;
				if (this is MonoBehaviour mb && mb.awoken && World.Live(go))
				{
					if (value)
						World.Wake(mb);
					else
						World.Sleep(mb);
				}
			}
		}
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, onEnableCalled, started;

		public void StartCoroutine(IEnumerator routine) { World.StartCoroutine(this, routine); }

		public static void print(object message) { Debug.Log(message); }
	}

	public class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject
		{
			return (T)Activator.CreateInstance(typeof(T), true);
		}
	}

	/// <summary>
	/// Translation only: position is the parent's position plus localPosition.
	/// </summary>
	public class Transform : Component, IEnumerable
	{
		internal Transform m_Parent;
		internal readonly List<Transform> children = new List<Transform>();
		public Vector3 localPosition;

		public Vector3 position
		{
			get { return m_Parent == null ? localPosition : m_Parent.position + localPosition; }
			set { localPosition = m_Parent == null ? value : value - m_Parent.position; }
		}

		public Transform parent
		{
			get { return m_Parent; }
			set
			{
				Vector3 vPosition = position;
				if (m_Parent != null)
					m_Parent.children.Remove(this);
				else
					World.Roots.Remove(gameObject);
				m_Parent = value;
				if (value != null)
					value.children.Add(this);
				else if (!gameObject.asset)
					World.Roots.Add(gameObject);
				position = vPosition;
			}
		}

		public Transform Find(string childName)
		{
			// Only direct children are matched, by exact name; Unity's Transform.Find also takes a
			// slash-separated path down to deeper children.
			return children.Find(child => child.name == childName);
		}

		public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }

		/// <summary>
		/// Only the world position is subtracted, unlike Unity, which also undoes rotation and
		/// scale.
		/// </summary>
		public Vector3 InverseTransformPoint(Vector3 point) { return point - position; }
	}
}
