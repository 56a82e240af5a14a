// The host's part, what Unity does for the scripts: it builds AhorcadoScene, runs about 30 frames a second and
// reads typed lines: click NAME, type NAME TEXT, key escape, wait SECONDS, show [NAME], quit.
// dotnet run --project example -- --data DIR [--android --push N --gcm ID]
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Anfitrion
{
	public static void Main(string[] args)
	{
		Func<string, string> opcion = nombre => Array.IndexOf(args, nombre) is int i && i >= 0 && i + 1 < args.Length ? args[i + 1] : null;
		Application.persistentDataPath = Path.GetFullPath(opcion("--data") ?? ".");
		Directory.CreateDirectory(Application.persistentDataPath);
		string raiz = AppContext.BaseDirectory;
		while (!Directory.Exists(Path.Combine(raiz, "src", "Assets"))) raiz = Path.GetDirectoryName(raiz.TrimEnd('/'));
		Application.dataPath = Path.Combine(raiz, "src", "Assets");
		if (args.Contains("--android"))
		{
			Application.platform = RuntimePlatform.Android;
			AndroidJavaClass.answers["getPushNotifications"] = opcion("--push") == null ? new string[0] : new[] { opcion("--push") };
			AndroidJavaClass.answers["getIdRegistration"] = opcion("--gcm") ?? "-1";
		}
		Iniciar();

		ConcurrentQueue<string> lineas = new ConcurrentQueue<string>();
		new Thread(() => { string l; while ((l = Console.ReadLine()) != null) lineas.Enqueue(l); lineas.Enqueue("quit"); }) { IsBackground = true }.Start();
		float esperarHasta = 0f;
		Stopwatch reloj = Stopwatch.StartNew();
		while (true)
		{
			string linea = null;
			if (Time.time >= esperarHasta && lineas.TryDequeue(out linea) && linea.StartsWith("wait "))
			{
				esperarHasta = Time.time + float.Parse(linea.Substring(5), System.Globalization.CultureInfo.InvariantCulture);
				linea = null;
			}
			if (linea == "quit") { Host.Quit(); return; }
			float dt = (float)reloj.Elapsed.TotalSeconds;
			reloj.Restart();
			Host.Frame(dt, linea == null ? (Action)null : () => Console.Write(Ejecutar(linea)));
			Thread.Sleep(Math.Max(0, 33 - (int)reloj.ElapsedMilliseconds));
		}
	}

	// Registers the scene builders and asks for AhorcadoScene, which the first frame builds.
	public static void Iniciar()
	{
		Escenas.Registrar();
		SceneManager.LoadScene("AhorcadoScene");
		Host.Frame(0f);
	}

	// One typed line, run inside a frame as the UI's event system would; returns what it prints.
	public static string Ejecutar(string linea)
	{
		string[] partes = linea.Trim().Split(' ', 3);
		GameObject objeto = partes.Length > 1 ? GameObject.Find(partes[1]) : null;
		switch (partes[0])
		{
			case "click":
				Button boton = objeto?.GetComponent<Button>();
				if (boton == null) return "no active button " + partes.ElementAtOrDefault(1) + "\n";
				if (!boton.interactable) return partes[1] + " is not interactable\n";
				boton.onClick.Invoke();
				return "";
			case "type":
				InputField campo = objeto?.GetComponent<InputField>();
				if (campo == null) return "no active input field " + partes.ElementAtOrDefault(1) + "\n";
				campo.text = partes.Length > 2 ? partes[2] : "";
				campo.onEndEdit.Invoke(campo.text);
				return "";
			case "key":
				Host.PressKey(KeyCode.Escape);
				return "";
			case "show":
				if (partes.Length > 1 && objeto == null) return "no active object " + partes[1] + "\n";
				return "---- " + SceneManager.GetActiveScene().name + "\n" + Host.Render(objeto);
			default:
				return "unknown: " + linea + " (click NAME, type NAME TEXT, key escape, wait SECONDS, show [NAME], quit)\n";
		}
	}
}
