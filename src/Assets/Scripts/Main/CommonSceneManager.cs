/*
 * Base behaviour for scenes that talk to the SmartFox server. Start registers this object with the
 * shared SmartFoxManager, copies its GlobalData, hides errors and then calls the subclass hook
 * _Start. Update runs pending timers, the Escape key and the subclass hook _Update, then the
 * keep-alive check. Delayed calls work in steps: setTimer stores a delay and a method name, Update
 * starts the timer coroutine on the next frame, and SendMessage then invokes that method by name.
 * The class also supplies connection-lost panels, a reconnect button, touch scrolling, a seconds
 * countdown and back-key handling.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Collections;
using Sfs2X.Entities.Data;
using System.Diagnostics;
using Debug = UnityEngine.Debug;

public abstract class CommonSceneManager : MonoBehaviour {

	protected SmartFoxManager sfm;

	public GlobalData globalData;

	public GameObject panelConectionLost;
	private Text ConnectingServer;

	/// <summary>
	/// Delay in seconds shared by timer and timerNoFunction; each setTimer call overwrites it.
	/// </summary>
	protected float timeLeft;
	/// <summary>
	/// Raised to start the timer coroutine on the next Update, and cleared there so each request
	/// starts one coroutine.
	/// </summary>
	protected bool executeTimer;
	protected bool executeTimerNoFunction;

	/// <summary>
	/// While true, Update counts timerGame up and sends a keep-alive every timerMaxGame seconds.
	/// </summary>
	protected bool gameRequest;
	protected float timerGame;
	private float timerMaxGame = 30f;

	/// <summary>
	/// countdown checks this before each one-second wait and stops once it is true.
	/// </summary>
	protected bool breakCountDown;

	//vars control scroll
	public int ScrollTouchID = -1;
	private float Speed = 10;
	public Vector2 ScrollTouchOrigin;
	private float scrollVelocity;
	private float timeTouchPhaseEnded;
	public bool scrolling  = false;
	public bool canUseButton = false;
	/// <summary>
	/// Screen width over a 768-pixel reference, set at the end of Start; controlScroll divides
	/// finger movement by it, e.g. a 1536-pixel-wide screen gives 2.
	/// </summary>
	public float guiRatio = 0;

	public string sceneToLoad;
	
	private string textConectionLost  = string.Empty;

	/// <summary>
	/// Name of the method timer calls once its delay ends; empty means the wait calls nothing.
	/// </summary>
	private string timerFunction = string.Empty;

	//variables Analytics
	public GoogleAnalyticsV3 googleAnalytics;
	public long analyticsValue = 0;
	public string analyticsCategory = string.Empty;
	public string analyticsAction = string.Empty;
	public string analyticsLabel = string.Empty;
	public string gameName = string.Empty;

	// Use this for initialization
	void Start () {

		UnityEngine.Debug.Log ("##############################################################################");
		UnityEngine.Debug.Log ("############################# START SCENEMANAGER #############################");
		UnityEngine.Debug.Log ("##############################################################################");
		UnityEngine.Debug.Log ("############################# "+SceneManager.GetActiveScene().name+" #############################");
		UnityEngine.Debug.Log ("");

		googleAnalytics.LogScreen (SceneManager.GetActiveScene().name+" Screen");


		// sfm and globalData are set before hideErrorMessages and _Start, so the subclass hooks
		// can already use them; gameRoomJoin sends its message to the object registered here.
		sfm = SmartFoxManager.instance;
		sfm.SceneActualGameObject = this.gameObject;
		this.globalData = sfm.globalData;

		hideErrorMessages ();
		
		this.globalData.lastLobbyScene = SceneManager.GetActiveScene().name;
		
		_Start ();
		
		guiRatio = Screen.width / 768f;
		
	}

	protected abstract void _Start ();

	// Update is called once per frame
	void Update () {

		// Each flag is cleared before its coroutine starts, so a request starts one wait; a later
		// request starts a new, separate one.
		if(executeTimer){
			executeTimer = false;
			StartCoroutine(timer());
			executeTimer = false;
		}	

		if(executeTimerNoFunction){
			executeTimerNoFunction = false;
			StartCoroutine(timerNoFunction());
			executeTimerNoFunction = false;
		}


		// On Android the back key arrives as Escape.
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			this.onPushBack();
		}	

		_Update ();

		if(gameRequest){

			// timerGame collects frame time while a game request is open. On reaching 30 s it
			// resets, and a keepConnectionTimeRequest is sent only if still connected; at 60 fps
			// about 1800 frames pass between requests.
			timerGame += Time.deltaTime;

			if(timerGame >= timerMaxGame){
				timerGame = 0;
				if(sfm.smartFox.IsConnected){

					Debug.Log (" * * * * * * * * * * * * * * * * * keepConnectionTimeRequest * * * * * * * * * * *  * * ");
					sfm.sendSFSMessage("keepConnectionTimeRequest",null,null);

				}

			}
		}

	}
	/// <summary>
	/// Loads sceneToLoad in Single mode, which unloads the current scene.
	/// </summary>
	private void loadGameScene()
	{
		SceneManager.LoadScene(sceneToLoad,LoadSceneMode.Single);
	}

	protected abstract void _Update();

	protected void gameRoomJoin(){
		// The registered object is this one, so the SendMessage runs the subclass's
		// connectedToSmartfox.
		sfm.SceneActualGameObject.SendMessage ("connectedToSmartfox");
		
	}

	protected void gameRoomExit(string userName){
		
		UnityEngine.Debug.Log ("gameRoomExit");
	}

	public void setGCMIdResponse(SFSObject obj){
		// When the server reports the GCM id as not saved, the shared id becomes -1; otherwise it
		// is left unchanged.
		bool idsent = obj.GetBool("idGCMSaved");
		
		if(!idsent){
			this.globalData.GCMid = "-1";
		}
	}

	protected void connectionLost(){
		
		Debug.Log ("Se ha desconectado smartfox");
		
		this.panelConectionLost.SetActive(true);
		
		this.textConectionLost = "Se ha perdido la conexión con el servidor.\nReconectando... ";
		
		this.panelConectionLost.GetComponentInChildren<Text> ().text = textConectionLost;
	}
	
	/// <summary>
	/// Shows the same panel as connectionLost and differs only in its text.
	/// </summary>
	protected void maxReconnectTimes(){
		Debug.Log ("***********************************maxReconnectTimes");
		
		this.panelConectionLost.SetActive(true);
		
		this.textConectionLost = "Lo sentimos, no podemos reconectar con el servidor.\nEntra mas tarde";
		
		this.panelConectionLost.GetComponentInChildren<Text> ().text = textConectionLost;
	}
	
	
	public void reconectar(){
		// Hides the button, then sets the manager's reconnectTimes to one less than
		// numReconnectedTimes and raises its executeConnectTimer flag.
		GameObject.Find("ButtonReconectar").SetActive(false);

		sfm.reconnectTimes = (sfm.numReconnectedTimes - 1);
		sfm.executeConnectTimer = true;
	}
	
	/// <summary>
	/// Toggles only the direct children of the named object, not the object itself or deeper
	/// descendants; GameObject.Find matches active objects only, so the parent must be active.
	/// </summary>
	protected void setActiveChildrenGameObject(string gameObjectName, bool state){
		foreach (Transform child in GameObject.Find (gameObjectName).transform){
			child.gameObject.SetActive (state);
		}
	}
	

	/// <summary>
	/// A second call before the next Update replaces the first delay and name, since only one
	/// pending request is kept.
	/// </summary>
	protected void setTimer(float timeLeft,string functionName){
		 
		this.timeLeft = timeLeft;
		this.timerFunction = functionName;
		executeTimer = true;

		UnityEngine.Debug.Log("TIMER CONFIGURED! TIME: "+this.timeLeft+" function: "+this.timerFunction);
	}

	protected IEnumerator timer(){
		UnityEngine.Debug.Log("TIMER");
		// The name is copied before waiting, so this run calls the method that was set when it
		// began, even if setTimer changes the field during the wait.
		string timerFunction = this.timerFunction;

		// WaitForSeconds counts scaled time, so timeScale is forced to 1 around the wait to keep a
		// paused game from stalling the delay.
		Time.timeScale = 1.0f;   

		yield return new WaitForSeconds (timeLeft);

		Time.timeScale = 1.0f; 

		if(timerFunction!= string.Empty){
			// SendMessage calls the named method on each component of this object, private methods
			// included.
			this.SendMessage(timerFunction);
		}

		this.timerFunction = string.Empty;

		UnityEngine.Debug.Log("EXECUTE TIMERFUNCTION!  "+this.timerFunction);

	}

	protected IEnumerator timerNoFunction(){
		UnityEngine.Debug.Log("TIMER sin funcion");

		Time.timeScale = 1.0f;   

		yield return new WaitForSeconds (timeLeft);

		Time.timeScale = 1.0f;  

	}


	/// <summary>
	/// Takes the current scroll position and returns the new y. The first Began touch becomes the
	/// scroll finger and blocks buttons for this pass. Moved touches of that finger add
	/// deltaPosition.y / guiRatio * 1.2, e.g. 30 pixels with guiRatio 2 gives 30 / 2 * 1.2 = 18. An
	/// Ended or Canceled touch releases the finger and also adds its last movement.
	/// </summary>
	public float controlScroll(Vector2 scrollPosition){

		this.canUseButton = true;
		this.scrolling = false;
		
		foreach(Touch touch in Input.touches)
		{	
			
			// Touch began, save position
			if(touch.phase == TouchPhase.Began && this.ScrollTouchID == -1) {
				this.ScrollTouchID = touch.fingerId;
				this.ScrollTouchOrigin = scrollPosition;
				this.canUseButton = false;
			}
			
			// Finger released
			if (touch.phase == TouchPhase.Canceled || touch.phase == TouchPhase.Ended) {
				
				// Reset
				this.ScrollTouchID = -1;
				
				Speed = Speed - 5 * Time.deltaTime;
				scrollPosition.y += touch.deltaPosition.y / this.guiRatio * 1.2f;
				
				
				this.scrollVelocity = (int)(touch.deltaPosition.y / touch.deltaTime);
				
				timeTouchPhaseEnded = Time.time;
				
				// Enabling clicking buttons again
				if (!scrolling)
					this.canUseButton = true;
			}
			
			// Dragging
			if (
				touch.phase == TouchPhase.Moved &&
				touch.fingerId == ScrollTouchID
				) {
				scrollPosition.y += touch.deltaPosition.y / this.guiRatio * 1.2f;
				scrolling = true;
			}
			
			// scrollVelocity is overwritten for every touch, so the last touch in the list decides
			// it.
			this.scrollVelocity = (int)(touch.deltaPosition.y / touch.deltaTime);	
		}
		
		return scrollPosition.y;
	}

	/*
	 * 
	 * Animaciones de la GUI
	 * 
	 * */


	public IEnumerator countdown(int timeLeft,Text textoTimer){
		
		Debug.Log ("++++++++++++++++++++++++++++++++++++++++++++++++ CUENTA ATRAS ++++++++++++++++++++++++++++++++++++");
		// Shows the start value at once, then after each one-second wait shows one less, until 0
		// or breakCountDown; a start of 15 shows 15 down to 0 over about 15 s.
		textoTimer.text = timeLeft.ToString();

		while(timeLeft > 0 && !breakCountDown){
			Time.timeScale = 1.0f;
			yield return new WaitForSeconds(1f);
			Time.timeScale = 1.0f;  
			timeLeft--;
			Debug.Log("timeLeft "+timeLeft);
			textoTimer.text = timeLeft.ToString();
		}
	}


	/// <summary>
	/// Waits two seconds of game time and does nothing else; a coroutine that yields on it is held
	/// for that long.
	/// </summary>
	public IEnumerator pausa(){
		
		Debug.Log ("PAUSA");
		Time.timeScale = 1.0f;  
		yield return new WaitForSeconds(2f);
		Time.timeScale = 1.0f;  
		
	}

	
	/// <summary>
	/// With no manager, no connection, or on the lobby or initial screen, the app quits and the
	/// process is killed. Inside a room other than game, non-real-time mode rejoins the game room
	/// and real-time mode sends pushBackRealTime to this object. In the game room or with no room,
	/// SearchingRivalScene cancels the pending request and opens GameLobbyScene; any other scene
	/// quits.
	/// </summary>
	public void onPushBack () {

		UnityEngine.Debug.Log ("|||||||||||||||||||||| onPushBack |||||||||||||||||||||");
		UnityEngine.Debug.Log ("Application.loadedLevelName "+SceneManager.GetActiveScene().name);
		UnityEngine.Debug.Log ("this.sfm.smartFox.LastJoinedRoom.Name " +(sfm != null && this.sfm.smartFox.LastJoinedRoom != null ? this.sfm.smartFox.LastJoinedRoom.Name : null));
		if(sfm != null){
			if(this.sfm.smartFox.IsConnected){
				if(SceneManager.GetActiveScene().name == "LobbyNewScene" || SceneManager.GetActiveScene().name == "PantallaInicialScene") {
					Application.Quit();
					// Kill ends the process at once, so nothing after it runs on these screens.
					Process.GetCurrentProcess().Kill();
					
				}
				
				// A null LastJoinedRoom falls through to the else branch, the same as being in the
				// game room.
				if(this.sfm.smartFox.LastJoinedRoom != null && this.sfm.smartFox.LastJoinedRoom.Name != "game"){
					UnityEngine.Debug.Log ("this.sfm.smartFox.LastJoinedRoom != game");

					if(globalData.gameMode != "realTime"){
						this.sfm.smartFox.Send(new Sfs2X.Requests.JoinRoomRequest("game"));
					}else{
						SendMessage("pushBackRealTime");
					}
					
				}else{
					if(SceneManager.GetActiveScene().name == "SearchingRivalScene") {
						SFSObject objGame = new SFSObject();
						
						// The cancel request identifies this user and marks the device as MOVIL
						// before the lobby scene is loaded.
						objGame.PutUtfString("idUserSend", globalData.idActualUser);
						objGame.PutUtfString("userDevice", "MOVIL");
						
						sfm.sendSFSMessage("cancelNewUserGameRequest",objGame,null);		

						SceneManager.LoadScene("GameLobbyScene",LoadSceneMode.Single);

					}else{
						Application.Quit();
						Process.GetCurrentProcess().Kill();
					}
				}
				
			}else{
				Application.Quit();
				Process.GetCurrentProcess().Kill();
			}
		}else{
			Application.Quit();
			Process.GetCurrentProcess().Kill();
		}
	}


	/// <summary>
	/// Hooks every concrete scene must supply; connectedToSmartfox is reached by name through
	/// gameRoomJoin.
	/// </summary>
	protected abstract void hideErrorMessages ();
	protected abstract void connectedToSmartfox ();
	protected abstract void userConnexion (SFSObject datosConexion);
		

}
