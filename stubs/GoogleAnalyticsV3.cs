// Stand-in for the Google Analytics V3 Unity plug-in: it only logs the screens that the scenes report.
using UnityEngine;

public class GoogleAnalyticsV3 : MonoBehaviour {

	public void LogScreen(string title) {
		Debug.Log("Analytics screen: " + title);
	}
}
