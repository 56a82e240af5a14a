/*
 * Holds scene references for a game-info board. For the user and for the rival, it keeps a marker
 * and six figure parts: base, head, body, left arm, right arm and legs. It also keeps the two name
 * backgrounds, an end-of-game panel with win and lose texts, and a rival-disconnected text. The
 * class adds no logic; its fields only hold these references.
 */
using UnityEngine;
using UnityEngine.UI;

public class AhorcadoScriptInformacionPartida : MonoBehaviour {

	public GameObject marcadorUser;

	public GameObject baseUser;
	public GameObject headUser;
	public GameObject bodyUser;
	public GameObject armLeftUser;
	public GameObject armRightUser;
	public GameObject legsUser;

	public GameObject marcadorRival;

	public GameObject baseRival;
	public GameObject headRival;
	public GameObject bodyRival;
	public GameObject armLeftRival;
	public GameObject armRightRival;
	public GameObject legsRival;


	public GameObject bgNombreUser;
	public GameObject bgNombreRival;

	public GameObject panelFinJuego;
	public GameObject textoHasGanado;
	public GameObject textoHasPerdido;

	public GameObject textoRivalDesconectado;

	private GameObject anim;
	// Use this for initialization
	void Start () {

	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
