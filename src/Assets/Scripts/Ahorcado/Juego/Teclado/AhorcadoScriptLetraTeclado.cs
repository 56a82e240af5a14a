/*
 * Handles a tap on one on-screen keyboard letter. On the local user's unlocked turn, a letter
 * already used or marked as an error shows a used-letter notice, and any other letter goes to the
 * game manager as a move. Otherwise a notice naming the rival says it is not the user's turn.
 */
using UnityEngine;
using UnityEngine.UI;

public class AhorcadoScriptLetraTeclado : MonoBehaviour {

	public string valorLetra;
	public bool errorLetra;
	public bool usadaLetra;

	private AhorcadoGameManager gameManager;

	// Use this for initialization
	void Start () {
		// Clicks rely on Start having run and on an object named GameManager that carries
		// AhorcadoGameManager.
		gameManager = GameObject.Find("GameManager").GetComponent<AhorcadoGameManager>();
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void clickLetraTeclado(){

		Debug.Log ("LETRA "+valorLetra);

		// A move needs both the turn id to equal this user's id and bloqueado to be false; a
		// locked board on the user's own turn therefore also shows the not-your-turn notice.
		if(gameManager.idTurno == gameManager._userID && !gameManager.bloqueado){

			if(usadaLetra || errorLetra){
				gameManager.panelLetraUsada.SetActive(true);
				gameManager.panelLetraUsada.GetComponentInChildren<Text> ().text = "¡LA LETRA "+valorLetra.ToUpper()+"\nYA HA SIDO USADA!";
				
				Debug.Log ("bloqueado="+gameManager.bloqueado + "-----errorletra="+errorLetra+"-----usadaletra="+usadaLetra);
			}else{

				// The letter is sent as stored; only the notice text upper-cases it.
				gameManager.enviarMovimiento(valorLetra);
			}

		}else{
			gameManager.panelNoEsTuTurno.SetActive(true);
			gameManager.panelNoEsTuTurno.GetComponentInChildren<Text> ().text = "¡ES TURNO DE\n"+gameManager.globalData.nameRivalUser.ToUpper()+"!";

			Debug.Log ("bloqueado="+gameManager.bloqueado + "-----errorletra="+errorLetra+"-----usadaletra="+usadaLetra);
		}
	}
}
