/*
 * Keeps one SmartFox client connection alive across scenes and passes server events to the scene
 * object in SceneActualGameObject through Unity SendMessage. Start can use the newest Android push
 * notification to pick a room, then Connect builds a fresh client with its handlers, and
 * connect2SFS reads ip, port and zone from an XML resource. On success the player either goes to
 * the name form scene or logs in with credentials stored in a local XML file, and a completed
 * login joins _roomToJoin. Failed or lost connections set flags that Update turns into a delayed
 * retry, capped by reconnectTimes and numReconnectedTimes. Update must call ProcessEvents every
 * frame so that the handlers run on the main thread.
 */
using Sfs2X;
using Sfs2X.Core;
using Sfs2X.Util;
using Sfs2X.Entities;
using Sfs2X.Logging;
using Sfs2X.Requests;
using Sfs2X.Entities.Data;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Collections; 


using System;
using System.Xml;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

public class SmartFoxManager : MonoBehaviour {
	/// <summary>
	/// Singleton slot shared by Awake and the instance property; the first manager stored here is
	/// kept across scene loads.
	/// </summary>
	private static SmartFoxManager _instance;
	
	public SmartFox smartFox;
	public GlobalData globalData;
	
	/// <summary>
	/// Receives every SendMessage from this class, so it needs methods named after server commands,
	/// after room names plus "RoomJoin" or "RoomExit", and after connectionLost and
	/// maxReconnectTimes.
	/// </summary>
	public GameObject SceneActualGameObject;
	
	/// <summary>
	/// Set true on a failed or lost connection and false on success; Update uses it only to choose
	/// a log line and when Escape quits.
	/// </summary>
	public bool Reconnect;
	public bool isConnecting;
	public bool GMCIdSaved;
	
	private string _configFile = "Xml/config";
	
	private SFSUser _u;
	private Room _room;
	
	public string _roomToJoin = "game";
	private string _fileXmlUser = "PlayerData1221-2s.xml";
	private string _GCMXmlUser = "Gcm.xml";
	private string _zone = string.Empty;
	
	
	private AndroidJavaClass androidClass;
	
	private string serverIP = "127.0.0.1";
	private string serverPort = string.Empty;
	private string serverZone = string.Empty;
	/// <summary>
	/// -1 means no attempt has been counted since the last success. Connect checks the count and
	/// then increments it, so from -1 with numReconnectedTimes 7 the values -1 to 6 pass (eight
	/// attempts) and the call at 7 gives up. After a lost connection it starts at 0, which allows
	/// seven attempts.
	/// </summary>
	public int reconnectTimes = -1;
	public int numReconnectedTimes = 7;
	
	static string VERSION = "2.1";
	
	// TIMER
	protected float timeLeft = 3.0f;
	
	private bool debugSmartfox = true;
	/// <summary>
	/// One-shot flag that handlers set; Update clears it and starts connectTimer, so each time it
	/// is set only one retry coroutine starts.
	/// </summary>
	public bool executeConnectTimer = false;
	
	
	/// <summary>
	/// Runs once. It picks the room to join before the first Connect, because onLogin reads
	/// _roomToJoin later.
	/// </summary>
	void Start () {
		_roomToJoin = "game";
		
		UnityEngine.Debug.Log("Smartfox START");
		// load globalData class

		globalData = new GlobalData();
		
		
		// create SmartFox object and add event listeners
		smartFox = new SmartFox(debugSmartfox);
		
		
		
		// set next room to be joined
		
		if (Application.platform == RuntimePlatform.Android)
		{
			// The thread must be attached to the JVM before any AndroidJavaClass call on it.
			AndroidJNI.AttachCurrentThread();
			androidClass = new AndroidJavaClass("com.teldeno.ahorcado.BridgeUnityAndroid");
			
			string[] allPushNotifications = androidClass.CallStatic<string[]>("getPushNotifications");
			
			UnityEngine.Debug.Log("NOTIFICACION: ");
			if (allPushNotifications.Length > 0){
				
				string pushNotification = allPushNotifications[allPushNotifications.Length-1]; //EN CASO DE HABER VARIAS NOTIFICACIONES COGEMOS SIEMPRE LA ULTIMA
				UnityEngine.Debug.Log("NOTIFICACION JIJI: " + allPushNotifications[allPushNotifications.Length-1]);
				
				//SEPARAMOS LA NOTIFICACION POR SUS CORRESPONDIENTES VALORES
				string[] seps = {"__"};
				// Splits on "__" and drops empty pieces, so at least five fields are expected. For
				// "A__B__C__D__nofin", A is the game id, B the room, C the rival nick, D the rival
				// id and "nofin" the end marker.
				string[] dataNotification = pushNotification.Split(seps, StringSplitOptions.RemoveEmptyEntries);
				globalData.isRivalConnected = true;
				globalData.idGame = dataNotification[0]; //id game
				globalData.idGame2 = dataNotification[0];
				globalData.nameRivalUser = dataNotification[2]; //nick rival
				globalData.idRivalUser = dataNotification[3]; //id rival
				string endLastGame_String = dataNotification[4];

				// Only the marker "nofin" moves the join to the room from the notification; any
				// other value keeps the default "game" room.
				if (endLastGame_String == "nofin") //solamente entramos a la mesa a la que estemos invitados si no ha terminado la ultima
				{
					SFSObject so = new SFSObject();
					so.PutUtfString("idUser", globalData.idActualUser);    
					so.PutUtfString("idGame", globalData.idGame);   
					
					_roomToJoin = dataNotification[1];
					UnityEngine.Debug.Log(_roomToJoin);
				}
					
				globalData.sendOpenNotification = false;
			}
		}
		
		// With reconnectTimes still -1, this call counts as the first attempt.
		Connect ();
	}
	
	
	
	
	// Update is called once per frame
	void Update () {
		// In both branches Escape ends the app. Kill after Quit stops the process at once instead
		// of waiting for the frame to end.
		if(Reconnect) {
			if ((!(smartFox.IsConnected)) && (!(smartFox.IsConnecting)) && (!(isConnecting))){
				UnityEngine.Debug.Log("RECONNECTING... this.reconnectTimes " + this.reconnectTimes);
			}
			else if (smartFox.IsConnected) {
				UnityEngine.Debug.Log ("Smartfox is connected");
			}
			else {
				UnityEngine.Debug.Log ("Smartfox is connecting");
			}
			
			if((Input.GetKeyDown(KeyCode.Escape))|| (Input.GetKey( KeyCode.Escape ))){
					Application.Quit();
					System.Diagnostics.Process.GetCurrentProcess().Kill();
			}
		}
		else {
			if (!(smartFox.IsConnected)) {
				UnityEngine.Debug.Log ("NOT Connected");
				
				if((Input.GetKeyDown(KeyCode.Escape))|| (Input.GetKey( KeyCode.Escape ))){
						Application.Quit();
						System.Diagnostics.Process.GetCurrentProcess().Kill();
				}
				
			}
		}
		
		// this must be called each cycle to enable SmartFoxClient to
		// dispatch events on our main thread. if your game supports
		// rendering updates slower than the client's event handling requirement
		// you should instead fixedUpdate and place this code there.
		smartFox.ProcessEvents();
		
		// Starting the coroutine here keeps it on the main thread and after ProcessEvents has run
		// the handlers that set the flag.
		if (executeConnectTimer) {
			executeConnectTimer = false;
			StartCoroutine(connectTimer());
		}
	}
		
	/// <summary>
	/// Waits timeLeft seconds (3 by default) before reconnecting. WaitForSeconds uses scaled time,
	/// so timeScale is set to 1 so that the wait ends even if the game had been paused.
	/// </summary>
	protected IEnumerator connectTimer() {
	    UnityEngine.Debug.Log ("TIMER");
        Time.timeScale = 1.0f;
		 yield return new WaitForSeconds(timeLeft);
        Time.timeScale = 1.0f;
		Connect ();
	}
	
	/// <summary>
	/// Connects to the server while reconnection attempts remain
	/// </summary>
	public void Connect() {
		try
		{
			
			if (reconnectTimes < numReconnectedTimes) {
				reconnectTimes ++;
				isConnecting = true;
				
				// create SmartFox object
				
				UnityEngine.Debug.Log ("Smartfox CONNECT");
				smartFox = new SmartFox(debugSmartfox);
				
				// add event listeners
				smartFox.AddEventListener(SFSEvent.CONNECTION, onConnection);
				
				smartFox.AddEventListener(SFSEvent.ROOM_JOIN, onJoinRoom);
				smartFox.AddEventListener(SFSEvent.LOGIN, onLogin);
				smartFox.AddEventListener(SFSEvent.LOGOUT, onLogout);
				smartFox.AddEventListener(SFSEvent.USER_EXIT_ROOM, onUserExitRoom);
				
				smartFox.AddEventListener(SFSEvent.CONNECTION_LOST, onConnectionLost);
				smartFox.AddEventListener(SFSEvent.SOCKET_ERROR, onConnectionLost);
				smartFox.AddEventListener(SFSEvent.CONNECTION_RETRY, onConnectionRetry);
				
				smartFox.AddEventListener(SFSEvent.EXTENSION_RESPONSE, onExtensionResponse);
				
				
				connect2SFS ();
			}
			else {
				// Once the limit is reached, the current client stops raising events and
				// disconnects, and the scene is told through maxReconnectTimes.
				smartFox.RemoveAllEventListeners();
				smartFox.Disconnect();  
				
				SceneActualGameObject.SendMessage("maxReconnectTimes");
			}
		}
		catch(Exception e) {
			// Exceptions are only logged; in that case no retry is scheduled from here.
			UnityEngine.Debug.Log("EXCEPTION!!  " + e.ToString());
		}
	}
		
	public void connect2SFS (){
		// Prevents a second Connect while the client is already connected or connecting. The
		// config is read again on every attempt.
		if((!(smartFox.IsConnected)) && (!(smartFox.IsConnecting)) ){
			XmlDocument doc = new XmlDocument();
			// Resources.Load takes the path without its extension, relative to a Resources folder.
			TextAsset textAsset = Resources.Load(_configFile) as TextAsset;
			XmlReader reader = XmlReader.Create(new StringReader(textAsset.text));
			doc.Load(reader);
			
			XmlNodeList serverList = doc.GetElementsByTagName("ip");
			// Only the first element of each tag is used; ip, port and zone are read in the same
			// way.
			serverIP = serverList[0].InnerText; //ip where to connect to
			// add server port
			serverList = doc.GetElementsByTagName("port");
			serverPort = serverList[0].InnerText; //port where to connect to
			// add server zone
			serverList = doc.GetElementsByTagName("zone");
			serverZone = serverList[0].InnerText; //zone where to connect to
			
			if(Application.isWebPlayer){
				UnityEngine.Debug.Log("SFS [APPLICATION IS WEBPLAYER]");
				// The web player needs the socket policy before connecting; 500 is the timeout in
				// milliseconds.
				Security.PrefetchSocketPolicy(serverIP, int.Parse(serverPort), 500);
			}
			
			// initialize SmartFox object and attempt to connect to the server
			smartFox.Connect(serverIP, int.Parse(serverPort));
		}
		else {
			UnityEngine.Debug.Log("SFS [already connected]");
		}
	}
	
	/// <summary>
	/// Extension response handler
	/// </summary>
	/// <param name="evtParams"></param>
	private void onExtensionResponse(BaseEvent evt) {
		UnityEngine.Debug.Log("------------SFS [ON EXTENSION RESPONSE] ");
		// The command name becomes the method name called on the scene object; for example, cmd
		// "x" calls x(data) there.
		string cmd = (string) evt.Params["cmd"];
		UnityEngine.Debug.Log("CMD: " + cmd);
		ISFSObject data = (SFSObject)evt.Params["params"];
		
		//@Execute function with same cmd name
		SceneActualGameObject.SendMessage(cmd, data);
	}
	
	/// <summary>
	/// Connection response handler
	/// </summary>
	/// <param name="evtParams"></param>
	private void onConnection(BaseEvent evt) {
		UnityEngine.Debug.Log("SFS [ONCONNECTION FUNCTION]");
		// A successful connection resets the counter to -1, so later losses begin a new retry
		// cycle.
		bool success = (bool) evt.Params["success"];
		if (success){
			Reconnect = false;
			reconnectTimes = -1;
			isConnecting = false;
			
			// isFirstUserConnection also loads the stored id, nick and password into globalData,
			// so it must run before the login below reads them.
			if (isFirstUserConnection()) {
				SceneManager.LoadScene( "nameFormScene" );
				
			}else {
				UnityEngine.Debug.Log("LOGIN:" + globalData.nameActualUser);
				
				SFSObject parameters = new SFSObject();
				parameters.PutUtfString("LOGIN_IN_DATA", "2");	//without saving
				parameters.PutUtfString("LOGIN_NAME", globalData.idActualUser); // USERNAME, PASSWORD, SFSOBJECT
				parameters.PutUtfString("LOGIN_PASSWORD", globalData.password); // USERNAME, PASSWORD, SFSOBJECT
				
				// define login device
				parameters.PutUtfString("loginDevice", "DEVICE");
				// loginType "2" marks a login with stored credentials, while firstLogin sends "1".
				parameters.PutUtfString("loginType", "2");
				parameters.PutUtfString("version", VERSION);
				
				// The user id, not the nick, is the login name, and the zone comes from the XML
				// config.
				smartFox.Send(new LoginRequest(globalData.idActualUser, globalData.password, serverZone, parameters));
			}
		} else {
			UnityEngine.Debug.Log ("*********************SFS [Connection FAIL!] " + evt.Params["message"]);
			
			// Only sets flags; Update sees executeConnectTimer on its next frame and schedules
			// Connect after the delay.
			Reconnect = true;
			isConnecting = false;
			executeConnectTimer = true;
		}
	}
	
	/// <summary>
	/// Registers a new player with the chosen name and an empty password. It relies on serverZone
	/// having been read by connect2SFS and on the connection already being open.
	/// </summary>
	public void firstLogin(string name) {
		UnityEngine.Debug.Log("FIRST LOGIN TIME");
		SFSObject parameters = new SFSObject();
		parameters.PutUtfString("LOGIN_IN_DATA", "2");	//without saving
		parameters.PutUtfString("LOGIN_NAME", name); // USERNAME, PASSWORD, SFSOBJECT
		parameters.PutUtfString("LOGIN_PASSWORD", ""); // USERNAME, PASSWORD, SFSOBJECT
		
		// define login device
		parameters.PutUtfString("loginDevice", "DEVICE");
		parameters.PutUtfString("loginType", "1");
		parameters.PutUtfString("version", VERSION);

		smartFox.Send(new LoginRequest(name, "", serverZone, parameters));
	}
	
	/// <summary>
	/// Login response handler
	/// </summary>
	/// <param name="evtParams"></param>
	private void onLogin (BaseEvent evt) {
		SFSObject _data = (SFSObject) evt.Params["data"];
		_zone = (string)evt.Params["zone"];
		_u = (SFSUser) evt.Params["user"];
		
		// A response with an "error" key only logs, and no room is joined.
		if (_data.ContainsKey ("error")) {
			UnityEngine.Debug.Log("ERROR: " + _data.GetUtfString("error"));
		}else {
			// "firstLogin" is the marker set by isFirstUserConnection. The server then returns the
			// new id, nick and password, which are written to the user file so that the next
			// connection takes the stored-credentials path.
			if (globalData.idActualUser == "firstLogin") {
				UnityEngine.Debug.Log("FIRST LOGIN RESPONSE");
				globalData.idActualUser = _data.GetUtfString("userId");
				globalData.nameActualUser = _data.GetUtfString("userNick");
				globalData.password = _data.GetUtfString("userPassword");

				createUserXMLFile ();
			}
			
			UnityEngine.Debug.Log("SFS [Datos devueltos por SMFX " + globalData.nameActualUser + " userNick " + globalData.nameActualUser + " id " + globalData.idActualUser +" next join to this room: ->"+_roomToJoin);
			
			smartFox.Send(new JoinRoomRequest(_roomToJoin));  //enter Game room
		}
	}
	
	/// <summary>
	/// Join Room response handler
	/// </summary>
	/// <param name="evtParams"></param>
	private void onJoinRoom(BaseEvent evt) {
		Room room = ((Room) evt.Params["room"]);
		UnityEngine.Debug.Log("/// SFS [ON JOIN ROOM] " + room.Name);
		
		// For example, joining room "game" calls gameRoomJoin on the scene object.
		string s = room.Name + "RoomJoin";
		
		// "-1" stands for an id not yet obtained, so the lookup runs after each join until a real
		// id is stored.
		if(Application.platform == RuntimePlatform.Android && globalData.GCMid.Equals("-1")){
			UnityEngine.Debug.Log("GET GMCID");
			androidClass.CallStatic<string[]>("getPushNotifications");
			
			getGCMId();
		}
		
		SceneActualGameObject.SendMessage(s);
	}
	
	/// <summary>
	/// onLeaveRoomHandler
	/// </summary>
	private void onUserExitRoom(BaseEvent evt) {
		Room room = ((Room) evt.Params["room"]);
		SFSUser user = (SFSUser)evt.Params["user"];
		
		UnityEngine.Debug.Log("**SFS [ON LEAVE ROOM] " + room.Name + " user "+ user.Name );
		
		// For example, a user leaving "game" calls gameRoomExit with that user's name.
		string s = room.Name + "RoomExit";
		
		SceneActualGameObject.SendMessage(s, user.Name);
	}
	
	private void onLogout(BaseEvent evt) {
		smartFox.Disconnect();
		
		UnityEngine.Debug.Log("**SFS [LOGOUT] ");
	}
	
	/// <summary>
	/// Also registered for SOCKET_ERROR. The scene is told before the client is torn down.
	/// </summary>
	private void onConnectionLost (BaseEvent evt)	{
		UnityEngine.Debug.Log("SFS [CONNECTION LOST] " + SceneActualGameObject.name);
		
		SceneActualGameObject.SendMessage("connectionLost");
		
		smartFox.KillConnection();
		smartFox.Disconnect();
		
		Reconnect = true;
		// A retry is scheduled only when no attempt cycle is counting. During a cycle,
		// onConnection's failure branch schedules the next attempt.
		if (reconnectTimes < 0) {
			reconnectTimes = 0;
			executeConnectTimer = true;			
		}
	}
	
	private void onConnectionRetry (BaseEvent evt)	{
		UnityEngine.Debug.Log("SFS [CONNECTION Retry] " + SceneActualGameObject.name);
	}
	
	void OnApplicationQuit ()	{
		UnityEngine.Debug.Log("Quitting");
		// Cleans up only a connected client; a client that is still connecting is left alone.
		if ((smartFox != null) && (smartFox.IsConnected)) {
			smartFox.RemoveAllEventListeners();
			smartFox.KillConnection();
			smartFox.Disconnect();
		}
	}
	
	/// <summary>
	/// Returns false and loads credentials when the user file exists in persistentDataPath, reading
	/// the first userID, nick and password elements. Otherwise it sets the "firstLogin" marker and
	/// returns true.
	/// </summary>
	private bool isFirstUserConnection() {
		string path = Application.persistentDataPath;
		path = path + Path.DirectorySeparatorChar + _fileXmlUser;
		UnityEngine.Debug.Log (path);
		if (File.Exists (path)) {
			XmlDocument xmlDoc = new XmlDocument();
			xmlDoc.Load(path);
			globalData.idActualUser = xmlDoc.GetElementsByTagName("userID")[0].InnerText;
			globalData.nameActualUser = xmlDoc.GetElementsByTagName("nick")[0].InnerText;
			globalData.password = xmlDoc.GetElementsByTagName("password")[0].InnerText;
			
			return false;
		} else {
			UnityEngine.Debug.Log ("no existe fichero " + path + " es el primer login");
			globalData.idActualUser = "firstLogin";
			return true;
		}
	}
	
	/// <summary>
	/// Returns true only when the stored file exists; that id is then sent to the server. Otherwise
	/// it asks the Android bridge, and any value other than "-1" is saved and sent once per
	/// session, guarded by GMCIdSaved.
	/// </summary>
	private bool getGCMId() {
		string path = Application.persistentDataPath;
		path = path + Path.DirectorySeparatorChar + _GCMXmlUser;
		
		if (File.Exists (path)) {
			XmlDocument xmlDoc = new XmlDocument();
			xmlDoc.Load(path);
			globalData.GCMid = xmlDoc.GetElementsByTagName("GCMid")[0].InnerText;
			
			SFSObject so = new SFSObject();
			so.PutUtfString("idUser", globalData.idActualUser);    
			so.PutUtfString("idGCM", globalData.GCMid);    
			sendSFSMessage("setGCMIdRequest", so, null);
			
			return true;
		} else {
			UnityEngine.Debug.Log ("no existe fichero " + path + " solicitamos un GMC ID " + globalData.GCMid);
			// androidClass is set only in Start on Android, which matches the platform check in
			// onJoinRoom.
			globalData.GCMid = androidClass.CallStatic<string>("getIdRegistration");
			
			if (!(globalData.GCMid.Equals("-1") ) && !GMCIdSaved) {
				GMCIdSaved = true;
				XmlDocument newDoc = new XmlDocument();
				XmlDeclaration newDeclaration = newDoc.CreateXmlDeclaration("1.0",null,null);
				newDoc.AppendChild(newDeclaration);
				XmlElement newRoot = newDoc.CreateElement("userData");
				newDoc.AppendChild(newRoot);
				XmlElement newGCMidelem = newDoc.CreateElement("GCMid");
				newDoc.GetElementsByTagName("userData")[0].AppendChild(newGCMidelem);
				newDoc.GetElementsByTagName("GCMid")[0].InnerText = globalData.GCMid;
				
				newDoc.Save(path);
				
				SFSObject so = new SFSObject();
				so.PutUtfString("idUser", globalData.idActualUser);    
				so.PutUtfString("idGCM", globalData.GCMid);    
				sendSFSMessage("setGCMIdRequest", so, null);
			}
			
			UnityEngine.Debug.Log ("GMC ID "+ globalData.GCMid);
			
			return false;
		}
	}
	
	/// <summary>
	/// Writes userData with userID, nick and password children from globalData, replacing any
	/// existing file at the same path.
	/// </summary>
	private void createUserXMLFile() {
		// file not exists, create it
		string path = Application.persistentDataPath;
		path = path + Path.DirectorySeparatorChar + _fileXmlUser;
		
		XmlDocument newDoc = new XmlDocument();
		XmlDeclaration newDeclaration = newDoc.CreateXmlDeclaration("1.0",null,null);
		newDoc.AppendChild(newDeclaration);
		XmlElement newRoot = newDoc.CreateElement("userData");
		newDoc.AppendChild(newRoot);
		
		XmlElement newidelem = newDoc.CreateElement("userID");
		newDoc.GetElementsByTagName("userData")[0].AppendChild(newidelem);
		
		newidelem = newDoc.CreateElement("nick");
		newDoc.GetElementsByTagName("userData")[0].AppendChild(newidelem);
		
		newidelem = newDoc.CreateElement("password");
		newDoc.GetElementsByTagName("userData")[0].AppendChild(newidelem);
		
		newDoc.GetElementsByTagName("userID")[0].InnerText = globalData.idActualUser;		// name defined in XML doc
		newDoc.GetElementsByTagName("nick")[0].InnerText = globalData.nameActualUser;	// name defined in XML doc
		newDoc.GetElementsByTagName("password")[0].InnerText = globalData.password; 	// name defined in XML doc
		newDoc.Save(path);
	}
	
	
	/// <summary>
	/// With no room given it targets the last joined room, and null parameters become an empty
	/// object, so callers may pass neither.
	/// </summary>
	public void sendSFSMessage (string cmd, SFSObject parameters, Room r = null) {
		if (r == null){
			r = smartFox.LastJoinedRoom;
		}
		if (parameters == null){
			parameters = new SFSObject();
		}
		
		smartFox.Send(new ExtensionRequest(cmd, parameters, r));
		UnityEngine.Debug.Log("SFS [message "+cmd+" sended]");
	}
	
	public static SmartFoxManager instance {
		get {
			if (_instance == null) {
				// Lazy lookup for callers that run before Awake; a SmartFoxManager must exist in
				// the loaded scene or the next line throws.
				_instance = FindObjectOfType<SmartFoxManager>();
				DontDestroyOnLoad(_instance.gameObject);
			}
			return _instance;
		}
	}
	
	void Awake() {
		// The first instance becomes the singleton and survives scene loads, and any later copy
		// destroys its own GameObject, so reloading a scene that contains the manager keeps the
		// original connection.
		if(_instance == null) {
			//If I am the first instance, make me the Singleton
			_instance = this;
			DontDestroyOnLoad(this);
		} else {
			//If a Singleton already exists and you find
			//another reference in scene, destroy it!
			if(this != _instance) {
				Destroy(this.gameObject);
			}
		}
	}
}
