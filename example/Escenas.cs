// The host's scene builders: what AhorcadoScene and nameFormScene hold in the Unity editor, made in code, with
// the names that the scripts look up, the public fields linked as the Inspector would and the buttons wired.
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Each builder runs from Host.Frame after the previous scene's non-kept roots are destroyed, so a
/// script made here gets its Start on the following frame.
/// </summary>
public static class Escenas
{
	/// <summary>
	/// Must run before the first requested scene is loaded: Host.Frame runs no builder for a name
	/// missing from its table and leaves that scene empty.
	/// </summary>
	public static void Registrar()
	{
		Host.RegisterScene("AhorcadoScene", AhorcadoScene);
		Host.RegisterScene("nameFormScene", NameFormScene);
	}

	/// <summary>
	/// A null padre makes a scene root. With activo false, Host.Render, Start and Update skip the
	/// object and all its children until a script activates it.
	/// </summary>
	static GameObject Obj(string nombre, GameObject padre, bool activo = true)
	{
		GameObject g = new GameObject(nombre);
		if (padre != null) g.transform.SetParent(padre.transform);
		g.SetActive(activo);
		return g;
	}

	/// <summary>
	/// Host.Render prints only non-empty texts, so a Txt left at the default "" stays off screen
	/// until a script writes to it.
	/// </summary>
	static GameObject Txt(string nombre, GameObject padre, string texto = "", bool activo = true)
	{
		GameObject g = Obj(nombre, padre, activo);
		g.AddComponent<Text>().text = texto;
		return g;
	}

	/// <summary>
	/// sprite is a path under Textures/, and the blank sprite that Resources.Load returns takes the
	/// file's name, so "Ahorcado/Marcadores/estrella" renders as "[estrella]". A null sprite, or
	/// visible false (alpha 0), keeps the image out of Render.
	/// </summary>
	static GameObject Img(string nombre, GameObject padre, string sprite = null, bool visible = true)
	{
		GameObject g = Obj(nombre, padre);
		Image i = g.AddComponent<Image>();
		if (sprite != null) i.sprite = Resources.Load<Sprite>("Textures/" + sprite);
		if (!visible) i.color = Color.clear;
		return g;
	}

	/// <summary>
	/// The Button goes on g itself and g is returned, so Btn can wrap an Img or Txt call; a click
	/// line must use g's own name.
	/// </summary>
	static GameObject Btn(GameObject g, UnityAction accion)
	{
		g.AddComponent<Button>().onClick.AddListener(accion);
		return g;
	}

	// A closed pop-up with its text, closed by clicking it.
	static GameObject Popup(string nombre, GameObject padre, string texto = "")
	{
		// Made inactive, so it shows only after a script calls SetActive(true).
		GameObject g = Txt(nombre, padre, texto, false);
		// The lambda captures this g, so a click closes only this pop-up.
		return Btn(g, () => g.SetActive(false));
	}

	static void Tamaño(GameObject g, float ancho, float alto)
	{
		((RectTransform)g.transform).sizeDelta = new Vector2(ancho, alto);
	}

	/// <summary>
	/// The listener reads SmartFoxManager.instance when editing ends, not while the scene is built.
	/// This scene creates no SmartFoxManager, so instance must already be set by then.
	/// </summary>
	static void NameFormScene()
	{
		Txt("TextoNombre", null, "¿Cómo te llamas?");
		InputField campo = Obj("InputNombre", null).AddComponent<InputField>();
		campo.onEndEdit.AddListener(nombre => SmartFoxManager.instance.firstLogin(nombre));
	}

	static void AhorcadoScene()
	{
		Obj("SmartFoxManager", null).AddComponent<SmartFoxManager>();
		AhorcadoGameManager gm = Obj("GameManager", null).AddComponent<AhorcadoGameManager>();
		gm.googleAnalytics = gm.gameObject.AddComponent<GoogleAnalyticsV3>();
		ConfigAhorcado cfg = Obj("Config", null).AddComponent<ConfigAhorcado>();
		GameObject canvas = Obj("Canvas", null);
		GameObject contenedor = Obj("PanelContenedor", canvas);
		Tamaño(contenedor, 768f, 1024f);

		GameObject marcadores = Obj("Marcadores", contenedor);
		Tamaño(marcadores, 768f, 200f);
		GameObject finPartida = Obj("InfoPartida", canvas);
		// The same component goes to gm.scriptInfoPartida and to the local info, which receives
		// both players' parts. InfoPartida hangs from Canvas, outside PanelContenedor.
		AhorcadoScriptInformacionPartida info = gm.scriptInfoPartida = finPartida.AddComponent<AhorcadoScriptInformacionPartida>();
		// Both passes build the same tree with the player's suffix, e.g. NombreRival inside
		// BgNombreRival inside MarcadorRival; only the branch below differs, sending parts to the
		// User or the Rival fields.
		foreach (string quien in new[] { "User", "Rival" })
		{
			GameObject marcador = Obj("Marcador" + quien, marcadores);
			GameObject bgNombre = Img("BgNombre" + quien, marcador);
			Txt("Nombre" + quien, bgNombre);
			GameObject puntos = Txt("Puntuacion" + quien, marcador, "0");
			GameObject estrellas = Obj("Estrellas" + quien, marcador);
			for (int i = 1; i <= 3; i++) Img("Estrella" + quien + i, estrellas, "Ahorcado/Marcadores/estrella", false);
			// The array order fixes the mapping below: 0 Base, 1 Head, 2 Body, 3 ArmLeft, 4
			// ArmRight, 5 Legs. Only Base is visible, but it has no sprite, so Render still skips
			// it.
			GameObject[] partes = { Img("Base" + quien, marcador), Img("Head" + quien, marcador, null, false), Img("Body" + quien, marcador, null, false),
				Img("ArmLeft" + quien, marcador, null, false), Img("ArmRight" + quien, marcador, null, false), Img("Legs" + quien, marcador, null, false) };
			if (quien == "User")
			{
				gm.puntuacionUser = puntos;
				gm.estrellasUser = estrellas;
				info.bgNombreUser = bgNombre;
				info.baseUser = partes[0]; info.headUser = partes[1]; info.bodyUser = partes[2];
				info.armLeftUser = partes[3]; info.armRightUser = partes[4]; info.legsUser = partes[5];
			}
			else
			{
				gm.puntuacionRival = puntos;
				gm.estrellasUserRival = estrellas;
				info.bgNombreRival = bgNombre;
				info.baseRival = partes[0]; info.headRival = partes[1]; info.bodyRival = partes[2];
				info.armLeftRival = partes[3]; info.armRightRival = partes[4]; info.legsRival = partes[5];
			}
		}

		Txt("TemaFrase", contenedor);
		gm.panelFrase = Obj("PanelFrase", contenedor);
		Tamaño(gm.panelFrase, 668f, 300f);
		gm.panelTeclado = Obj("Teclado", contenedor);
		// There are 27 letters, with Ñ between N and O. Its art is letra_enye, while the others
		// use the lower-case letter, so 'Q' loads letra_q.
		foreach (char letra in "ABCDEFGHIJKLMNÑOPQRSTUVWXYZ")
		{
			// Each key Letra_X sits inside its background BgLetra_X. The button, letter image and
			// script are all on the inner Letra_X, which is the name a click line must use.
			GameObject tecla = Obj("Letra_" + letra, Img("BgLetra_" + letra, gm.panelTeclado, "Ahorcado/Letras/bgLetra"));
			tecla.AddComponent<Image>().sprite = Resources.Load<Sprite>("Textures/Ahorcado/Letras/letra_" + (letra == 'Ñ' ? "enye" : letra.ToString().ToLower()));
			AhorcadoScriptLetraTeclado script = tecla.AddComponent<AhorcadoScriptLetraTeclado>();
			script.valorLetra = letra.ToString().ToLower();
			// The method group binds to this key's own script instance, so each button reports its
			// own letter, e.g. "ñ" for Ñ.
			Btn(tecla, script.clickLetraTeclado);
		}
		// Btn returns the Img's object, so the game manager holds the button's GameObject, which
		// starts with the off art.
		gm.botonPasarTurno = Btn(Img("BotonPasarTurno", contenedor, "Ahorcado/btn-PasarTurno-off"), gm.pasarTurnoRequest);
		cfg.botonSonido = Btn(Img("BotonSonido", contenedor, "Main/sonido-on"), cfg.clickBotonSonido);
		cfg.botonAyuda = Btn(Img("BotonAyuda", contenedor, "Main/ayuda"), cfg.clickBotonAyuda);
		cfg.infoRival = Txt("InfoRival", contenedor).GetComponent<Text>();
		cfg.statusRival = Img("StatusRival", contenedor).GetComponent<Image>();
		Btn(Img("BotonAbandonar", contenedor, "Main/abandonar"), gm.clickAbandonarPartida);
		// Host.Prefab keeps the object out of the scene roots, so Frame, Render and scene changes
		// never touch it.
		gm.prefabLetraFrase = Host.Prefab("LetraFrase").transform;
		gm.prefabLetraFrase.gameObject.AddComponent<Image>().sprite = Resources.Load<Sprite>("Textures/Ahorcado/Letras/bgLetraFrase");

		gm.panelCargando = Txt("PanelCargando", canvas, "Cargando...", false);
		gm.panelNoEsTuTurno = Popup("PanelNoEsTuTurno", canvas);
		gm.panelLetraUsada = Popup("PanelLetraUsada", canvas);
		gm.panelPalabraPerdida = Popup("PanelPalabraPerdida", canvas, "¡Palabra perdida!");
		// This is a child of an inactive pop-up, so it shows only while PanelPalabraPerdida is
		// shown.
		gm.frasePanelPalabraPerdida = Txt("FrasePalabraPerdida", gm.panelPalabraPerdida);
		gm.panelNotificaciones = Popup("PanelNotificaciones", canvas);
		gm.panelNotificaciones.AddComponent<Image>();
		gm.animacionNotification = gm.panelNotificaciones.AddComponent<Animation>();
		gm.acierto = Txt("Acierto", canvas, "¡Bien!", false);
		gm.fallo = Txt("Fallo", canvas, "¡Ops!", false);
		// Acierto and Fallo each get their own animationAciertoFallo, and a click on the text
		// calls that component's close.
		Btn(gm.acierto, gm.acierto.AddComponent<animationAciertoFallo>().close);
		Btn(gm.fallo, gm.fallo.AddComponent<animationAciertoFallo>().close);

		// The parent is inactive, so the children made below are active but stay hidden until the
		// panel itself is shown.
		gm.panelSiguienteRonda = Obj("PanelSiguienteRonda", canvas, false);
		Img("BgFinRonda", gm.panelSiguienteRonda, "Ahorcado/bgFinRonda").AddComponent<Animation>();
		gm.textoHasGanadoSiguienteRonda = Txt("TextoHasGanadoSiguienteRonda", gm.panelSiguienteRonda, "¡Has ganado la ronda!");
		gm.textoHasPerdidoSiguienteRonda = Txt("TextoHasPerdidoSiguienteRonda", gm.panelSiguienteRonda, "Has perdido la ronda");
		gm.fraseResueltaSiguienteRonda = Txt("FraseResueltaSiguienteRonda", gm.panelSiguienteRonda);
		gm.puntuacionUserSiguienteRonda = Txt("PuntuacionUserSiguienteRonda", gm.panelSiguienteRonda);
		gm.puntuacionRivalSiguienteRonda = Txt("PuntuacionRivalSiguienteRonda", gm.panelSiguienteRonda);
		Btn(Txt("SiguienteRonda", gm.panelSiguienteRonda, "Siguiente ronda"), gm.clickNextRound);

		info.panelFinJuego = Obj("PanelFinJuego", finPartida);
		Img("BgFinJuego", info.panelFinJuego, "Ahorcado/bgFinJuego").AddComponent<Animation>();
		// This object is kept in no field, as are TemaFrase and CountDownText, so a script can
		// reach it only through the object tree.
		Txt("FraseResuelta", info.panelFinJuego);
		info.textoHasGanado = Txt("TextoHasGanado", info.panelFinJuego, "¡Has ganado!");
		info.textoHasPerdido = Txt("TextoHasPerdido", info.panelFinJuego, "Has perdido");
		info.textoRivalDesconectado = Txt("TextoRivalDesconectado", info.panelFinJuego, "Tu rival ha abandonado la partida");
		gm.puntuacionUserFinPartida = Txt("PuntuacionUserFinPartida", info.panelFinJuego);
		gm.puntuacionRivalFinPartida = Txt("PuntuacionRivalFinPartida", info.panelFinJuego);
		Btn(Txt("Revancha", info.panelFinJuego, "Revancha"), gm.clickRevancha);
		Btn(Txt("Volver", info.panelFinJuego, "Volver"), gm.clickVolver);

		gm.panelRevancha = Obj("PanelRevancha", canvas, false);
		gm.esperandoRevancha = Txt("EsperandoRevancha", gm.panelRevancha, "Esperando a tu rival...");
		Txt("CountDownText", gm.esperandoRevancha);
		// EsperandoNoAcepto and RespuestaRevancha start hidden while EsperandoRevancha is active,
		// so showing PanelRevancha first shows only the waiting text.
		gm.panelEsperandoNoAcepto = Txt("EsperandoNoAcepto", gm.panelRevancha, "Tu rival no ha aceptado la revancha", false);
		// This second Volver button calls gm.clickVolver, like the one on PanelFinJuego.
		Btn(Txt("VolverNoAcepto", gm.panelEsperandoNoAcepto, "Volver"), gm.clickVolver);
		gm.panelRespuestaRevancha = Txt("RespuestaRevancha", gm.panelRevancha, "¡Tu rival quiere la revancha!", false);
		Btn(Txt("AceptarRevancha", gm.panelRespuestaRevancha, "Aceptar"), gm.acceptRivalRematch);
		Btn(Txt("RechazarRevancha", gm.panelRespuestaRevancha, "Rechazar"), gm.refuseRivalRematch);

		gm.PanelInfoRIG = Obj("PanelInfoRIG", canvas, false);
		gm.PanelInfoRIGTextNoResp = Txt("PanelInfoRIGTextNoResp", gm.PanelInfoRIG, "", false);
		gm.PanelInfoRIGEsperando = Obj("PanelInfoRIGEsperando", gm.PanelInfoRIG);
		gm.PanelInfoRIGEsperandoAvisando = Txt("PanelInfoRIGEsperandoAvisando", gm.PanelInfoRIGEsperando);
		gm.PanelInfoRIGEsperandoCount = Txt("PanelInfoRIGEsperandoCount", gm.PanelInfoRIGEsperando);
		gm.PanelInfoRIGEsperandoPuntos = Txt("PanelInfoRIGEsperandoPuntos", gm.PanelInfoRIGEsperando);

		gm.PanelAbandonarPartida = Txt("PanelAbandonarPartida", canvas, "¿Seguro que quieres abandonar la partida?", false);
		Btn(Txt("AceptarAbandonar", gm.PanelAbandonarPartida, "Sí"), gm.aceptarAbandonarPartida);
		Btn(Txt("CancelarAbandonar", gm.PanelAbandonarPartida, "No"), gm.cancelarAbandonarPartida);

		cfg.panelNormas = Txt("PanelNormas", canvas, "Adivina la frase letra a letra. Cinco fallos pierden la ronda; tres palabras ganan la partida.", false);
		Btn(Txt("CerrarNormas", cfg.panelNormas, "Cerrar"), cfg.clickBotonCerrarAyuda);

		// Hidden at start. TextoConexion is left empty, so once the panel is shown only Reconectar
		// renders, unless a script sets the text.
		gm.panelConectionLost = Obj("PanelConectionLost", canvas, false);
		Txt("TextoConexion", gm.panelConectionLost);
		Btn(Txt("ButtonReconectar", gm.panelConectionLost, "Reconectar"), gm.reconectar);
	}
}
