/*
 * Base for in-game scenes, built on CommonSceneManager. It loads the game scene once a rival is
 * paired, and it runs the rematch exchange, the panel showing whether an absent rival was reached,
 * and leaving a game. Timer callbacks are found by name through setTimer, so loadGameScene,
 * showPanelNoRivalRematch and showPanelFinPartida must keep their names. The RIG coroutines share
 * endPuntosSuspensivos: countdown and puntosSuspensivos stop when it is true, and countdown sets
 * it when time runs out.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Sfs2X.Entities.Data;
using System.Collections;
using UnityEngine.UI;

public abstract class GameManager : CommonSceneManager {

	//panelRevancha
	public GameObject panelRevancha;
	public GameObject panelEsperandoNoAcepto;
	public GameObject esperandoRevancha;
	public GameObject panelRespuestaRevancha;

	//panelRIG
	public GameObject PanelInfoRIG;
	public GameObject PanelInfoRIGTextNoResp;
	public GameObject PanelInfoRIGEsperando;
	public GameObject PanelInfoRIGEsperandoAvisando;
	public GameObject PanelInfoRIGEsperandoCount;
	public GameObject PanelInfoRIGEsperandoPuntos;

	protected abstract void closeOpenInfoPartida(bool b);

	/// <summary>
	/// countdown reads this being true before time runs out as the rival having joined; while it is
	/// false the dots keep animating.
	/// </summary>
	public bool endPuntosSuspensivos;

	public GameObject PanelAbandonarPartida;

	protected override void _Start () { 
		// Scene names are lower-cased before matching, e.g. AhorcadoScene gives AHORCADO; a scene
		// name without ahorcado gives an empty name.
		gameName = getGameName(SceneManager.GetActiveScene().name);

		if(globalData.sendOpenNotification){
			globalData.sendOpenNotification = false;
		}
	}

	protected string getGameName(string levelName){
		levelName = levelName.ToLower ();

		if(levelName.Contains ("ahorcado")){
			return "AHORCADO";
		}
		return string.Empty;
	}

	protected override void _Update () {
	}

	protected override void hideErrorMessages(){

	}

	protected void newUserGameResponse(SFSObject resp){
		Debug.Log ("**********newUserGameResponse");
		
		this.globalData.nameRivalUser = resp.GetUtfString("nameRival");
		this.globalData.idRivalUser = resp.GetUtfString("idRival");
		// idGame and idGame2 both receive the same integer id as text.
		this.globalData.idGame = resp.GetInt("idGame").ToString();
		this.globalData.idGame2 = resp.GetInt("idGame").ToString();
		
		Debug.Log ("this.globalData.idRivalUser " + this.globalData.idRivalUser);
		Debug.Log ("this.globalData.nameRivalUser " + this.globalData.nameRivalUser);
		Debug.Log ("this.globalData.idGame " + this.globalData.idGame);
		
		// Always loads AhorcadoScene, replacing the current scene, once the pairing data is
		// stored.
		this.sceneToLoad = "AhorcadoScene";

		loadGameScene();

	}

	/// <summary>
	/// Target of the two-second timer set by ahorcadoGameRoomJoin.
	/// </summary>
	private void loadGameScene()
	{
		SceneManager.LoadScene(sceneToLoad,LoadSceneMode.Single);
	}

	protected override void connectedToSmartfox(){
		
	}

	/// <summary>
	/// Same name as the base method, so it hides it: calls through a GameManager reference load
	/// PantallaInicialScene instead of sending connectedToSmartfox.
	/// </summary>
	protected void gameRoomJoin(){
		SceneManager.LoadScene("PantallaInicialScene",LoadSceneMode.Single);
	}

	protected void ahorcadoGameRoomJoin(){
		// After two seconds calls loadGameScene by name, loading whatever sceneToLoad holds at
		// that moment.
		setTimer(2f,"loadGameScene");
	}

	protected void ahorcadoGameRoomExit(string userName){
		
		UnityEngine.Debug.Log ("ahorcadoGameRoomExit");
	}



	/***********************************************************************************************************************
	 * 
	 * Funciones ventana revancha y 
	 * 
	 ***********************************************************************************************************************/



	public void clickRevancha(){
		// Sends a REQUEST rematch message with both ids, the rival name and the game id, then
		// shows the waiting view with a visible 15 s countdown.
		UnityEngine.Debug.Log ("click REVANCHA");

		this.closeOpenInfoPartida(false);

		SFSObject objSend = new SFSObject ();
		objSend.PutUtfString ("idUser", globalData.idActualUser);
		objSend.PutUtfString ("idRival", globalData.idRivalUser);
		objSend.PutUtfString ("nameRival", globalData.nameRivalUser);
		objSend.PutUtfString ("typeRequest", "REQUEST");
		objSend.PutUtfString ("idGame", this.globalData.idGame);
		
		this.sfm.sendSFSMessage ("rivalRematchRequest", objSend, null);


		esperandoRevancha.SetActive(true);
		panelRevancha.SetActive(true);
		
		// CountDownText is looked up only after the panels are shown, because GameObject.Find
		// returns active objects only.
		Text countDownText = GameObject.Find("CountDownText").GetComponent<Text>();
		StartCoroutine(countdown(15,countDownText));
		// If nothing changes the view first, after 15 s showPanelNoRivalRematch swaps the waiting
		// view for the not-accepted view.
		this.setTimer(15f,"showPanelNoRivalRematch");

	}

	/// <summary>
	/// Switches the rematch panel to its answer view, and after 20 s showPanelFinPartida closes it
	/// and reopens the game info.
	/// </summary>
	public void newRivalRematchRequestResponse(){
		
		UnityEngine.Debug.Log ("rivalRematchRequestResponse");	
		
		this.esperandoRevancha.gameObject.SetActive (false);
		this.closeOpenInfoPartida(false);

		this.esperandoRevancha.SetActive(false);
		this.panelEsperandoNoAcepto.SetActive(false);
		this.panelRespuestaRevancha.SetActive(true);
		this.panelRevancha.SetActive(true);
		
		this.setTimer(20f,"showPanelFinPartida");

	}

	public void acceptRivalRematch(){
		
		UnityEngine.Debug.Log ("accept rival rematch");
		
		SFSObject objSend = new SFSObject ();
		objSend.PutUtfString ("idUser", globalData.idActualUser);
		objSend.PutUtfString ("idRival", globalData.idRivalUser);
		objSend.PutUtfString ("typeRequest", "ACCEPTED");
		objSend.PutUtfString ("idGame", this.globalData.idGame);
		
		// Uses the same rivalRematchRequest message as the request, told apart by typeRequest
		// ACCEPTED.
		this.sfm.sendSFSMessage ("rivalRematchRequest", objSend, null);
	}

	public void refuseRivalRematch(){
		
		UnityEngine.Debug.Log ("refuse rival rematch");
		
		// Refusing sends no rematch message; it only joins the game room.
		this.sfm.smartFox.Send(new Sfs2X.Requests.JoinRoomRequest("game"));
	}

	public void showPanelNoRivalRematch(){
		
		this.esperandoRevancha.SetActive(false);
		this.panelEsperandoNoAcepto.SetActive(true);
	}
	
	public void showPanelFinPartida(){
		
		this.panelRevancha.SetActive(false);
		this.panelRespuestaRevancha.SetActive(false);
		this.closeOpenInfoPartida(true);
	}

	/// <summary>
	/// Ticks every 1.3 s, so a start of 30 lasts about 39 s. If the flag is still false at the end,
	/// the rival did not answer, and setting the flag also stops puntosSuspensivos; if it was
	/// already true, the text says the rival joined. Either way the panel closes 3.3 s later.
	/// </summary>
	public IEnumerator countdown(int timeLeft){
		
		Debug.Log ("++++++++++++++++++++++++++++++++++++++++++++++++ CUENTA ATRAS ++++++++++++++++++++++++++++++++++++");
		PanelInfoRIGEsperandoCount.GetComponent<Text>().text = timeLeft.ToString();

		while(timeLeft > 0 && !this.endPuntosSuspensivos){
			Time.timeScale = 1.0f;
			yield return new WaitForSeconds(1.3f);
			Time.timeScale = 1.0f;  
			timeLeft--;
			PanelInfoRIGEsperandoCount.GetComponent<Text>().text = timeLeft.ToString();
		}
		
		PanelInfoRIGEsperando.SetActive(false);
		PanelInfoRIGTextNoResp.SetActive(false);
		PanelInfoRIGTextNoResp.SetActive(true);
		
		if(!endPuntosSuspensivos){
			PanelInfoRIGTextNoResp.GetComponent<Text>().text = globalData.nameRivalUser + " no ha respondido.";
			endPuntosSuspensivos = true;
		}else{
			PanelInfoRIGTextNoResp.GetComponent<Text>().text = globalData.nameRivalUser + " ha entrado en la partida!";
		}
		
		StartCoroutine(closeGameObject(3.3F,this.PanelInfoRIG));
	}


	/// <summary>
	/// After the delay it puts the RIG panel back in its waiting layout before hiding the given
	/// panel, so the next showing starts from that state.
	/// </summary>
	public IEnumerator closeGameObject(float timeLeft, GameObject panel){
		
		Debug.Log ("closeGameObject");
		Time.timeScale = 1.0f;    
		yield return new WaitForSeconds(timeLeft);
		Time.timeScale = 1.0f;    
		
		PanelInfoRIGTextNoResp.SetActive(false);
		PanelInfoRIGEsperando.SetActive(true);
		panel.SetActive(false);
	}



	/// <summary>
	/// Does nothing when the rival is connected and not in another game; gameEnd hides the panel
	/// outright.
	/// </summary>
	public void showInfoRivalStausConnexion(bool rivalConnected, bool rivalInOtherGame,bool gameEnd){

		if(!gameEnd){
			if(!rivalConnected){								
				this.PanelInfoRIG.SetActive (true);
				
				this.PanelInfoRIGEsperando.SetActive(true);
				this.PanelInfoRIGTextNoResp.SetActive(false);
				this.PanelInfoRIGEsperandoAvisando.SetActive(true);
				this.PanelInfoRIGEsperandoAvisando.GetComponent<Text>().text = "Avisando a "+globalData.nameRivalUser+" para que juegue";
				
				// The flag is cleared before both coroutines start, otherwise their loops would
				// exit at once.
				this.endPuntosSuspensivos = false;
				StartCoroutine(puntosSuspensivos());
				StartCoroutine(countdown(30));
				
			}else if(rivalInOtherGame){

				this.PanelInfoRIG.SetActive (true);
				
				this.PanelInfoRIGEsperando.SetActive(false);
				this.PanelInfoRIGTextNoResp.SetActive(true);
				this.PanelInfoRIGTextNoResp.GetComponent<Text>().text = globalData.nameRivalUser + " esta jugando otra partida.";
				
				StartCoroutine(closeGameObject(3.3F,this.PanelInfoRIG));
				
				
			}
		}else{
			PanelInfoRIG.SetActive(false);
		}
	}


	/// <summary>
	/// Types the six characters of " . . ." one at a time every 0.2167 s, about 1.3 s per pass,
	/// matching one countdown tick. It clears and repeats, checking endPuntosSuspensivos only after
	/// a full pass.
	/// </summary>
	private IEnumerator puntosSuspensivos(){
		string message = " . . .";
		
		while(!endPuntosSuspensivos){
			
			PanelInfoRIGEsperandoPuntos.GetComponent<Text>().text = string.Empty;
			
			foreach (char letter in message.ToCharArray()){
				PanelInfoRIGEsperandoPuntos.GetComponent<Text>().text += letter;
				Time.timeScale = 1.0f;
				yield return new WaitForSeconds(0.21666665f);
				Time.timeScale = 1.0f;  
			}
		}
		
	}
	
	//ABANDONAR PARTIDA
	//Funciones control botones
	
	public void clickAbandonarPartida(){
		
		this.PanelAbandonarPartida.SetActive (true);
	}
	
	
	public void cancelarAbandonarPartida(){
		
		this.PanelAbandonarPartida.SetActive (false);
	}
	
	/// <summary>
	/// Sends leaveDeleteGameRequest with the user, the game id and action leaveGameLobby, closes
	/// the prompt and joins the game room without waiting for a reply.
	/// </summary>
	public void aceptarAbandonarPartida()
	{
		Debug.Log ("ACEPTAR ABANDONAR PARTIDA");
		
		SFSObject objSend = new SFSObject();
		objSend.PutUtfString("idUser", globalData.idActualUser);
		objSend.PutUtfString("idGame", globalData.idGame);
		objSend.PutUtfString("action", "leaveGameLobby");
		sfm.sendSFSMessage("leaveDeleteGameRequest", objSend, null);
		
		this.PanelAbandonarPartida.SetActive(false);
		
		this.sfm.smartFox.Send(new Sfs2X.Requests.JoinRoomRequest("game"));
		
	}

}
