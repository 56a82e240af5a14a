// Stand-in for the game's server (SmartFoxServer 2X with the Ahorcado zone extension): a plain program that
// logs players in, keeps them in a small file, pairs them into games held in memory and plays the Hangman
// rules, answering the client over the wire format of stubs/Sfs2X.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Sfs2X.Entities.Data;
using Sfs2X.Util;

public class ServidorAhorcado
{
	// Each phrase with its category.
	public static readonly string[][] Frases = {
		new[] { "Más vale tarde que nunca", "Refranes" },
		new[] { "El señor de los anillos", "Películas" },
		new[] { "Cien años de soledad", "Libros" },
		new[] { "La casa de papel", "Series" },
	};

	const string SalaJuego = "ahorcadoGame";
	const int ErroresRonda = 5, PalabrasPartida = 3, PuntosLetra = 10;

	class Cliente
	{
		public TcpClient tcp;
		public StreamWriter escritor;
		public Jugador jugador;
		public string sala;
	}

	class Jugador
	{
		public string id, nick, password;
		public Cliente cliente;
		public Partida actual;
		public bool esperando, verFinRonda;
	}

	class Partida
	{
		public int id, ronda;
		public Jugador[] jugadores;
		public string turno, ganador = "-1", ultimoGanadorRonda = "", frasePrevia = "";
		public bool pasarTurno;
		public int[] errores = new int[2], palabras = new int[2], puntos = new int[2];
		public SFSArray letras = new SFSArray();

		public IEnumerable<ISFSObject> Jugadas { get { return Enumerable.Range(0, letras.Size()).Select(letras.GetSFSObject); } }

		public string[] Frase { get { return Frases[ronda % Frases.Length]; } }
		public string Normalizada { get { return Normalizar(Frase[0]); } }
		public int Yo(Jugador j) { return Array.IndexOf(jugadores, j); }
		public Jugador Rival(Jugador j) { return jugadores[1 - Yo(j)]; }
	}

	readonly TcpListener escucha;
	readonly string zona, ficheroJugadores;
	readonly List<Jugador> jugadores = new List<Jugador>();
	readonly List<Partida> partidas = new List<Partida>();
	readonly List<Cliente> clientes = new List<Cliente>();
	readonly object cerrojo = new object();

	public ServidorAhorcado(int puerto, string zona, string ficheroJugadores)
	{
		escucha = new TcpListener(IPAddress.Loopback, puerto);
		this.zona = zona;
		this.ficheroJugadores = ficheroJugadores;
		if (File.Exists(ficheroJugadores))
			foreach (string[] c in File.ReadAllLines(ficheroJugadores).Select(l => l.Split('\t')).Where(c => c.Length == 3))
				jugadores.Add(new Jugador { id = c[0], nick = c[1], password = c[2] });
	}

	// Lower case, no accents but ñ, '_' between words.
	public static string Normalizar(string frase)
	{
		StringBuilder sb = new StringBuilder();
		foreach (char c in frase.ToLowerInvariant())
			sb.Append(c == ' ' ? '_' : c == 'ñ' ? c : c.ToString().Normalize(NormalizationForm.FormD)[0]);
		return sb.ToString();
	}

	public void Start()
	{
		escucha.Start();
		new Thread(Aceptar) { IsBackground = true }.Start();
	}

	public void Stop()
	{
		escucha.Stop();
		lock (cerrojo) foreach (Cliente c in clientes.ToArray()) c.tcp.Close();
	}

	void Aceptar()
	{
		try
		{
			while (true)
			{
				TcpClient tcp = escucha.AcceptTcpClient();
				tcp.NoDelay = true;
				Cliente c = new Cliente { tcp = tcp, escritor = new StreamWriter(tcp.GetStream()) };
				lock (cerrojo) clientes.Add(c);
				new Thread(() => Atender(c)) { IsBackground = true }.Start();
			}
		}
		catch (SocketException) { }
		catch (ObjectDisposedException) { }
	}

	void Atender(Cliente c)
	{
		try
		{
			StreamReader lector = new StreamReader(c.tcp.GetStream());
			for (SFSObject m = WireLine.Read(lector); m != null; m = WireLine.Read(lector))
				lock (cerrojo) Recibir(c, m);
		}
		catch (IOException) { }
		catch (ObjectDisposedException) { }
		lock (cerrojo) Marcharse(c);
	}

	void Enviar(Cliente c, SFSObject m)
	{
		try { if (c != null) WireLine.Write(c.escritor, m); }
		catch (IOException) { }
		catch (ObjectDisposedException) { }
	}

	static SFSObject Mensaje(string tipo, params object[] pares)
	{
		SFSObject m = new SFSObject();
		m.PutUtfString("t", tipo);
		for (int i = 0; i < pares.Length; i += 2)
		{
			if (pares[i + 1] is string s) m.PutUtfString((string)pares[i], s);
			else m.PutSFSObject((string)pares[i], (ISFSObject)pares[i + 1]);
		}
		return m;
	}

	void Responder(Jugador j, string cmd, SFSObject datos = null)
	{
		Enviar(j?.cliente, Mensaje("ext", "cmd", cmd, "params", datos ?? new SFSObject()));
	}

	void Recibir(Cliente c, SFSObject m)
	{
		string tipo = m.GetUtfString("t");
		string cmd = tipo == "ext" ? m.GetUtfString("cmd") : tipo == "join" ? "join " + m.GetUtfString("room") : tipo;
		Console.WriteLine((c.jugador?.nick ?? "?") + " -> " + cmd);
		if (tipo == "login") Entrar(c, m.GetUtfString("zone"), (SFSObject)m.GetSFSObject("params"));
		else if (c.jugador == null) return;
		else if (tipo == "join") Unirse(c, m.GetUtfString("room"));
		else if (tipo == "ext") Extension(c.jugador, cmd, (SFSObject)m.GetSFSObject("params"));
	}

	void Entrar(Cliente c, string zonaPedida, SFSObject p)
	{
		SFSObject datos = new SFSObject();
		Jugador j = null;
		if (zonaPedida != zona) datos.PutUtfString("error", "Zona desconocida: " + zonaPedida);
		else if (p.GetUtfString("loginType") == "1")
		{
			j = new Jugador { id = (jugadores.Count + 1).ToString(), nick = p.GetUtfString("LOGIN_NAME"), password = Guid.NewGuid().ToString("N").Substring(0, 10) };
			jugadores.Add(j);
			File.AppendAllText(ficheroJugadores, j.id + "\t" + j.nick + "\t" + j.password + "\n");
			datos.PutUtfString("userId", j.id);
			datos.PutUtfString("userNick", j.nick);
			datos.PutUtfString("userPassword", j.password);
		}
		else
		{
			j = jugadores.FirstOrDefault(x => x.id == p.GetUtfString("LOGIN_NAME") && x.password == p.GetUtfString("LOGIN_PASSWORD"));
			if (j == null) datos.PutUtfString("error", "Usuario o contraseña incorrectos");
		}
		Enviar(c, Mensaje("login", "user", j?.nick ?? "", "zone", zonaPedida, "data", datos));
		if (j == null) return;
		if (j.cliente != null) j.cliente.jugador = null;
		c.jugador = j;
		j.cliente = c;
		AvisarConexion(j, true);
	}

	IEnumerable<Jugador> Rivales(Jugador j)
	{
		return partidas.Where(g => g.Yo(j) >= 0 && g.ganador == "-1").Select(g => g.Rival(j)).Distinct();
	}

	void AvisarConexion(Jugador j, bool conectado)
	{
		SFSObject d = new SFSObject();
		d.PutUtfString("idUser", j.id);
		d.PutBool("connected", conectado);
		foreach (Jugador r in Rivales(j)) Responder(r, "userConnexion", d);
	}

	void AvisarEnPartida(Jugador j, Partida g, bool dentro)
	{
		SFSObject d = new SFSObject();
		d.PutBool("connected", dentro);
		d.PutUtfString("idGame", g.id.ToString());
		Responder(g.Rival(j), "inGame", d);
	}

	void SalirDeSala(Cliente c)
	{
		if (c.sala == null) return;
		foreach (Cliente otro in clientes.Where(x => x != c && x.sala == c.sala))
			Enviar(otro, Mensaje("exit", "room", c.sala, "user", c.jugador.nick));
		if (c.sala == SalaJuego)
		{
			c.jugador.esperando = false;
			if (c.jugador.actual != null) AvisarEnPartida(c.jugador, c.jugador.actual, false);
			c.jugador.actual = null;
		}
		c.sala = null;
	}

	void Marcharse(Cliente c)
	{
		clientes.Remove(c);
		if (c.jugador == null) return;
		SalirDeSala(c);
		c.jugador.cliente = null;
		AvisarConexion(c.jugador, false);
	}

	void Unirse(Cliente c, string sala)
	{
		Jugador j = c.jugador;
		if (c.sala != sala) SalirDeSala(c);
		c.sala = sala;
		Enviar(c, Mensaje("join", "room", sala));
		if (sala != SalaJuego) return;
		Partida g = partidas.FirstOrDefault(x => x.Yo(j) >= 0 && x.ganador == "-1");
		if (g != null) { AvisarNuevaPartida(j, g); return; }
		Jugador otro = jugadores.FirstOrDefault(x => x != j && x.esperando && x.cliente?.sala == SalaJuego);
		if (otro == null) j.esperando = true;
		else NuevaPartida(otro, j);
	}

	void NuevaPartida(Jugador j1, Jugador j2)
	{
		j1.esperando = j2.esperando = false;
		Partida g = new Partida { id = partidas.Count + 1, jugadores = new[] { j1, j2 }, turno = j1.id };
		partidas.Add(g);
		AvisarNuevaPartida(j1, g);
		AvisarNuevaPartida(j2, g);
	}

	void AvisarNuevaPartida(Jugador j, Partida g)
	{
		SFSObject d = new SFSObject();
		d.PutUtfString("nameRival", g.Rival(j).nick);
		d.PutUtfString("idRival", g.Rival(j).id);
		d.PutInt("idGame", g.id);
		Responder(j, "newUserGameResponse", d);
	}

	void Extension(Jugador j, string cmd, SFSObject p)
	{
		Partida g = partidas.FirstOrDefault(x => x.id.ToString() == p.GetUtfString("idGame") && x.Yo(j) >= 0);
		switch (cmd)
		{
			case "setGCMIdRequest":
				SFSObject d = new SFSObject();
				d.PutBool("idGCMSaved", true);
				Responder(j, "setGCMIdResponse", d);
				return;
			case "keepConnectionTimeRequest":
				return;
		}
		if (g == null) return;
		switch (cmd)
		{
			case "getAhorcadoRequest": EnviarPartida(j, g); break;
			case "moveAhorcadoRequest": Mover(j, g, p.GetUtfString("letter").ToLowerInvariant()); break;
			case "pasarTurnoRequest": PasarTurno(j, g); break;
			case "rivalRematchRequest": Revancha(j, g, p.GetUtfString("typeRequest")); break;
			case "leaveDeleteGameRequest": Abandonar(j, g); break;
		}
	}

	void EnviarPartida(Jugador j, Partida g)
	{
		int yo = g.Yo(j);
		Jugador r = g.Rival(j);
		bool rivalEnSala = r.cliente?.sala == SalaJuego;
		SFSObject d = new SFSObject();
		d.PutSFSArray("letters", g.letras);
		d.PutUtfString("idUser1", g.jugadores[0].id);
		d.PutUtfString("turn", g.turno);
		d.PutUtfString("status", g.ganador == "-1" ? "playing" : "ended");
		d.PutInt("phraseLength", g.Normalizada.Length);
		d.PutUtfString("phraseComplete", g.Frase[0]);
		d.PutUtfString("phraseNormalized", g.Normalizada);
		d.PutUtfString("category", g.Frase[1]);
		d.PutInt("errorsUser", g.errores[yo]);
		d.PutInt("errorsRival", g.errores[1 - yo]);
		d.PutBool("rivalConnected", r.cliente != null);
		d.PutBool("rivalInGame", rivalEnSala && r.actual == g);
		d.PutBool("rivalInOtherGame", rivalEnSala && r.actual != null && r.actual != g);
		d.PutInt("numWordsWinnerUser", g.palabras[yo]);
		d.PutInt("numWordsWinnerRival", g.palabras[1 - yo]);
		d.PutBool("pasarTurno", g.pasarTurno);
		d.PutUtfString("idWinner", g.ganador);
		d.PutInt("gamePointsUser1", g.puntos[0]);
		d.PutInt("gamePointsUser2", g.puntos[1]);
		d.PutBool("seeRoundEnd", j.verFinRonda);
		d.PutUtfString("lastRoundWinner", g.ultimoGanadorRonda);
		d.PutUtfString("previusPhrase", g.frasePrevia);
		j.actual = g;
		Responder(j, "getUserGameResponse", d);
		SFSObject n = new SFSObject();
		n.PutUtfString("nameRival", r.nick);
		Responder(j, "nameRivalResponse", n);
		AvisarEnPartida(j, g, true);
	}

	// Fields that every answer to a move carries.
	SFSObject Jugada(Partida g, Jugador j, bool exito)
	{
		SFSObject d = new SFSObject();
		d.PutInt("idGame", g.id);
		d.PutUtfString("userMove", j.id);
		d.PutUtfString("idUser1", g.jugadores[0].id);
		d.PutUtfString("turn", g.turno);
		d.PutBool("success", exito);
		d.PutInt("errorsUser1", g.errores[0]);
		d.PutInt("errorsUser2", g.errores[1]);
		d.PutInt("gamePointsUser1", g.puntos[0]);
		d.PutInt("gamePointsUser2", g.puntos[1]);
		d.PutSFSArray("letters", g.letras);
		return d;
	}

	// The next phrase's fields, for a new round.
	void NuevaRonda(Partida g, SFSObject d)
	{
		g.frasePrevia = g.Normalizada;
		g.ronda++;
		g.letras = new SFSArray();
		g.errores = new int[2];
		g.pasarTurno = false;
		d.PutUtfString("newRoundPhrase", g.Frase[0]);
		d.PutUtfString("newRoundPhraseNormalized", g.Normalizada);
		d.PutInt("newRoundPhraseLength", g.Normalizada.Length);
		d.PutUtfString("newRoundCategory", g.Frase[1]);
		d.PutSFSArray("newRoundLetters", g.letras);
		d.PutUtfString("lastRoundWinner", g.ultimoGanadorRonda);
	}

	// A round's end stays to be seen, on every opening of the game, until the player moves.
	void Mover(Jugador j, Partida g, string letra)
	{
		j.verFinRonda = false;
		if (g.ganador != "-1") return;
		if (g.turno != j.id) { Responder(j, "errorTurn"); return; }
		int yo = g.Yo(j);
		Jugador rival = g.Rival(j);
		bool repetida = g.Jugadas.Any(x => x.GetUtfString("letter") == letra);
		int veces = repetida ? 0 : g.Normalizada.Count(ch => ch.ToString() == letra);
		bool exito = veces > 0;
		SFSObject jugada = new SFSObject();
		jugada.PutUtfString("letter", letra);
		jugada.PutBool("success", exito);
		jugada.PutUtfString("idUser", j.id);
		g.letras.AddSFSObject(jugada);
		if (exito) { g.puntos[yo] += PuntosLetra * veces; g.pasarTurno = true; }
		else { g.errores[yo]++; g.turno = rival.id; g.pasarTurno = false; }

		bool resuelta = exito && g.Normalizada.Where(ch => ch != '_')
			.All(ch => g.Jugadas.Any(x => x.GetBool("success") && x.GetUtfString("letter") == ch.ToString()));
		bool perdida = g.errores[yo] >= ErroresRonda;
		Jugador ganadorRonda = resuelta ? j : perdida ? rival : null;
		SFSObject d = Jugada(g, j, exito);
		d.PutBool("repeated", repetida);
		if (ganadorRonda != null)
		{
			g.palabras[g.Yo(ganadorRonda)]++;
			g.ultimoGanadorRonda = ganadorRonda.id;
			foreach (Jugador x in g.jugadores) x.verFinRonda = x.actual != g;
			if (g.palabras[g.Yo(ganadorRonda)] >= PalabrasPartida)
			{
				g.ganador = ganadorRonda.id;
				d.PutUtfString("idUserWin", g.ganador);
				foreach (Jugador x in g.jugadores) Responder(x, "moveResponseGameEnd", d);
				return;
			}
		}
		d.PutUtfString("idUserWin", "-1");
		d.PutUtfString("idUserLose", "-1");
		d.PutInt("phraseLength", g.Normalizada.Length);
		d.PutUtfString("category", g.Frase[1]);
		d.PutBool("roundLost", perdida);
		d.PutBool("newRound", resuelta);
		if (resuelta) NuevaRonda(g, d);
		d.PutBool("pasarTurno", g.pasarTurno);
		foreach (Jugador x in g.jugadores) Responder(x, "moveResponse", d);
		if (!perdida) return;
		SFSObject nueva = Jugada(g, j, false);
		NuevaRonda(g, nueva);
		foreach (Jugador x in g.jugadores)
		{
			nueva.PutInt("numWordsWinnerUser", g.palabras[g.Yo(x)]);
			Responder(x, "moveResponseNewWord", nueva);
		}
	}

	void PasarTurno(Jugador j, Partida g)
	{
		if (g.turno != j.id || !g.pasarTurno || g.ganador != "-1") return;
		g.turno = g.Rival(j).id;
		g.pasarTurno = false;
		SFSObject d = new SFSObject();
		d.PutUtfString("turn", g.turno);
		foreach (Jugador x in g.jugadores) Responder(x, "pasarTurnoResponse", d);
	}

	void Revancha(Jugador j, Partida g, string tipo)
	{
		if (tipo == "REQUEST") Responder(g.Rival(j), "newRivalRematchRequestResponse");
		else if (tipo == "ACCEPTED") NuevaPartida(g.Rival(j), j);
	}

	void Abandonar(Jugador j, Partida g)
	{
		if (g.ganador != "-1") return;
		g.ganador = g.Rival(j).id;
		SFSObject d = new SFSObject();
		d.PutInt("idGame", g.id);
		Responder(g.Rival(j), "rivalLeave", d);
	}
}
