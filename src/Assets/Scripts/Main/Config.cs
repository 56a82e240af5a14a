/*
 * Shared settings and UI handlers for a scene. A static mute flag that outlives scene changes
 * drives AudioListener.volume and the sound button sprite. A help panel opens and closes, and the
 * rival's online and in-game state appears as a status sprite plus colored text. instance returns
 * the first Config found in the scene, which can be a subclass, and caches it.
 */
using UnityEngine;
using UnityEngine.UI;

public class Config : MonoBehaviour {

	/// <summary>
	/// Static, so the choice carries over when a new scene's Config calls initConfig.
	/// </summary>
	public static bool mute;

	public GameObject botonSonido;
	public GameObject botonAyuda;
	public GameObject panelNormas;

	public static string carpetaImg = "Main";

	public Text infoRival;
	public Image statusRival;
	public bool rivalInGame = false;

	private static Config _cfg;
	
	public static Config instance {
		get {
			// Unity's == reports a destroyed object as null, so after a scene change the lookup
			// runs again.
			if (_cfg == null) {
				_cfg = GameObject.FindObjectOfType<Config>();
			}
			return _cfg;
		}
	}

	// Use this for initialization
	void Start () {
		
	}
	
	/// <summary>
	/// Applies the stored mute state without changing it; only clickBotonSonido flips it.
	/// </summary>
	public void initConfig(){

		if (mute){
			AudioListener.volume = 0.0f;
			Debug.Log("sonido OFF");
			Image imagenSonido = botonSonido.GetComponent<Image>();
			imagenSonido.sprite = Resources.Load<Sprite>("Textures/"+Config.carpetaImg+"/sonido-off");
		}else{
			AudioListener.volume = 1.0f;
			Debug.Log("sonido ON");
			Image imagenSonido = botonSonido.GetComponent<Image>();
			imagenSonido.sprite = Resources.Load<Sprite>("Textures/"+Config.carpetaImg+"/sonido-on");
		}
	}

	public void clickBotonAyuda(){
		Debug.Log("click ayuda");

		panelNormas.SetActive(true);
	}

	public void clickBotonCerrarAyuda(){
		Debug.Log("click cerrar ayuda");

		// Passing null restores the default cursor.
		Cursor.SetCursor(null, Vector2.zero, CursorMode.ForceSoftware);
		panelNormas.SetActive(false);
	}

	public void clickBotonSonido(){
		Debug.Log("click sonido");
		if (mute){
			mute = false;
			AudioListener.volume = 1.0f;

			Debug.Log("sonido ON");
			Image imagenSonido = botonSonido.GetComponent<Image>();
			imagenSonido.sprite = Resources.Load<Sprite>("Textures/"+Config.carpetaImg+"/sonido-on");
		}else{
			mute = true;
			AudioListener.volume = 0.0f;
			Debug.Log("sonido OFF");
			Image imagenSonido = botonSonido.GetComponent<Image>();
			imagenSonido.sprite = Resources.Load<Sprite>("Textures/"+Config.carpetaImg+"/sonido-off");
		}
	}

	/// <summary>
	/// These sprites come from Textures/Main whatever carpetaImg holds; red text means out of the
	/// game or disconnected, green means in the game.
	/// </summary>
	public void refreshInfoRival(bool isconnected, bool inGame){

		this.rivalInGame = inGame;	

		if(isconnected){
			statusRival.sprite = Resources.Load<Sprite>("Textures/Main/statusRivalOnline");
			if(!inGame){
				infoRival.color = new Color(0.77f, 0f, 0f);
				infoRival.text = "Fuera de la partida";
			}else{
				infoRival.color = new Color(0.62f, 0.78f, 0f);
				infoRival.text = "Dentro de la partida";
			}
		}else{
			statusRival.sprite = Resources.Load<Sprite>("Textures/Main/statusRivalOffline");

			infoRival.color = new Color(0.77f, 0f, 0f);
			infoRival.text = "Desconectado";
		}
	}
}
