/*
 * Declares a settings toggle button with private on and off sprites, an image field and a
 * ToggleButton handler.
 */
using UnityEngine;
using UnityEngine.UI;

public class SettingsButtons : MonoBehaviour {

	Sprite ToggleOn;
	Sprite ToggleOff;

	Image _toggleImage;

	public void ToggleButton(){

	}

}
