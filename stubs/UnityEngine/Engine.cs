// Stand-in for the Unity engine's services and value types (UnityEngine.dll): application, time, input, log,
// resources, the phone bridge and the small structs, as far as the Ahorcado scripts use them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public enum RuntimePlatform { LinuxPlayer, Android }

	public enum KeyCode { Escape }

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public enum CursorMode { Auto, ForceSoftware }

	public static class Application
	{
		// Set by the host: the device, where saved data lives, and the folder that holds Resources/.
		public static RuntimePlatform platform = RuntimePlatform.LinuxPlayer;
		public static string persistentDataPath = "";
		public static string dataPath = "";

		public static bool isWebPlayer { get { return false; } }

		/// <summary>
		/// Only logs a line; in Unity, Quit closes a built player.
		/// </summary>
		public static void Quit() { Debug.Log("Application.Quit"); }
	}

	public static class Time
	{
		public static float timeScale = 1f;
		public static float deltaTime;
		public static float time;
	}

	public static class Screen
	{
		public static int width = 768;
	}

	public struct Touch
	{
		public int fingerId;
		public TouchPhase phase;
		public Vector2 deltaPosition;
		public float deltaTime;
	}

	public static class Input
	{
		internal static readonly HashSet<KeyCode> teclas = new HashSet<KeyCode>();
		internal static Touch[] toques = new Touch[0];

		/// <summary>
		/// GetKey is true only in the frame that Host.PressKey filled, just like GetKeyDown; in
		/// Unity, GetKey stays true while the key is held.
		/// </summary>
		public static bool GetKeyDown(KeyCode key) { return teclas.Contains(key); }

		public static bool GetKey(KeyCode key) { return teclas.Contains(key); }

		public static Touch[] touches { get { return toques; } }
	}

	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message); }
	}

	public static class AudioListener
	{
		public static float volume = 1f;
	}

	public static class Cursor
	{
		public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode) { }
	}

	public static class Security
	{
		public static bool PrefetchSocketPolicy(string ip, int atPort, int timeout) { return true; }
	}

	public static class AndroidJNI
	{
		public static int AttachCurrentThread() { return 0; }
	}

	// Stands in for the phone and its Java plug-in: each static method answers what the host put in answers.
	public class AndroidJavaClass
	{
		public static readonly Dictionary<string, object> answers = new Dictionary<string, object>();

		public AndroidJavaClass(string className) { }

		public T CallStatic<T>(string methodName, params object[] args) { return (T)answers[methodName]; }
	}

	public static class Resources
	{
		public static Object Load(string path) { return Load<TextAsset>(path); }

		// Files under <dataPath>/Resources; the art is missing, so a sprite or texture is a blank named after its file.
		public static T Load<T>(string path) where T : Object
		{
			// A sprite or texture is returned even for a path with no file, where Unity returns
			// null.
			if (typeof(T) == typeof(Sprite) || typeof(T) == typeof(Texture2D))
			{
				T blanco = (T)Activator.CreateInstance(typeof(T));
				blanco.name = Path.GetFileName(path);
				return blanco;
			}
			string carpeta = Path.Combine(Application.dataPath, "Resources", Path.GetDirectoryName(path));
			string fichero = Directory.Exists(carpeta) ? Directory.GetFiles(carpeta, Path.GetFileName(path) + ".*").FirstOrDefault() : null;
			return fichero == null ? null : new TextAsset(File.ReadAllText(fichero)) { name = Path.GetFileName(path) } as T;
		}
	}

	public class TextAsset : Object
	{
		public TextAsset(string text) { this.text = text; }

		public string text { get; }
	}

	public class Sprite : Object { }

	public class Texture2D : Object { }

	public class Animation : Behaviour
	{
		/// <summary>
		/// Plays nothing and always returns true, whereas Unity returns false when there is no clip
		/// to play.
		/// </summary>
		public bool Play() { return true; }
	}

	public struct Color
	{
		public float r, g, b, a;

		public Color(float r, float g, float b, float a = 1f) { this.r = r; this.g = g; this.b = b; this.a = a; }

		public static Color clear { get { return new Color(0f, 0f, 0f, 0f); } }
		public static Color white { get { return new Color(1f, 1f, 1f, 1f); } }
	}

	public struct Color32
	{
		public byte r, g, b, a;

		public Color32(byte r, byte g, byte b, byte a) { this.r = r; this.g = g; this.b = b; this.a = a; }

		public static implicit operator Color(Color32 c) { return new Color(c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f); }
	}

	public struct Vector2
	{
		public float x, y;

		public Vector2(float x, float y) { this.x = x; this.y = y; }

		public static Vector2 zero { get { return new Vector2(0f, 0f); } }

		public void Set(float newX, float newY) { x = newX; y = newY; }
	}

	public struct Vector3
	{
		public float x, y, z;

		public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
	}

	public struct Rect
	{
		public float x, y, width, height;

		public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
	}
}
