/*
 * Runs the play scene of a marble coaster. At start it restores the saved camera mode, builds the
 * default track through Constract, reloads the last opened course if there is one, spawns the
 * balls and places the camera. Each frame Update respawns fallen balls, moves the camera for the
 * current mode (a fixed course viewpoint rotated by dragging, a chase view behind the selected
 * ball, or a side view), handles the Android back key and refreshes the speed readout. The gesture
 * callbacks fill drag_delta and camera_offset, which Update reads; a short, still touch toggles
 * the UI instead. Slot and import loads run buildTemporary, ball_init and view_change(false) in
 * that order.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

public class Game : MonoBehaviour, InputGesture {
	/// <summary>
	/// Track builder that supplies the ball spawn points, the list of fixed camera viewpoints and
	/// the elevator reset.
	/// </summary>
	private Constract rail_const;
	public GameObject prefab_ball;

    private GameObject MainCam;
    /// <summary>
    /// view_change steps through these modes in the order far, side, chase, then back to far.
    /// </summary>
    private enum enumCamType {
        CT_FAR,
        CT_CHASE,
        CT_SIDE,

        CT_MAX,
    }
    /// <summary>
    /// Persisted together with camera_index through SaveData.cam_save, and restored in Start.
    /// </summary>
    private enumCamType cam_type = enumCamType.CT_FAR;
    private bool ui_visible = true;
    /// <summary>
    /// Balls spawned by ball_init; ball_current_index picks the one that the chase and side cameras
    /// and the speed readout follow.
    /// </summary>
    private GameObject[] ballobj;
	private Vector3 ball_elevator_pos;
	private Vector3 ball_init_pos;
	private int ball_current_index;
	/// <summary>
	/// Peak speed for the readout; it resets once the current speed drops below half of it.
	/// </summary>
	private float max_speed;
    /// <summary>
    /// Counts up to one second before fall checks run, and goes back to zero after each respawn.
    /// </summary>
    private float fall_check_time = 0.0f;
    private GameObject ball;
    private Rigidbody cam_chase_rb;
    private List<RailCamera> camera_param;
    private int camera_index;
    /// <summary>
    /// Committed drag rotation in degrees, added to the current viewpoint's rotation and clamped to
    /// ±90 on x and y.
    /// </summary>
    private Vector3 camera_offset = Vector3.zero;
    private Vector3 drag_start;
    /// <summary>
    /// Receives a copy of the main camera's settings at each gesture down.
    /// </summary>
    private Camera drag_cam;
    private bool drag_flag = false;
    private Vector3 tap_pos;
    private float tap_time;
    /// <summary>
    /// Screen movement since the press, in ScreenToWorld units; Update applies it live and
    /// OnGestureUp folds it into camera_offset.
    /// </summary>
    private Vector3 drag_delta;

    void Start () {
		// The scene must contain "Dummy Camera"; it is disabled so it never renders.
		this.drag_cam = GameObject.Find("Dummy Camera").GetComponent<Camera>();
		drag_cam.enabled = false;

		// カメラ状態restore
		int cam_type = 0;
		// Mode and viewpoint index as last written by view_change; the int is cast straight to the
		// enum.
		SaveData.cam_load(ref cam_type, ref camera_index);
		this.cam_type = (enumCamType)cam_type;

        // カメラ取得
        this.MainCam = GameObject.Find("Main Camera");

		// レール初期化
		this.rail_const = GetComponent<Constract>();
		// The default track is built first, so a course exists even when no saved course loads.
		this.rail_const.build("map4");

		// 最後に開いたコースをロードしておく
		int slot = SaveData.savedata_current_course;
		// -1 marks the default course, as stored by course_load_initial.
		if (slot >= 0) {
			// The export slot is reread from its stored data through import_callback, without
			// running the Android import again.
			if (slot == CanvasDialogSave.EXPORT_SLOT) {
				import_callback(string.Empty);
			}
			else {
				// A successful load already calls ball_init and view_change inside; the calls
				// below cover the default course and a load that returns null.
				course_load_slot(slot);
			}
		}
		ball_init();
		view_change(false);
	}

	private void Update() {
        // 落下チェック
        ball_fall_check();

        // カメラ操作
        if (this.cam_type == enumCamType.CT_FAR && drag_flag) {
            // Vertical drag turns into pitch and horizontal drag into yaw on top of the committed
            // offset. For example, offset (10,0,0) with drag (3,5) gives (5,3,0). Nothing is
            // stored until OnGestureUp.
            Vector3 v = camera_offset;
            v.x -= drag_delta.y;
            v.y += drag_delta.x;

            limit_cam(ref v);

            // Rotation is rebuilt from the viewpoint's base each frame, so the offsets do not
            // compound.
            Vector3 rot = camera_param[camera_index].rot;
            rot += v;

            MainCam.transform.rotation = Quaternion.Euler(rot.x, rot.y, rot.z);
        }

        // 追走カメラ
        if (this.cam_type == enumCamType.CT_CHASE) {
            chase();
        }

        // 横カメラ
        if (this.cam_type == enumCamType.CT_SIDE) {
            chase_side();
        }

        // 戻るボタン押下チェック(Androidのみ)
        if (Application.platform == RuntimePlatform.Android) {
			if (Input.GetKeyDown(KeyCode.Escape)) {
				// Time.timeScale is 0 while the menu pauses the game, so the back key closes
				// Canvas_Menu; otherwise it goes to the home screen. The return skips put_speed
				// for that frame.
				if (Time.timeScale == 0) {
					// ポーズ中の場合はポーズ解除
					GameObject obj = GameObject.Find("Canvas_Menu");
					if (obj == null) return;
					CanvasMenu ui = obj.GetComponent<CanvasMenu>();
					ui.Close();
				} else {
					home();
				}
				return;
			}
		}

		// 速度表示
		put_speed();
	}

    /// <summary>
    /// Starts the Android home-screen intent from the current activity, which puts the game in the
    /// background; Update calls it only on Android.
    /// </summary>
    private void home() {
		AndroidJavaClass cls_UnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject obj_Activity = cls_UnityPlayer.GetStatic<AndroidJavaObject>("currentActivity");

		// Intentの生成
		AndroidJavaObject intent = new AndroidJavaObject(
			"android.content.Intent",
			"android.intent.action.MAIN");

		intent.Call<AndroidJavaObject>("addCategory", "android.intent.category.HOME");
		intent.Call<AndroidJavaObject>("setFlags", 0x10000000);

		// 起動
		obj_Activity.Call("startActivity", intent);

		// 開放
		intent.Dispose();
		obj_Activity.Dispose();
		cls_UnityPlayer.Dispose();
	}

	/// <summary>
	/// Requires a "Canvas" object with CanvasScript; clears its debug output and then respawns all
	/// balls.
	/// </summary>
	public void Restart() {
		GameObject obj = GameObject.Find("Canvas");
		CanvasScript ui = obj.GetComponent<CanvasScript>();
		ui.dbgprint_init();
		ball_init();
	}

    /// <summary>
    /// Places the camera 2 units behind the ball along its horizontal velocity and 1 unit above it,
    /// looking down along that direction. Velocity (3,1,4) flattens to (0.6,0,0.8), scales to
    /// (1.2,0,1.6) and becomes (1.2,-1,1.6), so the camera sits at ball + (-1.2,1,-1.6). With no
    /// horizontal motion the +x direction is used.
    /// </summary>
    private void chase() {
        Vector3 vec = cam_chase_rb.velocity;
        if (vec.x == 0.0f && vec.z == 0.0f) {
            vec = new Vector3(1.0f, 0.0f, 0.0f);
        }
        vec.y = 0;
        vec = vec.normalized;
        vec *= 2.0f;
        vec.y = -1.0f;
        Quaternion q = Quaternion.LookRotation(vec);
        MainCam.transform.SetPositionAndRotation(this.ball.transform.position - vec, q);
    }

    /// <summary>
    /// Same geometry as chase but with a fixed +z direction: the camera sits at ball + (0,1,-2)
    /// looking along (0,-1,2).
    /// </summary>
    private void chase_side() {
        Vector3 v = new Vector3(0.0f, 0.0f, 1.0f);
        v = v.normalized * 2.0f;
        v.y = -1.0f;
        Quaternion q = Quaternion.LookRotation(v);
        MainCam.transform.SetPositionAndRotation(this.ball.transform.position - v, q);
    }

    /// <summary>
    /// The readout is hidden in the far view. max stays -1 unless the peak changed this frame. Peak
    /// 10 at speed 4: 5 &gt; 4 resets the peak to 0, then 0 &lt; 4 raises it to 4, and 4 is drawn.
    /// </summary>
    private void put_speed() {
		if (cam_type == enumCamType.CT_FAR) return;
		float max = -1.0f;
		float speed = cam_chase_rb.velocity.magnitude;
		if (max_speed / 2.0f > speed) {
			max_speed = 0.0f;
			max = max_speed;
		}
		if (max_speed < speed) {
			max_speed = speed;
			max = max_speed;
		}
		CanvasScript.DrawSpeed(speed, max);
	}

	void onTap() {
        // A tap while paused closes the menu and does not toggle the UI.
        if (Time.timeScale == 0) {
            // ポーズ中の場合はポーズ解除
            GameObject obj = GameObject.Find("Canvas_Menu");
            if (obj == null) return;
            CanvasMenu ui = obj.GetComponent<CanvasMenu>();
            ui.Close();
            return;
        }

        ui_visible = !ui_visible;

        // Hiding turns off all five widgets, but showing restores only the view and menu buttons.
        // view_change then re-enables the ball and speed widgets, and only outside the far view.
        if (ui_visible == false) {
            CanvasScript.SetActive("Button_view_change", ui_visible);
            CanvasScript.SetActive("Button_ball_change", ui_visible);
            CanvasScript.SetActive("Text_Speed", ui_visible);
            CanvasScript.SetActive("Text_Max", ui_visible);
            CanvasScript.SetActive("Button_Menu", ui_visible);
        }
        else {
            CanvasScript.SetActive("Button_view_change", ui_visible);
            CanvasScript.SetActive("Button_Menu", ui_visible);
            view_change(false);
        }
    }

	void ball_init() {
		// Spawn points and viewpoints are reread, since the track may have just been rebuilt.
		ball_elevator_pos = rail_const.elevator_ball_point();
		ball_init_pos = rail_const.ball_restart_point();
		camera_param = rail_const.get_camera_list();

		// Ballを全てクリア
		GameObject parent = GameObject.Find("Balls");
		foreach (Transform child in parent.transform) {
			GameObject.Destroy(child.gameObject);
		}
		// Destroy takes effect at the end of the frame, so detaching empties "Balls" right away.
		parent.transform.DetachChildren();

		// ボールリフト再出力
		rail_const.elevator_reset();

		// A zero elevator point means the course has no elevator, so one ball starts at the
		// restart point.
		if (ball_elevator_pos == Vector3.zero) {
			// コースにボールが含まれていない場合
			ballobj = new GameObject[1];
			ballobj[0] = GameObject.Instantiate(prefab_ball, ball_init_pos, Quaternion.identity, parent.transform);
			Rigidbody rb = ballobj[0].GetComponent<Rigidbody>();
			rb.useGravity = true;
		} else {
			// 所持数の下からボールを出す
			int ball_num = SaveData.savedata_ball_count();
			// The count comes from save data. Balls stack downward one ELEVATOR_WIDTH apart from
			// ELEVATOR_WIDTH*18 + 0.125, so with 0.5 they sit at 9.125, 8.625, and so on.
			ballobj = new GameObject[ball_num];
			Vector3 pos = ball_elevator_pos;
			pos.y = elevator.ELEVATOR_WIDTH * 18 + 0.125f;
			for (int i = 0; i < ballobj.Length; i++) {
				// ボール生成
				ballobj[i] = GameObject.Instantiate(prefab_ball, pos, Quaternion.identity, parent.transform);
				Rigidbody rb = ballobj[i].GetComponent<Rigidbody>();
				rb.useGravity = true;
				pos.y -= elevator.ELEVATOR_WIDTH;
			}
		}

        // 効果音スイッチ
        if (!SaveData.savedata_check_sound) {
            // When sound is switched off, the AudioSource on each ball is disabled.
            for (int i = 0; i < ballobj.Length; i++) {
                AudioSource audio = ballobj[i].GetComponent<AudioSource>();
                audio.enabled = false;
            }
        }

		// ボール初期値
		ball_current_index = 0;
		// ballobj must hold at least one ball here.
		this.ball = ballobj[ball_current_index];
		cam_chase_rb = ball.GetComponent<Rigidbody>();
	}

	/// <summary>
	/// Respawns one ball with zero velocity. Without an elevator it goes to the restart point; with
	/// one it goes to the top stack slot raised by the elevator's current offset.
	/// </summary>
	void ball_reborn(GameObject obj) {
		obj.GetComponent<Rigidbody>().velocity = Vector3.zero;
		ball_elevator_pos = rail_const.elevator_ball_point();
		ball_init_pos = rail_const.ball_restart_point();
		camera_param = rail_const.get_camera_list();

		if (ball_elevator_pos == Vector3.zero) {
			obj.transform.SetPositionAndRotation(ball_init_pos, Quaternion.identity);
		} else {
			//ボールリフトを有効にする
			float offset = rail_const.elevator_offset_get();
			int ball_num = SaveData.savedata_ball_count();
			Vector3 pos = ball_elevator_pos;
			pos.y = elevator.ELEVATOR_WIDTH * 18 + 0.125f + offset;
			obj.transform.position = pos;
		}
	}

	void ball_fall_check() {
		if (ballobj == null) return;
		// Nothing is checked during the first second after start or after the last respawn.
		if (fall_check_time < 1.0f) {
			fall_check_time += Time.deltaTime;
			return;
		}
		for (int i = 0; i < ballobj.Length; i++) {
			// Any ball below y = 0 counts as fallen; the timer reset delays the next check by
			// another second.
			if (ballobj[i].transform.position.y < 0.0f) {
				ball_reborn(ballobj[i]);
				fall_check_time = 0.0f;
			}
		}
	}

	public void ball_change() {
		// Cycles with wrap-around: with 3 balls, index 2 goes back to 0.
		ball_current_index = (ball_current_index + 1) % ballobj.Length;
		this.ball = ballobj[ball_current_index];
		cam_chase_rb = ball.GetComponent<Rigidbody>();
	}

	public void view_change(bool needIncrement = true) {
        if (needIncrement) {
            // The far view walks the viewpoints 0..n-1 first; stepping past the last sets the
            // index to 0 and switches to the side view.
            if (cam_type == enumCamType.CT_FAR) {
                camera_index += 1;
                if (camera_index >= camera_param.Count) {
                    camera_index = 0;
                    cam_type = enumCamType.CT_SIDE;
                }
                camera_offset = Vector3.zero;
            }
            else if (cam_type == enumCamType.CT_SIDE) {
                cam_type = enumCamType.CT_CHASE;
            }
            else {
                cam_type = enumCamType.CT_FAR;
                camera_offset = Vector3.zero;
            }
        }

        if (cam_type == enumCamType.CT_FAR) {
            // The modulo keeps a saved index valid on a course with fewer viewpoints; camera_param
            // must not be empty.
            camera_index = camera_index % camera_param.Count;
            MainCam.transform.position = camera_param[camera_index].point;
            MainCam.transform.rotation = Quaternion.Euler(camera_param[camera_index].rot + camera_offset);
            CanvasScript.DrawSpeed(-1, -1);
        }

        // The ball change and speed widgets are shown only in the chase and side views.
        bool tmp_visible = (cam_type != enumCamType.CT_FAR);
        CanvasScript.SetActive("Button_ball_change", tmp_visible);
        CanvasScript.SetActive("Text_Speed", tmp_visible);
        CanvasScript.SetActive("Text_Max", tmp_visible);

        // Saved on every call, so Start restores the mode and viewpoint.
        SaveData.cam_save((int)cam_type, camera_index);
    }

    /**
	 * Gesture registration and removal
	 */
	void OnEnable() {
        // Registers this object for gesture callbacks while it is enabled.
        InputGestureManager.Instance.RegisterGesture(this);
    }
    void OnDisable() {
        // Skips unregistering when the manager no longer exists.
        if (!InputGestureManager.Instance) return;
        InputGestureManager.Instance.UnregisterGesture(this);
    }

    public int Order { get { return 9999; } }

    public bool IsGestureProcess(GestureInfo info) {
        // Accepts every gesture.
        return true;
    }

    public void OnGestureDown(GestureInfo info) {
        // The start position and time are kept for the tap test in OnGestureUp.
        tap_pos = info.ScreenPosition;
        tap_time = Time.timeSinceLevelLoad;

		// タップを確認する処理
		drag_flag = true;
		drag_cam.CopyFrom(MainCam.GetComponent<Camera>());
		// Start point in ScreenToWorld units, so drag_delta is measured in the same scale.
		drag_start = ScreenToWorld(info.ScreenPosition);
        drag_delta = Vector3.zero;
    }

	public void OnGestureUp(GestureInfo info) {
        if (!drag_flag)
            return;

        drag_flag = false;
        var td = Time.timeSinceLevelLoad - tap_time;
        // A tap is a release within 0.5 s and less than 16 pixels from the press; it toggles the
        // UI and discards the drag.
        if (td < 0.5f) {
            var pd = Vector3.Distance(info.ScreenPosition, tap_pos);
            if (pd < 16f) {
                onTap();
                return;
            }
        }

        // Otherwise the drag is committed to the offset and clamped; this happens in every camera
        // mode.
        camera_offset.x -= drag_delta.y;
        camera_offset.y += drag_delta.x;
        limit_cam(ref camera_offset);

        drag_delta = Vector3.zero;
    }

	public void OnGestureDrag(GestureInfo info) {
		if (!drag_flag) return;

        // While paused drag_delta stays frozen, so the camera does not move.
        if (Time.timeScale == 0) {
            // ポーズ中の場合はロックする
            return;
        }

        // ドラッグで移動
        Vector3 pos = ScreenToWorld(info.ScreenPosition);
		drag_delta = pos - drag_start;
    }

    public void OnGestureFlick(GestureInfo info) {
    }

	/// <summary>
	/// Scales pixels so the screen height equals 100 units. On a 1080-pixel screen, a 540-pixel
	/// drag becomes 50, which Update applies as 50 degrees.
	/// </summary>
	private Vector3 ScreenToWorld(Vector3 delta) {
		float height = Screen.height;
		delta /= (height);          // SceenのHeight=1になるように正規化
		delta *= 100;   // 微調整
		return delta;
	}

	private float getdist(Vector3 v1, Vector3 v2) {
		return Vector3.Distance(v1, v2);
	}

	/// <summary>
	/// Clamps pitch and yaw to [-90, 90]; z is left as is.
	/// </summary>
	private void limit_cam(ref Vector3 vec) {
		if (vec.x > 90) vec.x = 90;
		if (vec.x < -90) vec.x = -90;
		if (vec.y > 90) vec.y = 90;
		if (vec.y < -90) vec.y = -90;
	}

    private string dig_mesg_loadfrom = "Load from";
	public void course_load() {
		// Pauses time and mutes audio while the dialog is open; course_load_slot restores both on
		// every outcome, including cancel.
		Time.timeScale = 0;
		AudioListener.volume = 0;
        CanvasDialogSave.DialogParam(dig_mesg_loadfrom, false, course_load_slot, true);
    }

    private void course_load_slot(int slot) {
        Time.timeScale = 1;
        AudioListener.volume = 1;

        // A negative slot means the dialog was cancelled.
        if (slot < 0) {
            return;
        }
	
		// The export slot starts the Android import, and the load then happens in import_callback.
		if (slot == CanvasDialogSave.EXPORT_SLOT) {
			import_exec();
			return;
		}

        CourceData data = CourceData.load(slot);
        // If the data is missing, the current track stays as it is.
        if (data == null) return;
        List<RailCommand> commands = data.getCommanList();
        List<List<RailVertex>> vertices = data.getVertexList();
		List<RailCamera> cameras = data.rail_cam_list;

		rail_const.buildTemporary(commands, vertices, cameras);
		ball_init();
		view_change(false);

		// Stored only after a successful build, so Start reloads this slot next time.
		SaveData.savedata_current_course = slot;
	}

	/// <summary>
	/// Hands the persistent data path, the receiving object "Script", the callback name
	/// "import_callback" and the export slot to the plugin's course_import.
	/// </summary>
	private void import_exec() {
		string dir = Application.persistentDataPath + "/";
		AndroidJavaClass cls_UnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject obj_Activity = cls_UnityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
		AndroidJavaClass cls_Consent = new AndroidJavaClass("jp.gr.java_conf.altador.mor_android_plugin.Consent");
		cls_Consent.CallStatic("course_import", obj_Activity, "Script", "import_callback", dir, CanvasDialogSave.EXPORT_SLOT);
		cls_Consent.Dispose();
		obj_Activity.Dispose();
		cls_UnityPlayer.Dispose();
	}

	/// <summary>
	/// param is not read; this loads whatever the export slot holds, the same way course_load_slot
	/// loads a slot.
	/// </summary>
	private void import_callback(string param) {
		int slot = CanvasDialogSave.EXPORT_SLOT;
        CourceData data = CourceData.load(slot);
        if (data == null) return;
        List<RailCommand> commands = data.getCommanList();
        List<List<RailVertex>> vertices = data.getVertexList();
		List<RailCamera> cameras = data.rail_cam_list;

		rail_const.buildTemporary(commands, vertices, cameras);
		ball_init();
		view_change(false);

		SaveData.savedata_current_course = slot;
	}

	/// <summary>
	/// Rebuilds the default "map4" track and stores -1, so Start loads no saved course next time.
	/// </summary>
	public void course_load_initial() {
		rail_const.build("map4");
		ball_init();
		view_change(false);

		SaveData.savedata_current_course = -1;
	}
}
