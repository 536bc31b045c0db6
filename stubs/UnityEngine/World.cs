// Stand-in for Unity's player loop: the loaded scene, the lifecycle (Awake, OnEnable, Start,
// Update, coroutines, LateUpdate, OnDisable), Destroy at the end of the frame, Instantiate, scene
// loads, the registered scenes and assets, and the console that every printed line goes to.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;

namespace UnityEngine
{
	public static class World
	{
		class Routine
		{
			public MonoBehaviour owner;
			public IEnumerator routine;
			public int resumeFrame;
		}

		public static System.IO.TextWriter Out = Console.Out;
		public static readonly Dictionary<string, Action> Scenes = new Dictionary<string, Action>();
		public static readonly Dictionary<string, Object> Assets = new Dictionary<string, Object>();
		public static bool Quit;

		internal static int Generation;
		internal static int Frame;
		internal static bool Building;
		internal static readonly List<GameObject> Roots = new List<GameObject>();

		static readonly List<Routine> s_Routines = new List<Routine>();
		static readonly List<Object> s_Destroyed = new List<Object>();
		static readonly Dictionary<(Type, string), MethodInfo> s_Methods = new Dictionary<(Type, string), MethodInfo>();
		static string s_szPendingLevel;
		static int s_iPendingFrame;
		static AsyncOperation s_PendingOp;

		public static void Print(string szLine)
		{
			Out.WriteLine(Time.time.ToString("F2", CultureInfo.InvariantCulture) + " " + szLine);
		}

		/// <summary>
		/// A new start of the program: every object of the last one is gone, time is 0.
		/// </summary>
		public static void Reset()
		{
			Unload();
			Generation++;
			Frame = 0;
			Quit = false;
			Scenes.Clear();
			Assets.Clear();
			s_szPendingLevel = null;
			Input.Set(new Touch[0], Vector3.zero, false, false);
			Random.seed = Environment.TickCount;
		}

		/// <summary>
		/// The objects of the loaded scene, active or not, in hierarchy order.
		/// </summary>
		public static IEnumerable<GameObject> Objects()
		{
			List<GameObject> all = new List<GameObject>();
			foreach (GameObject root in Roots.ToArray())
				Collect(root.transform, all, false);
			return all;
		}

		static void Collect(Transform t, List<GameObject> all, bool bActiveOnly)
		{
			if (bActiveOnly && !t.gameObject.activeSelf)
				return;
			all.Add(t.gameObject);
			foreach (Transform child in t.children.ToArray())
				Collect(child, all, bActiveOnly);
		}

		internal static bool Live(GameObject go)
		{
			return !Building && !go.asset && Object.Alive(go);
		}

		public static void LoadScene(string szName)
		{
			if (!Scenes.ContainsKey(szName))
			{
				Debug.LogError("Level '" + szName + "' couldn't be loaded because it has not been added to the build settings.");
				return;
			}
			Unload();
			Print("scene " + szName);
			Building = true;
			try
			{
				Scenes[szName]();
			}
			finally
			{
				Building = false;
			}
			GameObject[] roots = Roots.ToArray();
			foreach (GameObject root in roots)
				FillSerialized(root);
			foreach (GameObject root in roots)
				Activate(root);
		}

		static void Unload()
		{
			foreach (GameObject root in Roots.ToArray())
				Kill(root);
			Roots.Clear();
			s_Routines.Clear();
			s_Destroyed.Clear();
		}

		internal static void RequestLoad(string szName, int iFrameDelay, AsyncOperation op)
		{
			s_szPendingLevel = szName;
			s_iPendingFrame = Frame + iFrameDelay;
			s_PendingOp = op;
		}

		/// <summary>
		/// Takes a prefab built by the player out of the scene and registers it under its path.
		/// </summary>
		public static void AddAsset(string szPath, GameObject prefab)
		{
			Roots.Remove(prefab);
			FillSerialized(prefab);
			MarkAsset(prefab.transform);
			Assets[szPath] = prefab;
		}

		static void MarkAsset(Transform t)
		{
			t.gameObject.asset = true;
			foreach (Transform child in t.children)
				MarkAsset(child);
		}

		// ----------------- LIFECYCLE ---------

		internal static void Activate(GameObject go)
		{
			if (!Live(go) || !go.activeInHierarchy)
				return;
			foreach (Component c in go.components.ToArray())
				Wake(c as MonoBehaviour);
			foreach (Transform child in go.transform.children.ToArray())
				Activate(child.gameObject);
		}

		internal static void Wake(MonoBehaviour mb)
		{
			if (!Object.Alive(mb) || !Live(mb.gameObject) || !mb.gameObject.activeInHierarchy)
				return;
			if (!mb.awoken)
			{
				mb.awoken = true;
				Call(mb, "Awake", null);
			}
			if (mb.enabled && !mb.onEnableCalled && mb.gameObject.activeInHierarchy)
			{
				mb.onEnableCalled = true;
				Call(mb, "OnEnable", null);
			}
		}

		internal static void Deactivate(GameObject go)
		{
			foreach (Component c in go.components.ToArray())
				if (c is MonoBehaviour mb)
					Sleep(mb);
			foreach (Transform child in go.transform.children.ToArray())
				Deactivate(child.gameObject);
		}

		internal static void Sleep(MonoBehaviour mb)
		{
			if (mb.onEnableCalled)
			{
				mb.onEnableCalled = false;
				Call(mb, "OnDisable", null);
			}
		}

		public static void Destroy(Object obj)
		{
			if (Object.Alive(obj))
				s_Destroyed.Add(obj);
		}

		static void Kill(GameObject go)
		{
			// No OnDestroy is called on the scripts of a killed object, whereas Unity sends
			// OnDestroy to each awoken script when its object is destroyed or its scene is
			// unloaded.
			Deactivate(go);
			MarkDestroyed(go.transform);
		}

		static void MarkDestroyed(Transform t)
		{
			t.gameObject.destroyed = true;
			foreach (Component c in t.gameObject.components)
				c.destroyed = true;
			foreach (Transform child in t.children)
				MarkDestroyed(child);
		}

		static bool Runs(MonoBehaviour mb)
		{
			return Object.Alive(mb) && mb.awoken && mb.enabled && mb.gameObject.activeInHierarchy;
		}

		/// <summary>
		/// One frame: Start for the components that haven't started, Update, coroutines,
		/// LateUpdate, visibility, then the destroys and the scene load of the frame.
		/// </summary>
		public static void Step()
		{
			List<GameObject> active = new List<GameObject>();
			foreach (GameObject root in Roots.ToArray())
				Collect(root.transform, active, true);
			List<MonoBehaviour> all = new List<MonoBehaviour>();
			foreach (GameObject go in active)
				all.AddRange(go.GetComponents<MonoBehaviour>());

			foreach (MonoBehaviour mb in all)
				if (Runs(mb) && !mb.started)
				{
					mb.started = true;
					Call(mb, "Start", null);
				}
			foreach (MonoBehaviour mb in all)
				if (Runs(mb) && mb.started)
					Call(mb, "Update", null);
			foreach (Routine r in s_Routines.ToArray())
			{
				if (!Runs(r.owner))
					s_Routines.Remove(r);
				else if (r.resumeFrame <= Frame && !Advance(r))
					s_Routines.Remove(r);
			}
			foreach (MonoBehaviour mb in all)
				if (Runs(mb) && mb.started)
					Call(mb, "LateUpdate", null);
			UpdateVisibility(active);

			foreach (Object obj in s_Destroyed.ToArray())
			{
				if (!Object.Alive(obj))
					continue;
				if (obj is GameObject go)
				{
					Kill(go);
					if (go.transform.parent != null)
						go.transform.parent.children.Remove(go.transform);
					Roots.Remove(go);
				}
				else if (obj is Component c)
				{
					if (c is MonoBehaviour mb)
						Sleep(mb);
					c.gameObject.RemoveNow(c);
				}
				else
					obj.destroyed = true;
			}
			s_Destroyed.Clear();

			if (s_szPendingLevel != null && Frame >= s_iPendingFrame)
			{
				string szLevel = s_szPendingLevel;
				s_szPendingLevel = null;
				if (s_PendingOp != null)
					s_PendingOp.progress = 1;
				LoadScene(szLevel);
			}
			Frame++;
		}

		/// <summary>
		/// A renderer that a camera's view takes in, or lets out, hears OnBecameVisible or
		/// OnBecameInvisible.
		/// </summary>
		static void UpdateVisibility(List<GameObject> active)
		{
			List<Camera> cameras = new List<Camera>();
			foreach (GameObject go in active)
				foreach (Camera cam in go.GetComponents<Camera>())
					if (cam.enabled)
						cameras.Add(cam);
			foreach (GameObject go in active)
			{
				Renderer r = go.GetComponent<Renderer>();
				if (!r)
					continue;
				bool bVisible = cameras.Exists(cam => cam.Sees(go.transform.position));
				if (bVisible != r.isVisible)
				{
					r.isVisible = bVisible;
					go.SendMessage(bVisible ? "OnBecameVisible" : "OnBecameInvisible");
				}
			}
		}

		// ----------------- COROUTINES ---------

		internal static void StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			// The routine starts even when the owner's object is inactive, where Unity logs an
			// error and starts nothing; here it is then dropped at the next Step, because Runs
			// fails.
			Routine r = new Routine();
			r.owner = owner;
			r.routine = routine;
			if (Advance(r))
				s_Routines.Add(r);
		}

		static bool Advance(Routine r)
		{
			try
			{
				if (!r.routine.MoveNext())
					return false;
			}
			catch (Exception e)
			{
				LogException(e);
				return false;
			}
			WaitForSeconds wait = r.routine.Current as WaitForSeconds;
			// Waits are counted in frames at a fixed 30 per second, not in game time as in Unity.
			// For example, 0.1 seconds gives ceil(3 - 0.001) = 3 frames, and anything other than
			// WaitForSeconds, null included, resumes one frame later.
			r.resumeFrame = Frame + (wait == null ? 1 : Math.Max(1, (int)Math.Ceiling(wait.m_fSeconds * 30 - 0.001)));
			return true;
		}

		// ----------------- MESSAGES ---------

		/// <summary>
		/// Calls the method of that name, private ones too, as Unity does; an exception is logged
		/// and the frame goes on.
		/// </summary>
		internal static void Call(Component c, string szMethod, object value)
		{
			if (c == null)
				return;
			MethodInfo method = FindMethod(c.GetType(), szMethod);
			if (method == null)
				return;
			int iParams = method.GetParameters().Length;
			if (iParams > 1)
				return;
			try
			{
				// The return value is dropped, so a Start, or any other message, written as an
				// IEnumerator only builds its iterator and none of its body runs; Unity runs such
				// a Start as a coroutine.
				method.Invoke(c, iParams == 0 ? null : new object[] { value });
			}
			catch (TargetInvocationException e)
			{
				LogException(e.InnerException);
			}
		}

		static MethodInfo FindMethod(Type type, string szMethod)
		{
			if (s_Methods.TryGetValue((type, szMethod), out MethodInfo found))
				return found;
			for (Type t = type; t != null && found == null; t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (m.Name == szMethod && m.GetParameters().Length <= 1)
					{
						found = m;
						break;
					}
			s_Methods[(type, szMethod)] = found;
			return found;
		}

		static void LogException(Exception e)
		{
			Debug.LogError(e.GetType().Name + ": " + e.Message + (Environment.GetEnvironmentVariable("UNITY_STACK") != null ? "\n" + e.StackTrace : ""));
		}

		// ----------------- INSTANTIATE ---------

		/// <summary>
		/// Unity's serialized fields: public ones without [NonSerialized], of the scripts below
		/// MonoBehaviour.
		/// </summary>
		static IEnumerable<FieldInfo> SerializedFields(Type type)
		{
			for (Type t = type; t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
					if (!f.IsDefined(typeof(NonSerializedAttribute), false))
						yield return f;
		}

		/// <summary>
		/// Strings, lists and arrays that a scene or prefab leaves unset are empty, as Unity's loader
		/// makes them.
		/// </summary>
		static void FillSerialized(GameObject go)
		{
			foreach (Component c in go.components)
				foreach (FieldInfo f in SerializedFields(c.GetType()))
				{
					if (f.GetValue(c) != null)
						continue;
					if (f.FieldType == typeof(string))
						f.SetValue(c, string.Empty);
					else if (f.FieldType.IsArray)
						f.SetValue(c, Array.CreateInstance(f.FieldType.GetElementType(), 0));
					else if (f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(List<>))
						f.SetValue(c, Activator.CreateInstance(f.FieldType));
				}
			foreach (Transform child in go.transform.children)
				FillSerialized(child.gameObject);
		}

		internal static GameObject Instantiate(GameObject original)
		{
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			bool bBuilding = Building;
			Building = true;
			GameObject copy = Copy(original, map);
			Building = bBuilding;
			foreach (KeyValuePair<Object, Object> pair in map)
				if (pair.Key is MonoBehaviour)
					foreach (FieldInfo f in SerializedFields(pair.Key.GetType()))
						f.SetValue(pair.Value, Remap(f.GetValue(pair.Key), map));
			copy.name = original.name + "(Clone)";
			copy.transform.localPosition = original.transform.position;
			Activate(copy);
			return copy;
		}

		static GameObject Copy(GameObject original, Dictionary<Object, Object> map)
		{
			GameObject copy = new GameObject(original.name);
			copy.SetActive(original.activeSelf);
			copy.layer = original.layer;
			copy.transform.localPosition = original.transform.localPosition;
			map[original] = copy;
			map[original.transform] = copy.transform;
			foreach (Component c in original.components)
				if (!(c is Transform))
					map[c] = copy.AddComponent(c.GetType());
			foreach (Transform child in original.transform.children)
				Copy(child.gameObject, map).transform.parent = copy.transform;
			return copy;
		}

		static object Remap(object value, Dictionary<Object, Object> map)
		{
			if (value is Object obj)
				return map.TryGetValue(obj, out Object mapped) ? mapped : obj;
			if (value is Array array)
			{
				Array result = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
				for (int i = 0; i < array.Length; i++)
					result.SetValue(Remap(array.GetValue(i), map), i);
				return result;
			}
			if (value is IList list && value.GetType().IsGenericType)
			{
				IList result = (IList)Activator.CreateInstance(value.GetType());
				foreach (object item in list)
					result.Add(Remap(item, map));
				return result;
			}
			return value;
		}
	}
}
