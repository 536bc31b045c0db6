// Stand-in for the rest of Unity's engine that src/ calls: meshes, renderers, the orthographic
// camera, audio (the console is the speaker), assets, the application, screen, input, time, the
// log, the movie player and the attributes. Only the members that src/ calls.
using System;
using System.Globalization;

namespace UnityEngine
{
	public class Mesh : Object
	{
		Vector3[] m_Vertices = new Vector3[0];
		Color[] m_Colors = new Color[0];
		public Bounds bounds;

		// As Unity's, the arrays are copies.
		public Vector3[] vertices { get { return (Vector3[])m_Vertices.Clone(); } set { m_Vertices = (Vector3[])value.Clone(); } }
		public Color[] colors { get { return (Color[])m_Colors.Clone(); } set { m_Colors = (Color[])value.Clone(); } }
	}

	public class MeshFilter : Component
	{
		Mesh m_Mesh;

		public Mesh mesh { get { return m_Mesh ?? (m_Mesh = new Mesh()); } set { m_Mesh = value; } }
	}

	public class Material : Object
	{
		public Color color = Color.white;
	}

	public class Renderer : Component
	{
		Material m_Material;
		/// <summary>
		/// A plain field that stays false until something sets it, whereas Unity works out
		/// isVisible from whether any camera renders the object.
		/// </summary>
		public bool isVisible;

		public Material material { get { return m_Material ?? (m_Material = new Material { name = "Default (Instance)" }); } }
	}

	/// <summary>
	/// Orthographic, looking down z: orthographicSize is half the view's height in world units.
	/// </summary>
	public class Camera : Behaviour
	{
		public float orthographicSize = 5;
		public Rect rect = new Rect(0, 0, 1, 1);
		public int cullingMask = -1;

		/// <summary>
		/// Gives the first active, enabled camera in World.Objects, whatever its tag. Unity's
		/// Camera.main gives the first enabled camera tagged MainCamera.
		/// </summary>
		public static Camera main
		{
			get
			{
				foreach (GameObject go in World.Objects())
					if (go.activeInHierarchy && go.GetComponent<Camera>() is Camera cam && cam.enabled)
						return cam;
				return null;
			}
		}

		float HalfWidth { get { return orthographicSize * (rect.width * Screen.width) / (rect.height * Screen.height); } }

		public Vector3 WorldToViewportPoint(Vector3 p)
		{
			Vector3 c = transform.position;
			return new Vector3((p.x - c.x) / (2 * HalfWidth) + 0.5f, (p.y - c.y) / (2 * orthographicSize) + 0.5f, p.z - c.z);
		}

		public Vector3 ViewportToWorldPoint(Vector3 v)
		{
			Vector3 c = transform.position;
			return new Vector3(c.x + (v.x - 0.5f) * 2 * HalfWidth, c.y + (v.y - 0.5f) * 2 * orthographicSize, c.z + v.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 p)
		{
			Vector3 v = WorldToViewportPoint(p);
			return new Vector3((rect.x + v.x * rect.width) * Screen.width, (rect.y + v.y * rect.height) * Screen.height, v.z);
		}

		public Vector3 ScreenToWorldPoint(Vector3 s)
		{
			return ViewportToWorldPoint(new Vector3((s.x / Screen.width - rect.x) / rect.width, (s.y / Screen.height - rect.y) / rect.height, s.z));
		}

		internal bool Sees(Vector3 p)
		{
			Vector3 v = WorldToViewportPoint(p);
			return v.x >= 0 && v.x <= 1 && v.y >= 0 && v.y <= 1;
		}
	}

	public class AudioClip : Object
	{
		public AudioClip(string name) { this.name = name; }
	}

	/// <summary>
	/// The speaker is the console: Play prints the object's name, PlayOneShot the clip's, each with
	/// the volume.
	/// </summary>
	public class AudioSource : Behaviour
	{
		public float volume = 1;
		public float time;
		public bool isPlaying { get; private set; }

		public void Play()
		{
			isPlaying = true;
			World.Print("play " + name + " " + Format(volume));
		}

		public void Stop() { isPlaying = false; }

		public void PlayOneShot(AudioClip clip)
		{
			if (clip == null)
				Debug.LogError("PlayOneShot was called with a null AudioClip.");
			else
				World.Print("play " + clip.name + " " + Format(volume));
		}

		internal static string Format(float f) { return f.ToString("0.##", CultureInfo.InvariantCulture); }
	}

	public class TextAsset : Object
	{
		public string text;

		public TextAsset(string text) { this.text = text; }
	}

	public class AsyncOperation
	{
		public float progress;
	}

	public static class Application
	{
		public static void LoadLevel(string name) { World.RequestLoad(name, 0, null); }

		public static AsyncOperation LoadLevelAsync(string name)
		{
			AsyncOperation op = new AsyncOperation();
			World.RequestLoad(name, 1, op);
			return op;
		}

		public static void Quit()
		{
			World.Print("quit");
			World.Quit = true;
		}

		public static void OpenURL(string url) { World.Print("url " + url); }
	}

	public static class Resources
	{
		public static T Load<T>(string path) where T : Object
		{
			World.Assets.TryGetValue(path, out Object asset);
			return asset as T;
		}
	}

	public static class Screen
	{
		public static int width = 1024, height = 768;
		public static float dpi = 160;
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public int fingerId;
		public Vector2 position;
		public TouchPhase phase;
	}

	public static class Input
	{
		static bool s_bDown, s_bUp;

		public static Touch[] touches { get; private set; }
		public static Vector3 mousePosition { get; private set; }

		public static bool GetMouseButtonDown(int button) { return button == 0 && s_bDown; }
		public static bool GetMouseButtonUp(int button) { return button == 0 && s_bUp; }

		/// <summary>
		/// What the player holds for the next frame.
		/// </summary>
		public static void Set(Touch[] frameTouches, Vector3 mouse, bool bDown, bool bUp)
		{
			touches = frameTouches;
			mousePosition = mouse;
			s_bDown = bDown;
			s_bUp = bUp;
		}
	}

	public static class Time
	{
		/// <summary>
		/// Fixed at one thirtieth of a second, the frame length the player steps by, where Unity
		/// measures each frame. So Time.time is World.Frame / 30, which is 1 after frame 30.
		/// </summary>
		public static float deltaTime { get { return 1 / 30f; } }
		public static float time { get { return World.Frame / 30f; } }
	}

	public static class Debug
	{
		public static void Log(object message) { World.Print("log " + message); }
		public static void LogWarning(object message) { World.Print("warning " + message); }
		public static void LogError(object message) { World.Print("error " + message); }
	}

	public enum FullScreenMovieControlMode { Full, Minimal, CancelOnInput, Hidden }

	public static class Handheld
	{
		public static void PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode)
		{
			World.Print("movie " + path);
		}
	}

	public class WaitForSeconds
	{
		internal float m_fSeconds;

		public WaitForSeconds(float seconds) { m_fSeconds = seconds; }
	}

	public class ExecuteInEditMode : Attribute { }

	public class RequireComponent : Attribute
	{
		public RequireComponent(Type type) { }
	}

	public class AddComponentMenu : Attribute
	{
		public AddComponentMenu(string menuName) { }
	}
}
