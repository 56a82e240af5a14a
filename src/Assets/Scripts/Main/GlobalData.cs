/*
 * Holds the session's shared values as plain public fields with no logic: the player's and rival's
 * ids and names, the current game ids and mode, the notification registration id (default "-1"),
 * connection flags and the server's game lists.
 */
using Sfs2X.Entities.Data;

public class GlobalData {

	public string idActualUser;
	public string nameActualUser;
	public string password;

	public string idRivalUser;
	public string nameRivalUser;
	public bool isRivalConnected;

	public string idGame;
	public string idGame2;
	public string gameMode;
	public string lastLobbyScene;

	public string GCMid = "-1";
	public bool sendOpenNotification;
	public bool lostConnexion;

	public ISFSArray listadoPartidas;
	public ISFSArray listadoPartidasAhorcado;
}
