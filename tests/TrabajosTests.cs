/*
 * Each test plays one job through the player's scene, using Juego's helpers. PrimerLogin or
 * Emparejar reaches the board, and Letra and LetraRival play letters for each side. Linea types
 * clicks and keys into the example, and Segundos moves game time frame by frame. Phrases come from
 * ServidorAhorcado.Frases, so Letras(n) gives the hits of round n and Fallos(n) its misses.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// One test for each job of the game, played as a person would through the example's scene.
public class TrabajosTests : Juego
{
	[Fact]
	public void J01_PrimerLoginConNick()
	{
		PrimerLogin("ana");

		Assert.Equal("ana", Guardado("nick"));
		Assert.Equal("1", Guardado("userID"));
		// The server's players file holds the same id, nick and password, separated by tabs.
		Assert.Contains("1\tana\t" + Guardado("password"), File.ReadAllText(Path.Combine(carpeta, "jugadores.txt")));
		Assert.Equal("ana", Texto("NombreUser"));
	}

	[Fact]
	public void J02_LoginGuardadoEmparejadoYTablero()
	{
		PrimerLogin("ana");
		// The restart logs in with the saved data and goes straight to the room, so bea joining
		// pairs them without a second nick form.
		Reiniciar();
		HastaDentro();
		Rival bea = NuevoRival("bea");
		bea.sfs.Send(new JoinRoomRequest("ahorcadoGame"));
		Hasta(() => TableroListo, "tablero");

		// The rival's nick is shown with a capital first letter.
		Assert.Equal("Bea", Texto("NombreRival"));
		Assert.Equal("REFRANES", Texto("TemaFrase"));
		Assert.Equal(20, GameObject.Find("PanelFrase").transform.childCount);
		Assert.Equal("bgNombre", Sprite("BgNombreUser"));
	}

	[Fact]
	public void J02_TableroConPrimeraPalabraLarga()
	{
		string[] frase = ServidorAhorcado.Frases[0];
		// Frases is static and shared by every test, so the original phrase is put back in
		// finally. Tests don't run in parallel, so no other test sees the swap.
		ServidorAhorcado.Frases[0] = new[] { "Independencia o muerte", "Historia" };
		try
		{
			Emparejar();
			Assert.Equal(20, GameObject.Find("PanelFrase").transform.childCount);
		}
		finally { ServidorAhorcado.Frases[0] = frase; }
	}

	[Fact]
	public void J03_LetraBienMalUsadaYFueraDeTurno()
	{
		Rival bea = Emparejar();

		Letra('a');
		Assert.True(Activo("Acierto"));
		Assert.Equal("bgLetraOk", Sprite("BgLetra_A"));
		// 'a' is a hit, and the phrase shows its a sprite four times.
		Assert.Equal(4, GameObject.Find("PanelFrase").GetComponentsInChildren<Image>().Count(i => i.sprite.name == "letra_a_frase"));

		// A used letter only shows the used-letter panel and sends no move.
		Linea("click Letra_A");
		Assert.Equal("¡LA LETRA A\nYA HA SIDO USADA!", Texto("PanelLetraUsada"));

		Letra('b');
		Assert.True(Activo("Fallo"));
		Assert.Equal("bgLetraError", Sprite("BgLetra_B"));
		Assert.Equal("headOff", Sprite("HeadUser"));

		// The miss passed the turn to bea, so this click is refused.
		Linea("click Letra_E");
		Assert.Equal("¡ES TURNO DE\nBEA!", Texto("PanelNoEsTuTurno"));
		Segundos(0.5f);
		// Two moveResponses, for a and b, show that E was never sent to the server.
		Assert.Equal(2, bea.recibidos.Count(x => x.Item1 == "moveResponse"));
	}

	[Fact]
	public void J04_PasarTurno()
	{
		Rival bea = Emparejar();
		// Linea returns the example's output, which reports the pass button as not interactable
		// before any letter is played.
		Assert.Equal("BotonPasarTurno is not interactable\n", Linea("click BotonPasarTurno"));

		Letra('a');
		Assert.Equal("btn-PasarTurno-on", Sprite("BotonPasarTurno"));
		Linea("click BotonPasarTurno");

		// The server gives the turn to bea's id, and the player's board then highlights bea's
		// name.
		Assert.Equal(bea.id, Esperar(bea, "pasarTurnoResponse").GetUtfString("turn"));
		Hasta(() => Sprite("BgNombreRival") == "bgNombre", "turno de bea");
		Assert.Equal("btn-PasarTurno-off", Sprite("BotonPasarTurno"));
	}

	[Fact]
	public void J05_RondaGanadaYSiguienteRonda()
	{
		Emparejar();
		// Letras holds only distinct letters of the phrase, so this solves round 0 without a miss.
		foreach (char c in Letras(0)) Letra(c);

		Assert.True(Activo("TextoHasGanadoSiguienteRonda"));
		Assert.Equal("MAS VALE TARDE QUE NUNCA", Texto("FraseResueltaSiguienteRonda"));
		Assert.Equal("ana: 200", Texto("PuntuacionUserSiguienteRonda"));
		Assert.Equal("PELÍCULAS", Texto("TemaFrase"));
		// The board is rebuilt for the next phrase and the keyboard is reset.
		Assert.Equal(19, GameObject.Find("PanelFrase").transform.childCount);
		Assert.Equal("bgLetra", Sprite("BgLetra_A"));
		Linea("click SiguienteRonda");
		Assert.False(Activo("PanelSiguienteRonda"));
	}

	[Fact]
	public void J05_RondaPerdidaYNuevaPalabra()
	{
		Rival bea = Emparejar();
		for (int i = 0; i < 5; i++)
		{
			// Between misses, bea plays a correct letter and passes, so the turn comes back to the
			// player (id 1).
			Letra(Fallos(0)[i]);
			// The fifth miss loses the round, so bea doesn't play after it.
			if (i == 4) break;
			// The fourth miss shows a warning instead of the usual text.
			Assert.Equal(i == 3 ? "¡Cuidado!" : "¡Ops!", Texto("Fallo"));
			LetraRival(bea, Letras(0)[i]);
			bea.Enviar("pasarTurnoRequest");
			Hasta(() => Gm.idTurno == "1", "turno de ana");
		}

		Assert.Equal("MAS VALE TARDE QUE NUNCA", Texto("FrasePalabraPerdida"));
		Hasta(() => Activo("PanelSiguienteRonda"), "nueva palabra");
		Assert.True(Activo("TextoHasPerdidoSiguienteRonda"));
		Assert.Equal("PELÍCULAS", Texto("TemaFrase"));
		Assert.Equal(0, Gm.estrellasUser.GetComponentsInChildren<Image>().Count(e => e.color.a == 1f));
	}

	[Fact]
	public void J05_RondaPerdidaPorElRival()
	{
		Rival bea = Emparejar();
		for (int i = 0; i < 5; i++)
		{
			// This mirrors the lost round: the player hits and passes, and bea misses five times.
			Letra(Letras(0)[i]);
			Linea("click BotonPasarTurno");
			Hasta(() => Gm.idTurno == bea.id, "turno de bea");
			LetraRival(bea, Fallos(0)[i]);
		}

		// The next word comes in the same frame and clears both hangmen, so the round's end is played again.
		SFSObject fin = Esperar(bea, "moveResponse", d => d.GetBool("roundLost"));
		Frame(() => Gm.moveResponse(fin));
		Assert.Equal("legsOff", Sprite("LegsRival"));
		// Only bea missed, so the player's hangman must not show legs.
		Assert.NotEqual("legs", Sprite("LegsUser"));
	}

	// ana wins the game by solving three phrases, or bea does after ana's first mistake.
	void JugarPartida(Rival bea, bool gana)
	{
		// Without this miss the player would keep the turn, and bea could not play.
		if (!gana) Letra(Fallos(0)[0]);
		for (int ronda = 0; ronda < 3; ronda++)
		{
			foreach (char c in Letras(ronda))
				if (gana) Letra(c); else LetraRival(bea, c);
			// The next-round panel appears only between rounds, not after the third.
			if (ronda < 2) Linea("click SiguienteRonda");
		}
		Hasta(() => Activo("PanelFinJuego"), "fin de partida");
	}

	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void J06_FinDePartida(bool gana)
	{
		Rival bea = Emparejar();
		JugarPartida(bea, gana);

		Assert.Equal(gana, Activo("TextoHasGanado"));
		Assert.Equal(!gana, Activo("TextoHasPerdido"));
		Assert.Equal("CIEN AÑOS DE SOLEDAD", Texto("FraseResuelta"));
		// Solving all three phrases gives 560, and losing them all gives 0.
		Assert.Equal(gana ? "ana: 560" : "ana: 0", Texto("PuntuacionUserFinPartida"));
	}

	[Fact]
	public void J07_RevanchaPedidaSinRespuesta()
	{
		Rival bea = Emparejar();
		JugarPartida(bea, true);
		Linea("click Revancha");

		// The request reaches bea, who never answers, so the 15 s countdown runs out.
		Esperar(bea, "newRivalRematchRequestResponse");
		Assert.Equal("15", Texto("CountDownText"));
		Assert.False(Activo("PanelFinJuego"));
		Segundos(15.5f);
		Assert.True(Activo("EsperandoNoAcepto"));
		Assert.False(Activo("EsperandoRevancha"));
	}

	[Fact]
	public void J07_RevanchaPedidaPorLosDos()
	{
		Rival bea = Emparejar();
		JugarPartida(bea, true);
		Linea("click Revancha");
		// The player asked first, then bea asks 5 s later, and the player is shown bea's request.
		Segundos(5f);
		bea.Enviar("rivalRematchRequest", "typeRequest", "REQUEST");
		Hasta(() => Activo("RespuestaRevancha"), "petición de revancha");

		Segundos(10.5f);
		Assert.True(Activo("RespuestaRevancha"));
		// Still unanswered 20.5 s after bea's request, the response panel gives way to the
		// end-of-game panel.
		Segundos(10f);
		Assert.True(Activo("PanelFinJuego"));
	}

	[Theory]
	[InlineData("AceptarRevancha")]
	[InlineData("RechazarRevancha")]
	[InlineData(null)]
	public void J07_RevanchaRecibida(string respuesta)
	{
		Rival bea = Emparejar();
		JugarPartida(bea, false);
		bea.Enviar("rivalRematchRequest", "typeRequest", "REQUEST");
		Hasta(() => Activo("RespuestaRevancha"), "petición de revancha");
		Assert.False(Activo("PanelFinJuego"));

		// No click at all: after 20.5 s the request lapses and the end panel returns.
		if (respuesta == null)
		{
			Segundos(20.5f);
			Assert.True(Activo("PanelFinJuego"));
			Assert.False(Activo("PanelRevancha"));
			return;
		}
		Linea("click " + respuesta);
		if (respuesta == "RechazarRevancha")
		{
			Hasta(() => Escena == "PantallaInicialScene", "lobby");
			return;
		}
		// Accepting starts game 2, which opens again on the first phrase.
		Esperar(bea, "newUserGameResponse", d => d.GetInt("idGame") == 2);
		Hasta(() => TableroListo && Gm.globalData.idGame == "2", "partida nueva");
		Assert.Equal("REFRANES", Texto("TemaFrase"));
	}

	[Fact]
	public void J08_AbandonarPartida()
	{
		Rival bea = Emparejar();
		Linea("click BotonAbandonar");
		Assert.True(Activo("PanelAbandonarPartida"));
		Linea("click AceptarAbandonar");

		// bea is told the player left game 1.
		Assert.Equal(1, Esperar(bea, "rivalLeave").GetInt("idGame"));
		Hasta(() => Escena == "PantallaInicialScene", "lobby");
	}

	[Fact]
	public void J08_ElRivalAbandona()
	{
		Rival bea = Emparejar();
		// bea leaves instead, and the player's game ends with the rival marked disconnected, not
		// as a win.
		bea.Enviar("leaveDeleteGameRequest");

		Hasta(() => Activo("PanelFinJuego"), "fin de partida");
		Assert.True(Activo("TextoRivalDesconectado"));
		Assert.False(Activo("TextoHasGanado"));
		Assert.Equal("Desconectado", Texto("InfoRival"));
	}

	[Fact]
	public void J09_EstadoDelRival()
	{
		Rival bea = Emparejar();
		Assert.Equal("Bea", Texto("NombreRival"));
		Assert.Equal("Fuera de la partida", Texto("InfoRival"));

		// Fetching the game puts bea inside it, and joining the room game takes bea back out.
		bea.Enviar("getAhorcadoRequest");
		Hasta(() => Texto("InfoRival") == "Dentro de la partida", "rival dentro");
		Assert.Equal("Bea ha entrado en la partida", Texto("PanelNotificaciones"));

		bea.sfs.Send(new JoinRoomRequest("game"));
		Hasta(() => Texto("InfoRival") == "Fuera de la partida", "rival fuera");
		Assert.Equal("Bea ha salido de la partida", Texto("PanelNotificaciones"));

		bea.sfs.Disconnect();
		Hasta(() => Texto("InfoRival") == "Desconectado", "rival desconectado");
		Assert.Equal("statusRivalOffline", Sprite("StatusRival"));
	}

	[Fact]
	public void J10_SonidoYNormas()
	{
		PrimerLogin("ana");
		Linea("click BotonSonido");
		Assert.Equal("sonido-off", Sprite("BotonSonido"));
		Assert.Equal(0f, AudioListener.volume);
		// The sound setting survives a restart.
		Reiniciar();
		HastaDentro();
		Assert.Equal("sonido-off", Sprite("BotonSonido"));
		Linea("click BotonSonido");
		Assert.Equal("sonido-on", Sprite("BotonSonido"));
		Assert.Equal(1f, AudioListener.volume);

		Linea("click BotonAyuda");
		Assert.True(Activo("PanelNormas"));
		Linea("click CerrarNormas");
		Assert.False(Activo("PanelNormas"));
	}

	[Fact]
	public void J11_ConexionPerdidaYReconexion()
	{
		PrimerLogin("ana");
		servidor.Stop();
		Hasta(() => Activo("PanelConectionLost"), "conexión perdida");
		Assert.StartsWith("Se ha perdido la conexión con el servidor.", Texto("TextoConexion"));

		Hasta(() => Texto("TextoConexion").StartsWith("Lo sentimos"), "demasiados intentos");
		Assert.Equal(7, SmartFoxManager.instance.reconnectTimes);

		// The new server uses the same port and players file, so the saved account still logs in.
		ArrancarServidor();
		Linea("click ButtonReconectar");
		// The reconnect button hides once clicked.
		Assert.False(Activo("ButtonReconectar"));
		HastaDentro(() => !Activo("PanelConectionLost"));
		Assert.Equal("ana", Texto("NombreUser"));
	}

	[Fact]
	public void J12_TeclaAtrasVuelveAlLobby()
	{
		Rival bea = Emparejar();
		Linea("key escape");

		Hasta(() => Escena == "PantallaInicialScene", "lobby");
		// The back key leaves the game room for the lobby room game, and bea is told the player
		// left.
		Assert.Equal("game", SmartFoxManager.instance.smartFox.LastJoinedRoom.Name);
		Esperar(bea, "inGame", d => !d.GetBool("connected"));
	}

	// Connected but refused at login, so in no room: the back key quits, which ends the process, so the
	// example runs as its own process here, finding this test's config.xml above its folder.
	[Fact]
	public void J12_TeclaAtrasSinSalaCierraElJuego()
	{
		PrimerLogin("ana");
		ContraseñaErronea();
		// The example's binaries go to bin and its config to src/Assets/Resources/Xml beside it.
		Directory.CreateDirectory(Path.Combine(carpeta, "bin"));
		foreach (string f in new[] { "Example.dll", "Example.runtimeconfig.json", "Ahorcado.dll", "UnityEngine.dll", "Sfs2X.dll" })
			File.Copy(Path.Combine(AppContext.BaseDirectory, f), Path.Combine(carpeta, "bin", f));
		Directory.CreateDirectory(Path.Combine(carpeta, "src", "Assets", "Resources", "Xml"));
		File.Copy(Path.Combine(Application.dataPath, "Resources", "Xml", "config.xml"), Path.Combine(carpeta, "src", "Assets", "Resources", "Xml", "config.xml"));

		ProcessStartInfo inicio = new ProcessStartInfo("dotnet") { RedirectStandardInput = true, RedirectStandardOutput = true };
		inicio.ArgumentList.Add(Path.Combine(carpeta, "bin", "Example.dll"));
		inicio.ArgumentList.Add("--data");
		// The saved data with the bad password is passed to the new process.
		inicio.ArgumentList.Add(Application.persistentDataPath);
		using Process jugador = Process.Start(inicio);
		ManualResetEventSlim rechazado = new ManualResetEventSlim();
		// An output line starting with ERROR: marks the refused login.
		jugador.OutputDataReceived += (o, e) => { if (e.Data != null && e.Data.StartsWith("ERROR: ")) rechazado.Set(); };
		jugador.BeginOutputReadLine();
		try
		{
			Assert.True(rechazado.Wait(20000));
			jugador.StandardInput.WriteLine("key escape");
			// The back key must end the process within 10 s, and the process is killed if it is
			// still running.
			Assert.True(jugador.WaitForExit(10000));
		}
		finally { if (!jugador.HasExited) jugador.Kill(); }
	}

	[Fact]
	public void J13_PartidaDesdeNotificacionYIdPush()
	{
		Rival bea = Emparejar();
		Application.platform = RuntimePlatform.Android;
		// The notification opens game 1, not yet finished, and the platform answers with a push id
		// for the player.
		AndroidJavaClass.answers["getPushNotifications"] = new[] { "1__ahorcadoGame__bea__" + bea.id + "__nofin" };
		AndroidJavaClass.answers["getIdRegistration"] = "GCM-ana";
		Reiniciar();
		Frame();
		// The notification sets the game id by the first frame, before the board loads.
		Assert.Equal("1", SmartFoxManager.instance.globalData.idGame);
		HastaDentro(() => TableroListo);

		Assert.Equal("GCM-ana", SmartFoxManager.instance.globalData.GCMid);
		XmlDocument gcm = new XmlDocument();
		// The push id is also saved to Gcm.xml in the data folder.
		gcm.Load(Path.Combine(Application.persistentDataPath, "Gcm.xml"));
		Assert.Equal("GCM-ana", gcm.GetElementsByTagName("GCMid")[0].InnerText);
		Assert.Equal("Bea", Texto("NombreRival"));
	}

	[Fact]
	public void J14_ScrollTactil()
	{
		PrimerLogin("ana");
		// The manager is looked up once, so all three frames call the same component.
		AhorcadoGameManager gm = Gm;
		float y = 0f;

		// A touch beginning records finger 3 and disables buttons while a scroll may be under way.
		Host.SetTouches(new Touch { fingerId = 3, phase = TouchPhase.Began });
		Frame(() => y = gm.controlScroll(new Vector2(0f, 100f)));
		Assert.Equal(100f, y);
		Assert.False(gm.canUseButton);

		// A moving touch shifts the returned position and marks the scroll as active.
		Host.SetTouches(new Touch { fingerId = 3, phase = TouchPhase.Moved, deltaPosition = new Vector2(0f, 20f), deltaTime = 0.1f });
		Frame(() => y = gm.controlScroll(new Vector2(0f, 100f)));
		Assert.Equal(124f, y, 3);
		Assert.True(gm.scrolling);

		// When the touch ends, the finger is released (-1) and buttons work again.
		Host.SetTouches(new Touch { fingerId = 3, phase = TouchPhase.Ended });
		Frame(() => y = gm.controlScroll(new Vector2(0f, 100f)));
		Assert.Equal(-1, gm.ScrollTouchID);
		Assert.True(gm.canUseButton);
	}
}
