/*
 * Runs the course editor: the track is held as rail commands, one vertex list per section and a
 * list of saved camera poses. After each committed change, the Constract component rebuilds a
 * temporary course from them. A press either grabs a grip of the vertex being added or edited, or
 * else moves the view; in edit mode a short press is a tap that selects a vertex or elevator. Each
 * add or edit opens an additive parameter scene and previews, then commits in a decide method or
 * reverts in cancel. Courses go to numbered slots with a screenshot or through an Android plugin,
 * and test balls can be dropped on the track.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Implements InputGesture so the gesture manager forwards presses, drags and releases here.
/// Registration follows OnEnable and OnDisable.
/// </summary>
public class Edit : MonoBehaviour, InputGesture
{

    // Prefab型の変数を宣言
    public GameObject prefab_ball;

    //既存マテリアルを設定します。
    public Material material_line;


    //カメラの方向ブロック
    public static int rail_cam_max = 5;
    /// <summary>
    /// Toggle names indexed by saved camera number. _editmode_init_camera walks indices up to
    /// rail_cam_max, so this array and that limit both describe five cameras.
    /// </summary>
    public static string[] rail_cam_button_name = new string[]{
        "Toggle_Cam_1", "Toggle_Cam_2", "Toggle_Cam_3", "Toggle_Cam_4", "Toggle_Cam_5"
    };



    /// <summary>
    /// Editing box in world units that dragged points and elevators are clamped into: x from -20 to
    /// 20, y from 0 to 20, z from -10 to 10.
    /// </summary>
    const float editlimit_x_max = 20f;
    const float editlimit_x_min = -20f;
    const float editlimit_y_max = 20f;
    const float editlimit_y_min = 0f;
    const float editlimit_z_max = 10f;
    const float editlimit_z_min = -10f;
    /// <summary>
    /// Clamps each axis separately, then rounds with RailVertex.roundVector on the clamped value.
    /// Example: (25, -3, 4) becomes (20, 0, 4) before rounding.
    /// </summary>
    void editlimit(ref Vector3 pos)
    {
        if (pos.x > editlimit_x_max)
        {
            pos.x = editlimit_x_max;
        }
        if (pos.x < editlimit_x_min)
        {
            pos.x = editlimit_x_min;
        }

        if (pos.y > editlimit_y_max)
        {
            pos.y = editlimit_y_max;
        }
        if (pos.y < editlimit_y_min)
        {
            pos.y = editlimit_y_min;
        }

        if (pos.z > editlimit_z_max)
        {
            pos.z = editlimit_z_max;
        }
        if (pos.z < editlimit_z_min)
        {
            pos.z = editlimit_z_min;
        }

        RailVertex.roundVector(ref pos);
    }

    // Start is called before the first frame update
    void Start()
    {
        // Dummy Camera and Test Camera are disabled so they never render. Dummy Camera serves as a
        // frozen copy of the main camera for ScreenToWorld during a drag, and _screen_distance
        // uses Test Camera to measure pick radii.
        drag_cam = GameObject.Find("Dummy Camera").GetComponent<Camera>();
        drag_cam.enabled = false;
        test_cam = GameObject.Find("Test Camera").GetComponent<Camera>();
        test_cam.enabled = false;

        MainCam = GameObject.Find("Main Camera");
        main_cam = MainCam.GetComponent<Camera>();

        // Objects on the EDIT layer are the editing aids; whiteline and _save put objects on this
        // layer.
        LayerEditObject = LayerMask.NameToLayer("EDIT");

        // Two white guide lines are drawn under BG: one along x from -20 to 20 and one along z
        // from -10 to 10, matching the x and z edit limits.
        Transform bg = GameObject.Find("BG").transform;
        Vector3[] vec = new Vector3[2];
        vec[0] = new Vector3(-20, 0, 0);
        vec[1] = new Vector3(20, 0, 0);
        whiteline(bg, vec);
        vec[0] = new Vector3(0, 0, -10);
        vec[1] = new Vector3(0, 0, 10);
        whiteline(bg, vec);

        // Must be fetched before edit_init, because edit_rend and the mode setup call into it.
        rail_const = GetComponent<Constract>();

        //Edit挿入
        edit_init();

        //前の設定
        int course_current = SaveData.savedata_current_course;
        // A stored course index below 0 means there is nothing to reopen. The export slot is read
        // straight from its file through import_callback, without the plugin import that
        // course_load_slot would start for that slot.
        if (course_current >= 0) {
            if (course_current == CanvasDialogSave.EXPORT_SLOT)
            {
                import_callback(string.Empty);
            }
            else
            {
                course_load_slot(course_current);
            }
        }
    }

    /// <summary>
    /// Builds a thin white LineRenderer through the given points as a child of parent. The EDIT
    /// layer keeps it out of the main camera's view.
    /// </summary>
    void whiteline(Transform parent, Vector3[] list)
    {
        //空のオブジェクトを生成
        GameObject obj = new GameObject("Line");
        //オブジェクトに親子付け
        obj.transform.parent = parent;
        //レイヤーをエディットにしておく（メインのカメラには映らない
        obj.layer = LayerEditObject;
        //LineRendererをアタッチして
        LineRenderer l = obj.AddComponent<LineRenderer>();
        //点の数を指定
        l.positionCount = list.Length;
        //始点の太さ指定
        l.startWidth = 0.05f;
        //終点の太さ指定
        l.endWidth = 0.05f;
        //既存マテリアル設定
        l.material = material_line;   
        //始点の色
        l.startColor = Color.white;
        //終点の色
        l.endColor = Color.white;

        //Vectorの配列をセットしてライン表示
        l.SetPositions(list);
    }


    // Update is called once per frame
    void Update()
    {
        //ボールの落下確認
        ball_fall_check();

        //バックキー
        if (Application.platform == RuntimePlatform.Android && Input.GetKeyDown(KeyCode.Escape)) {
            // On Android the back key calls home, which shows the home screen instead of leaving
            // the editor scene.
            home();
        }

    }

    /// <summary>
    /// Reached only from OnGestureUp when a release counts as a tap.
    /// </summary>
    void onTap(Vector3 scrn_pos)
    {
        edit_onTap(scrn_pos);
    }

    /// <summary>
    /// Resets to a new course: no sections, one default camera selected, no slot (-1) and no
    /// unsaved changes. A single elevator command is then added as the course start.
    /// </summary>
    private void edit_init()
    {
        edit_cam_dir_type = enumCamDir.CD_XY;
        cam_move_type = enumCamMoveType.CMT_FORWARD;

        rail_command = new List<RailCommand>();
        rail_vertex_list = new List<List<RailVertex>>();
        rail_cam = new List<RailCamera>();
        rail_cam.Add(new RailCamera());
        rail_cam_current = 0;
        current_save_slot = -1;
        course_edit_flag = false;

        //リフト
        rail_command.Add(RailCommand.CreateElevator(new Vector3(5, 0, -3), 180, 0.05f));

        // edit_rend must run before the mode is chosen, because it sets last_vertex, which decides
        // between add and edit mode.
        edit_rend();

        // With no end to extend, add mode is impossible, so edit mode is shown. Otherwise add mode
        // starts with the camera aimed at the course end.
        if (last_vertex == null)
        {
            editmode_change(enumEditMode.EM_EDIT);
            editmode_button(enumEditMode.EM_EDIT);
        }
        else
        {
            editmode_change(enumEditMode.EM_ADD);
            editmode_button(enumEditMode.EM_ADD);
            edit_cam_set_target(last_vertex);
            edit_cam_set();
        }

    }
    /// <summary>
    /// Rebuilds the temporary course from the three lists. buildTemporary returns the vertex that
    /// new track attaches to, or null. The arrow marks that end.
    /// </summary>
    private void edit_rend()
    {
        // Editing用Sphereを描画
        last_vertex = rail_const.buildTemporary(rail_command, rail_vertex_list, rail_cam);

        int current = rail_const.tempCurrentListIndex();
        // Pads rail_vertex_list so the current section index is valid, because the decide methods
        // index it directly. Example: with one list and a current index of 2, two empty lists are
        // added.
        while (rail_vertex_list.Count <= current)
        {
            rail_vertex_list.Add(new List<RailVertex>());
        }

        rail_const.DrawArrow(last_vertex);

        // Re-creates the test balls on the rebuilt course when the ball test is on.
        ball_test(ball_test_enable);
    }

    private void edit_now()
    {
    }


    /// <summary>
    /// Pressing the view that is already shown flips the reverse flag, and choosing another view
    /// clears it. Example: from XY, pressing XY sets reverse, pressing XY again clears it, and
    /// pressing YZ leaves it cleared.
    /// </summary>
    public void view_change(enumCamDir camtype)
    {
        edit_cam_reverse_flag = ((edit_cam_dir_type == camtype) && !edit_cam_reverse_flag);

        //コースのパネル押したら切り替え
        edit_cam_dir_type = camtype;
        edit_cam_set();
    }

    /// <summary>
    /// Zoom is kept as an offset subtracted from edit_cam_distance (10). In rotation view the
    /// camera keeps its direction from the target and only its distance changes. In axis views it
    /// is placed back along edit_cam_dir_vec. Example: offset 3 puts the camera 7 units from the
    /// target.
    /// </summary>
    public void view_zoom(float offset)
    {
        edit_cam_offset = offset;
        if (edit_cam_dir_type == enumCamDir.CD_ROTATION)
        {
            float dist = edit_cam_distance - edit_cam_offset;
            Vector3 v = MainCam.transform.position - edit_cam_target.point;
            MainCam.transform.position = edit_cam_target.point + v.normalized * dist;
        }
        else
        {
            Vector3 pos = edit_cam_target.point - edit_cam_dir_vec * ( edit_cam_distance - edit_cam_offset );
            MainCam.transform.position = pos;
        }
    }


    /// <summary>
    /// Returns to the unreversed XY view with zero zoom, aimed at the course end. With no end, it
    /// aims at (0, 5, 0). edit_cam_set places the camera last, on the new target.
    /// </summary>
    public void view_reset()
    {
        edit_cam_reverse_flag = false;
        edit_cam_dir_type = enumCamDir.CD_XY;
        view_zoom(0);
        if (last_vertex != null)
        {
            edit_cam_set_target(last_vertex);
        }
        else
        {
            edit_cam_target.point = new Vector3(0, 5, 0);
        }
        edit_cam_set();
    }


    /// <summary>
    /// Add mode is refused when there is no course end; the mode buttons are then switched to edit,
    /// so the UI matches the mode actually used.
    /// </summary>
    public void editmode_click(enumEditMode mode)
    {
        if( mode == enumEditMode.EM_ADD && last_vertex==null )
        {
            //追加不可
            mode = enumEditMode.EM_EDIT;
            editmode_button(mode);
        }
        editmode_change(mode);
    }

    /// <summary>
    /// Each branch clears the previous editing visuals before drawing its own. Add mode draws the
    /// end arrow. Edit mode returns to selection and draws the selectable spheres and elevators.
    /// Camera mode rebuilds the camera buttons.
    /// </summary>
    private void editmode_change(enumEditMode mode)
    {
        edit_mode = mode;

        if (edit_mode == enumEditMode.EM_ADD)
        {
            editcam_uninit();
            rail_const.EditClear();
            rail_const.DrawArrow(last_vertex);
            _editmode_init_add(true);
            _editmode_init_edit(false);
            _editmode_init_camera(false);
        }

        if (edit_mode == enumEditMode.EM_EDIT)
        {
            editcam_uninit();
            edit_sub_mode = enumEditSubMode.ESM_SELECT;
            rail_const.EditClear();
            rail_const.DrawEditingSphere();
            rail_const.DrawEditingSphereElevator();
            _editmode_init_add(false);
            _editmode_init_edit(true);
            _editmode_init_camera(false);
        }

        if (edit_mode == enumEditMode.EM_CAMERA)
        {
            rail_const.EditClear();
            _editmode_init_add(false);
            _editmode_init_edit(false);
            _editmode_init_camera(true);
            editcam_init();
        }
    }

    private void editmode_button(enumEditMode mode)
    {
        GameObject canvas = GameObject.Find("Canvas");
        CanvasEdit canvas_edit = canvas.GetComponent<CanvasEdit>();
        canvas_edit.editmode_set(mode);
    }

    /// <summary>
    /// Shows or hides the add menu and delete buttons of add mode.
    /// </summary>
    private void _editmode_init_add(bool flag)
    {
        CanvasEdit.SetActive("Button_add_menu", flag);

        //削除の追加
        CanvasEdit.SetActive("Button_add_delete", flag);
    }

    private void _editmode_init_edit(bool flag)
    {
    }

    /// <summary>
    /// In camera mode, one toggle is shown per saved camera and the rest are hidden. The main
    /// camera is then moved to the current saved camera. Leaving camera mode hides every camera
    /// control.
    /// </summary>
    private void _editmode_init_camera(bool flag)
    {
        //カメラ初期化
        if (flag)
        {
            //+ Buttuon
            for (int i=0; i<rail_cam.Count; i++)
            {
                CanvasEdit.SetActive(rail_cam_button_name[i], true);
            }
            for (int i=rail_cam.Count; i<rail_cam_max; i++)
            {
                CanvasEdit.SetActive(rail_cam_button_name[i], false);
            }
            //追加ボタン
            if (rail_cam.Count < rail_cam_max)
            {
                // While fewer than five cameras exist, the add button moves to the row of the
                // first unused toggle, so it appears directly under the last camera.
                GameObject button = CanvasEdit.SetActive(rail_cam_button_name[rail_cam.Count], false);
                float y = button.transform.position.y;
                button = CanvasEdit.SetActive("Button_cam_add", true);
                Vector3 pos;
                pos = button.transform.position;
                pos.y = y;
                button.transform.position = pos;
            }
            else
            {
                CanvasEdit.SetActive("Button_cam_add", false);
            }
            // The delete button is aligned with the current camera's toggle row.
            _editmode_init_camera_del();

            //移動タイプ
            GameObject canvas = GameObject.Find("Canvas");
            CanvasEdit canvas_edit = canvas.GetComponent<CanvasEdit>();
            canvas_edit.editcammode_set(cam_move_type);
            //カメラにタイプをセットする
            editcam_set(rail_cam_current);
            // editcam_click moves MainCam to the stored pose of the current camera and realigns
            // the delete button.
            editcam_click(rail_cam_current);
        }
        else
        {
            for (int i = 0; i < rail_cam_button_name.Length; i++)
            {
                CanvasEdit.SetActive(rail_cam_button_name[i], false);
            }
            CanvasEdit.SetActive("Button_cam_add", false);
            CanvasEdit.SetActive("Button_cam_del", false);
        }
        //Bottom
        CanvasEdit.SetActiveWithTag("ugui_view_change", !flag);
        CanvasEdit.SetActiveWithTag("ugui_cammove_change", flag);
    }

    /// <summary>
    /// Moves the delete button to the same screen height as the current camera's toggle.
    /// </summary>
    private void _editmode_init_camera_del()
    {
        GameObject button = CanvasEdit.SetActive(rail_cam_button_name[rail_cam_current], true);
        float y = button.transform.position.y;
        button = CanvasEdit.SetActive("Button_cam_del", true);
        Vector3 pos;
        pos = button.transform.position;
        pos.y = y;
        button.transform.position = pos;
    }

    /// <summary>
    /// Of its work, only the reset of edit_cam_offset has an effect. It runs on entering camera
    /// mode and on each camera-mode release through edit_TouchUp.
    /// </summary>
    private void editcam_init()
    {
        float scr_w = Screen.width;
        float scr_h = Screen.height;

        float top = scr_h * 0.4f;

        //カメラ上のオフセット
        edit_cam_offset = 0;

    }
    private void editcam_uninit()
    {
    }

    /// <summary>
    /// The new camera is appended, the buttons are rebuilt, and then the new last index is selected
    /// in the UI and as rail_cam_current.
    /// </summary>
    public void editcam_add()
    {
        rail_cam.Add(new RailCamera());
        _editmode_init_camera(true);
        editcam_set(rail_cam.Count - 1);
    }

    /// <summary>
    /// Removes the current camera, adds a fresh one if none are left, and clamps the selection.
    /// Example: with three cameras and camera 2 current, deleting leaves two cameras and selects
    /// camera 1.
    /// </summary>
    public void editcam_del()
    {
        rail_cam.RemoveAt(rail_cam_current);
        if (rail_cam.Count == 0)
        {
            rail_cam.Add(new RailCamera());
        }
        if (rail_cam.Count <= rail_cam_current)
        {
            rail_cam_current = rail_cam.Count - 1;
        }

        editcam_set(rail_cam_current);
        _editmode_init_camera(true);
    }

    /// <summary>
    /// Selects a saved camera and shows its pose: position from point, rotation from the Euler
    /// angles in rot.
    /// </summary>
    public void editcam_click(int pos)
    {
        rail_cam_current = pos;
        MainCam.transform.position = rail_cam[pos].point;
        MainCam.transform.rotation = Quaternion.Euler(rail_cam[pos].rot);
        _editmode_init_camera_del();
    }

    /// <summary>
    /// Updates only rail_cam_current and the toggle state; the camera is not moved.
    /// </summary>
    public void editcam_set(int pos)
    {
        rail_cam_current = pos;
        GameObject canvas = GameObject.Find("Canvas");
        CanvasEdit canvas_edit = canvas.GetComponent<CanvasEdit>();
        canvas_edit.editcam_set(pos);
    }

    /// <summary>
    /// Copies the main camera position into the current saved camera.
    /// </summary>
    private void editcam_update()
    {
        rail_cam[rail_cam_current].point = MainCam.transform.position;
    }

    public void editcam_movetype_click(enumCamMoveType mode)
    {
        cam_move_type = mode;
    }


    /// <summary>
    /// Removes the last piece of track in add mode. Inside a section, its last vertex is removed;
    /// if the vertex that is then last has a negative up.y, it is removed in the same step. An
    /// empty section instead undoes the command that started it.
    /// </summary>
    public void onAddDelete()
    {

        if (edit_mode != enumEditMode.EM_ADD)
        {
            return;
        }

        if (last_vertex == null)
        {
            return;
        }

        int temp_num = rail_const.tempCurrentListIndex();

        // An index past the stored lists means there is nothing to remove.
        if (rail_vertex_list.Count <= temp_num)
        {
            return;
        }

        int vertex_num = rail_vertex_list[temp_num].Count;
        if (vertex_num > 0)
        {
            rail_vertex_list[temp_num].RemoveAt(vertex_num - 1);
            vertex_num--;
            if( vertex_num > 0 && rail_vertex_list[temp_num][vertex_num - 1].up.y<0)
            {
                rail_vertex_list[temp_num].RemoveAt(vertex_num - 1);
                vertex_num--;
            }
        }
        else
        {
            // The last remaining command is not removed here.
            if (rail_command.Count <= 1)
            {
                return;
            }

            int index = 0;
            // get_rail_cmd_line gives the command behind section temp_num, and through index a
            // value that the splitter branch tests.
            int command_pos = rail_const.get_rail_cmd_line(temp_num, ref index);
            if (rail_command[command_pos].type == RailCommand.enumRailCommandType.RCT_SPLITTER)
            {
                // For index 0, the empty section and the last command, the splitter, are removed.
                // The previous section's final vertex, set to RVT_END by splitter_decide, becomes
                // RVT_POINT again.
                if (index == 0)
                {
                    //delete List
                    rail_vertex_list.RemoveAt(temp_num);
                    //delete splitter
                    rail_command.RemoveAt(rail_command.Count - 1);
                    //splitter直前の最後のリストの最後をポイントにする
                    List<RailVertex> v_list = rail_vertex_list[temp_num-1];
                    if (v_list.Count > 0)
                    {
                        v_list[v_list.Count - 1].type = RailVertex.enumRailVertexType.RVT_POINT;
                    }
                }
                else
                {
                    // For other splitter indices, this empty section is dropped and the section
                    // before it loses its last vertex.
                    rail_vertex_list.RemoveAt(temp_num);
                    temp_num--;
                    vertex_num = rail_vertex_list[temp_num].Count;
                    rail_vertex_list[temp_num].RemoveAt(vertex_num - 1);
                }
            }
            else
            {
                // For other commands, the last command and this section are removed together.
                rail_command.RemoveAt(rail_command.Count - 1);
                rail_vertex_list.RemoveAt(temp_num);
            }
        }

        // Editing visuals are cleared before the rebuild, which draws a fresh end arrow.
        rail_const.EditClear();
        edit_rend();
    }
    /// <summary>
    /// Opens the add menu scene additively; it does nothing outside add mode or without a course
    /// end.
    /// </summary>
    public void onAddButton()
    {

        if (edit_mode != enumEditMode.EM_ADD)
        {
            return;
        }

        if (last_vertex == null)
        {
            return;
        }

        //AddLineダイアログ
        SceneManager.LoadScene("EditAdd", LoadSceneMode.Additive);

    }

    /// <summary>
    /// Starts a straight-segment preview. The new vertex is a copy of the end, moved 5 units along
    /// the end's forward handle, with both handles shortened to edit_handle_min. Example: end at
    /// (0, 1, 0) with forward handle (2, 0, 0) gives a preview at (5, 1, 0).
    /// </summary>
    public void onAddLine()
    {
        edit_add_type = enumAddType.AT_LINE;
        rail_const.EditClear();
        addPoint = last_vertex.Clone();
        addPoint.point += last_vertex.bezier_f.normalized * 5;
        addPoint.bezier_f = last_vertex.bezier_f.normalized * edit_handle_min;
        addPoint.bezier_r = last_vertex.bezier_r.normalized * edit_handle_min;
        add_handle_pos = rail_const.DrawEditing(last_vertex, addPoint, ref prev_handle_pos);

        edit_cam_set_target(last_vertex);
        edit_cam_set();

        edit_paramDialog_open();
    }

    //編集用マウス処理
    private const float edit_handle_min = 0.05f;

    /// <summary>
    /// The grip held during a drag: the vertex itself, its handle grip, or the previous handle
    /// grip. In camera mode, DM_HANDLE and DM_PREVHANDLE only record what drag_start_point holds.
    /// </summary>
    private enum enumDragMode
    {
        DM_POINT,
        DM_HANDLE,
        DM_PREVHANDLE,
        DM_MAX
    }

    /// <summary>
    /// The kind of track being added. edit_TouchDrag reacts to AT_LINE and AT_ENTERELEVATOR. Curve,
    /// loop and splitter are shaped only through their dialogs.
    /// </summary>
    private enum enumAddType
    {
        AT_LINE,
        AT_CURVE,
        AT_LOOP,
        AT_SPLITTER,
        AT_ENTERELEVATOR,
        AT_MAX
    }


    /// <summary>
    /// Decides at press time whether a grip was caught. It returns true and records
    /// drag_start_point and edit_drag_mode for the grip, or returns false so the drag moves the
    /// view instead. Camera mode always returns true.
    /// </summary>
    private bool edit_TouchDown(Vector3 scrn_pos)
    {
        //Line
        if (edit_mode == enumEditMode.EM_ADD)
        {
            if (addPoint == null)
            {
                return false;
            }

            //ハンドル尖端を掴む
            float scr_r_p = 0;
            float scr_r_h = 0;
            float scr_r_ph = 0;
            float dist_p = _screen_distance(scrn_pos, addPoint.point, ref scr_r_p);
            float dist_h = _screen_distance(scrn_pos, add_handle_pos, ref scr_r_h);
            float dist_ph = _screen_distance(scrn_pos, prev_handle_pos, ref scr_r_ph);
            // The point of an elevator entry cannot be grabbed, so 999 keeps it from passing its
            // radius test.
            if (edit_add_type == enumAddType.AT_ENTERELEVATOR)
            {
                //Pointはつかめない
                dist_p = 999;
            }

            // Each pairwise test sets the farther grip to 9999, so with distinct distances only
            // the nearest keeps its real value. On an exact tie both keep theirs, and the tests
            // below prefer point, then handle, then previous handle.
            if (dist_p < dist_h) { dist_h = 9999; }
            if (dist_p < dist_ph) { dist_ph = 9999; }
            if (dist_h < dist_p) { dist_p = 9999; }
            if (dist_h < dist_ph) { dist_ph = 9999; }
            if (dist_ph < dist_p) { dist_p = 9999; }
            if (dist_ph < dist_h) { dist_h = 9999; }

            // A grip is caught when the touch lies within that grip's own pick radius from
            // _screen_distance.
            if (dist_p < scr_r_p)
            {
                drag_start_point = addPoint.point;
                edit_drag_mode = enumDragMode.DM_POINT;
                return true;
            }
            if (dist_h < scr_r_h)
            {
                drag_start_point = add_handle_pos;
                edit_drag_mode = enumDragMode.DM_HANDLE;
                return true;
            }
            if (dist_ph < scr_r_ph)
            {
                drag_start_point = prev_handle_pos;
                edit_drag_mode = enumDragMode.DM_PREVHANDLE;
                return true;
            }
            return false;
        }

        if (edit_mode == enumEditMode.EM_EDIT)
        {
            if(edit_sub_mode == enumEditSubMode.ESM_SELECT)
            {
                return false;
            }

            if (edit_sub_mode == enumEditSubMode.ESM_EDIT_POINT)
            {
                if (addPoint == null)
                {
                    return false;
                }

                //ハンドル尖端を掴む
                float scr_r_p = 0;
                float scr_r_h = 0;
                float scr_r_ph = 0;
                float dist_p = _screen_distance(scrn_pos, addPoint.point, ref scr_r_p);
                float dist_h = _screen_distance(scrn_pos, add_handle_pos, ref scr_r_h);
                float dist_ph = _screen_distance(scrn_pos, prev_handle_pos, ref scr_r_ph);
                // Entry 0 and elevator entries cannot be moved. An exit point has no previous
                // handle to grab, and an elevator entry has no next handle.
                if (edit_point_type != enumEditPointType.EPT_POINT)
                {
                    //ポイント以外ならつかめない
                    dist_p = 999;
                }
                if (edit_point_type == enumEditPointType.EPT_EXIT)
                {
                    //ひとつ前の先端はつかめない
                    dist_ph = 999;
                }
                if (edit_point_type == enumEditPointType.EPT_ENTER)
                {
                    //つぎの先端はつかめない
                    dist_h = 999;
                }

                if (dist_p < dist_h) { dist_h = 9999; }
                if (dist_p < dist_ph) { dist_ph = 9999; }
                if (dist_h < dist_p) { dist_p = 9999; }
                if (dist_h < dist_ph) { dist_ph = 9999; }
                if (dist_ph < dist_p) { dist_p = 9999; }
                if (dist_ph < dist_h) { dist_h = 9999; }

                if (dist_p < scr_r_p)
                {
                    drag_start_point = addPoint.point;
                    edit_drag_mode = enumDragMode.DM_POINT;
                    return true;
                }
                if (dist_h < scr_r_h)
                {
                    drag_start_point = add_handle_pos;
                    edit_drag_mode = enumDragMode.DM_HANDLE;
                    return true;
                }
                if (dist_ph < scr_r_ph)
                {
                    drag_start_point = prev_handle_pos;
                    edit_drag_mode = enumDragMode.DM_PREVHANDLE;
                    return true;
                }

                return false;
            }

            //リフト
            if (edit_sub_mode == enumEditSubMode.ESM_EDIT_ELEVATOR)
            {
                // The point moves the elevator and the handle turns it. No previous handle exists
                // here.
                float scr_r_p = 0;
                float scr_r_h = 0;
                float dist_p = _screen_distance(scrn_pos, addPoint.point, ref scr_r_p);
                float dist_h = _screen_distance(scrn_pos, add_handle_pos, ref scr_r_h);
                if (dist_p < dist_h) { dist_h = 9999; }
                if (dist_h < dist_p) { dist_p = 9999; }
                if (dist_p < scr_r_p)
                {
                    drag_start_point = addPoint.point;
                    edit_drag_mode = enumDragMode.DM_POINT;
                    return true;
                }
                if (dist_h < scr_r_h)
                {
                    drag_start_point = add_handle_pos;
                    edit_drag_mode = enumDragMode.DM_HANDLE;
                    return true;
                }

                return false;
            }
        }

        // In camera mode the drag always edits the camera. Height and forward moves start from the
        // camera position, and rotation starts from the stored Euler angles.
        if (edit_mode == enumEditMode.EM_CAMERA)
        {
            if (cam_move_type == enumCamMoveType.CMT_HEIGHT)
            {
                drag_start_point = MainCam.transform.position;
                edit_drag_mode = enumDragMode.DM_HANDLE;
            }
            else if (cam_move_type == enumCamMoveType.CMT_FORWARD)
            {
                drag_start_point = MainCam.transform.position;
                edit_drag_mode = enumDragMode.DM_HANDLE;
            }
            else if (cam_move_type == enumCamMoveType.CMT_ROTATE)
            {
                drag_start_point = rail_cam[rail_cam_current].rot;
                edit_drag_mode = enumDragMode.DM_PREVHANDLE;
            }
            return true;
        }

        return false;
    }

    /// <summary>
    /// In selection mode, elevators are tested first, and the first one within its pick radius is
    /// opened at once. Otherwise the nearest vertex sphere within its radius is opened for editing.
    /// A tap that hits nothing leaves the mode unchanged.
    /// </summary>
    private void edit_onTap(Vector3 scrn_pos)
    {
        if (edit_mode == enumEditMode.EM_EDIT && edit_sub_mode == enumEditSubMode.ESM_SELECT)
        {
            //サークルが選択されていない

            float min_scr_dist = 9999;
            float draw_scr_r = 0;
            //リフトのチェック
            List<RailVertex> lv_list = rail_const.DrawEditingSphereElevatorList();
            foreach (RailVertex rv in lv_list)
            {
                float tmp_scr_dist = _screen_distance(scrn_pos, rv.point, ref draw_scr_r);
                if( tmp_scr_dist<min_scr_dist && tmp_scr_dist<draw_scr_r)
                {
                    addPoint = rv;
                    onEditElevator();
                    drag_start_point = addPoint.point;
                    edit_drag_mode = enumDragMode.DM_POINT;
                    return;
                }
            }

            // The spheres are held per section, and the section and entry indices found here go to
            // onEditPoint.
            int edit_select_list_pos = -1;
            int edit_select_pos = -1;
            List<List<RailVertex>> rv_list = rail_const.DrawEditingSphereList();
            for(int i=0; i<rv_list.Count; i++ )
            {
                List<RailVertex> rv_list_i = rv_list[i];
                for( int j=0; j<rv_list_i.Count; j++)
                {
                    RailVertex rv = rv_list_i[j];
                    float tmp_scr_dist = _screen_distance(scrn_pos, rv.point, ref draw_scr_r);
                    if ( tmp_scr_dist < min_scr_dist && tmp_scr_dist < draw_scr_r)
                    {
                        min_scr_dist = tmp_scr_dist;
                        edit_select_list_pos = i;
                        edit_select_pos = j;
                    }
                }
            }
            if(edit_select_list_pos==-1)
            {
                return;
            }

            edit_sub_mode = enumEditSubMode.ESM_EDIT_POINT;
            onEditPoint(edit_select_list_pos, edit_select_pos);
            drag_start_point = addPoint.point;
            edit_drag_mode = enumDragMode.DM_POINT;
        }
    }

    /// <summary>
    /// Returns the pixel distance from the touch to the object's projected position, and through
    /// scr_r a pick radius for that object. Objects less than 0.5 units in front of the camera, or
    /// behind it, return 9999 and so cannot be picked.
    /// </summary>
    private float _screen_distance(Vector3 screen_position, Vector3 object_position, ref float scr_r)
    {
        //オブジェクトがカメラの後ろにあったら判定を消す
        Vector3 v = object_position - MainCam.transform.position;
        Vector3 local = Quaternion.Inverse(MainCam.transform.rotation) * v;
        if (local.z <= 0.5f)
        {
            return 9999;
        }

        float scr_dist = Vector3.Distance(object_position, MainCam.transform.position);
        // test_cam copies the main camera's settings and is placed at the object's distance
        // looking along +z from the origin, so projecting a 0.5-unit offset there gives the
        // on-screen size of half a unit at that depth.
        test_cam.CopyFrom(MainCam.GetComponent<Camera>());
        test_cam.transform.SetPositionAndRotation(new Vector3(0, 0, -scr_dist), Quaternion.identity );
        Vector3 p0 = new Vector3(0.5f, 0, 0);
        Vector3 scr_pos0 = test_cam.WorldToScreenPoint(Vector3.zero);
        Vector3 scr_pos1 = test_cam.WorldToScreenPoint(p0);
        // The radius is half that pixel width plus 8 pixels scaled by screen height over 600.
        // Example: if 0.5 units span 40 pixels on a 1200-pixel-tall screen, scr_r is 20 + 16 = 36.
        scr_r = (scr_pos1.x - scr_pos0.x) * 0.5f;
        scr_r += 8 * (Screen.height / 600.0f);
        Vector3 pos = MainCam.GetComponent<Camera>().WorldToScreenPoint(object_position);
        pos.z = 0;
        return Vector3.Distance(pos, screen_position);
    }

    /// <summary>
    /// Applies a drag to the grip chosen in edit_TouchDown. diff is the world-space movement on the
    /// plane at the target distance, and scrn_diff is screen movement scaled so the screen height
    /// equals 180. Every branch redraws its preview through Constract.
    /// </summary>
    private void edit_TouchDrag(Vector3 diff, Vector3 scrn_diff)
    {
        if (edit_mode == enumEditMode.EM_ADD)
        {
            if (edit_add_type == enumAddType.AT_LINE)
            {
                if (edit_drag_mode == enumDragMode.DM_POINT)
                {
                    // The point follows the finger from where it was grabbed and is then clamped
                    // into the edit box.
                    addPoint.point = drag_start_point + diff;
                    editlimit(ref addPoint.point);
                    add_handle_pos = rail_const.DrawEditing(last_vertex, addPoint, ref prev_handle_pos);
                }
                else if (edit_drag_mode == enumDragMode.DM_HANDLE)
                {
                    // Handle length is the dragged distance minus 0.5 plus edit_handle_min, never
                    // below edit_handle_min. Example: a grip dragged 2 units from the point gives
                    // 2 - 0.5 + 0.05 = 1.55, and 0.3 units gives 0.05.
                    Vector3 h = drag_start_point + diff;
                    Vector3 v = h - addPoint.point;
                    float len = v.magnitude - 0.5f + edit_handle_min;
                    if (len < edit_handle_min)
                    {
                        len = edit_handle_min;
                    }
                    addPoint.bezier_r = v.normalized * len;
                    // The forward handle is turned opposite the new rear handle but keeps its
                    // length, so the two stay collinear through the vertex.
                    addPoint.bezier_f = -1 * addPoint.bezier_r.normalized * addPoint.bezier_f.magnitude;
                    addPoint.roundBezier();
                    addPoint.bankUpdate();
                    add_handle_pos = rail_const.DrawEditing(last_vertex, addPoint, ref prev_handle_pos);
                }
                else if (edit_drag_mode == enumDragMode.DM_PREVHANDLE)
                {
                    Vector3 h = drag_start_point + diff;
                    Vector3 v = h - last_vertex.point;
                    float len = v.magnitude - 0.5f + edit_handle_min;
                    // Only the length of the previous handle changes, and its direction stays
                    // opposite last_vertex.bezier_r. Dragging behind the vertex (a negative dot
                    // product) collapses it to the minimum.
                    if ( Vector3.Dot(v, last_vertex.bezier_f) < 0)
                    {
                        len = edit_handle_min;
                    }
                    if (len < edit_handle_min)
                    {
                        len = edit_handle_min;
                    }
                    last_vertex.bezier_f = -1 * last_vertex.bezier_r.normalized * len;
                    last_vertex.roundBezier();
                    add_handle_pos = rail_const.DrawEditing(last_vertex, addPoint, ref prev_handle_pos);
                }
            }
            else
            if (edit_add_type == enumAddType.AT_ENTERELEVATOR)
            {
                if (edit_drag_mode == enumDragMode.DM_HANDLE)
                {
                    Vector3 h = drag_start_point + diff;
                    Vector3 v = h - addPoint.point;
                    float len = v.magnitude - 0.5f + edit_handle_min;
                    if (Vector3.Dot(v, addPoint.bezier_r) < 0)
                    {
                        len = edit_handle_min;
                    }
                    if (len < edit_handle_min)
                    {
                        len = edit_handle_min;
                    }
                    // The entry's rear handle stays opposite its forward handle; only its length
                    // follows the drag, and dragging it backwards gives the minimum length.
                    addPoint.bezier_r = -1 * addPoint.bezier_f.normalized * len;
                    addPoint.roundBezier();
                    add_handle_pos = rail_const.DrawEditingEnterElevator(last_vertex, addPoint, ref prev_handle_pos);
                }
                else
                if (edit_drag_mode == enumDragMode.DM_PREVHANDLE)
                {
                    Vector3 h = drag_start_point + diff;
                    Vector3 v = h - last_vertex.point;
                    float len = v.magnitude - 0.5f + edit_handle_min;
                    if (Vector3.Dot(v, last_vertex.bezier_f) < 0)
                    {
                        len = edit_handle_min;
                    }
                    if (len < edit_handle_min)
                    {
                        len = edit_handle_min;
                    }
                    last_vertex.bezier_f = -1 * last_vertex.bezier_r.normalized * len;
                    last_vertex.roundBezier();
                    add_handle_pos = rail_const.DrawEditingEnterElevator(last_vertex, addPoint, ref prev_handle_pos);
                }
            }
        }

        else
        if (edit_mode == enumEditMode.EM_EDIT)
        {
            if (edit_sub_mode == enumEditSubMode.ESM_EDIT_POINT)
            {
                if (edit_point_type == enumEditPointType.EPT_POINT)
                {
                    if (edit_drag_mode == enumDragMode.DM_POINT)
                    {
                        // Before the next drag step, DrawEditingPointUpdate pushes the moved
                        // vertex into the temporary course, then addPoint and both grip positions
                        // are read back from DrawEditingPoint.
                        addPoint.point = drag_start_point + diff;
                        editlimit(ref addPoint.point);
                        rail_const.DrawEditingPointUpdate(edit_point_pos_1, edit_point_pos_2, addPoint);
                        addPoint = rail_const.DrawEditingPoint(edit_point_pos_1, edit_point_pos_2, 
                                        ref add_handle_pos, ref prev_handle_pos);
                    }
                    else if (edit_drag_mode == enumDragMode.DM_HANDLE)
                    {
                        Vector3 h = drag_start_point + diff;
                        Vector3 v = h - addPoint.point;
                        float len = v.magnitude - 0.5f + edit_handle_min;
                        if (len < edit_handle_min)
                        {
                            len = edit_handle_min;
                        }
                        addPoint.bezier_f = v.normalized * len;
                        addPoint.bezier_r = -1 * addPoint.bezier_f.normalized * addPoint.bezier_r.magnitude;
                        addPoint.roundBezier();
                        addPoint.bankUpdate();
                        rail_const.DrawEditingPointUpdate(edit_point_pos_1, edit_point_pos_2, addPoint);
                        addPoint = rail_const.DrawEditingPoint(edit_point_pos_1, edit_point_pos_2, 
                                        ref add_handle_pos, ref prev_handle_pos);
                    }
                    else if (edit_drag_mode == enumDragMode.DM_PREVHANDLE)
                    {
                        Vector3 h = drag_start_point + diff;
                        Vector3 v = h - addPoint.point;
                        float len = v.magnitude - 0.5f + edit_handle_min;
                        addPoint.bezier_r = v.normalized * len;
                        addPoint.bezier_f = -1 * addPoint.bezier_r.normalized * addPoint.bezier_f.magnitude;
                        addPoint.roundBezier();
                        addPoint.bankUpdate();
                        rail_const.DrawEditingPointUpdate(edit_point_pos_1, edit_point_pos_2, addPoint);
                        addPoint = rail_const.DrawEditingPoint(edit_point_pos_1, edit_point_pos_2, 
                                        ref add_handle_pos, ref prev_handle_pos);
                    }
                }
                else
                {
                    if (edit_drag_mode == enumDragMode.DM_HANDLE)
                    {
                        Vector3 h = drag_start_point + diff;
                        Vector3 v = h - addPoint.point;
                        float len = v.magnitude - 0.5f + edit_handle_min;
                        if (Vector3.Dot(v, addPoint.bezier_f) < 0)
                        {
                            len = edit_handle_min;
                        }
                        if (len < edit_handle_min)
                        {
                            len = edit_handle_min;
                        }
                        // For an exit or entry point, each handle keeps its direction opposite the
                        // other handle and only its length follows the drag.
                        addPoint.bezier_f = -1 * addPoint.bezier_r.normalized * len;
                        addPoint.roundBezier();
                        rail_const.DrawEditingPointUpdate(edit_point_pos_1, edit_point_pos_2, addPoint);
                        addPoint = rail_const.DrawEditingPoint(edit_point_pos_1, edit_point_pos_2, 
                                        ref add_handle_pos, ref prev_handle_pos);
                    }
                    else if (edit_drag_mode == enumDragMode.DM_PREVHANDLE)
                    {
                        Vector3 h = drag_start_point + diff;
                        Vector3 v = h - addPoint.point;
                        float len = v.magnitude - 0.5f + edit_handle_min;
                        if (Vector3.Dot(v, addPoint.bezier_r) < 0)
                        {
                            len = edit_handle_min;
                        }
                        if (len < edit_handle_min)
                        {
                            len = edit_handle_min;
                        }
                        addPoint.bezier_r = -1 * addPoint.bezier_f.normalized * len;
                        addPoint.roundBezier();
                        rail_const.DrawEditingPointUpdate(edit_point_pos_1, edit_point_pos_2, addPoint);
                        addPoint = rail_const.DrawEditingPoint(edit_point_pos_1, edit_point_pos_2, 
                                        ref add_handle_pos, ref prev_handle_pos);
                    }
                }
            }
            else if (edit_sub_mode == enumEditSubMode.ESM_EDIT_ELEVATOR)
            {
                if (edit_drag_mode == enumDragMode.DM_POINT)
                {
                    // Elevators stay on the ground plane, so vertical drag movement is dropped
                    // before moving or turning them.
                    diff.y = 0;
                    addPoint.point = drag_start_point + diff;
                    editlimit(ref addPoint.point);
                    editelevator_update();
                }
                else
                if (edit_drag_mode == enumDragMode.DM_HANDLE)
                {
                    diff.y = 0;
                    Vector3 target = drag_start_point + diff;
                    Vector3 v = target - addPoint.point;
                    // Heading is measured around the vertical from +x and then rounded to
                    // 15-degree steps. Example: 97 degrees gives RoundToInt(6.47) = 6, so 90.
                    float degree = angle360(Vector3.right, v, Vector3.back);
                    int rounduni = 15;
                    degree = (Mathf.RoundToInt(degree/rounduni))*rounduni;
                    addPoint.degree = degree;
                    editelevator_update();
                }
            }

        }

        else
        if (edit_mode == enumEditMode.EM_CAMERA)
        {
            if (cam_move_type == enumCamMoveType.CMT_HEIGHT)
            {
                // The camera moves in its own right and up directions by a tenth of the scaled
                // screen drag. Example: on a 1080-pixel screen, a 60-pixel drag is 10 units of
                // scrn_diff and moves the camera 1 unit.
                Vector3 diff_pos = new Vector3(scrn_diff.x / 10.0f, scrn_diff.y / 10.0f, 0);
                Vector3 delta = main_cam.transform.rotation * diff_pos;
                Vector3 v = drag_cam_start + delta;
                RailVertex.roundVector(ref v);
                MainCam.transform.position = v;
                rail_cam[rail_cam_current].point = v;
            }
            else if (cam_move_type == enumCamMoveType.CMT_FORWARD)
            {
                Vector3 diff_pos = new Vector3(scrn_diff.x / 10.0f, 0, scrn_diff.y / 10.0f);
                Vector3 delta = main_cam.transform.rotation * diff_pos;
                Vector3 v = drag_cam_start + delta;
                RailVertex.roundVector(ref v);
                MainCam.transform.position = v;
                rail_cam[rail_cam_current].point = v;
            }
            else if (cam_move_type == enumCamMoveType.CMT_ROTATE)
            {
                // A vertical drag tilts the camera and a horizontal drag turns it. Tilt is held
                // within -80 to 80 degrees.
                Vector3 v = drag_start_point;
                v.x = v.x - scrn_diff.y;
                v.y = v.y + scrn_diff.x;
                if (v.x < -80)
                {
                    v.x = -80;
                }
                if (v.x > 80)
                {
                    v.x = 80;
                }
                // Yaw is wrapped into 0 to 360. Example: -30 becomes 1410 % 360 = 330. Adding 1440
                // first keeps the remainder positive for yaw down to -1440.
                v.y = ( v.y + 1440) % 360;
                RailVertex.roundVector(ref v);
                rail_cam[rail_cam_current].rot = v;
                MainCam.transform.rotation = Quaternion.Euler(v);
            }
        }

    }

    /// <summary>
    /// Turns the unsigned angle from from to to into 0 to 360 by checking which side of right the
    /// vector lies on. Example with from +x and right -z: +z gives 270 and -z gives 90.
    /// </summary>
    float angle360(Vector3 from, Vector3 to, Vector3 right)
    {
        float angle = Vector3.Angle(from, to);
        return Vector3.Angle(right, to) > 90f ? 360f - angle : angle;
    }

    /// <summary>
    /// Called for releases that did not move the view; in camera mode it resets the zoom offset.
    /// </summary>
    private void edit_TouchUp()
    {
        if (edit_mode == enumEditMode.EM_CAMERA)
        {
            editcam_init();
        }
    }
    private void edit_paramDialog_open()
    {
        //ParamLineダイアログ
        SceneManager.LoadScene("EditParamLine", LoadSceneMode.Additive);
    }
    private void edit_paramDialog_close()
    {
    }


    /// <summary>
    /// Commits the straight-segment preview into the current section.
    /// </summary>
    public void edit_decide()
    {
        course_edit_flag = true;
        // Vertices are stored relative to the vertex before them. Example: with the end at (2, 1,
        // 0) and the preview at (7, 1, 0), the stored point is (5, 1, 0).
        addPoint.point -= last_vertex.point;
        float len = addPoint.bezier_f.magnitude;
        addPoint.bezier_f = -1 * addPoint.bezier_r.normalized * len;
        addPoint.bankUpdate();
        List<RailVertex> rv_list = rail_vertex_list[rail_const.tempCurrentListIndex()];
        // The previous vertex's forward handle is written before the new vertex is appended,
        // because edit_lastvertex treats the list's current last entry as that previous vertex.
        edit_lastvertex(rv_list, last_vertex.bezier_f);
        rv_list.Add(addPoint);
        edit_rend();

        edit_cam_set_target(last_vertex);
        edit_cam_set();

        // edit_cancel runs here only to clear the preview, redraw the new end arrow and release
        // addPoint.
        edit_cancel();
    }

    /// <summary>
    /// Stores the forward handle of the vertex before new track. If the section is still empty,
    /// that vertex is the section start, whose handle length lives in the command: param2[0] for an
    /// elevator, or param1 at the branch index for a splitter.
    /// </summary>
    private void edit_lastvertex(List<RailVertex> vertex, Vector3 bezier_f)
    {
        //最後がリストならRailVertex
        if (vertex.Count == 0)
        {
            List<string> cmdinfo = rail_const.get_rail_cmd_info();
            // cmdinfo holds one "command[,branch]" string per section, and the last section's
            // entry is parsed. Example: "3,1" gives command 3 and branch 1, and "0" gives command
            // 0 and branch 0.
            string[] tmp = cmdinfo[rail_vertex_list.Count - 1].Split(',');
            int cmd = int.Parse(tmp[0]);
            int subcmd = 0;
            if (tmp.Length > 1)
            {
                subcmd = int.Parse(tmp[1]);
            }
            if (rail_command[cmd].type == RailCommand.enumRailCommandType.RCT_ELEVATOR)
            {
                rail_command[cmd].param2[0] = bezier_f.magnitude;
            }
            else if (rail_command[cmd].type == RailCommand.enumRailCommandType.RCT_SPLITTER)
            {
                rail_command[cmd].param1[subcmd] = bezier_f.magnitude;
            }
        }
        else
        {
            vertex[vertex.Count - 1].bezier_f = bezier_f;
        }
    }

    public void edit_cancel()
    {
        rail_const.EditClear();
        rail_const.DrawArrow(last_vertex);
        addPoint = null;
    }

    /// <summary>
    /// The parameter dialog reads the preview vertex here and writes it back. The setter recomputes
    /// the bank and redraws the line preview.
    /// </summary>
    public RailVertex edit_target
    {
        get
        {
            return addPoint;
        }
        set
        {
            addPoint = value;
            addPoint.bankUpdate();
            add_handle_pos = rail_const.DrawEditing(last_vertex, addPoint, ref prev_handle_pos);
        }
    }



    //AddCurveダイアログ
    public float Edit_add_curve_radius
    {
        // Each setter of these dialog-bound curve values redraws the preview through curve_update,
        // so every change shows at once.
        get
        {
            return edit_add_curve_radius;
        }
        set
        {
            edit_add_curve_radius = value;
            curve_update();
        }
    }
    public float Edit_add_curve_degree
    {
        get
        {
            return edit_add_curve_degree;
        }
        set
        {
            edit_add_curve_degree = value;
            curve_update();
        }
    }
    public float Edit_add_curve_bank
    {
        get
        {
            return edit_add_curve_bank;
        }
        set
        {
            edit_add_curve_bank = value;
            curve_update();
        }
    }
    public float Edit_add_curve_offset
    {
        get
        {
            return edit_add_curve_offset;
        }
        set
        {
            edit_add_curve_offset = value;
            curve_update();
        }
    }
    public float Edit_add_curve_runway_pre
    {
        get
        {
            return edit_add_curve_runway_pre;
        }
        set
        {
            edit_add_curve_runway_pre = value;
            curve_update();
        }
    }
    public float Edit_add_curve_runway_post
    {
        get
        {
            return edit_add_curve_runway_post;
        }
        set
        {
            edit_add_curve_runway_post = value;
            curve_update();
        }
    }

    /// <summary>
    /// addPoint is cleared because a curve has no grips; its shape comes only from the dialog
    /// values.
    /// </summary>
    public void onAddCurve()
    {
        addPoint = null;
        curve_update();
        SceneManager.LoadScene("EditParamCurve", LoadSceneMode.Additive);
    }
    public void curve_update()
    {
        rail_const.DrawEditingCurve(last_vertex,
            edit_add_curve_radius, edit_add_curve_degree, edit_add_curve_bank, edit_add_curve_offset,
            edit_add_curve_runway_pre, edit_add_curve_runway_post);
    }
    /// <summary>
    /// The first returned vertex matches the current end and supplies its forward handle. The rest
    /// are stored as offsets from their predecessor. Example: points (0,0,0), (1,0,0) and (3,0,0)
    /// store (1,0,0) and (2,0,0).
    /// </summary>
    public void curve_decide()
    {
        course_edit_flag = true;
        List<RailVertex> decide = rail_const.DrawEditingCurveDecide();
        if (decide.Count > 0)
        {
            List<RailVertex> rv_list = rail_vertex_list[rail_const.tempCurrentListIndex()];
            Vector3 v;
            Vector3 pos = decide[0].point;
            edit_lastvertex(rv_list, decide[0].bezier_f);
            // pos keeps each vertex's absolute position before conversion, so the next offset is
            // measured from the right place.
            for (int i = 1; i<decide.Count; i++)
            {
                v = decide[i].point;
                decide[i].point = decide[i].point - pos;
                rv_list.Add(decide[i]);
                pos = v;
            }
        }
        edit_rend();

        edit_cam_set_target(last_vertex);
        edit_cam_set();

        curve_cancel();
    }
    /// <summary>
    /// Clears the preview and redraws the end arrow.
    /// </summary>
    public void curve_cancel()
    {
        rail_const.EditClear();
        rail_const.DrawArrow(last_vertex);
    }


    //Loop
    public float Edit_add_loop_radius
    {
        // Loop values work like the curve values: each setter redraws the loop preview.
        get
        {
            return edit_add_loop_radius;
        }
        set
        {
            edit_add_loop_radius = value;
            loop_update();
        }
    }
    public float Edit_add_loop_offset
    {
        get
        {
            return edit_add_loop_offset;
        }
        set
        {
            edit_add_loop_offset = value;
            loop_update();
        }
    }
    public void onAddLoop()
    {
        addPoint = null;
        loop_update();
        SceneManager.LoadScene("EditParamLoop", LoadSceneMode.Additive);
    }
    public void loop_update()
    {
        rail_const.DrawEditingLoop(last_vertex,
            edit_add_loop_radius, edit_add_loop_offset);
    }
    /// <summary>
    /// Commits the loop exactly as curve_decide commits a curve: it sets the end handle from the
    /// first vertex and appends the rest as relative offsets.
    /// </summary>
    public void loop_decide()
    {
        course_edit_flag = true;
        List<RailVertex> decide = rail_const.DrawEditingLoopDecide();
        if (decide.Count > 0)
        {
            List<RailVertex> rv_list = rail_vertex_list[rail_const.tempCurrentListIndex()];
            Vector3 v;
            Vector3 pos = decide[0].point;
            edit_lastvertex(rv_list, decide[0].bezier_f);
            for (int i = 1; i < decide.Count; i++)
            {
                v = decide[i].point;
                decide[i].point = decide[i].point - pos;
                rv_list.Add(decide[i]);
                pos = v;
            }
        }
        edit_rend();

        edit_cam_set_target(last_vertex);
        edit_cam_set();

        loop_cancel();
    }
    public void loop_cancel()
    {
        rail_const.EditClear();
        rail_const.DrawArrow(last_vertex);
    }


    
    /// <summary>
    /// Creates the elevator entry vertex from the current end and draws it with its grips. Only its
    /// handle and the previous handle can be grabbed.
    /// </summary>
    public void onAddEnterElevator()
    {
        edit_add_type = enumAddType.AT_ENTERELEVATOR;

        SceneManager.LoadScene("EditParamEnterElevator", LoadSceneMode.Additive);
        addPoint = rail_const.AddEnterElevator(last_vertex);
        add_handle_pos = rail_const.DrawEditingEnterElevator(last_vertex, addPoint, ref prev_handle_pos);
    }
    /// <summary>
    /// The entry is stored relative to last_vertex, typed RVT_ENTERTOELEVATOR, with degree -1 and a
    /// forward handle mirroring its rear one.
    /// </summary>
    public void enterelevator_decide()
    {
        course_edit_flag = true;
        List<RailVertex> rv_list = rail_vertex_list[rail_const.tempCurrentListIndex()];

        edit_lastvertex(rv_list, last_vertex.bezier_f);

        addPoint.point -= last_vertex.point;

        addPoint.type = RailVertex.enumRailVertexType.RVT_ENTERTOELEVATOR;
        addPoint.bezier_f = -1 * addPoint.bezier_r;
        addPoint.degree = -1;

        rv_list.Add(addPoint);

        edit_rend();

        edit_cam_set_target(last_vertex);
        edit_cam_set();

        enterelevator_cancel();

    }
    public void enterelevator_cancel()
    {
        addPoint = null;
        rail_const.EditClear();
        rail_const.DrawArrow(last_vertex);

        // When the course has no end left to extend, add mode cannot continue, so the editor drops
        // back to edit mode.
        if (last_vertex == null)
        {
            //初期登場時
            editmode_change(enumEditMode.EM_EDIT);
            editmode_button(enumEditMode.EM_EDIT);
        }
    }



    /// <summary>
    /// A splitter is refused while the current section has no vertices.
    /// </summary>
    public void onAddSplitter()
    {
        List<RailVertex> rv_list = rail_vertex_list[rail_const.tempCurrentListIndex()];
        if (rv_list.Count == 0)
        {
            //↑のからfalse
            return;
        }

        edit_add_type = enumAddType.AT_SPLITTER;

        SceneManager.LoadScene("EditParamSplitter", LoadSceneMode.Additive);
        rail_const.DrawEditingSplitter(last_vertex);
    }
    public void splitter_decide()
    {
        course_edit_flag = true;
        //splitter追加とSpliter
        List<RailVertex> rv_list = rail_vertex_list[rail_const.tempCurrentListIndex()];
        if( rv_list.Count != 0 ) {
            RailVertex lastpoint = rv_list[rv_list.Count - 1];
            // The section's last vertex becomes RVT_END; onAddDelete turns it back into RVT_POINT
            // when the splitter is removed.
            lastpoint.type = RailVertex.enumRailVertexType.RVT_END;
        }
        // The splitter command is appended. The next edit_rend starts a new section for it, padded
        // by edit_rend if needed.
        rail_command.Add(RailCommand.CreateSplitter(0.05f, 0.05f));

        edit_rend();

        edit_cam_set_target(last_vertex);
        edit_cam_set();

        splitter_cancel();
    }
    public void splitter_cancel()
    {
        addPoint = null;
        rail_const.EditClear();
        rail_const.DrawArrow(last_vertex);
    }

    /// <summary>
    /// Opens a vertex for editing. Sphere-list entry k of a section is stored at
    /// rail_vertex_list[section][k - 1]. Entry 0 has no stored vertex and becomes EPT_EXIT, and a
    /// stored elevator entry becomes EPT_ENTER.
    /// </summary>
    private void onEditPoint(int i, int k)
    {
        edit_sub_mode = enumEditSubMode.ESM_EDIT_POINT;
        edit_point_pos_1 = i;
        edit_point_pos_2 = k;
        rail_const.EditClear();
        edit_point_type = enumEditPointType.EPT_POINT;
        if (edit_point_pos_2==0 )
        {
            edit_point_type = enumEditPointType.EPT_EXIT;
        }
        else if (rail_vertex_list[edit_point_pos_1][edit_point_pos_2-1]
                .type == RailVertex.enumRailVertexType.RVT_ENTERTOELEVATOR)
        {
            //前がEnterの場合
            edit_point_type = enumEditPointType.EPT_ENTER;
        }
        SceneManager.LoadScene("EditParam", LoadSceneMode.Additive);
        addPoint = rail_const.DrawEditingPoint(edit_point_pos_1, edit_point_pos_2, ref add_handle_pos, ref prev_handle_pos);
        // The backup is taken from the vertex DrawEditingPoint returns, so cancel restores what
        // was shown when editing began.
        edit_point_backup = addPoint.Clone();
    }

    /// <summary>
    /// Pushes addPoint into the temporary course, then takes addPoint and both grip positions from
    /// DrawEditingPoint.
    /// </summary>
    public void editpoint_update()
    {
        rail_const.DrawEditingPointUpdate(edit_point_pos_1, edit_point_pos_2, addPoint);
        addPoint = rail_const.DrawEditingPoint(edit_point_pos_1, edit_point_pos_2, ref add_handle_pos, ref prev_handle_pos);
    }

    /// <summary>
    /// Commits the vertex open in edit mode. For a plain point, sphere positions are absolute and
    /// stored ones relative, so the edited point is converted back before it replaces the stored
    /// entry.
    /// </summary>
    public void editpoint_decide()
    {
        course_edit_flag = true;
        //ポイントの更新・ハンドル確定
        List<List<RailVertex>> rv_list = rail_const.DrawEditingSphereList();
        if (edit_point_type == enumEditPointType.EPT_POINT)
        {
            RailVertex curVertex = addPoint.Clone();
            RailVertex preVertex = rv_list[edit_point_pos_1][edit_point_pos_2 - 1];
            addPoint.point -= preVertex.point;
            // move is the change of the stored offset. The next vertex is shifted back by it so it
            // keeps its absolute place. Example: an offset going from (2,0,0) to (3,0,0) changes a
            // next offset (1,0,0) into (0,0,0).
            Vector3 move = addPoint.point - rail_vertex_list[edit_point_pos_1][edit_point_pos_2 - 1].point;
            rail_vertex_list[edit_point_pos_1][edit_point_pos_2 - 1] = addPoint;
            if (rail_vertex_list[edit_point_pos_1].Count > edit_point_pos_2)
            {
                RailVertex nextVertex = rail_vertex_list[edit_point_pos_1][edit_point_pos_2];
                // A following elevator entry is rebuilt from its degree and handle length around
                // the moved vertex instead of being shifted.
                if (nextVertex.type == RailVertex.enumRailVertexType.RVT_ENTERTOELEVATOR)
                {
                    //入り口リフト
                    float degree = nextVertex.degree;
                    float range = nextVertex.bezier_r.magnitude;
                    nextVertex = rail_const.elevator_enter(degree, range, curVertex);
                    nextVertex.point -= curVertex.point;
                    rail_vertex_list[edit_point_pos_1][edit_point_pos_2] = nextVertex;
                }
                else
                {
                    nextVertex.point -= move;
                }
            }
        }
        else if (edit_point_type == enumEditPointType.EPT_EXIT)
        {
            //前のデータ参照
            List<string> cmdinfo = rail_const.get_rail_cmd_info();
            // For entry 0, only the handle length reaches the command, using the same command and
            // branch lookup as edit_lastvertex.
            string[] tmp = cmdinfo[edit_point_pos_1].Split(',');
            int cmd = int.Parse(tmp[0]);
            int subcmd = 0;
            if (tmp.Length > 1)
            {
                subcmd = int.Parse(tmp[1]);
            }
            if (rail_command[cmd].type == RailCommand.enumRailCommandType.RCT_ELEVATOR)
            {
                rail_command[cmd].param2[0] = addPoint.bezier_f.magnitude;
            }
            else if(rail_command[cmd].type == RailCommand.enumRailCommandType.RCT_SPLITTER)
            {
                rail_command[cmd].param1[subcmd] = addPoint.bezier_f.magnitude;
            }
        }
        else if (edit_point_type == enumEditPointType.EPT_ENTER)
        {
            // For an elevator entry, only bezier_r of the edited copy is written into the stored
            // vertex.
            float degree = addPoint.degree;
            float range = addPoint.bezier_r.magnitude;
            RailVertex vertex = rail_vertex_list[edit_point_pos_1][edit_point_pos_2 - 1];
            vertex.bezier_r = addPoint.bezier_r;
            rail_vertex_list[edit_point_pos_1][edit_point_pos_2 - 1] = vertex;
        }

        edit_rend();
        // The backup is cleared first, so the following editpoint_cancel only returns to selection
        // instead of rolling back.
        edit_point_backup = null;
        editpoint_cancel();
    }
    /// <summary>
    /// If a backup exists, it is pushed back into the temporary course, then selection mode is
    /// shown again.
    /// </summary>
    public void editpoint_cancel()
    {
        if (edit_point_backup != null)
        {
            addPoint = edit_point_backup;
            editpoint_update();
        }

        addPoint = null;
        edit_sub_mode = enumEditSubMode.ESM_SELECT;
        rail_const.EditClear();
        rail_const.DrawEditingSphere();
        rail_const.DrawEditingSphereElevator();
    }

    /// <summary>
    /// Setter used by the parameter dialogs: it recomputes the bank, then redraws the elevator or
    /// the point being edited.
    /// </summary>
    public RailVertex editpoint_target
    {
        get
        {
            return addPoint;
        }
        set
        {
            addPoint = value;
            addPoint.bankUpdate();
            if (edit_sub_mode == enumEditSubMode.ESM_EDIT_ELEVATOR)
            {
                editelevator_update();
            }
            else
            {
                editpoint_update();
            }
        }
    }

    /// <summary>
    /// addPoint.index names the elevator's command, and a clone of that command is kept so
    /// editelevator_cancel can restore it.
    /// </summary>
    private void onEditElevator()
    {
        editelevator_command_backup = rail_command[addPoint.index].Clone();

        edit_sub_mode = enumEditSubMode.ESM_EDIT_ELEVATOR;
        rail_const.EditClear();
        rail_const.DrawEditingElevator(addPoint, ref add_handle_pos);

        SceneManager.LoadScene("EditParamElevator", LoadSceneMode.Additive);
    }

    public void editelevator_update()
    {
        rail_const.DrawEditingElevatorUpdate(addPoint);
        rail_const.DrawEditingElevator(addPoint, ref add_handle_pos);
    }

    /// <summary>
    /// Dropping the backup before calling editelevator_cancel turns the cancel into a plain rebuild
    /// and return to selection.
    /// </summary>
    public void editelevator_decide()
    {
        course_edit_flag = true;
        editelevator_command_backup = null;
        editelevator_cancel();
    }

    /// <summary>
    /// Restores the command when a backup exists, rebuilds the course with edit_rend, and shows the
    /// selection spheres again.
    /// </summary>
    public void editelevator_cancel()
    {
        //変更もとにもどす
        if( editelevator_command_backup != null )
        {
            rail_command[addPoint.index] = editelevator_command_backup;
            editelevator_command_backup = null;
        }

        addPoint = null;
        edit_rend();

        edit_sub_mode = enumEditSubMode.ESM_SELECT;
        rail_const.EditClear();
        rail_const.DrawEditingSphere();
        rail_const.DrawEditingSphereElevator();
    }


    public void view_cam_height(float dy)
    {
    }


    /// <summary>
    /// A null vertex leaves the current target in place.
    /// </summary>
    private void edit_cam_set_target(RailVertex rv)
    {
        if (rv != null)
        {
            edit_cam_target = rv.Clone();
        }
    }
    /// <summary>
    /// Aims the main camera at edit_cam_target from the chosen axis at distance edit_cam_distance -
    /// edit_cam_offset. Rotation view returns early and leaves the camera where orbit drags put it.
    /// </summary>
    private void edit_cam_set()
    {

        cam_type = enumCamType.CT_EDIT;
        edit_cam_dir_vec = new Vector3(0, 0, 1);
        switch (edit_cam_dir_type)
        {
            case enumCamDir.CD_XY:
                edit_cam_dir_vec = new Vector3(0, 0, 1);
                break;
            case enumCamDir.CD_XZ:
                edit_cam_dir_vec = new Vector3(0, -1, 0);
                break;
            case enumCamDir.CD_YZ:
                edit_cam_dir_vec = new Vector3(1, 0, 0);
                break;
            // The side view looks across the track: the forward handle is flattened and turned 90
            // degrees about y. Example: forward (1, 0, 0) gives a view direction of (0, 0, -1).
            // Without a vertex it falls back to looking along +z.
            case enumCamDir.CD_SIDE: {
                    RailVertex refv = addPoint;
                    if (refv == null)
                    {
                        refv = last_vertex;
                    }
                    edit_cam_dir_vec = new Vector3(0, 0, 1);
                    if (refv != null)
                    {
                        Vector3 v = refv.bezier_f;
                        v.y = 0;
                        Quaternion q = Quaternion.Euler(0, 90, 0);

                        edit_cam_dir_vec = (q * v).normalized;
                    }

                    break;
                }
            case enumCamDir.CD_ROTATION:
                return;
        }

        // The top view (XZ) is not reversed.
        if (edit_cam_reverse_flag && edit_cam_dir_type != enumCamDir.CD_ROTATION && edit_cam_dir_type != enumCamDir.CD_XZ)
        {
            edit_cam_dir_vec = -edit_cam_dir_vec;
        }

        // Example: target (2, 3, 0) in the XY view with no zoom puts the camera at (2, 3, -10)
        // looking along +z.
        Vector3 pos = edit_cam_target.point - edit_cam_dir_vec * (edit_cam_distance - edit_cam_offset );
        MainCam.transform.position = pos;

        MainCam.transform.LookAt(edit_cam_target.point);
    }


    /// <summary>
    /// Nothing is checked until fall_check_time reaches 1 second. The timer starts at 0 and resets
    /// after every respawn, so a respawned ball gets a second before the next check. A ball below y
    /// = 0 is respawned.
    /// </summary>
    private void ball_fall_check()
    {
        if (ballobj == null)
        {
            return;
        }

        if (fall_check_time < 1)
        {
            fall_check_time += Time.deltaTime;
            return;
        }

        for (int i = 0; i < ballobj.Length; i++)
        {
            if (ballobj[i].transform.position.y < 0)
            {
                ball_reborn(ballobj[i]);
                fall_check_time = 0;
            }
        }
    }

    /// <summary>
    /// Turning the test off empties ballobj first, so ball_fall_check loops over nothing, then
    /// destroys every child of Balls.
    /// </summary>
    public void ball_test(bool enable)
    {
        ball_test_enable = enable;
        if (enable)
        {
            ball_init();
        }
        else
        {
            ballobj = new GameObject[0];
            GameObject balls_go = GameObject.Find("Balls");
            foreach (Transform child in balls_go.transform)
            {
                Destroy(child.gameObject);
            }
        }
    }

    /// <summary>
    /// Reads the elevator start, restart point and camera list from Constract. It replaces all
    /// balls and resets the elevator.
    /// </summary>
    private void ball_init()
    {
        ball_elevator_pos = rail_const.elevator_ball_point();
        ball_init_pos = rail_const.ball_restart_point();
        camera_param = rail_const.get_camera_list();

        GameObject balls_go = GameObject.Find("Balls");
        foreach (Transform child in balls_go.transform)
        {
            Destroy(child.gameObject);
        }
        // Destroy takes effect at the end of the frame, so DetachChildren takes the old balls out
        // of Balls at once.
        balls_go.transform.DetachChildren();
        rail_const.elevator_reset();

        //リフトからの登場か？
        if (ball_elevator_pos == Vector3.zero)
        {
            //通常登場
            ballobj = new GameObject[1];
            //ボールを追加
            ballobj[0] = Instantiate(prefab_ball, ball_init_pos, Quaternion.identity, balls_go.transform);
            Rigidbody ball_rb = ballobj[0].GetComponent<Rigidbody>();
            ball_rb.useGravity = true;
        }
        else
        {
            // An elevator start gives as many balls as SaveData.savedata_ball_count returns,
            // stacked in the elevator column. Example with width w: 18w + 0.125, then 17w + 0.125,
            // and so on.
            int ball_elevator_max = SaveData.savedata_ball_count();
            ballobj = new GameObject[ball_elevator_max];

            Vector3 pos = ball_elevator_pos;
            pos.y = elevator.ELEVATOR_WIDTH * 18 + 0.125f;

            for (int ball_i = 0; ball_i < ballobj.Length; ball_i++)
            {
                //インスタンス化
                //リフトから
                ballobj[ball_i] = Instantiate(prefab_ball, pos, Quaternion.identity, balls_go.transform);
                Rigidbody ball_rb = ballobj[ball_i].GetComponent<Rigidbody>();
                ball_rb.useGravity = true;
                pos.y -= elevator.ELEVATOR_WIDTH;
            }
        }

        // Test balls are kept silent.
        for (int ball_i = 0; ball_i < ballobj.Length; ball_i++)
        {
            AudioSource audio = ballobj[ball_i].GetComponent<AudioSource>();
            audio.enabled = false;
        }

        // The first ball becomes the one whose Rigidbody cam_chase_rb refers to.
        ball_current_index = 0;
        ball = ballobj[ball_current_index];
        cam_chase_rb = ball.GetComponent<Rigidbody>();
    }

    /// <summary>
    /// Stops the ball and puts it back at the current start. Elevator starts use the same top
    /// height as ball_init plus elevator_offset_get.
    /// </summary>
    private void ball_reborn(GameObject obj)
    {
        obj.GetComponent<Rigidbody>().velocity = Vector3.zero;
        ball_elevator_pos = rail_const.elevator_ball_point();
        ball_init_pos = rail_const.ball_restart_point();
        camera_param = rail_const.get_camera_list();

        if (ball_elevator_pos == Vector3.zero)
        {
            //通常登場
            obj.transform.SetPositionAndRotation(ball_init_pos, Quaternion.identity);
        }
        else
        {
            //リフトからの登場
            float offset = rail_const.elevator_offset_get();
            int ball_elevator_max = SaveData.savedata_ball_count();
            Vector3 pos = ball_elevator_pos;
            pos.y = elevator.ELEVATOR_WIDTH * 18 + 0.125f + offset;
            obj.transform.position = pos;
        }
    }

    /// <summary>
    /// Order reports 9999 to the gesture manager, and IsGestureProcess accepts every gesture.
    /// </summary>
    public int Order { get { return 9999; } }

    private void OnEnable()
    {
        SingletonMonoBehaviour<InputGestureManager>.Instance.RegisterGesture(this);
    }

    private void OnDisable()
    {
        // Unregistering is skipped when the manager instance is already gone.
        if (SingletonMonoBehaviour<InputGestureManager>.Instance == null) return;
        SingletonMonoBehaviour<InputGestureManager>.Instance.UnregisterGesture(this);
    }

    public bool IsGestureProcess(GestureInfo info)
    {
        return true;
    }

    /// <summary>
    /// Records the tap start and copies the main camera into drag_cam, so ScreenToWorld measures
    /// the whole drag against the pose at press time.
    /// </summary>
    public void OnGestureDown(GestureInfo info)
    {
        tap_pos = info.ScreenPosition;
        tap_time = Time.timeSinceLevelLoad;
        drag_cam.CopyFrom(MainCam.GetComponent<Camera>());
        drag_start = ScreenToWorld(info.ScreenPosition);
        drag_delta = Vector3.zero;
        drag_flag = true;
        // drag_cam_flag is true when edit_TouchDown caught no grip; the drag then moves the view
        // instead of editing.
        drag_cam_flag = !edit_TouchDown(info.ScreenPosition);
        drag_cam_start = MainCam.transform.position;
        drag_screen_start = info.ScreenPosition;
        // For orbiting, this records the camera's elevation from the target (positive above) and
        // its horizontal angle from -z (negative on the +x side). OnGestureDrag adds the drag to
        // these angles.
        if (edit_cam_dir_type==enumCamDir.CD_ROTATION )
        {
            //香料の角度を出しておく(ゆくぐりぐり回転用
            Vector3 v = drag_cam_start - edit_cam_target.point;
            Vector3 v0 = v;
            v0.y = 0;
            drag_rotation_dig_y = Vector3.Angle(v0, v);
            if ( v.y < 0)
            {
                drag_rotation_dig_y = -drag_rotation_dig_y;
            }
            v.y = 0;
            v0 = new Vector3(0, 0, -1);
            drag_rotation_dig_x = Vector3.Angle(v0, v);
            if (v.x > 0)
            {
                drag_rotation_dig_x = -drag_rotation_dig_x;
            }
        }
    }

    public void OnGestureUp(GestureInfo info)
    {
        if (!drag_flag)
        {
            return;
        }

        drag_flag = false;

        // A release within 0.5 seconds and 16 pixels of the press is a tap and skips the drag-end
        // handling.
        if (Time.timeSinceLevelLoad - tap_time < 0.5f && Vector3.Distance(info.ScreenPosition, tap_pos) < 16f)
        {
            onTap(info.ScreenPosition);
            return;
        }

        if (drag_cam_flag)
        {
            if (edit_cam_dir_type == enumCamDir.CD_ROTATION)
            {
                //' パネルで指定しているので動かさない
            }
            else
            {
                // After panning an axis view, the target moves by the same amount, so later zooms
                // and edit_cam_set keep the panned view.
                edit_cam_target.point += (MainCam.transform.position - drag_cam_start);
                if (edit_mode == enumEditMode.EM_CAMERA)
                {
                    editcam_update();
                }
            }
        }
        else
        {
            edit_TouchUp();
        }

        drag_delta = Vector3.zero;
    }

    public void OnGestureDrag(GestureInfo info)
    {
        if (!drag_flag)
        {
            return;
        }
        if (Time.timeScale == 0)
        {
            return;
        }

        // Screen movement since the press, scaled so the full screen height equals 180. Example:
        // on a 1080-pixel screen, a 540-pixel drag gives 90.
        Vector3 diff = info.ScreenPosition - drag_screen_start;
        float rx = 180.0f / Screen.height;
        diff.x *= rx;
        diff.y *= rx;

        if (drag_cam_flag)
        {
            Vector3 pos = ScreenToWorld(info.ScreenPosition);
            drag_delta = pos - drag_start;
            if (edit_mode == enumEditMode.EM_CAMERA)
            {
                Vector3 v = drag_cam_start;
                v.x -= drag_delta.x;
                v.y -= drag_delta.y;
                v.z -= drag_delta.z;
                MainCam.transform.position = v;
            }
            else if (edit_cam_dir_type == enumCamDir.CD_ROTATION)
            {
                //カメラの位置を角度で回転する

                if (diff.x == 0)
                {
                    // A drag with no horizontal movement leaves the camera as it is, even if it
                    // moved vertically.
                    return;
                }
                //香料の角度を出しておく 上のタッチでセット
                float kaku_x = drag_rotation_dig_x + diff.x;
                float kaku_y = drag_rotation_dig_y - diff.y;
                float sayu = 80;
                if (kaku_y > sayu)
                {
                    kaku_y = sayu;
                }
                if (kaku_y < -sayu)
                {
                    kaku_y = -sayu;
                }
                // The camera orbits at the zoomed distance, with elevation held within -80 to 80
                // degrees, and looks back at the target.
                float range = edit_cam_distance - edit_cam_offset;
                Vector3 v0 = new Vector3(0, 0, -1);
                Quaternion q = Quaternion.Euler(kaku_y, kaku_x, 0);
                MainCam.transform.position = edit_cam_target.point + q * v0 * range;
                MainCam.transform.LookAt(edit_cam_target.point);
            }
            else
            {
                // Axis views pan by moving the camera opposite the world-space drag, so the scene
                // follows the finger.
                MainCam.transform.position = drag_cam_start - drag_delta;
            }
        }
        else
        {
            Vector3 pos = ScreenToWorld(info.ScreenPosition);
            drag_delta = pos - drag_start;
            edit_TouchDrag(drag_delta, diff);
        }
    }


    public void OnGestureFlick(GestureInfo info)
    {
    }

    /// <summary>
    /// Projects a screen point onto the plane at the current viewing distance using the frozen
    /// drag_cam.
    /// </summary>
    Vector3 ScreenToWorld(Vector3 delta)
    {
        delta.z = (edit_cam_distance - edit_cam_offset);
        return drag_cam.ScreenToWorldPoint(delta);
    }
    
    float getdist(Vector3 v1, Vector3 v2)
    {
        Vector3 v = v2 - v1;
        return v.magnitude;
    }

    /// <summary>
    /// Starts a MAIN intent with the HOME category from the current activity, which brings up the
    /// home screen while the app keeps running. The Java objects are disposed afterwards.
    /// </summary>
    void home()
    {
        AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject activity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");

        AndroidJavaObject intent = new AndroidJavaObject("android.content.Intent", new object[] { "android.intent.action.MAIN" });
        intent.Call<AndroidJavaObject>("addCategory", "android.intent.category.HOME");
        intent.Call<AndroidJavaObject>("setFlags", 0x10000000);
        activity.Call("startActivity", intent);

        intent.Dispose();
        activity.Dispose();
        unityPlayer.Dispose();
    }

    #region アラートダイアログ Question

    /// <summary>
    /// Prompt shown before discarding unsaved changes, and the titles of the slot picker.
    /// </summary>
    const string dig_mesg_neversaved = "Course has been changed.\nDo you want to save?";
    const string dig_mesg_saveas = "Save to";
    const string dig_mesg_loadfrom = "Load from";

    public void dialog_result_cancel()
    {
    }
    #endregion


    #region コース 保存読込
    //-------------------------
    // コース保存
    //-------------------------
    private bool _save(int slot)
    {
        // current_save_slot is set before the save runs and stays set even if CourceData.save
        // returns false.
        current_save_slot = slot;

        //タイルの透過をEditに戻す
        GameObject edit = GameObject.Find("CourseEditing");
        foreach (Transform child in edit.transform)
        {
            child.gameObject.layer = LayerEditObject;
        }

        //スクリーンショット作成
        int W = Screen.width;
        // The thumbnail is a centred 4:3 crop of the full screen height. Example: a 1920 by 1080
        // screen gives w = 1440 and a rectangle starting at x = 240.
        int H = Screen.height;
        int h= H;
        int w = h * 4 / 3;
        Rect rect = new Rect((W-w)/2, 0, w, h);

        //ファイル名
        string savename = Application.persistentDataPath + "/slot" + slot;

        //Capture Camera
        GameObject cap_cam = GameObject.Find("Capture Camera");
        Camera cam = cap_cam.GetComponent<Camera>();
        Capture cap_script = cap_cam.GetComponent<Capture>();
        // The thumbnail is taken from saved camera 0 and written as JPG under the name slot plus
        // the slot number in the persistent data folder.
        cam.transform.position = rail_cam[0].point;
        cam.transform.rotation = Quaternion.Euler(rail_cam[0].rot);
        cap_script.Take(cam, rect, savename, false, Capture.Format.JPG);

        cam.enabled = false;

        //csv化して保存

        bool result = CourceData.save(slot, rail_command, rail_vertex_list, rail_cam);
        // Only a successful save makes the slot the one Start reopens and clears course_edit_flag.
        if (result)
        {
            SaveData.savedata_current_course = slot;
            course_edit_flag = false;
        }
        return result;
    }

    private bool save_isneed()
    {
        return course_edit_flag;
    }

    //-------------------------
    // コース作成  (未保存なら保存)
    //-------------------------
    public void course_new()
    {
        // With unsaved changes, a dialog offers saving first (course_new_save), starting over
        // without saving (edit_init) or cancel.
        if (save_isneed())
        {
            CanvasDialog.DialogParam(dig_mesg_neversaved, course_new_save, edit_init, dialog_result_cancel);
        }
        else
        {
            edit_init();
        }
    }
    public void course_new_save()
    {
        // A course with no slot, or one tied to the export slot, is not saved in place. A slot
        // picker opens and continues in course_new_saveas.
        if (current_save_slot < 0 || current_save_slot == CanvasDialogSave.EXPORT_SLOT)
        {
            //新規作成だったら保存名指定
            CanvasDialogSave.DialogParam(dig_mesg_saveas, true, course_new_saveas, false);
            return;
        }

        if (! _save( current_save_slot ) )
        {
            return;
        }

        edit_init();
    }
    /// <summary>
    /// A negative slot stops here, and a failed save stops before the course is cleared.
    /// </summary>
    private void course_new_saveas(int slot)
    {
        if (slot < 0)
        {
            return;
        }

        if (! _save( slot ))
        {
            return;
        }

        edit_init();
    }


    //-------------------------
    // コース読込  (未保存なら保存)
    //-------------------------
    public void course_load()
    {
        // Same prompt as course_new, but either way the flow continues to the load picker.
        if (save_isneed())
        {
            CanvasDialog.DialogParam(dig_mesg_neversaved, course_load_save, course_load_select, dialog_result_cancel);
        }
        else
        {
            course_load_select();
        }
    }
    /// <summary>
    /// Saves in place when possible, otherwise asks for a slot through course_load_save_slot; the
    /// load picker follows only after a successful save.
    /// </summary>
    public void course_load_save()
    {
        if (current_save_slot < 0 || current_save_slot == CanvasDialogSave.EXPORT_SLOT)
        {
            //新規作成だったら保存名指定
            CanvasDialogSave.DialogParam(dig_mesg_saveas, true, course_load_save_slot, false);
            return;
        }

        if (! _save(current_save_slot) )
        {
            return;
        }

        course_load_select();
    }
    public void course_load_save_slot(int slot)
    {
        if (slot < 0)
        {
            return;
        }

        if (!_save(slot))
        {
            return;
        }

        //セーブ後セレクトへ
        course_load_select();
    }

    /// <summary>
    /// The chosen slot goes to course_load_slot.
    /// </summary>
    public void course_load_select()
    {
        CanvasDialogSave.DialogParam(dig_mesg_loadfrom, false, course_load_slot, true);
    }

    //ロードスロット指定
    private void course_load_slot(int slot)
    {
        if (slot < 0)
        {
            return;
        }

        // Choosing the export slot starts the plugin import instead of reading a file here, and
        // loading continues in import_callback.
        if (slot == CanvasDialogSave.EXPORT_SLOT)
        {
            //ファイルをコピーしてくる
            import_exec();
            return;
        }

        // A null load result falls back to a new course.
        CourceData course = CourceData.load(slot);
        if (course == null)
        {
            edit_init();
            return;
        }
        // The loaded lists replace the current ones, camera 0 is selected, and the course counts
        // as saved in this slot.
        rail_command = course.getCommanList();
        rail_vertex_list = course.getVertexList();
        rail_cam = course.rail_cam_list;
        rail_cam_current = 0;

        current_save_slot = slot;
        course_edit_flag = false;

        edit_rend();

        //Editモードの反映
        if (last_vertex == null)
        {
            editmode_change(enumEditMode.EM_EDIT);
            editmode_button(enumEditMode.EM_EDIT);
        }
        else
        {
            editmode_change(enumEditMode.EM_ADD);
            editmode_button(enumEditMode.EM_ADD);
            edit_cam_set_target(last_vertex);
            edit_cam_set();
        }

        //save_current_course保存          
        SaveData.savedata_current_course = slot;
    }

    /// <summary>
    /// Calls the plugin's static course_import with the activity, the names Script and
    /// import_callback, the data folder with a trailing slash, and the export slot number.
    /// </summary>
    private void import_exec()
    {
        string dir = Application.persistentDataPath + "/";
        AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject activity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
        AndroidJavaClass serviceClass = new AndroidJavaClass("jp.gr.java_conf.altador.mor_android_plugin.Consent");
        serviceClass.CallStatic("course_import", activity, "Script", "import_callback", dir, CanvasDialogSave.EXPORT_SLOT);
        serviceClass.Dispose();
        activity.Dispose();
        unityPlayer.Dispose();
    }

    /// <summary>
    /// Loads the export slot the same way course_load_slot loads a numbered slot; param is not
    /// read.
    /// </summary>
    private void import_callback(string param)
    {
        //ファイルをコピーしてくる
        int slot = CanvasDialogSave.EXPORT_SLOT;
        CourceData course = CourceData.load(slot);
        if (course == null)
        {
            edit_init();
            return;
        }
        rail_command = course.getCommanList();
        rail_vertex_list = course.getVertexList();
        rail_cam = course.rail_cam_list;
        rail_cam_current = 0;

        current_save_slot = slot;
        course_edit_flag = false;

        edit_rend();

        //Editモードの反映
        if (last_vertex == null)
        {
            editmode_change(enumEditMode.EM_EDIT);
            editmode_button(enumEditMode.EM_EDIT);
        }
        else
        {
            editmode_change(enumEditMode.EM_ADD);
            editmode_button(enumEditMode.EM_ADD);
            edit_cam_set_target(last_vertex);
            edit_cam_set();
        }

        //save_current_course保存          
        SaveData.savedata_current_course = slot;
    }


    /// <summary>
    /// Saves in place when the course has a numbered slot, otherwise behaves like course_saveas.
    /// </summary>
    public void course_save()
    {
        if (current_save_slot < 0 || current_save_slot == CanvasDialogSave.EXPORT_SLOT)
        {
            //初新規作成だったら保存名指定
            course_saveas();
            return;
        }

        if (! _save(current_save_slot))
        {
            return;
        }

    }

    public void course_saveas()
    {
        CanvasDialogSave.DialogParam(dig_mesg_saveas, true, course_saveas_slot, true);
    }
    /// <summary>
    /// After the local save, choosing the export slot also passes the data folder and slot to the
    /// plugin's course_export.
    /// </summary>
    private void course_saveas_slot(int slot)
    {
        if (slot < 0)
        {
            return;
        }

        if( ! _save(slot) )
        {
            return;
        }

        //保存先がExportだったらさらに転送
        if (slot == CanvasDialogSave.EXPORT_SLOT)
        {
            string dir = Application.persistentDataPath + "/";
            AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject activity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
            AndroidJavaClass serviceClass = new AndroidJavaClass("jp.gr.java_conf.altador.mor_android_plugin.Consent");
            serviceClass.CallStatic("course_export", activity, dir, slot);
        }
    }

    /// <summary>
    /// Same prompt as course_new, but either way the flow ends in course_exit_exit.
    /// </summary>
    public void course_exit()
    {
        if (save_isneed())
        {
            CanvasDialog.DialogParam(dig_mesg_neversaved, course_exit_save, course_exit_exit, dialog_result_cancel);
        }
        else
        {
            course_exit_exit();
        }
    }

    /// <summary>
    /// Follows the same rules as course_new_save, ending in course_exit_exit only after a
    /// successful save.
    /// </summary>
    private void course_exit_save()
    {
        if (current_save_slot < 0 || current_save_slot == CanvasDialogSave.EXPORT_SLOT)
        {
            //新規作成だったら保存名指定
            CanvasDialogSave.DialogParam(dig_mesg_saveas, true, course_exit_save_slot, false);
            return;
        }

        if (! _save(current_save_slot))
        {
            return;
        }

        course_exit_exit();
    }
    private void course_exit_save_slot(int slot)
    {
        if (slot < 0)
        {
            return;
        }

        if (! _save(slot))
        {
            return;
        }

        course_exit_exit();
    }

    /// <summary>
    /// Loads the Main scene in single mode, which unloads the editor.
    /// </summary>
    private void course_exit_exit()
    {
        //保存済

        SceneManager.LoadScene("Main");
    }

    #endregion


    //単発、即確認
    public enum enumEditMode
    {
        EM_NONE,
        EM_ADD,
        EM_EDIT,
        EM_CAMERA,
        EM_MAX
    }

    public enum enumEditSubMode
    {
        /// <summary>
        /// ESM_SELECT waits for a tap. ESM_EDIT_POINT and ESM_EDIT_ELEVATOR have a vertex or an
        /// elevator in addPoint whose grips can be dragged.
        /// </summary>
        ESM_SELECT,
        ESM_EDIT_POINT,
        ESM_EDIT_ELEVATOR,
        ESM_MAX
    }

    private enum enumCamType
    {
        CT_EDIT,
        CT_MAX
    }

    public enum enumCamDir
    {
        CD_XY,
        CD_XZ,
        CD_YZ,
        CD_SIDE,
        CD_ROTATION,
        CD_MAX
    }

    public enum enumCamMoveType
    {
        CMT_HEIGHT,
        CMT_FORWARD,
        CMT_ROTATE,
        CMT_MAX
    }

    //*************************************
    // Editにて使用
    //*************************************

    //編集・追加時での視線方向
    private float edit_cam_distance = 10;

    public enum enumEditPointType
    {
        /// <summary>
        /// EPT_EXIT is entry 0 of a sphere list, whose handle length lives in the owning command.
        /// EPT_ENTER is a stored elevator entry, and EPT_POINT is any other vertex. The type limits
        /// which grips edit_TouchDown allows.
        /// </summary>
        EPT_POINT,
        EPT_EXIT,
        EPT_ENTER,
        EPT_MAX
    }

    /// <summary>
    /// Track definition. edit_init starts a new course with a single elevator command, and
    /// splitter_decide appends more.
    /// </summary>
    private List<RailCommand> rail_command = new List<RailCommand>();
    /// <summary>
    /// One vertex list per section, indexed like rail_const.tempCurrentListIndex(). Each point is
    /// stored relative to the vertex before it.
    /// </summary>
    private List<List<RailVertex>> rail_vertex_list = new List<List<RailVertex>>();
    private List<RailCamera> rail_cam = new List<RailCamera>();

    /// <summary>
    /// -1 means no slot yet. CanvasDialogSave.EXPORT_SLOT is treated like no slot when saving in
    /// place.
    /// </summary>
    private int current_save_slot = -1;

    private GameObject MainCam;
    private Camera main_cam;
    private int LayerEditObject;

    private enumCamType cam_type;
    private enumCamDir edit_cam_dir_type;
    /// <summary>
    /// Set by view_change when the same view is chosen twice; it flips edit_cam_dir_vec except in
    /// the top and rotation views.
    /// </summary>
    private bool edit_cam_reverse_flag;
    private enumCamMoveType cam_move_type;
    private float edit_cam_offset;
    private Vector3 edit_cam_dir_vec;
    private RailVertex edit_cam_target;
    private enumEditMode edit_mode;                             //エディットモード
    private enumEditSubMode edit_sub_mode;                      //エディット中モード（Pointかどうか）
    private enumEditPointType edit_point_type;
    private float editcam_drag_degree;  // 角度引っ掛かり回避

    //*****************
    // 追加修正
    //******************
    private enumAddType edit_add_type;
    /// <summary>
    /// The vertex being previewed or edited, in world coordinates until a decide method converts
    /// it. It is null when nothing is open, which edit_TouchDown treats as nothing to grab.
    /// </summary>
    private RailVertex addPoint;

    private Vector3 drag_start_point;
    /// <summary>
    /// World positions of the grips from the DrawEditing calls, tested by edit_TouchDown for
    /// DM_HANDLE and DM_PREVHANDLE.
    /// </summary>
    private Vector3 add_handle_pos;
    private Vector3 prev_handle_pos;
    private enumDragMode edit_drag_mode;
    //Curve
    private float edit_add_curve_radius = 1;
    private float edit_add_curve_degree = 180;
    private float edit_add_curve_bank;
    private float edit_add_curve_offset;
    private float edit_add_curve_runway_pre = 1;
    private float edit_add_curve_runway_post = 1;

    //Loop
    private float edit_add_loop_radius = 1;
    private float edit_add_loop_offset = 0.3f;
    /// <summary>
    /// Section index and sphere-list entry of the vertex open in edit mode. Entry k maps to
    /// rail_vertex_list[section][k - 1].
    /// </summary>
    private int edit_point_pos_1;
    private int edit_point_pos_2;
    /// <summary>
    /// Copy of the vertex when editing began; editpoint_cancel writes it back unless
    /// editpoint_decide cleared it.
    /// </summary>
    private RailVertex edit_point_backup;

    //Elevator
    private RailCommand editelevator_command_backup;

    //タッチ処理
    private Vector3 drag_start;
    /// <summary>
    /// Copies of the main camera used for drag projection and for pick-radius measurement.
    /// </summary>
    private Camera drag_cam;
    private Camera test_cam;
    private bool drag_flag = false;
    /// <summary>
    /// True while a drag moves the view rather than a grip.
    /// </summary>
    private bool drag_cam_flag = false;
    private Vector3 drag_cam_start;
    private Vector3 drag_screen_start;
    /// <summary>
    /// Base orbit angles recorded at press time in rotation view.
    /// </summary>
    private float drag_rotation_dig_x;  //主光線の角度  カメラ回転に必要
    private float drag_rotation_dig_y;
    private Vector3 tap_pos;
    private float tap_time;
    private Vector3 drag_delta;

    //コース更新
    private Constract rail_const;
    /// <summary>
    /// Set by every decide method and cleared by a successful save, a load or edit_init.
    /// course_new, course_load and course_exit prompt to save while it is true.
    /// </summary>
    private bool course_edit_flag;

    /// <summary>
    /// End of the course as rebuilt by buildTemporary. Null means there is no end to extend, which
    /// blocks add mode.
    /// </summary>
    private RailVertex last_vertex;

    //******************
    // ボールの初期化
    //******************
    private GameObject[] ballobj;
    /// <summary>
    /// Vector3.zero here is taken as having no elevator start, so one ball spawns at ball_init_pos.
    /// </summary>
    private Vector3 ball_elevator_pos;
    private Vector3 ball_init_pos;
    /// <summary>
    /// Remembered so edit_rend re-creates the test balls after each rebuild while the test is on.
    /// </summary>
    private bool ball_test_enable;
    private GameObject ball;

    //-------------------
    // カメラ初期化
    //-------------------
    //保存されたカメラデータを受け取る
    private List<RailCamera> camera_param;
    private int camera_index;
    private Vector3 camera_offset;


    //-------------------
    // カメラ切り替え
    //-------------------
    private int rail_cam_current;

    //-------------------
    // GameMain
    //-------------------
    //ボールの配列番号
    private int ball_current_index;
    //追跡
    private Rigidbody cam_chase_rb;

    //落下
    private float fall_check_time = 0;
}
