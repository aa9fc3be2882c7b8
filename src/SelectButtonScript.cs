/*
 * Drives one character-select button. UpdateButton reads the button's skater number and unlock
 * state to set its label, colour and opacity. Once that has run, SelectButton makes the skater
 * current and asks GUIManager to refresh the select buttons.
 */
using UnityEngine;
using UnityEngine.UI;

public class SelectButtonScript : MonoBehaviour {

	public Text ButtonText;

	public Color SelectedColor;
	public Color NotSelectedColor;

	public CanvasGroup CanvasGroup;

	string _buttonName;

	int _buttonNr;
	bool _selectable;

	public void SelectButton(){
		if (_selectable == true) {
		
			if (GameManager.Instance.CurrentSelectedSkater != _buttonNr) {
			
				GameManager.Instance.SetSelectSkater (_buttonNr);
				GUIManager.Instance.UpdateSelectButtons ();
			}
		}
	}
	
	public void UpdateButton() {

		if (_buttonName == null) {
			// The parent's name is cached on the first call and reused afterwards.
			_buttonName = transform.parent.name;
		}

		// Reads the single character at index 6 of the name, so "Button2" gives 2; only one digit
		// is read.
		_buttonNr = int.Parse(_buttonName.Substring(6, 1));

		if (ChallengeManager.Instance.unlockedCharacters [_buttonNr] == true) {
			
			_selectable = true;
			CanvasGroup.alpha = 1f;
			
			if (GameManager.Instance.CurrentSelectedSkater == _buttonNr) {
				
				ButtonText.text = "Selected";
				ButtonText.color = SelectedColor;
				
			} else {
				
				ButtonText.text = "Select";
				ButtonText.color = NotSelectedColor;
				
			}
			
		} else {
			
			_selectable = false;
			// Locked characters are dimmed to a quarter opacity, and SelectButton ignores presses
			// on them.
			CanvasGroup.alpha = 0.25f;
			
			ButtonText.text = "Select";
			ButtonText.color = NotSelectedColor;

		}
	}
}
