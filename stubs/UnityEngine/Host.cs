// Stand-in for the Unity engine's player loop and scene loading, driven by the host program (example/):
// it registers the scene builders, runs the frames, hands in input for one frame and prints the screen.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine.UI;

namespace UnityEngine
{
	public static class Host
	{
		internal static readonly List<GameObject> raices = new List<GameObject>();
		internal static readonly List<Coroutine> rutinas = new List<Coroutine>();
		internal static int cuadro;
		static readonly Dictionary<string, Action> escenas = new Dictionary<string, Action>();
		static string pendiente;
		internal static string activa = "";

		public static void RegisterScene(string name, Action builder) { escenas[name] = builder; }

		internal static void Cargar(string name) { pendiente = name; }

		// Active objects, depth first, parents before children.
		internal static IEnumerable<GameObject> Activos(GameObject g)
		{
			if (!g.activeSelf) return Enumerable.Empty<GameObject>();
			return new[] { g }.Concat(g.transform.hijos.ToArray().SelectMany(h => Activos(h.gameObject)));
		}

		internal static IEnumerable<GameObject> Arbol(GameObject g)
		{
			return new[] { g }.Concat(g.transform.hijos.ToArray().SelectMany(h => Arbol(h.gameObject)));
		}

		internal static IEnumerable<GameObject> Todos() { return raices.ToArray().SelectMany(Activos); }

		static void Ejecutar(Action accion)
		{
			try { accion(); }
			catch (Exception e) { Debug.Log("EXCEPTION " + e); }
		}

		// One frame: Start for new scripts, the host's input (clicks, as the UI's event system), Update,
		// coroutines that are due, then a scene that was asked for.
		public static void Frame(float deltaTime, Action input = null)
		{
			cuadro++;
			Time.deltaTime = deltaTime;
			Time.time += deltaTime;
			List<MonoBehaviour> scripts = Todos().SelectMany(g => g.componentes.OfType<MonoBehaviour>()).ToList();
			foreach (MonoBehaviour m in scripts.Where(m => !m.iniciado))
				if (m.Vivo && m.gameObject.activeInHierarchy) { m.iniciado = true; Ejecutar(() => m.Llamar("Start")); }
			if (input != null) Ejecutar(input);
			foreach (MonoBehaviour m in scripts)
				if (m.iniciado && m.Vivo && m.gameObject.activeInHierarchy) Ejecutar(() => m.Llamar("Update"));
			foreach (Coroutine c in rutinas.ToArray())
			{
				if (!c.dueño.Vivo || !c.dueño.gameObject.activeInHierarchy) rutinas.Remove(c);
				else if (c.cuadro < cuadro && Time.time >= c.hasta) Ejecutar(() => { if (!c.Avanzar()) rutinas.Remove(c); });
			}
			Input.teclas.Clear();
			Input.toques = new Touch[0];
			if (pendiente != null)
			{
				activa = pendiente;
				pendiente = null;
				foreach (GameObject g in raices.Where(g => !g.persistente).ToArray()) g.Destruir();
				if (escenas.TryGetValue(activa, out Action builder)) builder();
			}
		}

		public static void PressKey(KeyCode key) { Input.teclas.Add(key); }

		public static void SetTouches(params Touch[] touches) { Input.toques = touches; }

		// An object outside the scene, as a prefab asset is.
		public static GameObject Prefab(string name)
		{
			GameObject g = new GameObject(name);
			raices.Remove(g);
			return g;
		}

		public static void Quit()
		{
			foreach (MonoBehaviour m in Todos().SelectMany(g => g.componentes.OfType<MonoBehaviour>()).ToList())
				Ejecutar(() => m.Llamar("OnApplicationQuit"));
		}

		// Destroys every object, kept ones too, and forgets the time: a new start in the same process.
		public static void Reset()
		{
			foreach (GameObject g in raices.ToArray()) g.Destruir();
			rutinas.Clear();
			pendiente = null;
			activa = "";
			Time.time = 0f;
		}

		// The plain text renderer: one line for each active object that shows a text or a visible sprite.
		public static string Render(GameObject root = null)
		{
			StringBuilder sb = new StringBuilder();
			foreach (GameObject g in root == null ? Todos() : Activos(root))
			{
				int nivel = root == null ? -1 : 0;
				for (Transform p = g.transform; p != null && p != root?.transform; p = p.parent) nivel++;
				string sangria = new string(' ', 2 * nivel);
				foreach (Component c in g.componentes)
				{
					if (c is Text t && !string.IsNullOrEmpty(t.text)) sb.AppendLine(sangria + g.name + ": \"" + t.text.Replace("\n", " ") + "\"");
					if (c is Image i && i.sprite != null && i.color.a > 0f) sb.AppendLine(sangria + g.name + " [" + i.sprite.name + "]");
				}
			}
			return sb.ToString();
		}
	}
}

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single, Additive }

	public struct Scene
	{
		public string name { get { return Host.activa; } }
	}

	public static class SceneManager
	{
		// The scene changes at the end of the frame; the host's builder for that name fills it.
		public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) { Host.Cargar(sceneName); }

		public static Scene GetActiveScene() { return new Scene(); }
	}
}
