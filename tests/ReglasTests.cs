/*
 * Each test builds a player and a server on its own port and temp folder, torn down afterwards,
 * then drives the player into a state the plain jobs don't reach. Those states are a refused saved
 * login, a rival who is offline or busy in another game, and a round or game that ended while the
 * player was away. Assertions read scene objects by name.
 */
using System.Linq;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The branches and error paths that the jobs rest on.
public class ReglasTests : Juego
{
	[Fact]
	public void LoginGuardadoConContraseñaErroneaNoEntra()
	{
		PrimerLogin("ana");
		ContraseñaErronea();
		Reiniciar();
		Frame();
		Hasta(() => SmartFoxManager.instance.smartFox.IsConnected, "conexión");
		// Hasta can't be used here because the expected outcome is that nothing happens, so about
		// 100 frames with short sleeps give the refused login time to arrive.
		for (int i = 0; i < 100; i++) { Frame(); Thread.Sleep(2); }

		Assert.Null(SmartFoxManager.instance.smartFox.LastJoinedRoom);
		Assert.Equal("AhorcadoScene", Escena);
	}

	[Fact]
	public void RivalDesconectadoAlAbrirLaPartidaNoResponde()
	{
		Rival bea = Emparejar();
		bea.sfs.Disconnect();
		// The rival is already offline when the player reopens, so opening the game can only
		// notify bea, never get an answer.
		Hasta(() => Texto("InfoRival") == "Desconectado", "bea desconectada");
		Reiniciar();
		HastaDentro(() => TableroListo);

		Assert.Equal("Avisando a bea para que juegue", Texto("PanelInfoRIGEsperandoAvisando"));
		// Segundos advances game time by 1/30 s frames, so 40.5 s is about 1215 frames.
		Segundos(40.5f);
		Assert.Equal("bea no ha respondido.", Texto("PanelInfoRIGTextNoResp"));
		Segundos(3.5f);
		Assert.False(Activo("PanelInfoRIG"));
	}

	[Fact]
	public void RivalEnOtraPartida()
	{
		Rival bea = Emparejar();
		Salir(bea);
		// The player is gone, so bea's rematch acceptance creates game 2; setting idGame routes
		// bea's later requests there.
		bea.Enviar("rivalRematchRequest", "typeRequest", "ACCEPTED");
		Esperar(bea, "newUserGameResponse", d => d.GetInt("idGame") == 2);
		bea.idGame = "2";
		bea.Enviar("getAhorcadoRequest");
		Esperar(bea, "getUserGameResponse");
		// The player still reopens game 1 and learns bea is busy in another game.
		Iniciar();
		HastaDentro(() => TableroListo);

		Assert.Equal("1", SmartFoxManager.instance.globalData.idGame);
		Assert.Equal("bea esta jugando otra partida.", Texto("PanelInfoRIGTextNoResp"));
	}

	[Fact]
	public void FinDeRondaVistoAlVolver()
	{
		Rival bea = Emparejar();
		// A miss hands the turn to bea, who then solves round 0 letter by letter while the player
		// is away.
		Letra(Fallos(0)[0]);
		Salir(bea);
		foreach (char c in Letras(0))
		{
			int n = bea.recibidos.Count;
			bea.Enviar("moveAhorcadoRequest", "letter", c.ToString());
			// Waiting for any new message before the next letter keeps bea's moves from
			// overlapping.
			Hasta(() => bea.recibidos.Count > n, "jugada de bea");
		}
		Iniciar();
		HastaDentro(() => TableroListo);

		Assert.True(Activo("TextoHasPerdidoSiguienteRonda"));
		Assert.Equal("MAS VALE TARDE QUE NUNCA", Texto("FraseResueltaSiguienteRonda"));
		Assert.Equal("bea: 200", Texto("PuntuacionRivalSiguienteRonda"));
		Assert.Equal(1, Gm.estrellasUserRival.GetComponentsInChildren<Image>().Count(e => e.color.a == 1f));
		Assert.Equal("PELÍCULAS", Texto("TemaFrase"));
	}

	[Fact]
	public void PartidaTerminadaMuestraSuFinAlAbrirla()
	{
		Rival bea = Emparejar();
		Salir(bea);
		bea.Enviar("leaveDeleteGameRequest");
		bea.Enviar("setGCMIdRequest");
		// The leave request isn't awaited, so this reply gives something to wait on before the
		// player starts.
		Esperar(bea, "setGCMIdResponse");
		Application.platform = RuntimePlatform.Android;
		// The notification names game 1, bea and bea's id, ending in fin, so the player opens that
		// finished game from it.
		AndroidJavaClass.answers["getPushNotifications"] = new[] { "1__ahorcadoGame__bea__" + bea.id + "__fin" };
		AndroidJavaClass.answers["getIdRegistration"] = "-1";
		Iniciar();

		Hasta(() => Gm.partidaTerminada && !Activo("PanelCargando"), "fin de partida");
		Assert.True(Activo("PanelFinJuego"));
		Assert.True(Activo("TextoHasGanado"));
		Assert.False(Activo("TextoRivalDesconectado"));
	}
}
