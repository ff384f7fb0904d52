/*
 * UI canvases for the course editor. Each MonoBehaviour finds the Edit component on the object
 * named "Script" in Awake, looks up its own child controls by name, and wires their button, toggle
 * and slider events to Edit methods. CanvasEdit is the main toolbar, and Edit can push state back
 * into it through editmode_set, editcam_set and editcammode_set. The other classes are dialogs
 * that call Edit and then unload their own scene by name. Each class keeps its root in a static
 * _canvas that its static search reads, so Awake must assign it before any lookup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;


public class CanvasEdit : MonoBehaviour
{
	/// <summary>
	/// Static so the static search, SetActive and SetActiveWithTag can reach it; Awake sets it, and
	/// a later instance's Awake overwrites it.
	/// </summary>
	private static Canvas _canvas;

	private Edit script_edit;

	/// <summary>
	/// Kept as fields so the *_set methods can switch these toggles on from code.
	/// </summary>
	Toggle toggle_em_add;
	Toggle toggle_em_edit;
	Toggle toggle_em_camera;
	Toggle[] toggle_cam;
	Toggle toggle_cammove_height;
	Toggle toggle_cammove_forward;
	Toggle toggle_cammove_rotate;

	/// <summary>
	/// Throws a NullReferenceException if no object named "Script" exists, or if search returns
	/// null for a control name, since GetComponent is then called on null.
	/// </summary>
	private void Awake()
	{
		GameObject t = GameObject.Find("Script");
		this.script_edit = t.GetComponent<Edit>();

		_canvas = GetComponent<Canvas>();
		var slider = search("Slider").GetComponent<Slider>();
		// The listener ignores the raw slider value a and passes conv_slider.update() to
		// view_zoom; the text argument is null, unlike the dialogs, which pass a label.
		var conv_slider = new SliderValueConverter(slider, null, -8.0f, 8.0f, 0.1f, 0.0f);
		slider.onValueChanged.AddListener((a) => {
			script_edit.view_zoom(conv_slider.update());
		});

		var toggle = search("ToggleMarble").GetComponent<Toggle>();
		toggle.onValueChanged.AddListener((value) => {
			script_edit.ball_test(value);
		});

		toggle_em_add = search("ToggleModeAdd").GetComponent<Toggle>();
		toggle_em_add.onValueChanged.AddListener((value) => {
			// Toggles also fire when switched off, so acting only on true gives one editmode_click
			// for the toggle that became selected.
			if (value) {
				script_edit.editmode_click(Edit.enumEditMode.EM_ADD);
			}
		});
		toggle_em_edit = search("ToggleModeEdit").GetComponent<Toggle>();
		toggle_em_edit.onValueChanged.AddListener((value) => {
			if (value) {
				script_edit.editmode_click(Edit.enumEditMode.EM_EDIT);
			}
		});
		toggle_em_camera = search("ToggleModeCamera").GetComponent<Toggle>();
		toggle_em_camera.onValueChanged.AddListener((value) => {
			if (value) {
				script_edit.editmode_click(Edit.enumEditMode.EM_CAMERA);
			}
		});
		search("Button_cam_add").GetComponent<Button>().onClick.AddListener(() => {
			script_edit.editcam_add();
		});
		search("Button_cam_del").GetComponent<Button>().onClick.AddListener(() => {
			script_edit.editcam_del();
		});

		// Entries 0 to 4 are filled, each wired to editcam_click with its own literal index; the
		// names come from Edit.rail_cam_button_name at the same index.
		toggle_cam = new Toggle[Edit.rail_cam_max];
		toggle_cam[0] = search(Edit.rail_cam_button_name[0]).GetComponent<Toggle>();
		toggle_cam[0].onValueChanged.AddListener((value) => {
			if (value) {
				script_edit.editcam_click(0);
			}
		});
		toggle_cam[1] = search(Edit.rail_cam_button_name[1]).GetComponent<Toggle>();
		toggle_cam[1].onValueChanged.AddListener((value) => {
			if (value) {
				script_edit.editcam_click(1);
			}
		});
		toggle_cam[2] = search(Edit.rail_cam_button_name[2]).GetComponent<Toggle>();
		toggle_cam[2].onValueChanged.AddListener((value) => {
			if (value) {
				script_edit.editcam_click(2);
			}
		});
		toggle_cam[3] = search(Edit.rail_cam_button_name[3]).GetComponent<Toggle>();
		toggle_cam[3].onValueChanged.AddListener((value) => {
			if (value) {
				script_edit.editcam_click(3);
			}
		});
		toggle_cam[4] = search(Edit.rail_cam_button_name[4]).GetComponent<Toggle>();
		toggle_cam[4].onValueChanged.AddListener((value) => {
			if (value) {
				script_edit.editcam_click(4);
			}
		});

		toggle_cammove_height = search("Toggle_Cam_move_height").GetComponent<Toggle>();
		toggle_cammove_height.onValueChanged.AddListener((value) => {
			if (value) {
				script_edit.editcam_movetype_click(Edit.enumCamMoveType.CMT_HEIGHT);
			}
		});
		toggle_cammove_forward = search("Toggle_Cam_move_forward").GetComponent<Toggle>();
		toggle_cammove_forward.onValueChanged.AddListener((value) => {
			if (value) {
				script_edit.editcam_movetype_click(Edit.enumCamMoveType.CMT_FORWARD);
			}
		});
		toggle_cammove_rotate = search("Toggle_Cam_move_rotate").GetComponent<Toggle>();
		toggle_cammove_rotate.onValueChanged.AddListener((value) => {
			if (value) {
				script_edit.editcam_movetype_click(Edit.enumCamMoveType.CMT_ROTATE);
			}
		});
	}

	/// <summary>
	/// Setting isOn to true fires the toggle's listener when it was off, which calls back into
	/// Edit.editmode_click with the same mode; a toggle already on fires nothing.
	/// </summary>
	public void editmode_set(Edit.enumEditMode mode)
	{
		if (mode == Edit.enumEditMode.EM_ADD) {
			toggle_em_add.isOn = true;
		}
		if (mode == Edit.enumEditMode.EM_EDIT) {
			toggle_em_edit.isOn = true;
		}
		if (mode == Edit.enumEditMode.EM_CAMERA) {
			toggle_em_camera.isOn = true;
		}
	}

	/// <summary>
	/// index must be one of the filled entries 0 to 4; as with editmode_set, turning the toggle on
	/// calls Edit.editcam_click(index) through its listener.
	/// </summary>
	public void editcam_set(int index)
	{
		toggle_cam[index].isOn = true;
	}

	/// <summary>
	/// Mirrors editmode_set for the camera move type: the matching toggle is switched on, and its
	/// listener calls editcam_movetype_click.
	/// </summary>
	public void editcammode_set(Edit.enumCamMoveType mode)
	{
		if (mode == Edit.enumCamMoveType.CMT_HEIGHT) {
			toggle_cammove_height.isOn = true;
		}
		if (mode == Edit.enumCamMoveType.CMT_FORWARD) {
			toggle_cammove_forward.isOn = true;
		}
		if (mode == Edit.enumCamMoveType.CMT_ROTATE) {
			toggle_cammove_rotate.isOn = true;
		}
	}

	/// <summary>
	/// Checks only direct children of the canvas and returns the first with an exact name match; a
	/// nested name or a missing one logs a warning and yields null.
	/// </summary>
	private static GameObject search(String name)
	{
		foreach (Transform child in _canvas.transform) {
			if (child.name == name) {
				return child.gameObject;
			}
		}

		Debug.LogWarning("Not found objname:" + name);
		return null;
	}

	/// <summary>
	/// Collects every direct child whose tag matches; with no match the result is an empty array,
	/// not null.
	/// </summary>
	private static GameObject[] search_tag(String tag)
	{
		var obj = new List<GameObject> ();
		foreach (Transform child in _canvas.transform) {
			if (child.tag == tag) {
				obj.Add (child.gameObject);
			}
		}
		return (obj.ToArray ());
	}

	/// <summary>
	/// Static, so it can be called without an instance once Awake has set _canvas; returns the
	/// object it changed, or null when the name was not found.
	/// </summary>
	public static GameObject SetActive(String name, bool b)
	{
		GameObject obj = search (name);
		if (obj != null) {
			obj.SetActive (b);
		}
		return (obj);
	}

	/// <summary>
	/// Applies the same active state to every tagged child and returns them, which may be an empty
	/// array.
	/// </summary>
	public static GameObject[] SetActiveWithTag(String tag, bool b)
	{
		GameObject[] obj = search_tag (tag);
		foreach (GameObject o in obj) {
			o.SetActive (b);
		}
		return (obj);
	}

	/// <summary>
	/// Rounds to two decimals: 1.234 becomes 123.4, then 123 with RoundToInt, then 1.23.
	/// </summary>
	private static float Round(float num)
	{
		return (Mathf.RoundToInt(num * 100) / 100.0f);
	}
}

/// <summary>
/// Picker for the kind of piece to add: each piece button calls its Edit add method and then
/// closes, while Cancel closes without calling Edit.
/// </summary>
public class CanvasEditAdd : MonoBehaviour
{
	private static GameObject _canvas;
	private Text bank_value;
	private Game script_game;
	private Slider slider_bank;
	private Edit script_edit;

	private void Awake()
	{
		GameObject t = GameObject.Find("Script");
		script_edit = t.GetComponent<Edit>();

		// search scans only Panel's direct children, so every button here must sit directly under
		// Panel.
		_canvas = transform.Find("Panel").gameObject;
		search("Button_Cancel").GetComponent<Button>().onClick.AddListener(() => { Close(); });
		search("Button_Line").GetComponent<Button>().onClick.AddListener(() => {
			script_edit.onAddLine();
			Close();
		});
		search("Button_Curve").GetComponent<Button>().onClick.AddListener(() => {
			script_edit.onAddCurve();
			Close();
		});
		search("Button_Loop").GetComponent<Button>().onClick.AddListener(() => {
			script_edit.onAddLoop();
			Close();
		});
		search("Button_Splitter").GetComponent<Button>().onClick.AddListener(() => {
			script_edit.onAddSplitter();
			Close();
		});
		search("Button_ToElevator").GetComponent<Button>().onClick.AddListener(() => {
			script_edit.onAddEnterElevator();
			Close();
		});
	}

	private static GameObject search(String name)
	{
		foreach (Transform child in _canvas.transform) {
			if (child.name == name) {
				return child.gameObject;
			}
		}

		Debug.LogWarning("Not found objname:" + name);
		return null;
	}

	/// <summary>
	/// Unloads the scene named "EditAdd"; if this component lives in a different scene, nothing
	/// here removes it.
	/// </summary>
	private void Close()
	{
		SceneManager.UnloadSceneAsync("EditAdd");
	}
}

/// <summary>
/// Course menu: New, Load, Save, Save As and Exit call Edit and close, and Back or a click on the
/// background just closes.
/// </summary>
public class CanvasEditMenu : MonoBehaviour
{
	private static GameObject _canvas;
	private GameObject _cnt;
	private Game script_game;
	private Edit script_edit;

	private void Awake()
	{
		// Set first because the search calls below read _canvas.
		_canvas = transform.Find("Panel").gameObject;

		GameObject t = GameObject.Find("Script");
		// Unlike the other dialogs, a missing Script object does not stop Awake here; script_edit
		// stays null.
		if (t != null) {
			script_edit = t.GetComponent<Edit>();
		}

		var btn = search("Button_Back").GetComponent<Button>();
		btn.GetComponent<Button>().onClick.AddListener(() => {
			Close();
		});

		// menu_bg is found anywhere in the loaded scenes, not under Panel; a PointerClick entry on
		// it routes to BgClicked so a click outside the panel closes the menu.
		var bg = GameObject.Find("menu_bg");
		bg.AddComponent<EventTrigger>();
		EventTrigger trigger = bg.GetComponent<EventTrigger>();
		EventTrigger.Entry entry = new EventTrigger.Entry();
		entry.eventID = EventTriggerType.PointerClick;
		entry.callback.AddListener(BgClicked);
		trigger.triggers.Add(entry);

		search("Button_New").GetComponent<Button>().GetComponent<Button>().onClick.AddListener(() => {
			script_edit.course_new();
			Close();
		});
		search("Button_Load").GetComponent<Button>().GetComponent<Button>().onClick.AddListener(() => {
			script_edit.course_load();
			Close();
		});
		search("Button_Save").GetComponent<Button>().GetComponent<Button>().onClick.AddListener(() => {
			script_edit.course_save();
			Close();
		});
		search("Button_SaveAs").GetComponent<Button>().GetComponent<Button>().onClick.AddListener(() => {
			script_edit.course_saveas();
			Close();
		});
		search("Button_Exit").GetComponent<Button>().GetComponent<Button>().onClick.AddListener(() => {
			script_edit.course_exit();
			Close();
		});
	}

	private void Start()
	{
	}

	private void BgClicked(BaseEventData eventData)
	{
		Close();
	}

	/// <summary>
	/// Transform.Find accepts a slash path such as "Bank/Slider", so nested controls can be
	/// reached; after it, a direct-child name scan runs, and a failure logs and returns null.
	/// </summary>
	private static GameObject search(String name)
	{
		Transform c = _canvas.transform.Find (name);
		if (c != null) {
			return (c.gameObject);
		} else { 
			foreach (Transform child in _canvas.transform) {
				if (child.name == name) {
					return child.gameObject;
				}
			}
		}

		Debug.LogWarning("Not found objname:" + name);
		return null;
	}

	public static void SetActive(String name, bool b)
	{
		GameObject obj = search (name);
		if (obj != null) {
			obj.SetActive (b);
		}
	}

	/// <summary>
	/// Puts Time.timeScale back to 1 before unloading, so every way out of the menu (Back,
	/// background click or any action button) leaves time running at normal speed.
	/// </summary>
	public void Close()
	{
		Time.timeScale = 1;
		SceneManager.UnloadSceneAsync("EditMenu");
	}
}

/// <summary>
/// Bank dialog for the rail point being edited: the slider writes its value straight into
/// Edit.editpoint_target, and Decide or Cancel tells Edit which outcome to keep before closing.
/// </summary>
public class CanvasEditParam : MonoBehaviour
{
	private static GameObject _canvas;
	private Edit script_edit;
	private SliderValueConverter conv_bank;

	private void Awake()
	{
		GameObject t = GameObject.Find("Script");
		script_edit = t.GetComponent<Edit>();

		_canvas = transform.Find("Panel").gameObject;
		search("Button_Decide").GetComponent<Button>().onClick.AddListener(() => {
			script_edit.editpoint_decide();
			Close();
		});
		search("Button_Cancel").GetComponent<Button>().onClick.AddListener(() => {
			script_edit.editpoint_cancel();
			Close();
		});

		var text = search("Bank/Text_Value").GetComponent<Text>();
		var slider = search("Bank/Slider").GetComponent<Slider>();
		// Starts the converter from the point's current degree, bounded to -90 and 90 with step 1.
		conv_bank = new SliderValueConverter(slider, text, -90.0f, 90.0f, 1, script_edit.editpoint_target.degree);
		slider.onValueChanged.AddListener((a) => {
			// Reads editpoint_target into a local, changes degree, and assigns it back, so the
			// change reaches Edit whether RailVertex is a struct or editpoint_target is a
			// property.
			RailVertex v = script_edit.editpoint_target;
			v.degree = conv_bank.update();
			script_edit.editpoint_target = v;
		});
		// Plus and minus buttons are passed to the converter, which handles stepping.
		conv_bank.setIncrementButton(search("Bank/Button_Plus"), search("Bank/Button_Minus"));
	}

	private static GameObject search(String name)
	{
		Transform c = _canvas.transform.Find (name);
		if (c != null) {
			return (c.gameObject);
		} else { 
			foreach (Transform child in _canvas.transform) {
				if (child.name == name) {
					return child.gameObject;
				}
			}
		}

		Debug.LogWarning("Not found objname:" + name);
		return null;
	}

	public static void SetActive(String name, bool b)
	{
		GameObject obj = search (name);
		if (obj != null) {
			obj.SetActive (b);
		}
	}

	public void Close()
	{
		SceneManager.UnloadSceneAsync("EditParam");
	}
}

/// <summary>
/// Parameter dialog for a new curve; each slider writes one Edit_add_curve_* value as it moves, and
/// Decide or Cancel calls the matching Edit method before closing.
/// </summary>
public class CanvasEditParamCurve : MonoBehaviour
{
	private static GameObject _canvas;
	private Edit script_edit;
	private SliderValueConverter conv_bank;
	private SliderValueConverter conv_radius;
	private SliderValueConverter conv_degree;
	private SliderValueConverter conv_offset;
	private SliderValueConverter conv_runway1;
	private SliderValueConverter conv_runway2;
	/// <summary>
	/// Sign of the curve direction: the degree slider shows only the magnitude, and this factor
	/// restores the sign when writing back.
	/// </summary>
	private float reverse_flag = 1;

	private void Awake()
	{
		GameObject t = GameObject.Find("Script");
		script_edit = t.GetComponent<Edit>();

		_canvas = transform.Find("Panel").gameObject;
		search("Button_Decide").GetComponent<Button>().onClick.AddListener(() => {
			script_edit.curve_decide();
			Close();
		});
		search("Button_Cancel").GetComponent<Button>().onClick.AddListener(() => {
			script_edit.curve_cancel();
			Close();
		});

		// Example: a stored degree of -90 gives reverse_flag -1, the toggle starts on, and the
		// degree slider starts at -90 * -1 = 90.
		this.reverse_flag = (script_edit.Edit_add_curve_degree < 0.0f)? -1: 1;
		var toggle_reverse = search("ToggleReverse").GetComponent<Toggle>();
		// Set before AddListener so this initial isOn does not trigger the flip below.
		toggle_reverse.isOn = (reverse_flag < 0.0f);
		// Ignores value and flips on every change: both the flag and the stored degree change
		// sign, so -90 becomes 90 while the slider still shows 90.
		toggle_reverse.onValueChanged.AddListener((value) => {
			reverse_flag = -reverse_flag;
			script_edit.Edit_add_curve_degree = -script_edit.Edit_add_curve_degree;
		});

		Text text;
		Slider slider;
		text = search("Bank/Text_Value").GetComponent<Text>();
		slider = search("Bank/Slider").GetComponent<Slider>();
		// Bank is limited to 0 to 90 here, while CanvasEditParam allows -90 to 90.
		conv_bank = new SliderValueConverter(slider, text, 0.0f, 90.0f, 1, script_edit.Edit_add_curve_bank);
		slider.onValueChanged.AddListener((a) => {
			script_edit.Edit_add_curve_bank = conv_bank.update();
		});
		conv_bank.setIncrementButton(search("Bank/Button_Plus"), search("Bank/Button_Minus"));

		text = search("Radius/Text_Value").GetComponent<Text>();
		slider = search("Radius/Slider").GetComponent<Slider>();
		conv_radius = new SliderValueConverter(slider, text, 0.1f, 5.0f, 0.1f, script_edit.Edit_add_curve_radius);
		slider.onValueChanged.AddListener((a) => {
			script_edit.Edit_add_curve_radius = conv_radius.update();
		});
		conv_radius.setIncrementButton(search("Radius/Button_Plus"), search("Radius/Button_Minus"));

		text = search("Degree/Text_Value").GetComponent<Text>();
		slider = search("Degree/Slider").GetComponent<Slider>();
		// The slider covers 0 to 360 in steps of 5 and always holds a non-negative magnitude; the
		// sign lives in reverse_flag.
		conv_degree = new SliderValueConverter(slider, text, 0.0f, 360.0f, 5.0f, script_edit.Edit_add_curve_degree * this.reverse_flag);
		slider.onValueChanged.AddListener((a) => {
			// Example: slider at 45 with reverse_flag -1 stores -45 in Edit_add_curve_degree.
			script_edit.Edit_add_curve_degree = conv_degree.update() * this.reverse_flag;
		});
		conv_degree.setIncrementButton(search("Degree/Button_Plus"), search("Degree/Button_Minus"));

		text = search("Offset/Text_Value").GetComponent<Text>();
		slider = search("Offset/Slider").GetComponent<Slider>();
		// Offset is the only curve value here that may go negative, from -5 to 5.
		conv_offset = new SliderValueConverter(slider, text, -5.0f, 5.0f, 0.1f, script_edit.Edit_add_curve_offset);
		slider.onValueChanged.AddListener((a) => {
			script_edit.Edit_add_curve_offset = conv_offset.update();
		});
		conv_offset.setIncrementButton(search("Offset/Button_Plus"), search("Offset/Button_Minus"));

		text = search("RunwayPre/Text_Value").GetComponent<Text>();
		slider = search("RunwayPre/Slider").GetComponent<Slider>();
		// RunwayPre and RunwayPost share the range 0 to 5 with step 0.1.
		conv_runway1 = new SliderValueConverter(slider, text, 0.0f, 5.0f, 0.1f, script_edit.Edit_add_curve_runway_pre);
		slider.onValueChanged.AddListener((a) => {
			script_edit.Edit_add_curve_runway_pre = conv_runway1.update();
		});
		conv_runway1.setIncrementButton(search("RunwayPre/Button_Plus"), search("RunwayPre/Button_Minus"));

		text = search("RunwayPost/Text_Value").GetComponent<Text>();
		slider = search("RunwayPost/Slider").GetComponent<Slider>();
		conv_runway2 = new SliderValueConverter(slider, text, 0.0f, 5.0f, 0.1f, script_edit.Edit_add_curve_runway_post);
		slider.onValueChanged.AddListener((a) => {
			script_edit.Edit_add_curve_runway_post = conv_runway2.update();
		});
		conv_runway2.setIncrementButton(search("RunwayPost/Button_Plus"), search("RunwayPost/Button_Minus"));
	}

	private void Start()
	{
	}

	private static GameObject search(String name)
	{
		Transform c = _canvas.transform.Find (name);
		if (c != null) {
			return (c.gameObject);
		} else { 
			foreach (Transform child in _canvas.transform) {
				if (child.name == name) {
					return child.gameObject;
				}
			}
		}

		Debug.LogWarning("Not found objname:" + name);
		return null;
	}

	public static void SetActive(String name, bool b)
	{
		GameObject obj = search (name);
		if (obj != null) {
			obj.SetActive (b);
		}
	}

	public void Close()
	{
		SceneManager.UnloadSceneAsync("EditParamCurve");
	}
}

/// <summary>
/// Direction dialog for an elevator point: the slider sets editpoint_target.degree in steps of 15
/// between 0 and 360, and Decide or Cancel reports back to Edit before closing.
/// </summary>
public class CanvasEditParamElevator : MonoBehaviour
{
	private static GameObject _canvas;
	private Edit script_edit;
	private SliderValueConverter conv_degree;

	private void Awake()
	{
		GameObject t = GameObject.Find("Script");
		script_edit = t.GetComponent<Edit>();

		_canvas = transform.Find("Panel").gameObject;
		search("Button_Decide").GetComponent<Button>().onClick.AddListener(() => {
			script_edit.editelevator_decide();
			Close();
		});
		search("Button_Cancel").GetComponent<Button>().onClick.AddListener(() => {
			script_edit.editelevator_cancel();
			Close();
		});

		var text = search("Direction/Text_Value").GetComponent<Text>();
		var slider = search("Direction/Slider").GetComponent<Slider>();
		conv_degree = new SliderValueConverter(slider, text, 0.0f, 360.0f, 15.0f, script_edit.editpoint_target.degree);
		slider.onValueChanged.AddListener((a) => {
			// Same read, modify and assign-back pattern as CanvasEditParam, so the new degree is
			// stored in Edit.
			var v = script_edit.editpoint_target;
			v.degree = conv_degree.update();
			script_edit.editpoint_target = v;
		});
		conv_degree.setIncrementButton(search("Direction/Button_Plus"), search("Direction/Button_Minus"));
	}

	private void Start()
	{
	}

	private static GameObject search(String name)
	{
		Transform c = _canvas.transform.Find (name);
		if (c != null) {
			return (c.gameObject);
		} else { 
			foreach (Transform child in _canvas.transform) {
				if (child.name == name) {
					return child.gameObject;
				}
			}
		}

		Debug.LogWarning("Not found objname:" + name);
		return null;
	}

	public static void SetActive(String name, bool b)
	{
		GameObject obj = search (name);
		if (obj != null) {
			obj.SetActive (b);
		}
	}

	public void Close()
	{
		SceneManager.UnloadSceneAsync("EditParamElevator");
	}
}

/// <summary>
/// Confirmation dialog for entering an elevator: only Decide and Cancel are wired, each calling its
/// Edit method and then unloading "EditParamEnterElevator".
/// </summary>
public class CanvasEditParamEnterElevator : MonoBehaviour
{
	private static GameObject _canvas;
	private Edit script_edit;
	private SliderValueConverter conv_bank;
	private SliderValueConverter conv_radius;
	private SliderValueConverter conv_degree;
	private SliderValueConverter conv_offset;
	private SliderValueConverter conv_runway1;
	private SliderValueConverter conv_runway2;

	private void Awake()
	{
		GameObject t = GameObject.Find("Script");
		script_edit = t.GetComponent<Edit>();

		_canvas = transform.Find("Panel").gameObject;
		search("Button_Decide").GetComponent<Button>().onClick.AddListener(() => {
			script_edit.enterelevator_decide();
			Close();
		});
		search("Button_Cancel").GetComponent<Button>().onClick.AddListener(() => {
			script_edit.enterelevator_cancel();
			Close();
		});
	}

	private void Start()
	{
	}

	private static GameObject search(String name)
	{
		Transform c = _canvas.transform.Find (name);
		if (c != null) {
			return (c.gameObject);
		} else { 
			foreach (Transform child in _canvas.transform) {
				if (child.name == name) {
					return child.gameObject;
				}
			}
		}

		Debug.LogWarning("Not found objname:" + name);
		return null;
	}

	public static void SetActive(String name, bool b)
	{
		GameObject obj = search (name);
		if (obj != null) {
			obj.SetActive (b);
		}
	}

	public void Close()
	{
		SceneManager.UnloadSceneAsync("EditParamEnterElevator");
	}
}
