/*
 * Gives scenes a lazily found, cached ConfigAhorcado through a static instance property built on
 * the shared Config behaviour.
 */
using UnityEngine;
using UnityEngine.UI;

public class ConfigAhorcado : Config {

	private static ConfigAhorcado _config;
	
	public static ConfigAhorcado instance {
		get {
			// Unity's == reports a destroyed object as null, so after a scene change the lookup
			// runs again.
			if (_config == null) {
				_config = GameObject.FindObjectOfType<ConfigAhorcado>();
			}
			return _config;
		}
	}
	
}
