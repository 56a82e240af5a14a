using UnityEngine;
using UnityEngine.UI;

public class AhorcadoScriptInformacionPartida : MonoBehaviour {

	//user
	public GameObject bgNombreUser;
	public GameObject baseUser;
	public GameObject headUser;
	public GameObject bodyUser;
	public GameObject armLeftUser;
	public GameObject armRightUser;
	public GameObject legsUser;

    //rival
    public GameObject bgNombreRival;
    public GameObject baseRival;
    public GameObject headRival;
    public GameObject bodyRival;
    public GameObject armLeftRival;
    public GameObject armRightRival;
    public GameObject legsRival;

    //fin partida
    public GameObject panelFinJuego;
    public GameObject textoHasGanado;
    public GameObject textoHasPerdido;
    public GameObject textoRivalDesconectado;

    void Start ()
	{
	}
}
