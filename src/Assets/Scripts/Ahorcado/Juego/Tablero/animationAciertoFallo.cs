using UnityEngine;
using UnityEngine.UI;

public class animationAciertoFallo : MonoBehaviour {
	private AhorcadoGameManager gameManager;
	// Use this for initialization
	void Start () {
		// Requires a scene object named exactly "GameManager" that carries AhorcadoGameManager.
		gameManager = GameObject.Find("GameManager").GetComponent<AhorcadoGameManager>();
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	/// <summary>
	/// Hides both result panels, whichever one is showing.
	/// </summary>
	public void close(){
		gameManager.acierto.SetActive(false);
		gameManager.fallo.SetActive(false);
	}
}
