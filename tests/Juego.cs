using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Sfs2X;
using Sfs2X.Core;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

// One player built by the example's scene builder, against the server stand-in on a free port of 127.0.0.1,
// with rivals played through stubs/Sfs2X. Time runs by frames of 1/30 s.
public class Juego : IDisposable
{
	public readonly int puerto;
	public readonly string carpeta = Path.Combine(Path.GetTempPath(), "ahorcado-" + Guid.NewGuid().ToString("N"));
	public ServidorAhorcado servidor;
	readonly List<Rival> rivales = new List<Rival>();

	public Juego()
	{
		TcpListener libre = new TcpListener(IPAddress.Loopback, 0);
		libre.Start();
		puerto = ((IPEndPoint)libre.LocalEndpoint).Port;
		libre.Stop();
		Directory.CreateDirectory(Path.Combine(carpeta, "Assets", "Resources", "Xml"));
		File.WriteAllText(Path.Combine(carpeta, "Assets", "Resources", "Xml", "config.xml"),
			"<config><ip>127.0.0.1</ip><port>" + puerto + "</port><zone>Ahorcado</zone></config>");
		Application.dataPath = Path.Combine(carpeta, "Assets");
		Application.persistentDataPath = Path.Combine(carpeta, "datos");
		Directory.CreateDirectory(Application.persistentDataPath);
		Application.platform = RuntimePlatform.LinuxPlayer;
		Config.mute = false;
		ArrancarServidor();
	}

	public void ArrancarServidor()
	{
		servidor = new ServidorAhorcado(puerto, "Ahorcado", Path.Combine(carpeta, "jugadores.txt"));
		servidor.Start();
	}

	public void Dispose()
	{
		Host.Quit();
		Host.Reset();
		foreach (Rival r in rivales) r.sfs.Disconnect();
		servidor.Stop();
	}

	public static AhorcadoGameManager Gm { get { return GameObject.Find("GameManager").GetComponent<AhorcadoGameManager>(); } }
	public static string Escena { get { return SceneManager.GetActiveScene().name; } }
	public static bool Activo(string nombre) { return GameObject.Find(nombre) != null; }
	public static string Texto(string nombre) { return GameObject.Find(nombre).GetComponent<Text>().text; }
	public static string Sprite(string nombre) { return GameObject.Find(nombre).GetComponent<Image>().sprite?.name; }

	static string DatosGuardados { get { return Path.Combine(Application.persistentDataPath, "PlayerData1221-2s.xml"); } }

	public static string Guardado(string etiqueta)
	{
		System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
		doc.Load(DatosGuardados);
		return doc.GetElementsByTagName(etiqueta)[0].InnerText;
	}

	// The saved password no longer matches the server's, so the next login is refused.
	public static void ContraseñaErronea()
	{
		File.WriteAllText(DatosGuardados, File.ReadAllText(DatosGuardados).Replace(Guardado("password"), "mala"));
	}

	public void Frame(Action entrada = null)
	{
		foreach (Rival r in rivales) r.sfs.ProcessEvents();
		Host.Frame(1f / 30f, entrada);
	}

	public void Hasta(Func<bool> condicion, string que = "")
	{
		Stopwatch reloj = Stopwatch.StartNew();
		while (!condicion())
		{
			if (reloj.Elapsed.TotalSeconds > 20) throw new TimeoutException("esperando " + que + "\n" + Host.Render());
			Frame();
			Thread.Sleep(1);
		}
	}

	public void Segundos(float segundos)
	{
		for (float t = 0f; t < segundos; t += 1f / 30f) Frame();
	}

	// A typed line of the example, run inside a frame.
	public string Linea(string linea)
	{
		string salida = null;
		Frame(() => salida = Anfitrion.Ejecutar(linea));
		return salida;
	}

	public Rival NuevoRival(string nick)
	{
		Rival r = new Rival(nick);
		rivales.Add(r);
		r.sfs.Connect("127.0.0.1", puerto);
		Hasta(() => r.sfs.IsConnected, "conexión de " + nick);
		SFSObject p = new SFSObject();
		p.PutUtfString("loginType", "1");
		p.PutUtfString("LOGIN_NAME", nick);
		r.sfs.Send(new LoginRequest(nick, "", "Ahorcado", p));
		Hasta(() => r.id != null, "login de " + nick);
		return r;
	}

	// Until the rival has received cmd (one that meets the condition, where one is given); returns the last such.
	public SFSObject Esperar(Rival r, string cmd, Func<SFSObject, bool> condicion = null)
	{
		Func<Tuple<string, SFSObject>, bool> vale = x => x.Item1 == cmd && (condicion == null || condicion(x.Item2));
		Hasta(() => r.recibidos.Any(vale), cmd);
		return r.recibidos.Last(vale).Item2;
	}

	public void Iniciar()
	{
		Anfitrion.Iniciar();
	}

	// Quits the player and starts it again, as a new run of the example with the same saved data.
	public void Reiniciar()
	{
		Host.Quit();
		Host.Reset();
		Iniciar();
	}

	bool Dentro { get { return SmartFoxManager.instance.smartFox?.LastJoinedRoom?.Name == "ahorcadoGame" && Escena == "AhorcadoScene"; } }

	// Until the player is in the game room and the scene that the join reloads has started.
	public void HastaDentro(Func<bool> ademas = null)
	{
		Hasta(() => Dentro && (ademas == null || ademas()), "sala ahorcadoGame");
		Frame();
	}

	public void PrimerLogin(string nick)
	{
		Iniciar();
		Hasta(() => Escena == "nameFormScene", "nameFormScene");
		Linea("type InputNombre " + nick);
		HastaDentro();
	}

	// The player quits; its rival is told.
	public void Salir(Rival rival)
	{
		Host.Quit();
		Host.Reset();
		Esperar(rival, "userConnexion", d => !d.GetBool("connected"));
	}

	public bool TableroListo { get { return Escena == "AhorcadoScene" && GameObject.Find("TemaFrase")?.GetComponent<Text>().text != "" && !Activo("PanelCargando"); } }

	// ana, the player, waits first; bea joins and they are paired in a game where ana has the turn.
	public Rival Emparejar()
	{
		PrimerLogin("ana");
		Rival bea = NuevoRival("bea");
		bea.sfs.Send(new JoinRoomRequest("ahorcadoGame"));
		bea.idGame = Esperar(bea, "newUserGameResponse").GetInt("idGame").ToString();
		Hasta(() => TableroListo, "tablero");
		return bea;
	}

	public static string Letras(int ronda)
	{
		return new string(ServidorAhorcado.Normalizar(ServidorAhorcado.Frases[ronda][0]).Where(c => c != '_').Distinct().ToArray());
	}

	public static string Fallos(int ronda)
	{
		return new string("abcdefghijklmnñopqrstuvwxyz".Where(c => !Letras(ronda).Contains(c)).ToArray());
	}

	bool Respondida { get { return Gm.acierto.activeSelf || Gm.fallo.activeSelf || Gm.partidaTerminada || Gm.panelPalabraPerdida.activeSelf; } }

	void Cerrar()
	{
		if (Activo("Acierto")) Linea("click Acierto");
		if (Activo("Fallo")) Linea("click Fallo");
	}

	// ana clicks a key and the answer is shown.
	public void Letra(char letra)
	{
		Cerrar();
		Linea("click Letra_" + char.ToUpper(letra));
		Hasta(() => Respondida, "respuesta a " + letra);
	}

	// bea plays a letter and ana is shown the answer.
	public void LetraRival(Rival r, char letra)
	{
		Cerrar();
		r.Enviar("moveAhorcadoRequest", "letter", letra.ToString());
		Hasta(() => Respondida, "respuesta a " + letra + " de " + r.nick);
	}
}

public class Rival
{
	public readonly SmartFox sfs = new SmartFox(false);
	public readonly List<Tuple<string, SFSObject>> recibidos = new List<Tuple<string, SFSObject>>();
	public readonly string nick;
	public string id, idGame;

	public Rival(string nick)
	{
		this.nick = nick;
		sfs.AddEventListener(SFSEvent.EXTENSION_RESPONSE, e => recibidos.Add(Tuple.Create((string)e.Params["cmd"], (SFSObject)e.Params["params"])));
		sfs.AddEventListener(SFSEvent.LOGIN, e => id = ((SFSObject)e.Params["data"]).GetUtfString("userId"));
	}

	public void Enviar(string cmd, params string[] pares)
	{
		SFSObject p = new SFSObject();
		p.PutUtfString("idUser", id);
		p.PutUtfString("idGame", idGame);
		for (int i = 0; i < pares.Length; i += 2) p.PutUtfString(pares[i], pares[i + 1]);
		sfs.Send(new ExtensionRequest(cmd, p, null));
	}
}
