// Unity's part, as the host does it: the prefabs (blank placeholders), a builder for every scene
// (the objects the scripts look up, by their names; see shared/scenes.md), and the typed commands.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Keeps the placeholder prefabs in static fields, registers a builder for every scene, and turns
/// each text command into input or UI calls followed by frames of Player.
/// </summary>
public static class Host {
	/// <summary>
	/// Filled once by make_prefabs, and every later scene build reads them, so make_prefabs must
	/// have run before any scene is loaded.
	/// </summary>
	static GameObject prefab_ball, parts, windmill, switcher2, prefab_elevator, mesh_rail, add_point, add_handle, add_prevpoint, dbgline, handleline;
	static Material rail_material, rail_material_red, material_line;
	/// <summary>
	/// Children made for an empty pair of braces, as in "Bank{}": a value row of a text, a slider,
	/// and plus and minus buttons.
	/// </summary>
	const string ROW = "Text_Value, Slider, Button_Plus, Button_Minus";

	// 起動: プレハブとシーンを用意して Main を読み込む
	public static void Boot() {
		// The builders registered below read the prefab fields, so BuildPrefabs comes before any
		// LoadScene.
		Player.Reset();
		Player.BuildPrefabs(make_prefabs);
		SceneManager.Register("Main", build_main);
		SceneManager.Register("NavigationDrawer", () => {
			// Panel hangs under Canvas_Menu, which carries CanvasMenu, and the controls are
			// children of Panel, so find paths look like Panel/Button_Back.
			GameObject panel = obj("Panel", obj("Canvas_Menu", null, typeof(CanvasMenu)));
			ui(panel, "Text_BallCount, Toggle_Sound, Toggle_FPS");
			ui(panel, "Button_Back, Button_Ball_Minus, Button_Ball_Plus, Button_Reward, Button_LoadInitial, Button_Load, Button_EditMode, Button_Consent_Reset, Button_Exit", typeof(MenuButtonController));
			// menu_bg is a separate root object, and Run's bg command looks it up by this name.
			obj("menu_bg");
		});
		SceneManager.Register("Edit", build_edit);
		// The last argument adds a menu_bg, which EditAdd and the parameter dialogs do not get.
		dialog("EditMenu", typeof(CanvasEditMenu), "Button_Back, Button_New, Button_Load, Button_Save, Button_SaveAs, Button_Exit", true);
		dialog("EditAdd", typeof(CanvasEditAdd), "Button_Cancel, Button_Line, Button_Curve, Button_Loop, Button_Splitter, Button_ToElevator", false);
		dialog("EditParam", typeof(CanvasEditParam), "Button_Decide, Button_Cancel, Bank{}", false);
		dialog("EditParamLine", typeof(CanvasEditParamLine), "Button_Decide, Button_Cancel, Bank{}", false);
		// Each X{} item becomes a plain X object holding a value row, such as Radius/Text_Value,
		// Radius/Slider and Radius/Button_Plus.
		dialog("EditParamCurve", typeof(CanvasEditParamCurve), "Button_Decide, Button_Cancel, ToggleReverse, Bank{}, Radius{}, Degree{}, Offset{}, RunwayPre{}, RunwayPost{}", false);
		dialog("EditParamLoop", typeof(CanvasEditParamLoop), "Button_Decide, Button_Cancel, Radius{}, Offset{}", false);
		dialog("EditParamSplitter", typeof(CanvasEditParamSplitter), "Button_Decide, Button_Cancel", false);
		dialog("EditParamElevator", typeof(CanvasEditParamElevator), "Button_Decide, Button_Cancel, Direction{}", false);
		dialog("EditParamEnterElevator", typeof(CanvasEditParamEnterElevator), "Button_Decide, Button_Cancel", false);
		dialog("Dialog", typeof(CanvasDialog), "Text, Button_Yes, Button_No, Button_Cancel", true);
		dialog("DialogInput", typeof(CanvasDialogInput), "InputField, Button_OK, Button_Cancel", true);
		SceneManager.Register("DialogSave", () => {
			GameObject panel = obj("Panel", obj("Canvas_DialogSave", null, typeof(CanvasDialogSave)));
			ui(panel, "Text, Button_OK, Button_Cancel");
			// Grouped: the panel gets a ToggleGroup, only ToggleSlot1 starts on, and each slot
			// holds a Text child.
			ui(panel, "ToggleSlot1{Text}, ToggleSlot2{Text}, ToggleSlot3{Text}, ToggleSlot4{Text}, ToggleSlot5{Text}, ToggleSlot6{Text}", null, true);
			obj("menu_bg");
		});
		// Only Main is loaded here, and the other registered scenes are built only if they are
		// loaded later.
		SceneManager.LoadScene("Main");
		// One frame runs before the first command is read.
		Player.Frame();
	}

	static void make_prefabs() {
		prefab_ball = obj("ball", null, typeof(Rigidbody), typeof(AudioSource), typeof(ball));
		// A blank clip is given so that sound_se is not null.
		prefab_ball.GetComponent<ball>().sound_se = new AudioClip();
		parts = obj("parts");
		windmill = obj("windmill");
		switcher2 = obj("switch2");
		mesh_rail = obj("mesh_rail");
		add_point = obj("add_point");
		add_handle = obj("add_handle");
		add_prevpoint = obj("add_prevpoint");
		dbgline = obj("dbgline", null, typeof(LineRenderer));
		handleline = obj("handleline", null, typeof(LineRenderer));
		rail_material = new Material();
		rail_material_red = new Material();
		material_line = new Material();
		// The box prefab has gravity off and is reached only through the elevator prefab's
		// prefab_box.
		GameObject box = obj("elevator_box", null, typeof(Rigidbody), typeof(elevator_box));
		box.GetComponent<Rigidbody>().useGravity = false;
		prefab_elevator = obj("elevator", null, typeof(elevator));
		prefab_elevator.GetComponent<elevator>().prefab_box = box;
		prefab_elevator.GetComponent<elevator>().prefab_frame = obj("elevator_frame");
	}

	/// <summary>
	/// Copies the shared prefabs and materials into a scene's Constract, and both Main and Edit
	/// call it, so their courses are built from the same placeholders.
	/// </summary>
	static void set_constract(Constract c) {
		c.parts = parts;
		c.windmill = windmill;
		c.switcher2 = switcher2;
		c.prefab_elevator = prefab_elevator;
		c.prefab_dbgline = dbgline;
		c.prefab_mesh_rail = mesh_rail;
		c.rail_material = rail_material;
		c.rail_material_red = rail_material_red;
		c.prefab_handleline = handleline;
		c.prefab_add_point = add_point;
		c.prefab_add_handle = add_handle;
		c.prefab_add_prevpoint = add_prevpoint;
	}

	static void build_main() {
		// The object is named Script because Show finds the Constract through that name, and Edit
		// keeps the same name.
		GameObject script = obj("Script", null, typeof(Game), typeof(Constract), typeof(AdMob));
		script.GetComponent<Game>().prefab_ball = prefab_ball;
		set_constract(script.GetComponent<Constract>());
		// Show reads Main Camera and Balls by name, so both the Main and Edit builders create
		// them.
		obj("Main Camera", null, typeof(Camera));
		obj("Dummy Camera", null, typeof(Camera));
		obj("Course");
		obj("Balls");
		obj("InputGestureManager", null, typeof(InputGestureManager));
		GameObject canvas = obj("Canvas", null, typeof(Canvas), typeof(CanvasScript));
		ui(canvas, "Text_FPS, Text_Speed, Text_Max");
		ui(canvas, "Button_view_change, Button_ball_change, Button_Menu", typeof(GameButtonController));
	}

	static void build_edit() {
		GameObject script = obj("Script", null, typeof(Edit), typeof(Constract));
		script.GetComponent<Edit>().prefab_ball = prefab_ball;
		script.GetComponent<Edit>().material_line = material_line;
		set_constract(script.GetComponent<Constract>());
		obj("Main Camera", null, typeof(Camera));
		obj("Dummy Camera", null, typeof(Camera));
		obj("Test Camera", null, typeof(Camera));
		obj("Capture Camera", null, typeof(Camera), typeof(Capture));
		obj("BG");
		obj("Course");
		obj("CourseEditing");
		obj("Balls");
		obj("InputGestureManager", null, typeof(InputGestureManager));
		GameObject canvas = obj("Canvas", null, typeof(Canvas), typeof(CanvasEdit));
		ui(canvas, "Slider, ToggleMarble");
		// Each grouped call adds a separate ToggleGroup on the canvas, and its first toggle starts
		// on, such as ToggleModeAdd or Toggle_Cam_1.
		ui(canvas, "ToggleModeAdd, ToggleModeEdit, ToggleModeCamera", null, true);
		ui(canvas, "Toggle_Cam_1, Toggle_Cam_2, Toggle_Cam_3, Toggle_Cam_4, Toggle_Cam_5", null, true);
		// The tag is set on each toggle of this call only, not on their children.
		ui(canvas, "Toggle_Cam_move_height, Toggle_Cam_move_forward, Toggle_Cam_move_rotate", null, true, "ugui_cammove_change");
		ui(canvas, "Button_cam_add, Button_cam_del");
		ui(canvas, "Button_Menu, Button_add_menu, Button_add_delete", typeof(ButtonControllerEdit));
		ui(canvas, "Button_view_xy, Button_view_xz, Button_view_yz, Button_view_side, Button_view_rotation, Button_view_reset", typeof(ButtonControllerEdit), false, "ugui_view_change");
	}

	// ダイアログ: クラス付きのキャンバスとPanel (と背景)
	static void dialog(string scene, Type cls, string panel, bool bg) {
		SceneManager.Register(scene, () => {
			ui(obj("Panel", obj("Canvas_" + scene, null, cls)), panel);
			if (bg) obj("menu_bg");
		});
	}

	/// <summary>
	/// A parent, when given, is set before any component is added, and the components are added in
	/// the order given.
	/// </summary>
	static GameObject obj(string name, GameObject parent = null, params Type[] components) {
		GameObject g = new GameObject(name);
		if (parent != null) g.transform.parent = parent.transform;
		foreach (Type t in components) g.AddComponent(t);
		return g;
	}

	// "A, B{C, D}, E{}" の名前からUIを作る (E{} は値の行)
	static void ui(GameObject parent, string spec, Type controller = null, bool grouped = false, string tag = null) {
		ToggleGroup group = grouped ? parent.AddComponent<ToggleGroup>() : null;
		int depth = 0, start = 0;
		List<string> items = new List<string>();
		// The loop runs one past the end so that the text after the last comma is added as an
		// item.
		for (int i = 0; i <= spec.Length; i++) {
			if (i == spec.Length || (spec[i] == ',' && depth == 0)) {
				items.Add(spec.Substring(start, i - start).Trim());
				start = i + 1;
			}
			else if (spec[i] == '{') depth++;
			else if (spec[i] == '}') depth--;
		}
		foreach (string item in items) {
			int brace = item.IndexOf('{');
			string name = brace < 0 ? item : item.Substring(0, brace);
			GameObject g = obj(name, parent);
			if (tag != null) g.tag = tag;
			// Button_ is tested first, and names with no known prefix, such as Bank or Radius, get
			// no component and serve only as parents.
			if (name.StartsWith("Button_")) {
				Button b = g.AddComponent<Button>();
				if (controller != null) {
					// The controller type must derive from BaseButtonController, or this cast
					// throws.
					BaseButtonController c = (BaseButtonController)g.AddComponent(controller);
					c.button = c;
					b.onClick.AddListener(c.OnClick);
				}
			}
			else if (name.StartsWith("Toggle")) {
				Toggle t = g.AddComponent<Toggle>();
				if (group != null) {
					t.group = group;
					// The first item of the list is set on and every other one is set off.
					t.isOn = item == items[0];
				}
			}
			else if (name.StartsWith("Text")) g.AddComponent<Text>();
			else if (name.StartsWith("Slider")) g.AddComponent<Slider>();
			else if (name.StartsWith("InputField")) g.AddComponent<InputField>();
			if (brace >= 0) {
				// Takes the text between the first { and the last character, which must be }:
				// "ToggleSlot1{Text}" has brace 11 and length 17, giving Substring(12, 4) =
				// "Text".
				string inner = item.Substring(brace + 1, item.Length - brace - 2);
				// Children are built with no controller, group or tag, so the buttons in a value
				// row get a Button without a controller.
				ui(g, inner == "" ? ROW : inner);
			}
		}
	}

	/// <summary>
	/// True once the game has called Application.Quit, and Program stops reading commands then.
	/// </summary>
	public static bool Done { get { return Application.quit_requested; } }

	// 1行のコマンドを実行し、1フレーム進める。show はその表示を返す
	public static string Run(string line) {
		// Words are split on single spaces, so arguments need exactly one space between them, and
		// rest keeps everything after the command word for type.
		string[] w = line.Trim().Split(' ');
		string rest = line.Trim().Substring(w[0].Length).Trim();
		string shown = null;
		switch (w[0]) {
		case "frames":
			// Runs N-1 frames here and one more at the end, so frames 5 gives 5 frames, while 0 or
			// 1 still gives one.
			for (int i = 1; i < int.Parse(w[1]); i++) Player.Frame();
			break;
		case "click":
			Button button = find<Button>(w[1]);
			if (button == null || !button.interactable) return "no active, interactable button " + w[1] + "\n";
			// call runs the listeners so that an exception in a script goes to Player.report and
			// the frame still runs.
			call(button.onClick.Invoke);
			break;
		case "toggle":
			Toggle toggle = find<Toggle>(w[1]);
			if (toggle == null) return "no active toggle " + w[1] + "\n";
			// Any word other than on switches the toggle off.
			call(() => toggle.isOn = w[2] == "on");
			break;
		case "slider":
			Slider slider = find<Slider>(w[1]);
			if (slider == null) return "no active slider " + w[1] + "\n";
			call(() => slider.value = number(w[2]));
			break;
		case "type":
			InputField field = find<InputField>(null);
			if (field == null) return "no open input field\n";
			// The text is set directly, not through call, so an exception here reaches Program and
			// prints as an error.
			field.text = rest;
			break;
		case "bg":
			GameObject bg = GameObject.Find("menu_bg");
			// bg is tested with Unity's Object truth test, which is false when Find returned null.
			EventTrigger trigger = bg ? bg.GetComponent<EventTrigger>() : null;
			if (trigger == null) return "no background to click\n";
			call(() => trigger.OnPointerClick(new BaseEventData()));
			break;
		case "tap":
			// tap presses and releases in two separate frames, then runs the final frame, three
			// frames in all.
			mouse(true, number(w[1]), number(w[2]));
			mouse(false, number(w[1]), number(w[2]));
			break;
		case "drag":
			// Holds the button over 11 points from start to end, one frame each: for drag 0 0 100
			// 50, i = 3 gives (30, 15); the release at the end point and the final frame make 13
			// frames.
			for (int i = 0; i <= 10; i++) {
				mouse(true, number(w[1]) + (number(w[3]) - number(w[1])) * i / 10, number(w[2]) + (number(w[4]) - number(w[2])) * i / 10);
			}
			mouse(false, number(w[3]), number(w[4]));
			break;
		case "key":
			// Any other key returns this message with no frame.
			if (w[1] != "escape") return "only the key escape (the back key)\n";
			Input.PressKey(KeyCode.Escape);
			break;
		case "show":
			shown = Show();
			break;
		default:
			// Unknown commands print the list and run no frame, and quit itself is handled by
			// Program.
			return "commands: frames N, click NAME, toggle NAME on|off, slider PATH VALUE, type TEXT, bg, tap X Y, drag X1 Y1 X2 Y2, key escape, show, quit\n";
		}
		Player.Frame();
		return shown;
	}

	/// <summary>
	/// Invariant culture keeps "0.5" readable whatever the system locale, and a bad number throws
	/// FormatException to Program.
	/// </summary>
	static float number(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

	/// <summary>
	/// Each mouse state gets its own frame so that InputGestureManager's Update sees the press,
	/// every move and the release separately.
	/// </summary>
	static void mouse(bool down, float x, float y) {
		Input.SetMouse(down, new Vector3(x, y, 0));
		Player.Frame();
	}

	static void call(Action action) {
		try {
			action();
		}
		catch (Exception e) {
			Player.report(e);
		}
	}

	// 新しいシーンから、パス(A/B)で終わる有効なオブジェクトのコンポーネント
	static T find<T>(string path) where T : Component {
		foreach (GameObject g in Player.Objects()) {
			T c = g.GetComponent<T>();
			if (c != null && g.activeInHierarchy && (path == null || path_of(g).EndsWith("/" + path))) return c;
		}
		return null;
	}

	/// <summary>
	/// Builds the path from the root down with a slash before each name, so a root object named
	/// Canvas gives /Canvas.
	/// </summary>
	static string path_of(GameObject g) {
		Transform p = g.transform.parent;
		return (p == null ? "" : path_of(p.gameObject)) + "/" + g.name;
	}

	static string point(Vector3 v, Camera cam) {
		string s = string.Format(CultureInfo.InvariantCulture, "({0:0.##}, {1:0.##}, {2:0.##})", v.x, v.y, v.z);
		Vector3 p = cam.WorldToScreenPoint(v);
		// Screen pixels are added only for points in front of the camera, giving text like (1,
		// 2.5, 10)@640,360.
		if (p.z > 0) s += string.Format(CultureInfo.InvariantCulture, "@{0:0},{1:0}", p.x, p.y);
		return s;
	}

	// プレイヤーに見えるもの
	public static string Show() {
		StringBuilder sb = new StringBuilder();
		sb.AppendLine("scenes: " + string.Join(", ", Player.SceneNames()));
		Camera cam = GameObject.Find("Main Camera").GetComponent<Camera>();
		Constract course = GameObject.Find("Script").GetComponent<Constract>();
		List<List<RailVertex>> rails = course.DrawEditingSphereList();
		for (int i = 0; i < rails.Count; i++) {
			sb.AppendLine("rail " + i + ": " + string.Join(" ", rails[i].Select(v => point(v.point, cam))));
		}
		foreach (string name in new[] { "BG", "Course", "CourseEditing" }) {
			GameObject parent = GameObject.Find(name);
			if (parent) sb.AppendLine(name + ": " + parent.transform.childCount + " objects");
		}
		GameObject editing = GameObject.Find("CourseEditing");
		if (editing) {
			foreach (Transform t in editing.transform) {
				if (t.name.StartsWith("add_")) sb.AppendLine("  " + t.name + " " + point(t.position, cam));
			}
		}
		foreach (Transform t in GameObject.Find("Balls").transform) {
			sb.AppendLine("marble " + point(t.position, cam));
		}
		Vector3 f = cam.transform.rotation * Vector3.forward;
		// Pitch is -asin of the forward vector's y, so looking down is positive, and the clamp
		// keeps rounding past ±1 from giving NaN; yaw is 0 toward +z and 90 toward +x, so forward
		// (0, -0.5, 0.866) gives pitch 30 and yaw 0.
		sb.AppendLine(string.Format(CultureInfo.InvariantCulture, "camera {0} pitch {1:0.#} yaw {2:0.#}",
			point(cam.transform.position, cam), -Math.Asin(Mathf.Clamp(f.y, -1, 1)) * Mathf.Rad2Deg, Math.Atan2(f.x, f.z) * Mathf.Rad2Deg));
		GoogleMobileAds.Api.BannerView banner = GoogleMobileAds.Api.BannerView.Shown;
		// Reads shown (npa) when the banner's request carried an npa extra.
		sb.AppendLine("banner: " + (banner == null ? "none" : banner.Request.Extras.ContainsKey("npa") ? "shown (npa)" : "shown"));
		foreach (GameObject g in Player.Objects().Where(o => o.activeInHierarchy)) {
			if (g.GetComponent<Button>() != null) sb.AppendLine("button " + g.name + (g.GetComponent<Button>().interactable ? "" : " (not interactable)"));
			if (g.GetComponent<Toggle>() != null) sb.AppendLine("toggle " + g.name + (g.GetComponent<Toggle>().isOn ? " on" : " off"));
			// Labels a text by its nearest ancestor whose name does not start with Text, so
			// /Canvas_EditParamCurve/Panel/Radius/Text_Value prints as Radius/Text_Value.
			if (g.GetComponent<Text>() != null) sb.AppendLine("text " + path_of(g).Split('/').Last(x => !x.StartsWith("Text")) + "/" + g.name + ": " + g.GetComponent<Text>().text);
			if (g.GetComponent<InputField>() != null) sb.AppendLine("input " + g.name + ": " + g.GetComponent<InputField>().text);
		}
		return sb.ToString();
	}
}
