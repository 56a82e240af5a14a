/*
 * Runs the client side of a two-player hangman match over SmartFoxServer. getGameData asks for the
 * full game state, and getUserGameResponse rebuilds the board from it: stars, keyboard, the
 * wrapped phrase tiles, the hangman figures, the scores and any pending panels. enviarMovimiento
 * and pasarTurnoRequest send actions. Their results come back as SFSObject payloads to
 * moveResponse, pasarTurnoResponse, moveResponseNewWord and moveResponseGameEnd. All these methods
 * share the turn id, the error counters, the letter lists and the rows in frasePartidaFilas, and
 * the word wrap must fill those rows before printFrase lays out tiles. Rival connection handlers
 * update the rival's status and can end the match by abandonment through mostrarFinPartida.
 */
using Sfs2X;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Sfs2X.Requests;

/// <summary>
/// Extends GameManager and overrides its _Start, _Update, connectedToSmartfox, userConnexion and
/// closeOpenInfoPartida hooks. Every reply handler below reads and writes the same fields, so the
/// order in which replies arrive decides what the screen shows.
/// </summary>
public class AhorcadoGameManager : GameManager
{

    /// <summary>
    /// Id of the user whose turn it is, as last sent by the server. It is compared with
    /// globalData.idActualUser to choose keyboard brightness, name plates and pass-button state,
    /// and to decide whether bloqueado is released.
    /// </summary>
    public string idTurno;
    /// <summary>
    /// Local input lock. It is set true while a move result is applied or once the game is over,
    /// and handlers clear it only when idTurno equals the local user (see bloquear).
    /// </summary>
    public bool bloqueado;
    public bool ganas;
    /// <summary>
    /// True once a winner is known. It suppresses the "not your turn" panel and rival
    /// notifications, and it makes hideCargando open the end screen.
    /// </summary>
    public bool partidaTerminada;
    /// <summary>
    /// Set when the rival leaves a live game, so mostrarFinPartida shows the rival-disconnected
    /// text instead of the plain win text.
    /// </summary>
    public bool rivalOut;
    public string _userID;
    /// <summary>
    /// Winner id. getUserGameResponse reads it from idWinner, where "-1" means nobody has won yet.
    /// moveResponse and moveResponseGameEnd read it from idUserWin, and the abandonment paths set
    /// it to the local user.
    /// </summary>
    public string idUserWin;
    public string idUserWinGame;
    /// <summary>
    /// Id of the player the server calls user 1. Payload fields ending in 1 (errorsUser1,
    /// gamePointsUser1) belong to this player, so handlers compare it with the local id to put the
    /// values into local/rival order.
    /// </summary>
    public string idUser1;

    public Transform prefabLetraFrase;

    /// <summary>
    /// Number of rows the current phrase wraps into. It starts at 1 and grows by one at each row
    /// break; printFrase uses it as its row loop bound and for vertical centering.
    /// </summary>
    private int numLineas;
    private int heightFrase;
    private float heightPanelFrase;
    private float pos_y_panel_frase;
    private int anchoFila;
    private int marginLateralFila;
    private int index;
    private int index_letrasOk;
    private float pos_y_frase;
    private int numEstrellasUser;
    private int numEstrellasRival;

    /// <summary>
    /// Tile size and gaps in panel units. Each character slot is 49 + 10 = 59 wide and each row
    /// step is 65 + 60 = 125 high. numMaxLetrasFila keeps a row's words plus their joining spaces
    /// under 14 characters.
    /// </summary>
    private int widthLetrasFrase = 49;
    private int heightLetrasFrase = 65;
    private int numMaxLetrasFila = 14;
    private int margin_letras_x = 10;
    private int margin_letras_y = 60;
    /// <summary>
    /// Characters of the row printFrase is laying out, spaces included, so a space still takes up a
    /// horizontal slot.
    /// </summary>
    private char[] fraseCortada;
    private int fraseNormalizadaLength;
    private int fraseCortadaLength;
    private string[] palabras;
    private int palabrasLength;
    private int fila;
    /// <summary>
    /// Error counts of the local player (errorsUser1) and of the rival (errorsUser2), already
    /// mapped from the server's user 1/user 2 order. Each value from 1 to 5 reveals one more figure
    /// part.
    /// </summary>
    private int errorsUser1;
    private int errorsUser2;

    String frase = string.Empty;
    /// <summary>
    /// Wrapped rows of the phrase, at most five, with words joined by single spaces. The wrap loops
    /// fill it and printFrase reads it.
    /// </summary>
    String[] frasePartidaFilas = { string.Empty, string.Empty, string.Empty, string.Empty, string.Empty };
    String fraseNormalizada = string.Empty;
    /// <summary>
    /// letrasFrase holds the distinct lowercase characters of the normalized phrase, letrasOk the
    /// correctly guessed letters and letrasError the wrong ones, all stored as strings.
    /// </summary>
    System.Collections.ArrayList letrasFrase = new System.Collections.ArrayList();
    System.Collections.ArrayList letrasOk = new System.Collections.ArrayList();
    System.Collections.ArrayList letrasError = new System.Collections.ArrayList();

    public GameObject panelTeclado;
    public GameObject panelFrase;

    public AhorcadoScriptInformacionPartida scriptInfoPartida;
    private GameObject infoPartida;

    public GameObject panelCargando;
    public GameObject botonPasarTurno;
    /// <summary>
    /// Server flag saying whether passing the turn is currently allowed; the pass button is enabled
    /// only when this is true and the turn is local.
    /// </summary>
    private Boolean pasarTurno;

    public GameObject panelNoEsTuTurno;
    public GameObject panelLetraUsada;

    /// <summary>
    /// Move history from the server. Each entry carries a letter and a success flag, and the move
    /// handlers treat the last entry as the move just played.
    /// </summary>
    ISFSArray letters;
    ISFSArray moveLetters;
    /// <summary>
    /// Reused for each outgoing request; a new SFSObject is built on every send.
    /// </summary>
    SFSObject param;

    public enum letras { a };
    public Texture2D cursorMano;

    private ConfigAhorcado cfg;

    private string textConectionLost = string.Empty;

    private Boolean isDebug = true;

    public GameObject panelNotificaciones;
    public Animation animacionNotification;

    public GameObject panelSiguienteRonda;
    public GameObject textoHasGanadoSiguienteRonda;
    public GameObject textoHasPerdidoSiguienteRonda;
    public GameObject fraseResueltaSiguienteRonda;
    public GameObject puntuacionUser;
    public GameObject puntuacionRival;
    public GameObject puntuacionUserSiguienteRonda;
    public GameObject puntuacionRivalSiguienteRonda;
    public GameObject puntuacionUserFinPartida;
    public GameObject puntuacionRivalFinPartida;

    public GameObject panelPalabraPerdida;
    public GameObject frasePanelPalabraPerdida;
    public GameObject estrellasUser;
    public GameObject estrellasUserRival;

    public GameObject acierto;
    public GameObject fallo;

    /// <summary>
    /// Runs the base start-up first, then prepares the scene before any server data arrives. It
    /// hides both round-result texts, initializes the hangman config, sets the room name, shows the
    /// loading panel, clears the lost-connection flag and sends the state request. The loading
    /// panel stays visible until hideCargando runs at the end of getUserGameResponse.
    /// </summary>
    protected override void _Start()
    {
        base._Start();

        textoHasGanadoSiguienteRonda.SetActive(false);
        textoHasPerdidoSiguienteRonda.SetActive(false);

        gameRequest = true;

        cfg = ConfigAhorcado.instance;
        cfg.initConfig();

        sfm._roomToJoin = "ahorcadoGame";

        panelCargando.SetActive(true);

        globalData.lostConnexion = false;

        _userID = globalData.idActualUser;

        getGameData();

        // Looked up by name, replacing any reference assigned in the Inspector; resetTeclado and
        // both opacity methods walk this object's children.
        panelTeclado = GameObject.Find("Teclado");

        cursorMano = Resources.Load<Texture2D>("Textures/Main/cursor-touch");

        GameObject.Find("NombreUser").GetComponent<Text>().text = globalData.nameActualUser;
        GameObject.Find("NombreRival").GetComponent<Text>().text = globalData.nameRivalUser;

        //Desactivamos cuadro fin partida al principio    
        infoPartida = scriptInfoPartida.gameObject;
        // Kept hidden until mostrarFinPartida or closeOpenInfoPartida turns it back on.
        infoPartida.SetActive(false);

    }

    /// <summary>
    /// LoadSceneMode.Single unloads every open scene and loads the hangman scene alone.
    /// </summary>
    protected void ahorcadoGameRoomJoin()
    {
        SceneManager.LoadScene("AhorcadoScene", LoadSceneMode.Single);
    }

    protected override void _Update()
    {

    }

    protected override void connectedToSmartfox()
    {

    }

    /// <summary>
    /// Requests the state of the game identified by globalData.idGame for the local user. Nothing
    /// on screen changes here; getUserGameResponse consumes a payload with the turn, letters,
    /// phrases and scores.
    /// </summary>
    protected void getGameData()
    {

        Debug.Log("**********joinedGameRoom");
        /*si no eres el creador de la partida llamas a esto
		*/
        SFSObject objMessage = new SFSObject();

        objMessage.PutUtfString("idUser", globalData.idActualUser);
        objMessage.PutUtfString("idGame", globalData.idGame);

        sfm.sendSFSMessage("getAhorcadoRequest", objMessage);
    }

    public void gamesUserListResponse(SFSObject obj)
    {

    }

    /// <summary>
    /// Rebuilds the whole board from a full state payload, in this order: turn and error counters,
    /// stars, keyboard colors from past moves, phrase normalization and row wrap, the distinct
    /// letters, category, winner check, turn panel and pass button, figures, phrase tiles, rival
    /// status, scores and any pending round-end panel. The wrap must finish before printFrase,
    /// because printFrase reads only frasePartidaFilas and numLineas.
    /// </summary>
    public void getUserGameResponse(SFSObject datosPartida)
    {

        // Reset first, so that only a winner found further down in this method can mark the game
        // as ended or locked.
        partidaTerminada = false;
        ganas = false;
        bloqueado = false;

        letters = datosPartida.GetSFSArray("letters");

        Debug.Log("----------------------------------------- getUserGameResponse");

        Debug.Log("----partida ID: " + globalData.idGame);
        Debug.Log("----partida userID " + globalData.idActualUser + " username " + globalData.nameActualUser);
        Debug.Log("----partida rivalID " + globalData.idRivalUser + " rivalname " + globalData.nameRivalUser);
        Debug.Log("----idUser1 " + datosPartida.GetUtfString("idUser1"));
        Debug.Log("----turn " + datosPartida.GetUtfString("turn") + "  current userid " + globalData.idActualUser);
        Debug.Log("----status " + datosPartida.GetUtfString("status"));
        Debug.Log("----frase length " + datosPartida.GetInt("phraseLength"));
        Debug.Log("----phraseComplete " + datosPartida.GetUtfString("phraseComplete"));
        Debug.Log("----phraseNormalized " + datosPartida.GetUtfString("phraseNormalized"));
        Debug.Log("----category " + datosPartida.GetUtfString("category"));
        Debug.Log("----letters " + letters + "   " + letters.Size());

        Debug.Log("--------------------errorsUser " + datosPartida.GetInt("errorsUser"));
        Debug.Log("--------------------errorsRival " + datosPartida.GetInt("errorsRival"));
        Debug.Log("----rivalInGame " + datosPartida.GetBool("rivalInGame"));
        Debug.Log("----rivalConnected " + datosPartida.GetBool("rivalConnected"));
        Debug.Log("----rivalInOtherGame " + datosPartida.GetBool("rivalInOtherGame"));
        Debug.Log("--------------------");
        Debug.Log("----numWordsWinnerUser1 " + datosPartida.GetInt("numWordsWinnerUser"));
        Debug.Log("----numWordsWinnerRival " + datosPartida.GetInt("numWordsWinnerRival"));

        // Turn, user-1 id and the pass flag are read early because the turn panel, pass button and
        // figures below depend on them.
        idTurno = datosPartida.GetUtfString("turn");
        idUser1 = datosPartida.GetUtfString("idUser1");
        pasarTurno = datosPartida.GetBool("pasarTurno");

        // errorsUser and errorsRival arrive already in local/rival order here, unlike
        // moveResponse, which swaps by idUser1.
        errorsUser1 = datosPartida.GetInt("errorsUser");
        errorsUser2 = datosPartida.GetInt("errorsRival");

        // setar estrelles
        numEstrellasUser = datosPartida.GetInt("numWordsWinnerUser");
        // Lights the first numWordsWinnerUser star images. GetComponentsInChildren also returns an
        // Image on estrellasUser itself, so the name check skips the container, and index counts
        // only lit stars. With 2 words won and 3 stars, the first two become opaque white and the
        // third keeps its color.
        int index = 0;
        Debug.Log("---- numEstrellasUser " + numEstrellasUser);
        foreach (Image i in estrellasUser.GetComponentsInChildren<Image>())
        {
            Debug.Log(i.name + "-" + index + "-" + numEstrellasUser + (index < numEstrellasUser));

            if (i.name != estrellasUser.name && index < numEstrellasUser)
            {
                i.color = new Color(1f, 1f, 1f, 1f);
                index++;
            }

        }

        // The same lighting rule is applied to the rival's stars, using numWordsWinnerRival.
        numEstrellasRival = datosPartida.GetInt("numWordsWinnerRival");
        index = 0;
        foreach (Image i in estrellasUserRival.GetComponentsInChildren<Image>())
        {

            if (i.name != estrellasUserRival.name && index < numEstrellasRival)
            {
                i.color = new Color(1f, 1f, 1f, 1f);
                index++;
            }
        }


        // letras movimientos y colores
        for (int i = 0, l = letters.Size(); i < l; i++)
        {
            Debug.Log("LETRA: " + letters.GetSFSObject(i).GetUtfString("letter"));

            // Replays every past move. Entries whose letter is "_" are skipped; every other letter
            // goes into letrasOk or letrasError by its success flag, and its key is recolored
            // through refreshTeclado. letrasOk must be filled before printFrase so that guessed
            // tiles show their letter.
            if (letters.GetSFSObject(i).GetUtfString("letter") != "_")
            {
                if (letters.GetSFSObject(i).GetBool("success") == true)
                {
                    letrasOk.Add(letters.GetSFSObject(i).GetUtfString("letter"));
                }
                else
                {
                    letrasError.Add(letters.GetSFSObject(i).GetUtfString("letter"));
                }
                refreshTeclado((SFSObject)letters.GetSFSObject(i));
            }
        }

        frase = datosPartida.GetUtfString("phraseComplete");
        fraseNormalizada = datosPartida.GetUtfString("phraseNormalized");

        // Commas and periods are dropped and hyphens become underscores, so '_' is the only word
        // separator. "EL_SOL-ROJO." becomes "EL_SOL_ROJO" and splits into EL, SOL and ROJO.
        fraseNormalizada = fraseNormalizada.Replace(",", string.Empty);
        fraseNormalizada = fraseNormalizada.Replace(".", string.Empty);
        fraseNormalizada = fraseNormalizada.Replace("-", "_");
        palabras = fraseNormalizada.Split('_');


        // Starts a fresh wrap with five empty rows, the first row active and one line counted.
        frasePartidaFilas = new string[5] { string.Empty, string.Empty, string.Empty, string.Empty, string.Empty };
        fila = 0;
        numLineas = 1;

        palabrasLength = palabras.Length;
        // Greedy word wrap: a word opens a new row when the current row is not empty and row +
        // space + word would reach 14 characters. EL is 2, SOL gives 2+3+1 = 6, ROJO gives 6+4+1 =
        // 11, so row 0 is "EL SOL ROJO". A following CASA would give 11+4+1 = 16 and open row 1.
        for (int i = 0; i < palabrasLength; i++)
        {
            if (frasePartidaFilas[fila].Length > 0 && frasePartidaFilas[fila].Length + palabras[i].Length + 1 >= numMaxLetrasFila)
            {
                fila++;
                numLineas = numLineas + 1;
                if (palabrasLength == 1)
                {
                    frasePartidaFilas[fila] = palabras[i];
                }
            }

            // After a break the new row is empty, so this branch always places the word. A word of
            // 13 or more letters therefore gets a row to itself.
            if (frasePartidaFilas[fila].Length == 0 || frasePartidaFilas[fila].Length + palabras[i].Length + 1 < numMaxLetrasFila)
            {

                if (frasePartidaFilas[fila].Length > 0)
                {
                    frasePartidaFilas[fila] = frasePartidaFilas[fila] + " " + palabras[i];
                }
                else
                {
                    frasePartidaFilas[fila] = palabras[i];
                }
            }
            Debug.Log("FRASE FILA " + fila + " = " + frasePartidaFilas[fila]);
        }


        // Collects each distinct character once, lowercased, skipping the '_' separators;
        // "hola_hola" yields h, o, l, a.
        fraseNormalizadaLength = fraseNormalizada.Length;
        for (int i = 0; i < fraseNormalizadaLength; i++)
        {
            if (fraseNormalizada[i].ToString() != "_")
            {
                if (letrasFrase.IndexOf(fraseNormalizada[i].ToString().ToLower()) == -1)
                {
                    letrasFrase.Add(fraseNormalizada[i].ToString().ToLower());
                }
            }
        }


        // The category label is shown in upper case.
        GameObject.Find("TemaFrase").GetComponent<Text>().text = datosPartida.GetUtfString("category").ToUpper();

        idUserWin = datosPartida.GetUtfString("idWinner");

        // idWinner is "-1" while nobody has won. Any other value that matches either player locks
        // the board and marks the game as over.
        if (idUserWin != "-1")
        {
            if (idUserWin == globalData.idActualUser || idUserWin == globalData.idRivalUser)
            {
                bloqueado = true;
                partidaTerminada = true;
            }
        }

        // When the turn is not local, the keyboard is dimmed. Unless the game is over, the panel
        // names the rival in upper case as the player on turn.
        if (idTurno != globalData.idActualUser)
        {
            cambiarOpacidadTeclado();
            if (!partidaTerminada)
            {
                panelNoEsTuTurno.SetActive(true);
                panelNoEsTuTurno.GetComponentInChildren<Text>().text = "¡ES TURNO DE\n" + globalData.nameRivalUser.ToUpper() + "!";
            }

        }

        // The pass button is live only when the server allows passing and the turn is local;
        // otherwise it shows the off sprite and ignores clicks.
        if (pasarTurno && idTurno == globalData.idActualUser)
        {
            botonPasarTurno.GetComponent<Image>().sprite = Resources.Load<Sprite>("Textures/Ahorcado/btn-PasarTurno-on");
            botonPasarTurno.GetComponent<Button>().interactable = true;
        }
        else
        {
            botonPasarTurno.GetComponent<Image>().sprite = Resources.Load<Sprite>("Textures/Ahorcado/btn-PasarTurno-off");
            botonPasarTurno.GetComponent<Button>().interactable = false;
        }

        // Figures are drawn from the error counters set above, then the phrase tiles are laid out
        // from the rows just wrapped.
        refreshVidasAhorcadoNEW();

        printFrase();

        cfg.refreshInfoRival(datosPartida.GetBool("rivalConnected"), datosPartida.GetBool("rivalInGame"));

        // Final scores for the end screen. gamePointsUser1 belongs to the player whose id is
        // idUser1, so the pair is swapped when the local user is user 2.
        if (partidaTerminada)
        {
            if (datosPartida.GetUtfString("idUser1") == globalData.idActualUser)
            {
                puntuacionUserFinPartida.GetComponent<Text>().text = globalData.nameActualUser + ": " + datosPartida.GetInt("gamePointsUser1");
                puntuacionRivalFinPartida.GetComponent<Text>().text = globalData.nameRivalUser + ": " + datosPartida.GetInt("gamePointsUser2");
            }
            else
            {
                puntuacionUserFinPartida.GetComponent<Text>().text = globalData.nameActualUser + ": " + datosPartida.GetInt("gamePointsUser2");
                puntuacionRivalFinPartida.GetComponent<Text>().text = globalData.nameRivalUser + ": " + datosPartida.GetInt("gamePointsUser1");
            }
        }

        // The same idUser1 mapping applies to the running score labels at the top.
        if (datosPartida.GetUtfString("idUser1") == globalData.idActualUser)
        {
            puntuacionUser.GetComponent<Text>().text = datosPartida.GetInt("gamePointsUser1").ToString();
            puntuacionRival.GetComponent<Text>().text = datosPartida.GetInt("gamePointsUser2").ToString();
        }
        else
        {
            puntuacionUser.GetComponent<Text>().text = datosPartida.GetInt("gamePointsUser2").ToString();
            puntuacionRival.GetComponent<Text>().text = datosPartida.GetInt("gamePointsUser1").ToString();
        }

        // seeRoundEnd asks to show the result of the last finished round while the game itself is
        // still running. The chained assignment below also stores the previous phrase in frase,
        // with underscores turned into spaces and in upper case.
        if (!partidaTerminada && datosPartida.GetBool("seeRoundEnd"))
        {
            panelSiguienteRonda.SetActive(true);
            textoHasGanadoSiguienteRonda.SetActive(false);
            textoHasPerdidoSiguienteRonda.SetActive(false);

            if (datosPartida.GetUtfString("lastRoundWinner").Equals(globalData.idActualUser))
            {
                textoHasGanadoSiguienteRonda.SetActive(true);
            }
            else
            {
                textoHasPerdidoSiguienteRonda.SetActive(true);
            }

            fraseResueltaSiguienteRonda.GetComponent<Text>().text = frase = datosPartida.GetUtfString("previusPhrase").Replace("_", " ").ToUpper();

            if (datosPartida.GetUtfString("idUser1") == globalData.idActualUser)
            {
                puntuacionUserSiguienteRonda.GetComponent<Text>().text = globalData.nameActualUser + ": " + datosPartida.GetInt("gamePointsUser1").ToString();
                puntuacionRivalSiguienteRonda.GetComponent<Text>().text = globalData.nameRivalUser + ": " + datosPartida.GetInt("gamePointsUser2").ToString();
            }
            else
            {
                puntuacionUserSiguienteRonda.GetComponent<Text>().text = globalData.nameActualUser + ": " + datosPartida.GetInt("gamePointsUser2").ToString();
                puntuacionRivalSiguienteRonda.GetComponent<Text>().text = globalData.nameRivalUser + ": " + datosPartida.GetInt("gamePointsUser1").ToString();
            }

            GameObject.Find("BgFinRonda").GetComponent<Animation>().Play();
        }

        showInfoRivalStausConnexion(datosPartida.GetBool("rivalConnected"), datosPartida.GetBool("rivalInOtherGame"), partidaTerminada);

        // setTimer is given a delay of 0.5 and the name hideCargando, so the loading panel closes
        // after the board has been built.
        this.setTimer(0.5f, "hideCargando");
    }

    /// <summary>
    /// Closes the loading panel. If the state just loaded showed a finished game, the end screen is
    /// opened here, so it appears only once loading is over.
    /// </summary>
    public void hideCargando()
    {
        panelCargando.SetActive(false);

        //FIN DE PARTIDA SE LO MOSTRAMOS AL QUE SE HA CONECTADO 
        if (partidaTerminada)
        {
            mostrarFinPartida();
        }

    }

    /// <summary>
    /// Sends the mover, the rival and the game id under pasarTurnoRequest. Nothing changes locally
    /// until a reply sets idTurno.
    /// </summary>
    public void pasarTurnoRequest()
    {
        param = new SFSObject();
        param.PutUtfString("idUserMove", globalData.idActualUser);
        param.PutUtfString("idUser2", globalData.idRivalUser);
        param.PutUtfString("idGame", globalData.idGame);

        sfm.sendSFSMessage("pasarTurnoRequest", param);
    }

    /// <summary>
    /// Applies the turn returned by the server: keyboard brightness and name plates follow the new
    /// idTurno, and the pass button is always switched off. The lock is released only if the turn
    /// came back to the local user.
    /// </summary>
    public void pasarTurnoResponse(SFSObject movimiento)
    {
        idTurno = movimiento.GetUtfString("turn");

        cambiarOpacidadTeclado();

        botonPasarTurno.GetComponent<Image>().sprite = Resources.Load<Sprite>("Textures/Ahorcado/btn-PasarTurno-off");
        botonPasarTurno.GetComponent<Button>().interactable = false;


        refreshVidasAhorcadoNEW();

        if (idTurno == globalData.idActualUser)
        {
            bloqueado = false;
        }
    }

    /// <summary>
    /// Sends a guessed letter. cambiarOpacidadTeclado2 runs first while idTurno still holds the
    /// local user, so its rival-turn flag is false and the keys are dimmed until a move reply
    /// recolors them. timerGame is reset to 0 after sending.
    /// </summary>
    public void enviarMovimiento(string letra)
    {
        Debug.Log("::::::::::::::::::::::::::::::: ENVIAR MOVIMIENTO ::::::::::::::::::::::::::");

        Debug.Log("////////////////////////////////////////////////// moveAhorcadoRequest");
        Debug.Log("// win " + ganas);
        cambiarOpacidadTeclado2();

        param = new SFSObject();
        param.PutUtfString("idUser", globalData.idActualUser);
        param.PutUtfString("idRival", globalData.idRivalUser);
        param.PutUtfString("idGame", globalData.idGame);
        param.PutUtfString("letter", letra);

        sfm.sendSFSMessage("moveAhorcadoRequest", param);

        timerGame = 0.0f;

    }
    /// <summary>
    /// Shows the round-end panel, then swaps in the next round. The solved phrase is written from
    /// fraseNormalizada before it is replaced, so the panel shows the old phrase. Tiles, letter
    /// lists and keyboard are then cleared and rebuilt from the newRound fields, the figures are
    /// reset and the scores refreshed.
    /// </summary>
    public void moveResponseNewWord(SFSObject movimiento)
    {
        Debug.Log("::::::::::::::::::::::::::::::: moveResponseNewWord ::::::::::::::::::::::::::");
        Debug.Log("//////////////////////////////////////////////////////////////////////////////");

        // Both result texts are hidden first so that exactly one is shown after the
        // lastRoundWinner check.
        panelSiguienteRonda.SetActive(true);
        textoHasGanadoSiguienteRonda.SetActive(false);
        textoHasPerdidoSiguienteRonda.SetActive(false);

        if (movimiento.GetUtfString("lastRoundWinner").Equals(globalData.idActualUser))
        {
            textoHasGanadoSiguienteRonda.SetActive(true);
        }
        else
        {
            textoHasPerdidoSiguienteRonda.SetActive(true);
        }

        // Underscores become spaces so the solved phrase reads as words.
        fraseResueltaSiguienteRonda.GetComponent<Text>().text = fraseNormalizada.Replace("_", " ").ToUpper();

        GameObject.Find("BgFinRonda").GetComponent<Animation>().Play();

        //setar estrelles
        numEstrellasUser = movimiento.GetInt("numWordsWinnerUser");

        // Lights the first numWordsWinnerUser stars, skipping the container's own Image, using the
        // same rule as getUserGameResponse.
        int index = 0;
        foreach (Image estrella in estrellasUser.GetComponentsInChildren<Image>())
        {
            Debug.Log(estrella.name + "-" + index + "-" + numEstrellasUser + (index < numEstrellasUser));

            if (estrella.name != estrellasUser.name && index < numEstrellasUser)
            {
                estrella.color = new Color(1f, 1f, 1f, 1f);
                index++;
            }

            //borrar completament panel panelFrase
            int l = panelFrase.transform.childCount;
            // Tiles are destroyed from the last child down, so removing one never shifts an index
            // still to be visited. DestroyImmediate removes them before printFrase adds new tiles
            // in the same frame.
            for (int j = l - 1; j >= 0; j--)
            {
                DestroyImmediate(panelFrase.transform.GetChild(j).gameObject);
            }

            //recoloquem posició panelFrase
            panelFrase.transform.localPosition = new Vector3(17f, 0f, 0f);

            //recoloquem scala panelFrase
            panelFrase.transform.localScale = new Vector3(1f, 1f, 1f);

            // Fresh lists: an empty letrasOk means no tile of the new phrase shows its letter yet.
            letrasFrase = new System.Collections.ArrayList();
            letrasOk = new System.Collections.ArrayList();
            letrasError = new System.Collections.ArrayList();

            //recordar que es un set de errors i un set de aciertos
            letters = movimiento.GetSFSArray("newRoundLetters");

            Debug.Log(movimiento.GetUtfString("newRoundPhrase"));




            // Every key gets the plain background back and loses its used and error flags.
            resetTeclado();


            // The new phrase goes through the same normalization and wrap as in
            // getUserGameResponse.
            frase = movimiento.GetUtfString("newRoundPhrase");
            fraseNormalizada = movimiento.GetUtfString("newRoundPhraseNormalized");

            fraseNormalizada = fraseNormalizada.Replace(",", string.Empty);
            fraseNormalizada = fraseNormalizada.Replace(".", string.Empty);
            fraseNormalizada = fraseNormalizada.Replace("-", "_");
            palabras = fraseNormalizada.Split('_');

            frasePartidaFilas = new string[5] { string.Empty, string.Empty, string.Empty, string.Empty, string.Empty };
            fila = 0;
            numLineas = 1;


            palabrasLength = palabras.Length;
            // Same greedy wrap under 14 characters per row, filling frasePartidaFilas and
            // numLineas for printFrase.
            for (int i = 0; i < palabrasLength; i++)
            {
                if (frasePartidaFilas[fila].Length > 0 && frasePartidaFilas[fila].Length + palabras[i].Length + 1 >= numMaxLetrasFila)
                {
                    fila++;
                    numLineas = numLineas + 1;
                }

                if (frasePartidaFilas[fila].Length == 0 || frasePartidaFilas[fila].Length + palabras[i].Length + 1 < numMaxLetrasFila)
                {

                    if (frasePartidaFilas[fila].Length > 0)
                    {
                        frasePartidaFilas[fila] = frasePartidaFilas[fila] + " " + palabras[i];
                    }
                    else
                    {
                        frasePartidaFilas[fila] = palabras[i];
                    }
                }
                Debug.Log("FRASE FILA " + fila + " = " + frasePartidaFilas[fila]);
            }

            // Rebuilds the distinct lowercase letter list for the new phrase.
            fraseNormalizadaLength = fraseNormalizada.Length;
            for (int i = 0; i < fraseNormalizadaLength; i++)
            {
                if (fraseNormalizada[i].ToString() != "_")
                {
                    if (letrasFrase.IndexOf(fraseNormalizada[i].ToString().ToLower()) == -1)
                    {
                        letrasFrase.Add(fraseNormalizada[i].ToString().ToLower());
                    }

                }
            }

            // Runs after the old tiles were destroyed and the rows rebuilt, so only the new phrase
            // is laid out.
            printFrase();


            // Both players start the new round with no errors, and resetVidasAhorcado blanks every
            // figure part.
            errorsUser1 = 0;
            errorsUser2 = 0;
            resetVidasAhorcado();

            // Score labels are mapped through idUser1 as elsewhere, for both the header and the
            // round-end panel.
            if (movimiento.GetUtfString("idUser1") == globalData.idActualUser)
            {
                puntuacionUser.GetComponent<Text>().text = movimiento.GetInt("gamePointsUser1").ToString();
                puntuacionRival.GetComponent<Text>().text = movimiento.GetInt("gamePointsUser2").ToString();

                puntuacionUserSiguienteRonda.GetComponent<Text>().text = globalData.nameActualUser + ": " + movimiento.GetInt("gamePointsUser1").ToString();
                puntuacionRivalSiguienteRonda.GetComponent<Text>().text = globalData.nameRivalUser + ": " + movimiento.GetInt("gamePointsUser2").ToString();
            }
            else
            {
                puntuacionUser.GetComponent<Text>().text = movimiento.GetInt("gamePointsUser2").ToString();
                puntuacionRival.GetComponent<Text>().text = movimiento.GetInt("gamePointsUser1").ToString();

                puntuacionUserSiguienteRonda.GetComponent<Text>().text = globalData.nameActualUser + ": " + movimiento.GetInt("gamePointsUser2").ToString();
                puntuacionRivalSiguienteRonda.GetComponent<Text>().text = globalData.nameRivalUser + ": " + movimiento.GetInt("gamePointsUser1").ToString();
            }

            // The category label switches to the new round's category.
            GameObject.Find("TemaFrase").GetComponent<Text>().text = movimiento.GetUtfString("newRoundCategory").ToUpper();
        }
    }

    /// <summary>
    /// Stores the rival's name and shows it with its first character upper-cased.
    /// </summary>
    public void nameRivalResponse(SFSObject response)
    {
        globalData.nameRivalUser = response.GetUtfString("nameRival");

        // Indexing [0] throws IndexOutOfRangeException if the name is empty.
        String rivalName = char.ToUpper(globalData.nameRivalUser[0]) + globalData.nameRivalUser.Substring(1);
        GameObject.Find("NombreRival").GetComponent<Text>().text = rivalName;
    }

    /// <summary>
    /// Reacts only to reports about the rival. If the rival is connected, the rival info shows
    /// online. On any disconnect the rival info shows offline; in realTime mode the local user also
    /// wins by abandonment, with the end screen shown one second later.
    /// </summary>
    protected override void userConnexion(SFSObject datosConexion)
    {
        Debug.Log("-------------- USER CONEXION -------------------");
        if (datosConexion.GetUtfString("idUser") == globalData.idRivalUser)
        {
            if (datosConexion.GetBool("connected"))
            {
                cfg.refreshInfoRival(true, false);
            }
            else
            {
                // Only realTime games end on disconnect; in other modes the match stays open and
                // only the rival status changes.
                if (globalData.gameMode == "realTime")
                {
                    Debug.Log("USUARIO WEB DESCONECTADO");
                    Debug.Log("HAS GANADO POR ABANDONO");

                    idUserWin = globalData.idActualUser;

                    rivalOut = true;
                    this.setTimer(1.0f, "mostrarFinPartida");

                }

                cfg.refreshInfoRival(false, false);

            }
        }
    }
    /// <summary>
    /// Shows a notification when the rival enters or leaves this game. If PanelInfoRIG is already
    /// open, endPuntosSuspensivos is set and the notification panel is hidden instead. Does nothing
    /// once the game is over.
    /// </summary>
    private void inGame(SFSObject datosConexion)
    {
        Debug.Log("--------------------------------------- IN GAME ----------------------------------------");
        Debug.Log("---------------------------datosConexion.GetBool (connected) " + datosConexion.GetBool("connected"));
        Debug.Log("---------------------------datosConexion.GetUtfString (idGame) " + datosConexion.GetUtfString("idGame"));
        bool notification = true;
        if (PanelInfoRIG.activeInHierarchy)
        {
            Debug.Log("PANEL INFO AVISANDO ACTIVO");
            endPuntosSuspensivos = true;
            notification = false;
        }

        if (!partidaTerminada)
        {
            cfg.refreshInfoRival(true, datosConexion.GetBool("connected"));

            // Posar El nom de l'usuari amb lo hasta davant en majuscuela
            String rivalName = char.ToUpper(globalData.nameRivalUser[0]) + globalData.nameRivalUser.Substring(1);


            // The text depends on the connected flag: leaving or entering, prefixed by the
            // capitalized rival name.
            if (datosConexion.GetBool("connected") == false)
            {
                if (notification)
                {
                    // Turning the panel off and on again re-enables it, so a notification that is
                    // already showing restarts with the new text.
                    panelNotificaciones.SetActive(false);
                    panelNotificaciones.SetActive(true);
                    panelNotificaciones.GetComponentInChildren<Text>().text = rivalName + " ha salido de la partida";
                }
                else
                {
                    panelNotificaciones.SetActive(false);
                }
            }
            else
            {
                if (notification)
                {
                    panelNotificaciones.SetActive(false);
                    panelNotificaciones.SetActive(true);
                    panelNotificaciones.GetComponentInChildren<Text>().text = rivalName + " ha entrado en la partida";
                }
                else
                {
                    panelNotificaciones.SetActive(false);
                }
            }
            // Plays the notification animation and fades the panel image to full alpha over one
            // second.
            animacionNotification.Play();
            panelNotificaciones.GetComponent<Image>().CrossFadeAlpha(1f, 1f, false);
        }



    }

    /// <summary>
    /// Marks the rival as disconnected. If the game is still running and the reported game matches
    /// this one, the local user wins by abandonment and the end screen follows one second later.
    /// </summary>
    public void rivalLeave(SFSObject obj)
    {
        globalData.isRivalConnected = false;
        if (!partidaTerminada)
        {
            // idGame arrives as an int and is compared as text with globalData.idGame.
            if (obj.GetInt("idGame").ToString() == globalData.idGame)
            {
                Debug.Log("EL RIVAL SE HA IDO");

                Debug.Log("USUARIO WEB DESCONECTADO");
                Debug.Log("HAS GANADO POR ABANDONO");
                idUserWin = globalData.idActualUser;
                rivalOut = true;
                this.setTimer(1.0f, "mostrarFinPartida");
                cfg.refreshInfoRival(false, false);
            }
        }
    }

    public void errorTurn()
    {
        Debug.Log("ERROR DE TURNO");
    }

    #region raceRoomJoin

    /// <summary>
    /// Returns to the lobby scene last used, replacing every loaded scene.
    /// </summary>
    protected void ngameRoomJoin()
    {
        SceneManager.LoadScene(globalData.lastLobbyScene, LoadSceneMode.Single);
    }

    #endregion

    #region gameRoomExit

    /// <param name="userName">The name of the User who just exited the Room.</param>
    protected void gameRoomExit(String userName)
    {
        Debug.Log("gameRoomExit");
    }

    #endregion

    /// <summary>
    /// Opens the end-of-game panel with the solved phrase and plays its animation. Exactly one of
    /// three texts is then shown: rival disconnected when the local user won and rivalOut is set,
    /// won when the local user won otherwise, and lost in every other case.
    /// </summary>
    public void mostrarFinPartida()
    {
        Debug.Log("FIN PARTIDA");

        scriptInfoPartida.gameObject.SetActive(true);
        scriptInfoPartida.panelFinJuego.SetActive(true);
        Debug.Log("scriptInfoPartida.panelFinJuego.name " + scriptInfoPartida.panelFinJuego.name);

        // Uses fraseNormalizada, so words are separated by spaces and commas and periods are
        // already gone.
        GameObject.Find("FraseResuelta").GetComponent<Text>().text = fraseNormalizada.Replace("_", " ").ToUpper();
        GameObject.Find("BgFinJuego").GetComponent<Animation>().Play();


        // Any idUserWin that is not the local id, "-1" included, leads to the lost text.
        if (idUserWin == globalData.idActualUser)
        {
            Debug.Log("GANAS");
            if (rivalOut)
            {
                scriptInfoPartida.textoHasGanado.SetActive(false);
                scriptInfoPartida.textoHasPerdido.SetActive(false);
                scriptInfoPartida.textoRivalDesconectado.SetActive(true);
                Debug.Log("scriptInfoPartida.textoRivalDesconectado.name " + scriptInfoPartida.textoRivalDesconectado.name);
            }
            else
            {
                scriptInfoPartida.textoRivalDesconectado.SetActive(false);
                scriptInfoPartida.textoHasPerdido.SetActive(false);
                scriptInfoPartida.textoHasGanado.SetActive(true);
                Debug.Log("scriptInfoPartida.textoHasGanado.name " + scriptInfoPartida.textoHasGanado.name);

            }
        }
        else
        {
            Debug.Log("PIERDES");
            scriptInfoPartida.textoHasGanado.SetActive(false);
            scriptInfoPartida.textoRivalDesconectado.SetActive(false);
            scriptInfoPartida.textoHasPerdido.SetActive(true);
            Debug.Log("scriptInfoPartida.textoHasPerdido.name " + scriptInfoPartida.textoHasPerdido.name);
        }
    }

    /// <summary>
    /// Sizes and places PanelFrase, then creates one tile per non-space character of each wrapped
    /// row, centering rows horizontally and the block vertically. Tiles of letters already in
    /// letrasOk get their letter sprite; the rest keep the prefab image. It does not remove
    /// existing tiles; the round-change paths destroy them before calling it.
    /// </summary>
    public void printFrase()
    {
        // The phrase area is PanelContenedor's height minus a fixed 465 and the Marcadores height:
        // 1500 and 200 give 835. Its center offset is 0 - 30 - 200 - 835/2 = -647.5, where
        // margin_letras_y / 2 is integer division (30).
        index = 0;

        //PANEL CONTENEDOR MENOS ALTURA FIJA(MARCADORES) MENOS MARGEN 
        heightPanelFrase = GameObject.Find("PanelContenedor").GetComponent<RectTransform>().rect.height - 465 - GameObject.Find("Marcadores").GetComponent<RectTransform>().rect.height;
        Debug.Log("++++++++ heightPanelFrase " + heightPanelFrase);
        //PANEL CONTENEDOR - MARGEN - ALTURA MARCADORES - ALTURA PANEL FRASE / 2   /* punto y en top NECESARIO PARA COLOCAR EL PANEL*/
        pos_y_panel_frase = 0 - margin_letras_y / 2 - GameObject.Find("Marcadores").GetComponent<RectTransform>().rect.height - heightPanelFrase / 2;

        //PANEL PANEL FRASE
        //redimensionamos
        RectTransform panelFraPrevMedidas = panelFrase.GetComponent<RectTransform>();
        // Resizes the panel to the area height at scale 1. The local y set next is 682.5 plus the
        // center offset, for example 682.5 - 647.5 = 35.
        panelFraPrevMedidas.sizeDelta = new Vector2(panelFraPrevMedidas.rect.width, heightPanelFrase);
        panelFraPrevMedidas.localScale = new Vector3(1f, 1f, 1f);
        panelFraPrevMedidas.anchoredPosition.Set(0f, pos_y_panel_frase);
        //redimensionamos

        panelFraPrevMedidas.localPosition = new Vector3(1f, 682.5f + pos_y_panel_frase, 1f);
        //POSICIÓN
        //uno es la letra  y 682.5 es el centro del LetraLibretaPalabras
        //la parte superior es 915 (1024) coincide con el marcador

        heightFrase = (heightLetrasFrase + margin_letras_y) * (numLineas - 1) + heightLetrasFrase;

        // heightFrase stacks rows of 65 with 60-unit gaps: 2 rows give 190 and 3 rows give 315.
        // This branch sets 65 for one row, the same value the formula gives.
        if (numLineas == 1)
        {
            heightFrase = heightLetrasFrase * numLineas;
        }

        // Integer division happens before the float assignment: 190 gives 95, and 315 gives 157.
        pos_y_frase = heightFrase / 2;

        Debug.Log("*-*-*-*-*-*-*-* margin_letras_y " + margin_letras_y + "  numLineas " + numLineas);
        Debug.Log(" -----  pos_y_frase " + pos_y_frase + "  // heightLetrasFrase " + heightLetrasFrase + " --- heightPanelFrase " + heightPanelFrase + " -- heightFrase " + heightFrase + "   --   ");

        // pos_y starts one step above where row 0 lands. Row 0 is then forced to pos_y_frase, and
        // each later row sits one 125 step lower. For 2 rows the rows land at 95 and -30; for 3
        // rows at 157, 32 and -93.
        float pos_y = pos_y_frase - (heightLetrasFrase + margin_letras_y);

        if (numLineas > 0)
        {
            fila = 0;

            while (fila < numLineas)
            {
                fraseCortada = frasePartidaFilas[fila].ToCharArray();

                // Row width counts every character, spaces included, at 59 units each. The
                // 668-wide row is centered by splitting what is left: "EL SOL ROJO" has 11
                // characters, is 649 wide and gets a margin of (668 - 649) / 2 = 9.
                anchoFila = frasePartidaFilas[fila].Length * (widthLetrasFrase + margin_letras_x);

                marginLateralFila = (668 - anchoFila) / 2;

                fraseCortadaLength = fraseCortada.Length;

                // Steps down one row; the overrides below pin the first row, and a single row, to
                // the top position.
                pos_y = pos_y - (heightLetrasFrase + margin_letras_y);
                Debug.Log("#######----------------  pos_y " + pos_y);

                //CENTRAMOS PRIMERA FILA
                if (fila == 0)
                {
                    pos_y = pos_y_frase;
                }

                if (numLineas == 1)
                {
                    pos_y = pos_y_frase;
                }

                Debug.Log("******-**********-* FILA: " + fila + " marginLateralFila " + marginLateralFila + "  anchoFila " + anchoFila);
                Debug.Log("#######----------------  pos_y " + pos_y);

                for (int i = 0; i < fraseCortadaLength; i++)
                {
                    if (fraseCortada[i].ToString() != " ")
                    {

                        // Slot center relative to the panel middle: margin + 59*i - 334 + 29,
                        // where 29 is 59 / 2 in integers. For the row above, i = 0 gives -296 and
                        // i = 10 gives 294, so the row straddles zero.
                        float pos_x = marginLateralFila + ((widthLetrasFrase + margin_letras_x) * i) - 334 + ((widthLetrasFrase + margin_letras_x) / 2);

                        Transform letraFrase = Instantiate(prefabLetraFrase);
                        // The tile name carries the character in the phrase's own case, and
                        // refreshFrase later finds tiles by this exact name.
                        letraFrase.name = "LetraFrase_" + fraseCortada[i].ToString();

                        // Parented to the object found by the name PanelFrase, then scale is set
                        // to 1 before the local position is assigned.
                        letraFrase.SetParent(GameObject.Find("PanelFrase").transform);
                        letraFrase.localScale = new Vector3(1, 1, 1);

                        letraFrase.localPosition = new Vector3(pos_x, pos_y, 0);

                        Debug.Log("#######--------------- " + fraseCortada[i].ToString() + "  letraFrase.transform.localPosition.x " + letraFrase.transform.localPosition.x + "   --  letraFrase.transform.localPosition.y " + letraFrase.transform.localPosition.y);

                        // letrasOk is searched with the lowercased character, while the sprite
                        // path uses the character as written.
                        index_letrasOk = letrasOk.IndexOf(fraseCortada[i].ToString().ToLower());

                        if (index_letrasOk != -1)
                        {
                            Debug.Log("LETRA OK " + fraseCortada[i].ToString());

                            string letra = fraseCortada[i].ToString();

                            // The ñ sprite is stored under the name enye in its resource path.
                            if (letra == "ñ")
                            {
                                letra = "enye";
                            }

                            letraFrase.GetComponent<Image>().sprite = Resources.Load<Sprite>("Textures/Ahorcado/Letras/letra_" + letra + "_frase");

                        }

                    }
                }
                fila = fila + 1;
            }
        }
    }

    /// <summary>
    /// Reveals every tile of a confirmed letter. Tiles are matched by the name LetraFrase_ plus the
    /// letter, using exact case-sensitive comparison. Does nothing unless the letter is already in
    /// letrasOk, which is why callers add it first.
    /// </summary>
    public void refreshFrase(string letra)
    {
        Debug.Log("::::::::::::::::::: refreshFrase " + letra);

        index_letrasOk = letrasOk.IndexOf(letra);

        if (index_letrasOk != -1)
        {
            Debug.Log("LETRA OK " + letra);

            Image[] letrasFrase = GameObject.Find("PanelFrase").GetComponentsInChildren<Image>();

            foreach (Image letrasPalabra in letrasFrase)
            {
                if (letrasPalabra.name == "LetraFrase_" + letra)
                {
                    // ñ becomes enye only to build the sprite path and is swapped back at once,
                    // because the name comparison for the remaining tiles still needs the original
                    // letter.
                    if (letra == "ñ")
                    {
                        letra = "enye";
                    }
                    letrasPalabra.sprite = Resources.Load<Sprite>("Textures/Ahorcado/Letras/letra_" + letra + "_frase");

                    if (letra == "enye")
                    {
                        letra = "ñ";
                    }
                }
            }
        }
    }

    /// <summary>
    /// Colors one key from a move. Keys are found as BgLetra_ and Letra_ plus the upper-cased
    /// letter; a hit gets the ok background and usadaLetra, a miss gets the error background and
    /// errorLetra. A letter with no matching key skips the recolor, but keyboard brightness is
    /// always recomputed.
    /// </summary>
    public void refreshTeclado(SFSObject letraMove)
    {
        string letra = letraMove.GetUtfString("letter");

        if (GameObject.Find("BgLetra_" + letra.ToUpper()) != null)
        {
            if (letraMove.GetBool("success") == true)
            {
                Debug.Log("letra ok " + letraMove.GetUtfString("letter"));
                GameObject.Find("BgLetra_" + letra.ToUpper()).GetComponent<Image>().sprite = Resources.Load<Sprite>("Textures/Ahorcado/Letras/bgLetraOk");
                GameObject.Find("Letra_" + letra.ToUpper()).GetComponent<AhorcadoScriptLetraTeclado>().usadaLetra = true;
            }
            else
            {
                Debug.Log("letra error " + letra);
                GameObject.Find("BgLetra_" + letra.ToUpper()).GetComponent<Image>().sprite = Resources.Load<Sprite>("Textures/Ahorcado/Letras/bgLetraError");
                GameObject.Find("Letra_" + letra.ToUpper()).GetComponent<AhorcadoScriptLetraTeclado>().errorLetra = true;
            }
        }

        cambiarOpacidadTeclado();

    }

    /// <summary>
    /// Each keyboard child must carry an Image, and its first child an AhorcadoScriptLetraTeclado.
    /// Both flags are cleared and the plain background restored before brightness is recomputed.
    /// </summary>
    public void resetTeclado()
    {
        int childs = panelTeclado.transform.childCount;

        for (int i = childs - 1; i >= 0; i--)
        {
            panelTeclado.transform.GetChild(i).GetComponent<Image>().sprite = Resources.Load<Sprite>("Textures/Ahorcado/Letras/bgLetra");
            panelTeclado.transform.GetChild(i).GetChild(0).GetComponent<AhorcadoScriptLetraTeclado>().usadaLetra = false;
            panelTeclado.transform.GetChild(i).GetChild(0).GetComponent<AhorcadoScriptLetraTeclado>().errorLetra = false;
        }

        cambiarOpacidadTeclado();
    }

    /// <summary>
    /// Sets key brightness from idTurno. On the local turn every Image under the keyboard becomes
    /// opaque white. Otherwise images with a Button get the color (83, 76, 76, 100) and the others
    /// half-alpha white. interactable is set true in both branches.
    /// </summary>
    public void cambiarOpacidadTeclado()
    {
        bool bulMyTurn = false;

        if (idTurno == globalData.idActualUser)
        {
            bulMyTurn = true;
        }

        Image[] teclaLetra = panelTeclado.GetComponentsInChildren<Image>();

        foreach (Image i in teclaLetra)
        {
            // The keyboard's own Image is skipped; GetComponentsInChildren includes the root
            // object.
            if (i.gameObject != panelTeclado)
            {
                if (bulMyTurn == true)
                {
                    i.color = new Color(1f, 1f, 1f, 1f);

                    Button btnTecla = i.GetComponent<Button>();
                    if (btnTecla != null)
                    {
                        ColorBlock bloque = btnTecla.colors;
                        i.color = new Color32(255, 255, 255, 255);
                        btnTecla.colors = bloque;

                        i.GetComponent<Button>().interactable = true;
                    }

                }
                else
                {
                    i.color = new Color(1f, 1f, 1f, 0.5f);

                    Button btnTecla = i.GetComponent<Button>();
                    if (btnTecla != null)
                    {
                        ColorBlock bloque = btnTecla.colors;
                        i.color = new Color32(83, 76, 76, 100);

                        i.GetComponent<Button>().interactable = true;
                    }
                }
            }
        }

    }

    /// <summary>
    /// Same coloring with the test inverted: keys are bright when idTurno is not the local user and
    /// dim when it is. Because enviarMovimiento calls this on the local turn, sending a guess dims
    /// the keys.
    /// </summary>
    public void cambiarOpacidadTeclado2()
    {
        bool bulRivalTurn = false;

        if (idTurno != globalData.idActualUser)
        {
            bulRivalTurn = true;
        }

        Image[] teclaLetra = panelTeclado.GetComponentsInChildren<Image>();

        foreach (Image i in teclaLetra)
        {
            if (i.gameObject != panelTeclado)
            {
                if (bulRivalTurn == true)
                {
                    i.color = new Color(1f, 1f, 1f, 1f);

                    Button btnTecla = i.GetComponent<Button>();
                    if (btnTecla != null)
                    {
                        ColorBlock bloque = btnTecla.colors;
                        i.color = new Color32(255, 255, 255, 255);
                        btnTecla.colors = bloque;

                        i.GetComponent<Button>().interactable = true;
                    }
                }
                else
                {
                    i.color = new Color(1f, 1f, 1f, 0.5f);

                    Button btnTecla = i.GetComponent<Button>();
                    if (btnTecla != null)
                    {
                        ColorBlock bloque = btnTecla.colors;
                        i.color = new Color32(83, 76, 76, 100);

                        i.GetComponent<Button>().interactable = true;
                    }
                }
            }
        }

    }
    /// <summary>
    /// Blanks all ten figure parts, five per player, by giving each an empty sprite and a fully
    /// transparent color. refreshVidasAhorcadoNEW later sets white again on the parts it draws.
    /// </summary>
    public void resetVidasAhorcado()
    {
        scriptInfoPartida.headUser.GetComponent<Image>().sprite = new Sprite();
        scriptInfoPartida.bodyUser.GetComponent<Image>().sprite = new Sprite();
        scriptInfoPartida.armLeftUser.GetComponent<Image>().sprite = new Sprite();
        scriptInfoPartida.armRightUser.GetComponent<Image>().sprite = new Sprite();
        scriptInfoPartida.legsUser.GetComponent<Image>().sprite = new Sprite();

        scriptInfoPartida.bodyUser.GetComponent<Image>().color = Color.clear;
        scriptInfoPartida.headUser.GetComponent<Image>().color = Color.clear;
        scriptInfoPartida.armLeftUser.GetComponent<Image>().color = Color.clear;
        scriptInfoPartida.armRightUser.GetComponent<Image>().color = Color.clear;
        scriptInfoPartida.legsUser.GetComponent<Image>().color = Color.clear;


        scriptInfoPartida.headRival.GetComponent<Image>().sprite = new Sprite();
        scriptInfoPartida.bodyRival.GetComponent<Image>().sprite = new Sprite();
        scriptInfoPartida.armLeftRival.GetComponent<Image>().sprite = new Sprite();
        scriptInfoPartida.armRightRival.GetComponent<Image>().sprite = new Sprite();
        scriptInfoPartida.legsRival.GetComponent<Image>().sprite = new Sprite();

        scriptInfoPartida.headRival.GetComponent<Image>().color = Color.clear;
        scriptInfoPartida.bodyRival.GetComponent<Image>().color = Color.clear;
        scriptInfoPartida.armLeftRival.GetComponent<Image>().color = Color.clear;
        scriptInfoPartida.armRightRival.GetComponent<Image>().color = Color.clear;
        scriptInfoPartida.legsRival.GetComponent<Image>().color = Color.clear;
    }

    /// <summary>
    /// Highlights the name plate and base of the player on turn, then draws both figures. Error
    /// counts 1 to 5 reveal head, body, left arm, right arm and legs cumulatively; the player on
    /// turn gets normal sprites and the other player Off sprites. Parts above a count are left as
    /// they are, so a lowered count needs resetVidasAhorcado first.
    /// </summary>
    public void refreshVidasAhorcadoNEW()
    {
        Debug.Log("refreshVidasAhorcadoNEW");
        if (idTurno == globalData.idActualUser)
        {
            scriptInfoPartida.bgNombreUser.GetComponent<Image>().sprite = Resources.Load<Sprite>("Textures/Ahorcado/Marcadores/bgNombre");
            scriptInfoPartida.baseUser.GetComponent<Image>().sprite = Resources.Load<Sprite>("Textures/Ahorcado/Marcadores/baseLeft");
            scriptInfoPartida.bgNombreRival.GetComponent<Image>().sprite = Resources.Load<Sprite>("Textures/Ahorcado/Marcadores/bgNombreOff");
            scriptInfoPartida.baseRival.GetComponent<Image>().sprite = Resources.Load<Sprite>("Textures/Ahorcado/Marcadores/baseRightOff");
        }
        else
        {
            scriptInfoPartida.bgNombreUser.GetComponent<Image>().sprite = Resources.Load<Sprite>("Textures/Ahorcado/Marcadores/bgNombreOff");
            scriptInfoPartida.baseUser.GetComponent<Image>().sprite = Resources.Load<Sprite>("Textures/Ahorcado/Marcadores/baseLeftOff");
            scriptInfoPartida.bgNombreRival.GetComponent<Image>().sprite = Resources.Load<Sprite>("Textures/Ahorcado/Marcadores/bgNombre");
            scriptInfoPartida.baseRival.GetComponent<Image>().sprite = Resources.Load<Sprite>("Textures/Ahorcado/Marcadores/baseRight");
        }

        if (idTurno == globalData.idActualUser)
        {
            Debug.Log("IS MY TURN REGENERO MUÑECO " + errorsUser1);

            // Example: on the local turn with errorsUser1 = 3, the head, body and left arm appear
            // in normal sprites.
            if (errorsUser1 >= 1)
            {
                scriptInfoPartida.headUser.GetComponent<Image>().sprite = Resources.Load<Sprite>("Textures/Ahorcado/Marcadores/head");
                scriptInfoPartida.headUser.GetComponent<Image>().color = Color.white;
            }

            if (errorsUser1 >= 2)
            {
                scriptInfoPartida.bodyUser.GetComponent<Image>().sprite = Resources.Load<Sprite>("Textures/Ahorcado/Marcadores/body");
                scriptInfoPartida.bodyUser.GetComponent<Image>().color = Color.white;
            }

            if (errorsUser1 >= 3)
            {
                scriptInfoPartida.armLeftUser.GetComponent<Image>().sprite = Resources.Load<Sprite>("Textures/Ahorcado/Marcadores/armLeft");
                scriptInfoPartida.armLeftUser.GetComponent<Image>().color = Color.white;
            }

            if (errorsUser1 >= 4)
            {
                scriptInfoPartida.armRightUser.GetComponent<Image>().sprite = Resources.Load<Sprite>("Textures/Ahorcado/Marcadores/armRight");
                scriptInfoPartida.armRightUser.GetComponent<Image>().color = Color.white;
            }

            if (errorsUser1 >= 5)
            {
                scriptInfoPartida.legsUser.GetComponent<Image>().sprite = Resources.Load<Sprite>("Textures/Ahorcado/Marcadores/legs");
                scriptInfoPartida.legsUser.GetComponent<Image>().color = Color.white;
            }


            // The rival's parts use Off sprites while the local user is on turn.
            if (errorsUser2 >= 1)
            {
                scriptInfoPartida.headRival.GetComponent<Image>().sprite = Resources.Load<Sprite>("Textures/Ahorcado/Marcadores/headOff");
                scriptInfoPartida.headRival.GetComponent<Image>().color = Color.white;
            }

            if (errorsUser2 >= 2)
            {
                scriptInfoPartida.bodyRival.GetComponent<Image>().sprite = Resources.Load<Sprite>("Textures/Ahorcado/Marcadores/bodyOff");
                scriptInfoPartida.bodyRival.GetComponent<Image>().color = Color.white;
            }

            if (errorsUser2 >= 3)
            {
                scriptInfoPartida.armLeftRival.GetComponent<Image>().sprite = Resources.Load<Sprite>("Textures/Ahorcado/Marcadores/armLeftOff");
                scriptInfoPartida.armLeftRival.GetComponent<Image>().color = Color.white;
            }

            if (errorsUser2 >= 4)
            {
                scriptInfoPartida.armRightRival.GetComponent<Image>().sprite = Resources.Load<Sprite>("Textures/Ahorcado/Marcadores/armRightOff");
                scriptInfoPartida.armRightRival.GetComponent<Image>().color = Color.white;
            }

            if (errorsUser2 >= 5)
            {
                scriptInfoPartida.legsRival.GetComponent<Image>().sprite = Resources.Load<Sprite>("Textures/Ahorcado/Marcadores/legsOff");
                scriptInfoPartida.legsRival.GetComponent<Image>().color = Color.white;
            }

        }
        else
        {

            // Off the local turn the roles swap: local parts use Off sprites and the rival's parts
            // use normal ones.
            if (errorsUser1 >= 1)
            {
                scriptInfoPartida.headUser.GetComponent<Image>().sprite = Resources.Load<Sprite>("Textures/Ahorcado/Marcadores/headOff");
                scriptInfoPartida.headUser.GetComponent<Image>().color = Color.white;
            }

            if (errorsUser1 >= 2)
            {
                scriptInfoPartida.bodyUser.GetComponent<Image>().sprite = Resources.Load<Sprite>("Textures/Ahorcado/Marcadores/bodyOff");
                scriptInfoPartida.bodyUser.GetComponent<Image>().color = Color.white;
            }

            if (errorsUser1 >= 3)
            {
                scriptInfoPartida.armLeftUser.GetComponent<Image>().sprite = Resources.Load<Sprite>("Textures/Ahorcado/Marcadores/armLeftOff");
                scriptInfoPartida.armLeftUser.GetComponent<Image>().color = Color.white;
            }

            if (errorsUser1 >= 4)
            {
                scriptInfoPartida.armRightUser.GetComponent<Image>().sprite = Resources.Load<Sprite>("Textures/Ahorcado/Marcadores/armRightOff");
                scriptInfoPartida.armRightUser.GetComponent<Image>().color = Color.white;
            }

            if (errorsUser1 >= 5)
            {
                scriptInfoPartida.legsUser.GetComponent<Image>().sprite = Resources.Load<Sprite>("Textures/Ahorcado/Marcadores/legsOff");
                scriptInfoPartida.legsUser.GetComponent<Image>().color = Color.white;
            }


            if (errorsUser2 >= 1)
            {
                scriptInfoPartida.headRival.GetComponent<Image>().sprite = Resources.Load<Sprite>("Textures/Ahorcado/Marcadores/head");
                scriptInfoPartida.headRival.GetComponent<Image>().color = Color.white;
            }

            if (errorsUser2 >= 2)
            {
                scriptInfoPartida.bodyRival.GetComponent<Image>().sprite = Resources.Load<Sprite>("Textures/Ahorcado/Marcadores/body");
                scriptInfoPartida.bodyRival.GetComponent<Image>().color = Color.white;
            }

            if (errorsUser2 >= 3)
            {
                scriptInfoPartida.armLeftRival.GetComponent<Image>().sprite = Resources.Load<Sprite>("Textures/Ahorcado/Marcadores/armLeft");
                scriptInfoPartida.armLeftRival.GetComponent<Image>().color = Color.white;
            }

            if (errorsUser2 >= 4)
            {
                scriptInfoPartida.armRightRival.GetComponent<Image>().sprite = Resources.Load<Sprite>("Textures/Ahorcado/Marcadores/armRight");
                scriptInfoPartida.armRightRival.GetComponent<Image>().color = Color.white;
            }

            if (errorsUser2 >= 5)
            {
                scriptInfoPartida.legsRival.GetComponent<Image>().sprite = Resources.Load<Sprite>("Textures/Ahorcado/Marcadores/legs");
                scriptInfoPartida.legsRival.GetComponent<Image>().color = Color.white;
            }
        }

    }

    /// <summary>
    /// Sends a request to join the room named game; the scene is not changed here.
    /// </summary>
    public void clickVolver()
    {
        Debug.Log("clickVolver");
        sfm.smartFox.Send(new JoinRoomRequest("game"));
    }

    /// <summary>
    /// Locking always applies, while unlocking is ignored unless it is the local user's turn.
    /// </summary>
    public void bloquear(bool bloq)
    {
        if (!bloq)
        {
            if (idTurno == globalData.idActualUser)
            {
                bloqueado = bloq;
            }
        }
        else
        {
            bloqueado = bloq;
        }
    }

    /// <summary>
    /// Shows or hides the info object and its end-of-game panel together.
    /// </summary>
    protected override void closeOpenInfoPartida(bool b)
    {
        scriptInfoPartida.gameObject.SetActive(b);
        scriptInfoPartida.panelFinJuego.SetActive(b);
    }

    /// <summary>
    /// Dismisses the round-end panel and both of its result texts.
    /// </summary>
    public void clickNextRound()
    {
        textoHasGanadoSiguienteRonda.SetActive(false);
        textoHasPerdidoSiguienteRonda.SetActive(false);
        panelSiguienteRonda.SetActive(false);
    }

    /// <summary>
    /// Applies the result of any move, the local user's or the rival's. It shows feedback, then
    /// updates the turn, error counters, pass button, revealed letters and figures. Finally it
    /// shows the lost-round panel, runs a full round change, or recolors a single key. bloqueado is
    /// held true while this runs and released only if the new turn is local.
    /// </summary>
    public void moveResponse(SFSObject movimiento)
    {

        // A move has arrived, so the "not your turn" panel is closed first.
        panelNoEsTuTurno.SetActive(false);


        letters = movimiento.GetSFSArray("letters");
        cambiarOpacidadTeclado();

        Debug.Log("*****************************************************************moveResponse");

        Debug.Log("--------------------idGame " + movimiento.GetInt("idGame"));
        Debug.Log("--------------------userMove " + movimiento.GetUtfString("userMove"));
        Debug.Log("--------------------turn " + movimiento.GetUtfString("turn"));
        Debug.Log("--------------------idUserWin " + movimiento.GetUtfString("idUserWin"));
        Debug.Log("--------------------idUserLose " + movimiento.GetUtfString("idUserLose"));
        Debug.Log("--------------------idUser1 " + movimiento.GetUtfString("idUser1"));
        Debug.Log("--------------------success " + movimiento.GetBool("success"));
        Debug.Log("--------------------repeated " + movimiento.GetBool("repeated"));
        Debug.Log("--------------------errorsUser1 " + movimiento.GetInt("errorsUser1"));
        Debug.Log("--------------------errorsUser2 " + movimiento.GetInt("errorsUser2"));
        Debug.Log("--------------------phraseLength " + movimiento.GetInt("phraseLength"));
        Debug.Log("--------------------category " + movimiento.GetUtfString("category"));
        Debug.Log("--------------------bloqueado???? " + bloqueado);
        Debug.Log("--------------------newRound " + movimiento.GetBool("newRound"));
        Debug.Log("--------------------newRoundPhraseLength " + movimiento.GetInt("newRoundPhraseLength"));
        Debug.Log("--------------------newRoundCategory " + movimiento.GetUtfString("newRoundCategory"));
        Debug.Log("--------------------lastRoundWinner " + movimiento.GetUtfString("lastRoundWinner"));
        Debug.Log("--------------------gamePointsUser1 " + movimiento.GetInt("gamePointsUser1"));
        Debug.Log("--------------------roundLost " + movimiento.GetBool("roundLost"));

        idTurno = movimiento.GetUtfString("turn");
        idUserWin = movimiento.GetUtfString("idUserWin");
        idUser1 = movimiento.GetUtfString("idUser1");
        pasarTurno = movimiento.GetBool("pasarTurno");
        bool roundLost = movimiento.GetBool("roundLost");

        // A success that did not lose the round shows acierto. A miss shows fallo, whose text
        // becomes ¡Cuidado! when the local user is user 1 with 4 errors, one short of the fifth
        // part, and ¡Ops! for other counts of user 1. A lost round shows neither.
        if (movimiento.GetBool("success") == true && movimiento.GetBool("roundLost") == false)
        {
            Debug.Log("SUCCESS");
            acierto.SetActive(true);
        }
        else
        {
            if (movimiento.GetBool("roundLost") == false)
            {
                fallo.SetActive(true);
                if (movimiento.GetUtfString("idUser1").Equals(globalData.idActualUser))
                {
                    if (movimiento.GetInt("errorsUser1") == 4)
                    {
                        fallo.GetComponentInChildren<Text>().text = "¡Cuidado!";
                    }
                    else
                    {
                        fallo.GetComponentInChildren<Text>().text = "¡Ops!";
                    }
                }
            }
        }

        // The counters arrive in server user order and are swapped when the local user is user 2.
        // Example: payload errorsUser1 = 1 and errorsUser2 = 3 give local 3 and rival 1.
        if (movimiento.GetUtfString("idUser1") == globalData.idActualUser)
        {
            errorsUser1 = movimiento.GetInt("errorsUser1");
            errorsUser2 = movimiento.GetInt("errorsUser2");
        }
        else
        {
            errorsUser1 = movimiento.GetInt("errorsUser2");
            errorsUser2 = movimiento.GetInt("errorsUser1");
        }

        // Pass button rule as in getUserGameResponse: it is on only when passing is allowed and
        // the turn is local.
        if (pasarTurno && idTurno == globalData.idActualUser)
        {
            botonPasarTurno.GetComponent<Image>().sprite = Resources.Load<Sprite>("Textures/Ahorcado/btn-PasarTurno-on");
            botonPasarTurno.GetComponent<Button>().interactable = true;
        }
        else
        {
            botonPasarTurno.GetComponent<Image>().sprite = Resources.Load<Sprite>("Textures/Ahorcado/btn-PasarTurno-off");
            botonPasarTurno.GetComponent<Button>().interactable = false;
        }


        // Locked while the letter and figures are applied; it is unlocked below only on the local
        // turn.
        bloqueado = true;

        // The last entry in letters is the move just played. On success its letter joins letrasOk
        // before refreshFrase, which reveals only letters already in that list.
        if (movimiento.GetBool("success"))
        {
            string letraSuccess = letters.GetSFSObject(letters.Size() - 1).GetUtfString("letter");
            letrasOk.Add(letraSuccess);
            refreshFrase(letraSuccess);
        }

        refreshVidasAhorcadoNEW();

        if (idTurno == globalData.idActualUser)
        {
            bloqueado = false;
        }

        // The mover hit the error limit. Their counter is forced to 5 so the full figure is drawn,
        // and the lost-word panel shows the phrase of the lost round.
        if (roundLost)
        {
            Debug.Log("NUMERO MÁXIMO DE ERRORES");

            // userMove identifies who erred: the local user maps to errorsUser1, and anyone else
            // to errorsUser2.
            if (movimiento.GetUtfString("userMove") == globalData.idActualUser)
            {
                errorsUser1 = 5;
            }
            else
            {
                errorsUser2 = 5;
            }

            refreshVidasAhorcadoNEW();

            panelPalabraPerdida.SetActive(true);
            frasePanelPalabraPerdida.GetComponent<Text>().text = fraseNormalizada.Replace("_", " ").ToUpper();
        }
        else
        {
            // The round was solved. The final key is recolored and the result is shown with the
            // solved phrase. Tiles, lists and keyboard are then cleared and everything is rebuilt
            // for the new phrase, as in moveResponseNewWord.
            if (movimiento.GetBool("newRound"))
            {
                refreshTeclado((SFSObject)letters.GetSFSObject(letters.Size() - 1));

                panelSiguienteRonda.SetActive(true);
                textoHasGanadoSiguienteRonda.SetActive(false);
                textoHasPerdidoSiguienteRonda.SetActive(false);

                if (movimiento.GetUtfString("lastRoundWinner").Equals(globalData.idActualUser))
                {
                    textoHasGanadoSiguienteRonda.SetActive(true);
                }
                else
                {
                    textoHasPerdidoSiguienteRonda.SetActive(true);
                }

                // Written before fraseNormalizada is overwritten below, so the panel shows the
                // phrase just solved.
                fraseResueltaSiguienteRonda.GetComponent<Text>().text = fraseNormalizada.Replace("_", " ").ToUpper();

                GameObject.Find("BgFinRonda").GetComponent<Animation>().Play();

                int childs = panelFrase.transform.childCount;

                // Children are removed from the last index down so the remaining indexes stay
                // valid during removal.
                for (int i = childs - 1; i >= 0; i--)
                {
                    DestroyImmediate(panelFrase.transform.GetChild(i).gameObject);
                }

                panelFrase.transform.localPosition = new Vector3(17, 0, 0);
                panelFrase.transform.localScale = new Vector3(1, 1, 1);

                // New lists mean no tile of the next phrase starts revealed.
                letrasFrase = new System.Collections.ArrayList();
                letrasOk = new System.Collections.ArrayList();
                letrasError = new System.Collections.ArrayList();

                //recordar que es un set de errors i un set de aciertos
                letters = movimiento.GetSFSArray("newRoundLetters");

                Debug.Log(movimiento.GetUtfString("newRoundPhrase"));




                // Keys are reset before the new phrase is processed, so no key keeps the previous
                // round's colors.
                resetTeclado();


                frase = movimiento.GetUtfString("newRoundPhrase");
                fraseNormalizada = movimiento.GetUtfString("newRoundPhraseNormalized");

                fraseNormalizada = fraseNormalizada.Replace(",", string.Empty);
                fraseNormalizada = fraseNormalizada.Replace(".", string.Empty);
                fraseNormalizada = fraseNormalizada.Replace("-", "_");
                // Same normalization and split as in getUserGameResponse: '_' separates words.
                palabras = fraseNormalizada.Split('_');

                frasePartidaFilas = new string[5] { string.Empty, string.Empty, string.Empty, string.Empty, string.Empty };
                fila = 0;
                numLineas = 1;


                palabrasLength = palabras.Length;
                // Greedy wrap: a row closes when row + space + word would reach 14 characters.
                for (int i = 0; i < palabrasLength; i++)
                {
                    if (frasePartidaFilas[fila].Length > 0 && frasePartidaFilas[fila].Length + palabras[i].Length + 1 >= numMaxLetrasFila)
                    {
                        fila++;
                        numLineas++;
                    }

                    if (frasePartidaFilas[fila].Length == 0 || frasePartidaFilas[fila].Length + palabras[i].Length + 1 < numMaxLetrasFila)
                    {

                        if (frasePartidaFilas[fila].Length > 0)
                        {
                            frasePartidaFilas[fila] = frasePartidaFilas[fila] + " " + palabras[i];
                        }
                        else
                        {
                            frasePartidaFilas[fila] = palabras[i];
                        }
                    }
                    Debug.Log("FRASE FILA " + fila + " = " + frasePartidaFilas[fila]);
                }

                fraseNormalizadaLength = fraseNormalizada.Length;
                for (int i = 0; i < fraseNormalizadaLength; i++)
                {
                    if (fraseNormalizada[i].ToString() != "_")
                    {
                        if (letrasFrase.IndexOf(fraseNormalizada[i].ToString().ToLower()) == -1)
                        {
                            letrasFrase.Add(fraseNormalizada[i].ToString().ToLower());
                        }

                    }
                }

                // Lays out the new tiles after the old ones were destroyed and the rows rebuilt.
                printFrase();

                // Both players start the new round with zero errors and blank figures.
                errorsUser1 = 0;
                errorsUser2 = 0;
                resetVidasAhorcado();

                // Scores are mapped through idUser1 for the header and the round-end panel.
                if (movimiento.GetUtfString("idUser1") == globalData.idActualUser)
                {
                    puntuacionUser.GetComponent<Text>().text = movimiento.GetInt("gamePointsUser1").ToString();
                    puntuacionRival.GetComponent<Text>().text = movimiento.GetInt("gamePointsUser2").ToString();

                    puntuacionUserSiguienteRonda.GetComponent<Text>().text = globalData.nameActualUser + ": " + movimiento.GetInt("gamePointsUser1").ToString();
                    puntuacionRivalSiguienteRonda.GetComponent<Text>().text = globalData.nameRivalUser + ": " + movimiento.GetInt("gamePointsUser2").ToString();
                }
                else
                {
                    puntuacionUser.GetComponent<Text>().text = movimiento.GetInt("gamePointsUser2").ToString();
                    puntuacionRival.GetComponent<Text>().text = movimiento.GetInt("gamePointsUser1").ToString();

                    puntuacionUserSiguienteRonda.GetComponent<Text>().text = globalData.nameActualUser + ": " + movimiento.GetInt("gamePointsUser2").ToString();
                    puntuacionRivalSiguienteRonda.GetComponent<Text>().text = globalData.nameRivalUser + ": " + movimiento.GetInt("gamePointsUser1").ToString();
                }

                GameObject.Find("TemaFrase").GetComponent<Text>().text = movimiento.GetUtfString("newRoundCategory").ToUpper();

            }
            else
            {
                // Ordinary move: only the key of the letter just played is recolored.
                refreshTeclado((SFSObject)letters.GetSFSObject(letters.Size() - 1));
            }
        }




    }

    /// <summary>
    /// Finishes the match from its last move. It clears the cached game lists, locks the board,
    /// records the winner and maps errors and final points into local/rival order. It then recolors
    /// the last key, reveals the letter on success, redraws the figures and opens the end screen
    /// one second later.
    /// </summary>
    public void moveResponseGameEnd(SFSObject obj)
    {
        Debug.Log("PARTIDA TERMINADA");
        Debug.Log("----idUserWin " + obj.GetUtfString("idUserWin"));

        // Both game lists in globalData are set to null when the match ends.
        globalData.listadoPartidas = null;
        globalData.listadoPartidasAhorcado = null;

        bloqueado = true;
        partidaTerminada = true;

        idUserWin = obj.GetUtfString("idUserWin");

        // Errors and final points follow the idUser1 mapping: user 1's values go to the local
        // fields only when the local user is user 1.
        if (obj.GetUtfString("idUser1") == globalData.idActualUser)
        {
            errorsUser1 = obj.GetInt("errorsUser1");
            errorsUser2 = obj.GetInt("errorsUser2");

            puntuacionUserFinPartida.GetComponent<Text>().text = globalData.nameActualUser + ": " + obj.GetInt("gamePointsUser1");
            puntuacionRivalFinPartida.GetComponent<Text>().text = globalData.nameRivalUser + ": " + obj.GetInt("gamePointsUser2");
        }
        else
        {
            errorsUser1 = obj.GetInt("errorsUser2");
            errorsUser2 = obj.GetInt("errorsUser1");

            puntuacionUserFinPartida.GetComponent<Text>().text = globalData.nameActualUser + ": " + obj.GetInt("gamePointsUser2");
            puntuacionRivalFinPartida.GetComponent<Text>().text = globalData.nameRivalUser + ": " + obj.GetInt("gamePointsUser1");
        }

        // The last entry of the final letters array is the finishing move; its key is recolored
        // before the phrase is updated.
        letters = obj.GetSFSArray("letters");
        refreshTeclado((SFSObject)letters.GetSFSObject(letters.Size() - 1));

        // On a successful final guess the letter joins letrasOk before refreshFrase so its tiles
        // are revealed.
        if (obj.GetBool("success"))
        {
            string letraSuccess = letters.GetSFSObject(letters.Size() - 1).GetUtfString("letter");
            letrasOk.Add(letraSuccess);
            refreshFrase(letraSuccess);
        }

        //FIN DE PARTIDA SE LO MOSTRAMOS AL USUARIO
        refreshVidasAhorcadoNEW();

        // The one-second delay lets the last letter and the figure update show before the end
        // screen opens.
        this.setTimer(1.0f, "mostrarFinPartida");
    }


}
