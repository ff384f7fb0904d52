/*
 * Edits the radius and offset that Edit uses for an added loop. Awake finds Edit on the "Script"
 * object and wires Decide and Cancel to loop_decide or loop_cancel, each followed by unloading the
 * EditParamLoop scene. It binds two sliders, each with plus and minus buttons, to
 * Edit_add_loop_radius and Edit_add_loop_offset. Each slider change writes into Edit at once,
 * before Decide or Cancel is pressed.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class CanvasEditParamLoop : MonoBehaviour {

	/// <summary>
	/// Static, so search and SetActive use the panel of whichever instance ran Awake last.
	/// </summary>
	private static GameObject _canvas;
	private Edit script_edit;
	private SliderValueConverter conv_bank;
	private SliderValueConverter conv_radius;
	private SliderValueConverter conv_degree;
	private SliderValueConverter conv_offset;
	private SliderValueConverter conv_runway1;
	private SliderValueConverter conv_runway2;


	void Awake() {
		var script_obj = GameObject.Find("Script");
		script_edit = script_obj.GetComponent<Edit>();
		
		// Must run before the first search call, because search reads _canvas.
		_canvas = transform.Find("Panel").gameObject;
		search("Button_Decide").GetComponent<Button>()
			.onClick.AddListener(() => {
				script_edit.loop_decide();
				Close();
			});
		search("Button_Cancel").GetComponent<Button>()
			.onClick.AddListener(() => {
			    script_edit.loop_cancel();
			    Close();
			});

		// Create SliderValueConvert for "Radius".
		Text    text_value = search("Radius/Text_Value").GetComponent<Text>();
		Slider  slider = search("Radius/Slider").GetComponent<Slider>();
		// Radius runs from 0.2 to 5.0 in steps of 0.1, seeded from Edit's current value.
		conv_radius = new SliderValueConverter(
			slider, text_value, 
			min:0.2f, max:5.0f, step:0.1f, 
			initValue:script_edit.Edit_add_loop_radius);
		// Register UnityAction to Slider.onValueChanged.
		slider.onValueChanged.AddListener(delegate(float a) {
			// Stores the converter's value rather than the raw slider argument a.
			script_edit.Edit_add_loop_radius = conv_radius.update();
		});
		conv_radius.setIncrementButton(search("Radius/Button_Plus"), search("Radius/Button_Minus"));

		// Create SliderValueConvert for "Offset".
		text_value = search("Offset/Text_Value").GetComponent<Text>();
		slider = search("Offset/Slider").GetComponent<Slider>();
		// Offset runs from -5.0 to 5.0 in steps of 0.1, so negative offsets are allowed.
		conv_offset = new SliderValueConverter(
			slider, text_value, 
			min:-5.0f, max:5.0f, step:0.1f, 
			initValue:script_edit.Edit_add_loop_offset);
		// Register UnityAction to Slider.onValueChanged.
		slider.onValueChanged.AddListener(delegate(float a) {
			script_edit.Edit_add_loop_offset = conv_offset.update();
		});
		conv_offset.setIncrementButton(search("Offset/Button_Plus"), search("Offset/Button_Minus"));
	}

	void Start() {
	}

	/// <summary>
	/// Looks the name up as a path under the panel, then among direct children. It returns null and
	/// logs a warning when nothing matches.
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
		// Unloads only this panel's scene; other loaded scenes stay.
		SceneManager.UnloadSceneAsync("EditParamLoop");
	}
}
