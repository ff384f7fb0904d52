/*
 * Shows FPS, speed and max-speed texts on a Canvas through static fields, so DrawSpeed can be
 * called without an instance. Awake caches the texts. When the FPS setting in SaveData is off, all
 * three are nulled, so Update and DrawSpeed do nothing.
 */
using UnityEngine;
using UnityEngine.UI;

public class CanvasScript : MonoBehaviour {

	private static Canvas _canvas;
	private static Text _spd;
	private static Text _max;
	private static Text _fps;

	private int frameCount;
	private float prevTime;

	void Awake () {
		_canvas = GetComponent<Canvas>();
		dbgprint_init();
	}

	public void dbgprint_init() {
		_fps = search("Text_FPS").GetComponent<Text>();
		// Cleared before the setting is checked, so with it off the FPS text stays blank.
		_fps.text = string.Empty;
		_spd = search("Text_Speed").GetComponent<Text>();
		_max = search("Text_Max").GetComponent<Text>();

		frameCount = 0;
		prevTime = Time.realtimeSinceStartup;

		if (!SaveData.savedata_check_fps) {
			_spd = null;
			_max = null;
			_fps = null;
		}
	}

	void Update() {
		if (_fps != null) {
			int fps_fr = 1;
			frameCount++;
			// Averages frames over windows of at least one second of real time. For example, 61
			// frames in 1.017 s shows fps=59.98 and then restarts the count.
			float time = Time.realtimeSinceStartup - prevTime;
			if (time >= fps_fr) {
				_fps.text = "fps=" + Round(frameCount / time);
				frameCount = 0;
				prevTime = Time.realtimeSinceStartup;
			}
		}
	}

	private static GameObject search(string name) {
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

	/// <summary>
	/// A negative spdmax, which is the default, leaves the max text unchanged.
	/// </summary>
	public static void DrawSpeed(float spd, float spdmax = -1) {
		if (_spd != null) {
			_spd.text = string.Empty + Round(spd);
		}
		if (_max != null) {
			if (spdmax >= 0) {
				_max.text = string.Empty + Round(spdmax);
			}
		}
	}

	/// <summary>
	/// Rounds to two decimals: 3.14159 becomes RoundToInt(314.159)=314, then 3.14.
	/// </summary>
	private static float Round(float num) {
		return (Mathf.RoundToInt(num*100) / 100.0f);
	}
}
