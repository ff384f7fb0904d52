/*
 * Settings menu. Awake makes a click on "menu_bg" close it, ties the sound and FPS toggles
 * directly to SaveData, and disables the reward button when AdMob has no reward ready. Start
 * snapshots the ball count, sound and FPS from SaveData and shows them. Close compares SaveData
 * with that snapshot and restarts the Game on "Script" if anything changed. It then resets time
 * scale and volume and unloads the NavigationDrawer scene.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

public class CanvasMenu : MonoBehaviour
{
	static private GameObject _canvas;
	private GameObject _cnt;
	
	private Game script_game;
	
	private Toggle toggle_sound;
	private Toggle toggle_fps;

	/// <summary>
	/// Snapshot taken in Start; Close restarts the game when SaveData differs from any of these.
	/// </summary>
	private int prev_ball;
	private bool prev_sound;
	private bool prev_fps;

	void Awake() {
		GameObject BackGround = GameObject.Find("menu_bg");
		// Registers a PointerClick entry on a newly added EventTrigger, so clicking the background
		// calls Close().
		BackGround.AddComponent<EventTrigger>();
		EventTrigger et = BackGround.GetComponent<EventTrigger>();
		EventTrigger.Entry ed = new EventTrigger.Entry();
		ed.eventID = EventTriggerType.PointerClick;
		ed.callback.AddListener(BgClicked);
		et.triggers.Add(ed);

		_canvas = transform.Find("Panel").gameObject;
		_cnt = search("Text_BallCount");
		toggle_sound = search("Toggle_Sound").GetComponent<Toggle>();
		toggle_fps = search("Toggle_FPS").GetComponent<Toggle>();
		toggle_sound.onValueChanged.AddListener(delegate(bool b) {
			// Saved on every toggle change, so SaveData is already updated when Close compares it.
			SaveData.savedata_check_sound = toggle_sound.isOn;
		});
		toggle_fps.onValueChanged.AddListener(delegate(bool b) {
			SaveData.savedata_check_fps = toggle_fps.isOn;
		});

		if (!AdMob.RewardIsReady()) {
			Button _button_reward = search("Button_Reward").GetComponent<Button>();
			_button_reward.interactable = false;
		}
	}

	void Start() {
		prev_ball = SaveData.savedata_ball_count();
		DrawBallCount(prev_ball);

		prev_sound = SaveData.savedata_check_sound;
		toggle_sound.isOn = prev_sound;

		prev_fps = SaveData.savedata_check_fps;
		toggle_fps.isOn = prev_fps;
	}

	private void BgClicked(BaseEventData eventData)
	{
		Close();
	}

	/// <summary>
	/// Matches direct children of the panel by name only, without the path lookup other panels use.
	/// It returns null with a warning when nothing matches.
	/// </summary>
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

	public void DrawBallCount(int ball_count) {
		if (_cnt != null) {
			Text t = _cnt.GetComponent<Text>();
			t.text = "" + ball_count;
		}
	}

	/// <summary>
	/// Shows the value savedata_ball_set returns, not the raw sum. For example, stored 3 with
	/// offset -1 asks to set 2 and displays whatever comes back.
	/// </summary>
	public void BallCount_Change(int offset) {
		int ball_count = SaveData.savedata_ball_count();
		ball_count += offset;
		ball_count = SaveData.savedata_ball_set(ball_count);
		DrawBallCount(ball_count);
	}

	public void Close() {
		Close(false);
	}

	/// <summary>
	/// With restart true the game always restarts; otherwise it restarts only if ball count, sound
	/// or FPS changed since Start. Time scale and listener volume go back to 1 in both cases.
	/// </summary>
	public void Close(bool restart) {
		if (restart) {
			GameRestart();
		} else {
			if (prev_ball != SaveData.savedata_ball_count() ||
			    prev_sound != SaveData.savedata_check_sound ||
			    prev_fps != SaveData.savedata_check_fps) {
				GameRestart();
			}
		}
		Time.timeScale = 1f;
		AudioListener.volume = 1f;
		SceneManager.UnloadSceneAsync("NavigationDrawer");
	}

	public void GameRestart() {
		GameObject script_obj = GameObject.Find("Script");
		Game script_game = script_obj.GetComponent<Game>();
		script_game.Restart();
	}
}
