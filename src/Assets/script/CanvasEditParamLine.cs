/*
 * Edits the bank angle (degree) of Edit's edit_target. Awake finds the Edit component on the
 * "Script" object and wires Decide and Cancel to edit_decide or edit_cancel, each followed by
 * unloading the EditParamLine scene. It also binds a slider with plus and minus buttons to the
 * target's degree.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class CanvasEditParamLine : MonoBehaviour {

	/// <summary>
	/// Static, so search and SetActive use the panel of whichever instance ran Awake last.
	/// </summary>
	private static GameObject _canvas;
	private Edit script_edit;
	private SliderValueConverter conv_bank;


	void Awake() {
		var script_obj = GameObject.Find("Script");
		script_edit = script_obj.GetComponent<Edit>();
		
		// Must be set before any search call, since search reads _canvas.
		_canvas = transform.Find("Panel").gameObject;
		search("Button_Decide").GetComponent<Button>()
			.onClick.AddListener(() => {
				script_edit.edit_decide();
				Close();
			});
		search("Button_Cancel").GetComponent<Button>()
			.onClick.AddListener(() => {
			    script_edit.edit_cancel();
			    Close();
			});
		
		// Create SliderValueConvert for "Bank".
		Text    text_value = search("Bank/Text_Value").GetComponent<Text>();
		Slider  slider = search("Bank/Slider").GetComponent<Slider>();
		// The range is -90 to 90 in steps of 1, starting from the target's current degree.
		conv_bank = new SliderValueConverter(
			slider, text_value, 
			min:-90, max:90, step:1, 
			initValue:script_edit.edit_target.degree);
		// Register UnityAction to Slider.onValueChanged.
		slider.onValueChanged.AddListener(delegate(float a) {
			// Reads edit_target, replaces its degree with the converter's value and assigns the
			// whole target back to Edit.
			var vertex = script_edit.edit_target;
			vertex.degree = conv_bank.update();
			script_edit.edit_target = vertex;
		});
		conv_bank.setIncrementButton(search("Bank/Button_Plus"), search("Bank/Button_Minus"));
	}

	/// <summary>
	/// Tries the name as a path under the panel first, then as a direct child's name. It returns
	/// null with a warning if neither matches, so the chained GetComponent calls in Awake would
	/// then throw.
	/// </summary>
	private static GameObject search(string name) {
		Transform t = _canvas.transform.Find(name);
		if (t != null) {
			return t.gameObject;
		}

		foreach (Transform child in _canvas.transform) {
			if (child.name == name) {
				return child.gameObject;
			}
		}
		Debug.LogWarning("Not found objname:" + name);
		return null;
	}

	public static void SetActive(string name, bool b) {
		GameObject o = search(name);
		if (o != null) {
			o.SetActive(b);
		}
	}

	public void Close() {
		SceneManager.UnloadSceneAsync("EditParamLine");
	}
}
