/*
 * Builds a rail course in the scene, either from a text resource or from command and vertex lists
 * handed in by an editor, and draws live previews for editing it. loadFromFile parses
 * tab-separated lines into commands (elevators, two-way switches), camera entries and
 * relative-position vertex segments. loadTemporary replays the commands to place elevators and
 * switches, records every exit in exit_info, and turns the relative segments into absolute ones in
 * vertex_list, one per exit. rail then samples a cubic Bezier between each vertex pair, drawing
 * two edge lines from scaled copies of parts plus a tube mesh per side. Awake must run first, and
 * the Draw* preview methods index exit_info with rail_current_line, which buildTemporary sets.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;

/// <summary>コースの建設クラス</summary>
public class Constract : MonoBehaviour {
    /// <summary>コースのゲームオブジェクトの親</summary>
    public GameObject parts;							// コースゲームオブジェクトの親

    /// <summary>風車ゲームオブジェクト</summary>
    public GameObject windmill;							// 風車ゲームオブジェクト

    /// <summary>２分割スイッチゲームオブジェクト</summary>
    public GameObject switcher2;						// ２分割するスイッチゲームオブジェクト

    /// <summary>エレベータ</summary>
    public GameObject prefab_elevator;          		// エレベータ

    /// <summary>DBG表示用GameObject</summary>
    //-- dbgline
    public GameObject prefab_dbgline;

    /// <summary>メッシュレールGameObject</summary>
    //-- mesh
    public GameObject prefab_mesh_rail;

    /// <summary>メッシュレールのマテリアル</summary>
    public Material rail_material;

    /// <summary>メッシュレールのマテリアル（強調表示用）</summary>
    public Material rail_material_red;

    /// <summary>ハンドルのライン</summary>
    //-- handle
    public GameObject prefab_handleline;
    /// <summary>
    /// Marker placed at the vertex being edited; prefab_add_handle marks the tip of each Bezier
    /// handle.
    /// </summary>
    public GameObject prefab_add_point;
    public GameObject prefab_add_handle;

    /// <summary>前座標点</summary>
    public GameObject prefab_add_prevpoint;

    /// <summary>
    /// Set by elevator_build, so after loadTemporary it holds the value from the last elevator
    /// command.
    /// </summary>
    private Vector3 ball_elevator_pos;						// エレベータボールスタート位置
    private Vector3 ball_init_pos;							// ボールスタート位置

    private int LayerEditObject;							// エディットオブジェクトのレイヤー
    /// <summary>
    /// Exit position of the last built elevator; _elevator_enter_pos overwrites its y in place,
    /// while x and z stay from elevator_build.
    /// </summary>
    private Vector3 elevator_enter_pos;						// エレベータから出てくる座標点
    /// <summary>
    /// Exit direction and handle length of the last built elevator; AddEnterElevator rescales it to
    /// length 0.05 and the new length persists.
    /// </summary>
    private Vector3 elevator_enter_bezier;                  // エレベータから出てくる際の方向と距離

    private List<RailCommand> temp_rail_command = new List<RailCommand>();  // 一時レールコマンド                             
    /// <summary>
    /// Segments whose points are offsets chained from the previous point, not positions;
    /// addTempVertex consumes them in exit order, one per exit.
    /// </summary>
    private List<List<RailVertex>> temp_rail_vertex_list;	// 一時レール座標
    private bool temp_vertex_list_end;						// 一時レールがエレベータで座標リストを分けたかどうか

    /// <summary>
    /// Exit start vertices in creation order: one per elevator, two per switch.
    /// </summary>
    private List<RailVertex> start_point;					// それぞれのレールの始点
    /// <summary>
    /// Absolute-position segments; segment i belongs to exit_info[i], and rail relies on the two
    /// counts matching.
    /// </summary>
    private List<List<RailVertex>> vertex_list;				// 部分的なレール座標（コマンドに依存した分割リスト）
    /// <summary>
    /// One entry per exit, aligned with exit_info: "i" for an elevator and "i,0"/"i,1" for the two
    /// branches of a switch, where i is the command index.
    /// </summary>
    private List<string> rail_cmd_info = new List<string>();                        // レールコマンド情報
    private List<GameObject> elevator_list;					// エレベータリスト

    private Transform course_parent;						// コースの親
    private Transform course_editing_parent;				// コース編集時の親

    /// <summary>
    /// Edge points left by the last segment that rail drew.
    /// </summary>
    private Vector3 rail_last_r = Vector3.zero;				// レールの右端
    private Vector3 rail_last_l = Vector3.zero;				// レールの左端
    private List<ExitInfo> exit_info = new List<ExitInfo>();                        // 出口情報
    /// <summary>
    /// Index into exit_info/vertex_list of the segment open for editing; -1 until buildTemporary
    /// finds one, and preview methods would throw while it is -1.
    /// </summary>
    private int rail_current_line = -1;                     // レールの現在位置（サブスプリットにも依存する）

    private List<RailCamera> temp_camera_list;				// 一時カメラリスト
    /// <summary>
    /// Points per tube ring; mesh_add steps 360/10 = 36 degrees between them.
    /// </summary>
    private const int mesh_circle_div = 10;					// メッシュの分割数
    private List<Vector3> mesh_vertex_l = new List<Vector3>();				// メッシュの左頂点
    private List<Vector3> mesh_vertex_r = new List<Vector3>();				// メッシュの右頂点
    private List<Vector3> line_vertex_l = new List<Vector3>();                              // ライン描画の左頂点
    private List<Vector3> line_vertex_r = new List<Vector3>();                              // ライン描画の右頂点

    /// <summary>
    /// Vertices produced by the latest curve or loop preview, returned by the matching Decide
    /// method.
    /// </summary>
    private List<RailVertex> add_vertex;					// 追加するレールの点

    /// <summary>コースのスタート位置を取得する</summary>
    public Vector3 ball_restart_point() {
        return ball_init_pos;
    }

    /// <summary>エレベータのレール位置を取得する</summary>
    public Vector3 elevator_ball_point() {
        return ball_elevator_pos;
    }

    /// <summary>カメラの位置を取得する</summary>
    public List<RailCamera> get_camera_list()
    {
		return (temp_camera_list);
    }

    /// <summary>レールコマンド情報を返す</summary>
    public List<string> get_rail_cmd_info(){
        return (rail_cmd_info);
    }

    /// <summary>コマンドコマンドの位置を返す</summary>
    public int get_rail_cmd_line(int line, ref int subline){
        // Out-of-range lines return -1 and leave subline untouched. Elevator exits report subline
        // 0 because elevator_build never sets it.
        if (exit_info.Count <= line){
            return (-1);
        }
        subline = exit_info[line].command_subline;
        return(exit_info[line].command_line);
    }

    /// <summary>コースを構築する</summary>
    public void build(string file)
    {
        // The order is required: loadFromFile fills the temporary lists, loadTemporary places
        // objects and absolute vertices, and rail draws from them.
        loadFromFile(file);
        loadTemporary();
        rail();
        float ball_r = 0.25f;
        // The ball starts 0.25 ahead of the first vertex along its forward handle, then is lifted
        // by its radius: point (0,5,0) with bezier_f (2,0,0) gives (0.25,5,0), then (0.25,5.25,0).
        if (vertex_list.Count > 0)
        {
            List<RailVertex> tmp = vertex_list[0];
            RailVertex v = tmp[0];
            ball_init_pos = v.point + v.bezier_f.normalized * ball_r;
        }
        else
        {
            ball_init_pos = Vector3.zero;
        }
        ball_init_pos.y += ball_r;
    }

    /// <summary>仮コースを構築する</summary>
    public RailVertex buildTemporary(List<RailCommand> command, List<List<RailVertex>> temp_vertex, List<RailCamera> temp_camera)
    {
        // Stores the caller's list references, not copies, so later edits such as
        // DrawEditingElevatorUpdate change the caller's lists.
        temp_rail_command = command;
        temp_rail_vertex_list = temp_vertex;
        temp_camera_list = temp_camera;
        loadTemporary();
        rail();
        rail_current_line = -1;
        RailVertex v = null;
        // Picks the first exit whose segment ends in a plain RVT_POINT; segments ending in another
        // type, such as an elevator entry, are passed over. The returned end vertex is null when
        // none qualifies, and rail_current_line then stays -1.
        for (int i = 0; i < exit_info.Count; i++)
        {
            List<RailVertex> tmp = vertex_list[i];
            if (tmp.Count == 0)
            {
                break;
            }
            RailVertex pnt = tmp[tmp.Count - 1];
            if (pnt.type != RailVertex.enumRailVertexType.RVT_POINT)
            {
                continue;
            }
            v = pnt;
            rail_current_line = i;
            break;
        }

        float ball_r = 0.25f;
        if (vertex_list.Count > 0)
        {
            List<RailVertex> tmp = vertex_list[0];
            RailVertex tm2 = tmp[0];
            ball_init_pos = tm2.point + tm2.bezier_f.normalized * ball_r;
        }
        else
        {
            ball_init_pos = Vector3.zero;
        }
        ball_init_pos.y += ball_r;
        return (v);
    }

    //---------------------------------------------------------------------
    private void Awake()
    {
        // An object named "Course" must exist or this throws; "CourseEditing" is optional, but
        // every preview method draws under it.
        LayerEditObject = LayerMask.NameToLayer("EDIT");

        course_parent = GameObject.Find("Course").transform;
        GameObject obj3d = GameObject.Find("CourseEditing");
        if (obj3d)
        {
            course_editing_parent = obj3d.transform;
        }
    }

    // 初期化
    private void initTemporary()
    {
		temp_rail_command = new List<RailCommand>();
		temp_rail_vertex_list = new List<List<RailVertex>>();
		temp_camera_list = new List<RailCamera>();
    }

    // FileREadr

    /// <summary>コースのファイルを読み込んで仮コースを作る</summary>
    private void loadFromFile(string name){
		// Lines are split on '\n' only, so a trailing '\r' stays; prefix tests still match, but
		// the exact Equals("END") test needs a bare line. Resources.Load must find a TextAsset, or
		// the cast or the .text access throws.
		temp_rail_command = new List<RailCommand>();
		temp_rail_vertex_list = new List<List<RailVertex>>();
        temp_camera_list = new List<RailCamera>();
		TextAsset rail_text = (TextAsset)Resources.Load(name);
		string load_text = rail_text.text;
		string[] line = load_text.Split('\n');
		List<RailVertex> rail_vertex = null;
		for (int line_curr = 0; line_curr < line.Length; line_curr++)
		{
			if (line[line_curr].StartsWith(";"))
            {
                continue;
            }
            else if (line[line_curr].StartsWith("ELEVATOR_BUILD"))
            {
                // Position is read from cell 1 onward, the rotation in degrees from cell 4 and the
                // exit handle length from cell 5.
                string[] cell = line[line_curr].Split('\t');
                Vector3 pos = RailVertex.cell_to_vec(cell, 1);
                float deg = float.Parse(cell[4], CultureInfo.InvariantCulture);
                float enter_len = float.Parse(cell[5], CultureInfo.InvariantCulture);
                RailCommand cmd = RailCommand.CreateElevator(pos, deg, enter_len);
                temp_rail_command.Add(cmd);
			}
			else if (line[line_curr].StartsWith("ELEVATOR_ENTER"))
			{
                string[] cell = line[line_curr].Split('\t');
                float offset = float.Parse(cell[1], CultureInfo.InvariantCulture);
                // Ignored unless the current segment has vertices. Otherwise it closes that
                // segment with an elevator-entry marker (degree -1, handles forward*offset) and
                // opens an empty one; rail later replaces the marker with a real entry vertex.
                if (rail_vertex != null && rail_vertex.Count > 0)
                {
					rail_vertex = temp_rail_vertex_list[temp_rail_vertex_list.Count - 1];
                    RailVertex tmpRV = new RailVertex();
                    tmpRV.type = RailVertex.enumRailVertexType.RVT_ENTERTOELEVATOR;
                    tmpRV.degree = -1f;
                    tmpRV.bezier_f = Vector3.forward * offset;
                    tmpRV.bezier_r = Vector3.forward * offset;
                    rail_vertex.Add(tmpRV);
                    temp_rail_vertex_list.Add(new List<RailVertex>());
                    rail_vertex = temp_rail_vertex_list[temp_rail_vertex_list.Count - 1];
                }
			}
			else if (line[line_curr].StartsWith("SWITCH2"))
            {
                string[] cell = line[line_curr].Split('\t');
                float rad1 = float.Parse(cell[1], CultureInfo.InvariantCulture);
                float rad2 = float.Parse(cell[2], CultureInfo.InvariantCulture);
                RailCommand cmd = RailCommand.CreateSplitter(rad1, rad2);
                temp_rail_command.Add(cmd);

                // Opens a new segment only if the current one has points, so back-to-back commands
                // do not leave empty segments.
                if (rail_vertex != null && rail_vertex.Count > 0)
                {
                    temp_rail_vertex_list.Add(new List<RailVertex>());
                    rail_vertex = temp_rail_vertex_list[temp_rail_vertex_list.Count - 1];
                }
			}
			else if (line[line_curr].StartsWith("CAMERA"))
            {
                string[] cell = line[line_curr].Split('\t');
                Vector3 pos = RailVertex.cell_to_vec(cell, 1);
                Vector3 direct = RailVertex.cell_to_vec(cell, 4);
                RailCamera camera = RailCamera.Create(pos, direct);
				temp_camera_list.Add(camera);
            }
			else if (line[line_curr].Equals("END"))
            {
                continue;
            }
            else
            {
                // Lines that fromText cannot parse yield null and are skipped; the first parsed
                // vertex opens the first segment.
                RailVertex vert = RailVertex.fromText(line[line_curr], null);
                if (vert != null)
                {
                    if (rail_vertex == null)
                    {
                        temp_rail_vertex_list.Add(new List<RailVertex>());
                        rail_vertex = temp_rail_vertex_list[temp_rail_vertex_list.Count - 1];
                    }
                    rail_vertex.Add(vert);
                }
            }
        }
    }

    // (vertex)
    // @return	次の追加位置
    private RailVertex addTempVertex(int idx, RailVertex prev)
    {
        // Appends temporary segment idx to the newest vertex_list segment, chaining offsets into
        // absolute points from that segment's first vertex. Start (0,0,0) with offsets
        // (1,0,0),(0,1,0) gives (1,0,0),(1,1,0). Returns a clone of the last added vertex, or a
        // clone of prev when idx has no points; the newest segment must already hold a start
        // vertex.
        List<RailVertex> start_vertex = vertex_list[vertex_list.Count - 1];
        RailVertex last = null;

        if (temp_rail_vertex_list.Count > idx)
        {
            Vector3 posStart = start_vertex[0].point;
            for (int i = 0; i < temp_rail_vertex_list[idx].Count; i++)
            {
                last = temp_rail_vertex_list[idx][i].Clone();
                last.point += posStart;
                start_vertex.Add(last);
                posStart = last.point;
            }
        }

        if (last != null)
        {
            return (last.Clone());
        }
        else
        {
            return (prev.Clone());
        }
    }

    // (command)
    private void loadTemporary()
    {
        // Every derived list is rebuilt and all course children are destroyed, so this always
        // redraws the whole course from temp_rail_command.
        start_point = new List<RailVertex>();
		vertex_list = new List<List<RailVertex>>();
		elevator_list = new List<GameObject>();

		rail_cmd_info = new List<string>();
		exit_info = new List<ExitInfo>();

		map_clear();
        mesh_init();
		// 各種コマンドの実行
		RailVertex prev = null;
		List<RailVertex> rail_list = null;
		int vert_idx = 0;
		temp_vertex_list_end = false;
		int rail_start_count = 0;
        for (int i = 0; i < temp_rail_command.Count; i++)
        {
            RailCommand cmd = temp_rail_command[i];
            if (cmd.type == RailCommand.enumRailCommandType.RCT_ELEVATOR)
            {
                elevator_build(cmd);
                rail_cmd_info.Add("" + i);
                // start_pointはエレベータから出てくる座標
                prev = exit_info[rail_start_count].start_point;
                vertex_list.Add(new List<RailVertex>());
                rail_list = vertex_list[vertex_list.Count - 1];
                rail_list.Add(prev.Clone());

                prev = addTempVertex(vert_idx++, prev);
                exit_info[rail_start_count].last_point = prev.Clone();
                rail_start_count++;
            }
            else if (cmd.type == RailCommand.enumRailCommandType.RCT_SPLITTER)
            {
                // A switch needs prev from an earlier command; as the first command prev is null
                // and this throws. prev is a clone, so the changes below do not touch stored
                // vertices.
                prev.type = RailVertex.enumRailVertexType.RVT_POINT;
                float len1 = 0.05f;
                float len2 = 0.05f;
                len1 = cmd.param1[0];
                len2 = cmd.param1[1];
                Vector3 tmp_dir = prev.bezier_f;
                tmp_dir.y = 0f;
                tmp_dir = tmp_dir.normalized;
                // Faces the horizontal travel direction turned 90 degrees about Y; the switch sits
                // 0.98 ahead and 0.02 lower, matching DrawEditingSplitter.
                Quaternion rot = Quaternion.LookRotation(tmp_dir) * Quaternion.Euler(0, 90f, 0);

                tmp_dir = tmp_dir * (0.98f);
                tmp_dir.y -= 0.02f;
                Vector3 pos = prev.point + tmp_dir;

                Instantiate(switcher2, pos, rot, course_parent);

                rail_cmd_info.Add("" + i + ",0");
                rail_cmd_info.Add("" + i + ",1");
                // Branch starts sit at local (-0.52,0,±0.25) in the switch frame, both heading
                // along the horizontal travel direction, with handle lengths from param1[0] and
                // param1[1].
                prev.point = pos + rot * new Vector3(-0.52f, 0f, 0.25f);
                tmp_dir.y = 0f;
                prev.bezier_f = tmp_dir.normalized * len1;
                prev.bezier_r = -prev.bezier_f;
                start_point.Add(prev.Clone());
                // command_line counts commands with exits, and both branches share it: an elevator
                // then a switch gives 0, then 1/sub 0 and 1/sub 1.
                int cmd_line = 0;
                if (exit_info.Count > 0)
                {
                    cmd_line = exit_info[exit_info.Count - 1].command_line + 1;
                }
                ExitInfo ee = new ExitInfo();
                ee.start_point = prev.Clone();
                ee.command_line = cmd_line;
                ee.command_subline = 0;
                exit_info.Add(ee);

                prev.point = pos + rot * new Vector3(-0.52f, 0f, -0.25f);
                prev.bezier_f = tmp_dir.normalized * len2;
                start_point.Add(prev.Clone());
                ee = new ExitInfo();
                ee.start_point = prev.Clone();
                ee.command_line = cmd_line;
                ee.command_subline = 1;
                exit_info.Add(ee);

                // 1
                prev = exit_info[rail_start_count].start_point;
                vertex_list.Add(new List<RailVertex>());
                rail_list = vertex_list[vertex_list.Count - 1];
                rail_list.Add(prev.Clone());

                prev = addTempVertex(vert_idx++, prev);
                exit_info[rail_start_count].last_point = prev.Clone();
                rail_start_count++;
                // 2
                prev = exit_info[rail_start_count].start_point;
                vertex_list.Add(new List<RailVertex>());
                rail_list = vertex_list[vertex_list.Count - 1];
                rail_list.Add(prev.Clone());

                prev = addTempVertex(vert_idx++, prev);
                exit_info[rail_start_count].last_point = prev.Clone();
                rail_start_count++;
            }
        }

        // Guarantees at least one camera so get_camera_list never returns an empty list.
        if (temp_camera_list.Count == 0)
        {
            temp_camera_list.Add(new RailCamera());
        }
    }

    // (command)
    /// <summary>一時的なリスト位置を求める</summary>
    public int tempCurrentListIndex()
    {
        return rail_current_line;
    }

	private void map_clear()
	{
		foreach (Transform t in course_parent) {
			GameObject.Destroy (t.gameObject);
		}
		// Destroy only takes effect at the end of the frame; detaching right away keeps the old
		// children out of later loops over course_parent.
		course_parent.DetachChildren ();
	}
    //-- drawing lines--
    private void dbgline_draw(){
        line_vertex_l = new List<Vector3>();
        line_vertex_r = new List<Vector3>();
    }

	private void dbgline_add(Vector3 posl, Vector3 posr)
    {
        line_vertex_l.Add(posl);
        line_vertex_r.Add(posr);
    }

    //-- mesh --
    private void mesh_init()
    {
        mesh_vertex_l = new List<Vector3>();
        mesh_vertex_r = new List<Vector3>();
    }
    /// <summary>
    /// Adds one ring of 10 points at radius 0.02 around each edge point, in the plane across vec:
    /// the up offset is turned into vec's frame, then rotated about vec in 36-degree steps
    /// (0..324).
    /// </summary>
    private void mesh_add(Vector3 posl, Vector3 posr, Vector3 vec){
        Vector3 ofs = Vector3.up * 0.02f;
        Quaternion rot = Quaternion.LookRotation(vec);
        Vector3 wv = rot * ofs;
        int division = 360 / mesh_circle_div;
        for (int i = 0; i < 360; i += division)
        {
            rot = Quaternion.AngleAxis(i, vec);
            mesh_vertex_l.Add((posl + rot * wv));
            mesh_vertex_r.Add((posr + rot * wv));
        }
    }

    /// <summary>
    /// Each side becomes one tube mesh that joins consecutive rings with two triangles per quad,
    /// wrapping j with %10. Three rings give 30 vertices, lenbuf 20, 20 quads and 120 indices; one
    /// ring gives no triangles but still makes an object. The buffers are cleared at the end, so
    /// all rings added since the last mesh_init form one tube.
    /// </summary>
    private void mesh_draw(Transform parent, Material material)
    {
        Mesh mesh;
        if (mesh_vertex_l.Count > 0)
        {
            mesh = new Mesh();
            mesh.vertices = mesh_vertex_l.ToArray();
            int len = mesh_vertex_l.Count;
            int lenbuf = (len / mesh_circle_div - 1) * mesh_circle_div;
            int tri_idx = 0;
            int[] triangles = new int[lenbuf * 2 * 3];
            for (int i = 0; i < lenbuf; i += mesh_circle_div)
            {
                for (int j = 0; j < mesh_circle_div; j++)
                {
                    triangles[tri_idx++] = (i + j + 0);
                    triangles[tri_idx++] = (i + (1 + j) % mesh_circle_div + 0);
                    triangles[tri_idx++] = (i + mesh_circle_div + j);
                    triangles[tri_idx++] = (i + (1 + j) % mesh_circle_div + 0);
                    triangles[tri_idx++] = (i + mesh_circle_div + (1 + j) % mesh_circle_div);
                    triangles[tri_idx++] = (i + mesh_circle_div + j);
                }
            }
            mesh.triangles = triangles;
            mesh.RecalculateNormals();

            // GameObject生成
            GameObject newObject = Instantiate(prefab_mesh_rail, Vector3.zero, new Quaternion(), parent);
            MeshFilter meshFilter = newObject.AddComponent<MeshFilter>();
            MeshRenderer meshRenderer = newObject.AddComponent<MeshRenderer>();
            meshFilter.mesh = mesh;
            meshRenderer.material = material;
        }
        if (mesh_vertex_r.Count > 0)
        {
            mesh = new Mesh();
            mesh.vertices = mesh_vertex_r.ToArray();
            int len = mesh_vertex_r.Count;
            int lenbuf = (len / mesh_circle_div - 1) * mesh_circle_div;
            int tri_idx = 0;
            int[] triangles = new int[lenbuf * 2 * 3];
            for (int i = 0; i < lenbuf; i += mesh_circle_div)
            {
                for (int j = 0; j < mesh_circle_div; j++)
                {
                    triangles[tri_idx++] = (i + j + 0);
                    triangles[tri_idx++] = (i + (1 + j) % mesh_circle_div + 0);
                    triangles[tri_idx++] = (i + mesh_circle_div + j);
                    triangles[tri_idx++] = (i + (1 + j) % mesh_circle_div + 0);
                    triangles[tri_idx++] = (i + mesh_circle_div + (1 + j) % mesh_circle_div);
                    triangles[tri_idx++] = (i + mesh_circle_div + j);
                }
            }
            mesh.triangles = triangles;
            mesh.RecalculateNormals();

            // GameObject生成
            GameObject newObject = Instantiate(prefab_mesh_rail, Vector3.zero, new Quaternion(), parent);
            MeshFilter meshFilter = newObject.AddComponent<MeshFilter>();
            MeshRenderer meshRenderer = newObject.AddComponent<MeshRenderer>();
            meshFilter.mesh = mesh;
            meshRenderer.material = material;
        }
        mesh_init();
    }

    // エディット　点を追加
    /// <summary>エディット時レールの表示</summary>
    public Vector3 DrawEditing(RailVertex start, RailVertex curr, ref Vector3 prev_handle){
        // Clears the previous preview first; the mesh buffer is reset so only this preview's rings
        // are drawn in red.
        EditClear();
        mesh_init();
        // 横線
        Vector3 last_r = exit_info[rail_current_line].rail_last_r;
        Vector3 last_l = exit_info[rail_current_line].rail_last_l;
        // Both edges are still zero when the segment has no rail yet. rail_vertex stores its left
        // edge in last_r and its right in last_l, so passing (last_r, last_l) keeps each ring on
        // its own side.
        if (last_r != last_l)
        {
            mesh_add(last_r, last_l, start.bezier_f);
        }
        rail_vertex(course_editing_parent, start, curr, ref last_r, ref last_l);
        mesh_draw(course_editing_parent, rail_material_red);
        Instantiate(prefab_add_point, curr.point, Quaternion.identity, course_editing_parent);

        // ハンドル
        Vector3 dir = curr.bezier_r.normalized;
        // Handle tips sit 0.5 beyond the handle length so a zero-length handle can still be
        // grabbed: bezier_r (0,0,-2) puts the tip 2.5 behind the point.
        Vector3 handle = curr.point + dir * (0.5f + curr.bezier_r.magnitude);
        Instantiate(prefab_add_handle, handle, Quaternion.identity, course_editing_parent);
        DrawHandleLine(curr.point, handle);
        Instantiate(prefab_add_prevpoint, start.point, Quaternion.identity, course_editing_parent);

        // ハンドル
        dir = start.bezier_f.normalized;
        prev_handle = start.point + dir * (0.5f + start.bezier_f.magnitude);
        Instantiate(prefab_add_handle, prev_handle, Quaternion.identity, course_editing_parent);
        DrawHandleLine(start.point, prev_handle);
        return (handle);
    }

    // ハンドルをつなぐ線
    private void DrawHandleLine(Vector3 start, Vector3 end){
        // prefab_handleline must carry a LineRenderer; this draws one straight two-point line.
        GameObject line_objl = Instantiate(prefab_handleline, Vector3.zero , Quaternion.identity, course_editing_parent );
        LineRenderer line = line_objl.GetComponent<LineRenderer>();
        line.positionCount = 2;
        line.SetPosition(0, start);
        line.SetPosition(1, end);
    }

    // 矢印の表示 
    public void DrawArrow(RailVertex last){
        // Draws a line one unit long along the forward handle of the given vertex; null draws
        // nothing.
        if (last == null)
        {
            return;
        }
        List<Vector3> arrow = new List<Vector3>();
        arrow.Add(last.point);
        arrow.Add(last.point + last.bezier_f.normalized * 1f);
        GameObject line_objl = Instantiate(prefab_dbgline, Vector3.zero, Quaternion.identity, course_editing_parent );
        LineRenderer line = line_objl.GetComponent<LineRenderer>();
        line.positionCount = arrow.Count;
        line.SetPositions(arrow.ToArray());
        
    }
    //--プレビュー--
	/// <summary>レールのエディット時を全て削除</summary>
	public void EditClear()
	{
		foreach (Transform t in course_editing_parent) {
			GameObject.Destroy (t.gameObject);
		}
		course_editing_parent.DetachChildren ();
	}

    // カーブを描く
    private void addNewVertex(RailVertex v){
        add_vertex.Add(v.Clone());
    }
    /// <summary>
    /// Previews an optional straight run, a flat or climbing arc, then an optional straight run
    /// out, and collects the vertices in add_vertex. The start vertex object is changed in place:
    /// its forward handle is rewritten.
    /// </summary>
    public void DrawEditingCurve(RailVertex start, float radius, float degree, float bank, float offset_y, float runway1, float runway2){
        EditClear();
        add_vertex = new List<RailVertex>();
        mesh_init();
        Vector3 last_r = exit_info[rail_current_line].rail_last_r;
        Vector3 last_l = exit_info[rail_current_line].rail_last_l;
        if (last_r != last_l)
        {
            mesh_add(last_r, last_l, start.bezier_f);
        }

        float divdegree = 90.0f;
        float direction;
        if (degree < 0)
        {
            direction = -1;
        }
        else
        {
            direction = 1;
        }
        // For a negative degree the bank is flipped twice and keeps its sign; for a positive
        // degree it ends negated. The degree itself is made positive and direction keeps the sign.
        if (degree < 0)
        {
            bank = -bank;
            degree = -degree;
        }
        bank = -bank;
        // Splits the turn into equal arcs of at most 90 degrees: 180 gives 2 arcs of 90, 90 gives
        // 1, and 0 gives 1 arc of 0, which skips the arc loop.
        int divcount = (int)((degree - 1) / divdegree) + 1;
        float divdeg = degree / divcount;
        // Handle length per unit radius for a cubic Bezier arc, 4/3*tan(angle/4); about 0.552 for
        // 90 degrees. A zero result falls back to 0.05 so the handle keeps a direction.
        float K = 4 * Mathf.Tan(Mathf.PI * divdeg / 180f / 4f) / 3f;
        float magnitude = radius * K;
        if (magnitude == 0)
        {
            magnitude = 0.05f;
        }
        float circle_len = 2 * Mathf.PI * radius;
        // Slope that climbs offset_y over one full circumference; only its y is copied into dir,
        // which is not normalized again.
        Vector3 dirYup = new Vector3(circle_len, offset_y, 0f);
        dirYup = dirYup.normalized;
        Vector3 dir = start.bezier_f.normalized;
        dir.y = dirYup.y;
        Vector3 pos = start.point + dir * runway1;

        RailVertex tmpend = null;
        RailVertex tmpend2;
        // With a runway the straight part uses short 0.05 handles and the arc starts at its end.
        // Without one, start itself becomes the arc's first vertex.
        if (runway1 > 0f)
        {
            start.bezier_f = dir * 0.05f;
            tmpend2 = new RailVertex(pos, dir * magnitude);
            tmpend2.bezier_r = start.bezier_f * -1;
            tmpend2.degree = bank;
            tmpend2.bankUpdate();
            rail_vertex(course_editing_parent, start, tmpend2, ref last_r, ref last_l);
            addNewVertex(start);
            addNewVertex(tmpend2);
        }
        else
        {
            tmpend2 = start;
            tmpend2.bezier_f = dir * magnitude;
            addNewVertex(tmpend2);
        }
        tmpend = tmpend2;
        if (radius != 0 && divdeg > 0)
        {
            Quaternion rotate = Quaternion.Euler(0, -90 * direction, 0);
            Vector3 preCenterDir = dir * magnitude;
            // The center lies radius away, square to the tangent, on the side chosen by direction.
            // Each step rotates the start offset about Y by a further divdeg and raises the center
            // by divdeg*offset_y/360, so a full 360 climbs offset_y.
            Vector3 circleCenter = tmpend.point - rotate * tmpend.bezier_f.normalized * radius;
            Vector3 cirlceStart = tmpend.point - circleCenter;
            float ofsYper360 = divdeg * offset_y / 360f;
            for (int i = 0; i < divcount; i++)
            {
                rotate = Quaternion.Euler(0, direction * divdeg * (i + 1), 0);
                circleCenter.y += ofsYper360;
                pos = circleCenter + rotate * cirlceStart;
                tmpend2 = new RailVertex(pos, rotate * preCenterDir);
                tmpend2.bezier_r = tmpend2.bezier_f * -1;
                tmpend2.degree = bank;
                tmpend2.bankUpdate();
                rail_vertex(course_editing_parent, tmpend, tmpend2, ref last_r, ref last_l);
                addNewVertex(tmpend2);
                tmpend = tmpend2;
            }
        }
        //--
        if (tmpend != null && runway2 > 0f)
        {
            pos = tmpend.point + tmpend.bezier_f.normalized * runway2;
            tmpend.bezier_f = tmpend.bezier_f.normalized * 0.05f;
            tmpend2 = new RailVertex(pos, tmpend.bezier_f);
            tmpend2.degree = 0f;
            tmpend2.bankUpdate();
            rail_vertex(course_editing_parent, tmpend, tmpend2, ref last_r, ref last_l);
            addNewVertex(tmpend2);
        }
        mesh_draw(course_editing_parent, rail_material_red);
    }

    // （command)
    // コマンド決定
    public List<RailVertex> DrawEditingCurveDecide(){
        return (add_vertex);
    }


    // ループ
    public void DrawEditingLoop(RailVertex start, float radius, float offset_y){
		EditClear();
        add_vertex = new List<RailVertex>();
        mesh_init();
        Vector3 last_r = exit_info[rail_current_line].rail_last_r;
        Vector3 last_l = exit_info[rail_current_line].rail_last_l;
        if (last_r != last_l)
        {
            mesh_add(last_r, last_l, start.bezier_f);
        }
        float divdegree = 180f;
        float degree = 360f;
        float direction = 1;
        int divcount = (int)((degree - 1) / divdegree) + 1;
        float divdeg = degree / divcount;
        // For 180-degree arcs this is 4/3*tan(45 degrees), about 1.333 handle length per unit
        // radius.
        float K = 4 * Mathf.Tan(Mathf.PI * divdeg / 180.0f / 4.0f) / 3;
        float magnitude = radius * K;
        float circle_len = 2 * Mathf.PI * radius;
        Vector3 dirYup = new Vector3(circle_len, offset_y, 0f);
        dirYup = dirYup.normalized;
        Vector3 dir = start.bezier_f;
        dir.y = 0;
        dir = dir.normalized;
        // A purely vertical start handle falls back to +X so the loop still has a plane.
        if (dir.x == 0 && dir.z == 0)
        {
            dir = new Vector3(1f, 0f, 0f);
        }
        Quaternion rotate = Quaternion.Euler(0, -90, 0);
        Vector3 axis = rotate * dir;
        // The circle turns about a horizontal axis square to travel, with its center radius above
        // start.
        Vector3 circleCenter = start.point + Vector3.up * radius;
        Vector3 cirlceStart = start.point - circleCenter;
        Vector3 pos;
        RailVertex tmpend = null;
        RailVertex tmpend2 = start;
        tmpend2.bezier_f = dir * magnitude;
        addNewVertex(tmpend2);
        tmpend = tmpend2;
        if (radius != 0 && divdeg > 0)
        {
            Vector3 preCenterDir = dir * magnitude;
            for (int i = 0; i < divcount; i++)
            {
                rotate = Quaternion.AngleAxis(direction * divdeg * (i + 1), axis);
                pos = circleCenter + (rotate * cirlceStart);
                float ofsYper360 = direction * divdeg * (i + 1) * offset_y / 360f;
                // Each step shifts sideways along the axis by angle*offset_y/360, so the exit
                // lands offset_y to the side of the entry and clears it.
                pos -= axis.normalized * ofsYper360;
                tmpend2 = new RailVertex(pos, rotate * preCenterDir);
                tmpend2.bezier_r = -1 * tmpend2.bezier_f;
                tmpend2.up = Vector3.up;
                // Vertices above the center, here the top of the loop, get a flipped up so the
                // rails face inward there.
                if (tmpend2.point.y > circleCenter.y)
                {
                    tmpend2.up *= -1;
                }
                tmpend2.degree = 0f;
                tmpend2.bankUpdate();
                rail_vertex(course_editing_parent, tmpend, tmpend2, ref last_r, ref last_l);
                addNewVertex(tmpend2);
                tmpend = tmpend2;
            }
        }
        mesh_draw(course_editing_parent, rail_material_red);
    }

    // （command)
    /// <summary>ループコース決定</summary>
    public List<RailVertex> DrawEditingLoopDecide()
    {
		return (add_vertex);
	}

    // エレベータから出る
    public RailVertex AddEnterElevator(RailVertex prev){
        // Builds a vertex at the last built elevator's exit, set at the floor height for prev. Its
        // forward handle points back against the exit direction, flattened, and bezier_r points
        // along it, both 0.05 long.
        Vector3 pos = _elevator_enter_pos(prev);
        elevator_enter_bezier = elevator_enter_bezier.normalized * 0.05f;
        return new RailVertex(pos, new Vector3(-1*elevator_enter_bezier.x, 0f, -1*elevator_enter_bezier.z)){
            bezier_r = elevator_enter_bezier
        };
    }

    /// <summary>
    /// Same preview as DrawEditing, except curr is marked with the previous-point prefab.
    /// </summary>
    public Vector3 DrawEditingEnterElevator(RailVertex start, RailVertex curr, ref Vector3 prev_handle){
		EditClear();
        mesh_init();
        // 横線
        Vector3 last_r = exit_info[rail_current_line].rail_last_r;
        Vector3 last_l = exit_info[rail_current_line].rail_last_l;
        if (last_r != last_l)
        {
            mesh_add(last_r, last_l, start.bezier_f);
        }
        rail_vertex(course_editing_parent, start, curr, ref last_r, ref last_l);
        mesh_draw(course_editing_parent, rail_material_red);
        Instantiate(prefab_add_prevpoint, curr.point, Quaternion.identity, course_editing_parent);

        // ハンドル
        Vector3 dir = curr.bezier_r.normalized;
        Vector3 handle = curr.point + dir * (0.5f + curr.bezier_r.magnitude);
        Instantiate(prefab_add_handle, handle, Quaternion.identity, course_editing_parent);
        DrawHandleLine(curr.point, handle);
        Instantiate(prefab_add_prevpoint, start.point, Quaternion.identity, course_editing_parent);

        // ハンドル
        dir = start.bezier_f.normalized;
        prev_handle = start.point + dir * (0.5f + start.bezier_f.magnitude);
        Instantiate(prefab_add_handle, prev_handle, Quaternion.identity, course_editing_parent);
        DrawHandleLine(start.point, prev_handle);
        return (handle);
    }

    /// <summary>
    /// Uses the same switch placement as loadTemporary, so the two must change together.
    /// </summary>
    public void DrawEditingSplitter(RailVertex prev){
        EditClear();
        Vector3 tmp_dir = prev.bezier_f;
        tmp_dir.y = 0f;
        tmp_dir = tmp_dir.normalized;
        Quaternion rot = Quaternion.LookRotation(tmp_dir) * Quaternion.Euler(0f, 90f, 0f);
        tmp_dir = tmp_dir * 0.98f;
        tmp_dir.y -= 0.02f;
        Vector3 pos = prev.point + tmp_dir;
        Instantiate(switcher2, pos, rot, course_editing_parent);
    }

    // （command)
    /// <summary>スタックをすべて球体で表示</summary>
    public void DrawEditingSphere(){
        // Puts a marker on every vertex of every segment so the editor can pick one.
        for (int i = 0; i < vertex_list.Count; i++){
            List<RailVertex> l = vertex_list[i];
            for (int j = 0; j < l.Count; j++)
            {
                RailVertex v = l[j];
                Instantiate(prefab_add_prevpoint, v.point, Quaternion.identity, course_editing_parent);
            }
        }
    }

    // （command)
    /// <summary>スタック（実データ）をすべて表示</summary>
    public List<List<RailVertex>> DrawEditingSphereList()
    {
        // Returns the live list; changing it changes what rail draws next.
        return (vertex_list);
    }

    // （command)
    /// <summary>スタックの一点を表示</summary>
    public RailVertex DrawEditingPoint(int pos1, int pos2, ref Vector3 handle_f, ref Vector3 handle_r)
    {
        EditClear();
        RailVertex v = vertex_list[pos1][pos2];
        bool enter_point = false;
        if (v.type == RailVertex.enumRailVertexType.RVT_ENTERTOELEVATOR)
        {
            enter_point = true;
        }

        // A segment's first vertex shows only its forward handle, an elevator-entry vertex only
        // its back handle, and any other vertex both. A ref argument not written in a branch keeps
        // the caller's value.
        if (pos2 == 0)
        {
            // ハンドル
            Instantiate(prefab_add_prevpoint, v.point, Quaternion.identity, course_editing_parent);
            handle_f = v.point + v.bezier_f.normalized * (0.5f + v.bezier_f.magnitude);
            Instantiate(prefab_add_handle, handle_f, Quaternion.identity, course_editing_parent);
            DrawHandleLine(v.point, handle_f);
        }
        else if (enter_point)
        {
            // ハンドル
            Instantiate(prefab_add_prevpoint, v.point, Quaternion.identity, course_editing_parent);
            handle_r = v.point + v.bezier_r.normalized * (0.5f + v.bezier_r.magnitude);
            Instantiate(prefab_add_handle, handle_r, Quaternion.identity, course_editing_parent);
            DrawHandleLine(v.point, handle_r);
        }
        else
        {
            // ハンドル
            Instantiate(prefab_add_point, v.point, Quaternion.identity, course_editing_parent);
            handle_f = v.point + v.bezier_f.normalized * (0.5f + v.bezier_f.magnitude);
            Instantiate(prefab_add_handle, handle_f, Quaternion.identity, course_editing_parent);
            DrawHandleLine(v.point, handle_f);

            handle_r = v.point + v.bezier_r.normalized * (0.5f + v.bezier_r.magnitude);
            Instantiate(prefab_add_handle, handle_r, Quaternion.identity, course_editing_parent);
            DrawHandleLine(v.point, handle_r);
        }
        return (v);
    }

    public void DrawEditingPointUpdate(int pos1, int pos2, RailVertex v)
    {
        // Only vertex_list changes here; a later loadTemporary rebuilds it from the temporary
        // lists and drops this edit.
        vertex_list[pos1][pos2] = v;
        // Rail objects are removed but elevators and switches stay, since rail is rerun without
        // loadTemporary and would not place them again.
        foreach (Transform t in course_parent)
        {
            if (t.name.StartsWith("elevator"))
            {    // 名前がelevatorで始まるTransformは除外
                continue;
            }
			else if (t.name.StartsWith("switch2"))
			{	// 名前がswitch2で始まるTransformは除外
                continue;
            }
            GameObject.Destroy(t.gameObject);
        }
        mesh_init();
        RailVertex last = rail();

        if (temp_vertex_list_end)
        {
            last = null;
        }
    }

    // （command)
    // エレベータの球表示
    public void DrawEditingSphereElevator(){
        for (int i = 0; i < temp_rail_command.Count; i++)
        {
            if (temp_rail_command[i].type == RailCommand.enumRailCommandType.RCT_ELEVATOR)
            {
                Vector3 pos = temp_rail_command[i].point;
                // Markers sit half an elevator height above the elevator's base point.
                pos.y += elevator.ELEVATOR_HEIGHT / 2f;
                Instantiate(prefab_add_prevpoint, pos, Quaternion.identity, course_editing_parent);
            }
        }
    }

    // （command)
    // エレベータ五位置、キュー五位置
    public List<RailVertex> DrawEditingSphereElevatorList(){
        List<RailVertex> pos = new List<RailVertex>();
        for (int i = 0; i < temp_rail_command.Count; i++)
        {
            if (temp_rail_command[i].type == RailCommand.enumRailCommandType.RCT_ELEVATOR)
            {
                // index keeps the command's position so DrawEditingElevatorUpdate can write back
                // to the same command; degree carries its rotation.
                RailVertex rv = new RailVertex();
                rv.point = temp_rail_command[i].point;
                rv.point.y += elevator.ELEVATOR_HEIGHT / 2f;
                rv.degree = temp_rail_command[i].param1[0];
                rv.index = i;
                pos.Add(rv);
            }
        }
        return(pos);
    }

    public RailVertex DrawEditingElevator(RailVertex curr, ref Vector3 handle_f){
		EditClear();
		Instantiate(prefab_add_point, curr.point, Quaternion.identity, course_editing_parent);
        Quaternion rotate = Quaternion.AngleAxis(curr.degree, Vector3.up);
		// The handle is +X turned by the elevator's rotation about Y and drawn 2 units out,
		// independent of any stored handle length.
		curr.bezier_f = rotate * Vector3.right;
		handle_f = curr.point + curr.bezier_f.normalized * 2f;
		Instantiate(prefab_add_handle, handle_f, Quaternion.identity, course_editing_parent);
		DrawHandleLine(curr.point, handle_f);
        return (curr);
    }

    public void DrawEditingElevatorUpdate(RailVertex v){
        int index = v.index;
        // y is reset to 0, undoing the half-height lift from DrawEditingSphereElevatorList, before
        // the whole course is rebuilt.
        temp_rail_command[index].point = v.point;
        temp_rail_command[index].point.y = 0f;
        temp_rail_command[index].param1[0] =  v.degree;
        loadTemporary();
        RailVertex last = rail();
        if (temp_vertex_list_end)
        {
            last = null;
        }

    }

    /// <summary>
    /// Places an elevator, records its exit in start_point and exit_info (subline left at 0) and
    /// sets the ball's elevator start position.
    /// </summary>
    private void elevator_build(RailCommand cmd){
        Vector3 pos = cmd.point;
        Quaternion rotate = Quaternion.AngleAxis(cmd.param1[0], Vector3.up);

        GameObject elevator_obj = Instantiate(prefab_elevator, pos, rotate, course_parent);
        elevator_list.Add(elevator_obj);

        Vector3 offset = new Vector3(0.43f, 9.5f, 0f);
        // The exit sits on level 19, one above the highest entry level 18 that _elevator_enter_pos
        // allows; the y of 9.5 set above is replaced here.
        offset.y = elevator.ELEVATOR_WIDTH * 19f + elevator.ELEVATOR_FRAME_OFFSET;
        // Exit handle length comes from param2[0], along the elevator's local X.
        elevator_enter_bezier = rotate * new Vector3(cmd.param2[0], 0f, 0f);
        elevator_enter_pos = pos + rotate * offset;
        RailVertex rv = new RailVertex(elevator_enter_pos, elevator_enter_bezier);
        start_point.Add(rv);

        int cmd_line = 0;
        if (exit_info.Count > 0)
        {
            cmd_line = exit_info[exit_info.Count - 1].command_line + 1;
        }
        ExitInfo ee = new ExitInfo();
        ee.start_point = rv;
        ee.command_line = cmd_line;
        exit_info.Add(ee);

        Vector3 offset2 = new Vector3(0.25f, 0.125f, 0f);
        ball_elevator_pos = pos + rotate * offset2;
    }

    /// <summary>
    /// Entry vertex for the floor matching prev's height: the forward handle points against the
    /// exit direction and bezier_r along it, both mag long. degree receives pos, which rail passes
    /// in from the stored marker.
    /// </summary>
    public RailVertex elevator_enter(float pos, float mag, RailVertex prev){
        Vector3 normalized_pos = _elevator_enter_pos(prev);
        Vector3 normalized_bezier = elevator_enter_bezier.normalized * mag;
        return new RailVertex(normalized_pos, -1 * normalized_bezier)
        {
            type = RailVertex.enumRailVertexType.RVT_ENTERTOELEVATOR,
            bezier_r = normalized_bezier,
            degree = pos
        };
    }

    private Vector3 _elevator_enter_pos(RailVertex prev){
        // 入った入り口（prev）から出口の高さを割り出し
        // prev.pos.y - ofsset(0.225) - radius(0.125) = elevator_floor + ELEVATOR_WIDTH * floor
        float tmp = prev.point.y - elevator.ELEVATOR_FRAME_OFFSET - 0.125f;
        // Floor index from prev's height, clamped to 0..18. A y of FRAME_OFFSET + 0.125 +
        // 2.5*WIDTH gives floor 2, so the result y is 2*WIDTH + FRAME_OFFSET.
        float pos_floor = Mathf.Floor(tmp / elevator.ELEVATOR_WIDTH);
        if (pos_floor < 0f)
        {
            pos_floor = 0f;
        }
        if (pos_floor > 18f)
        {
            pos_floor = 18f;
        }

        elevator_enter_pos.y = pos_floor * elevator.ELEVATOR_WIDTH + elevator.ELEVATOR_FRAME_OFFSET;
        return (elevator_enter_pos);
    }

    public void elevator_reset(){
        for (int i = 0; i < elevator_list.Count; i++)
        {
            elevator elev = elevator_list[i].GetComponent<elevator>();
            elev.Restart();
        }
    }

    /// <summary>
    /// Returns the world height of the first child named elevator_box* found, wrapped into [0,
    /// ELEVATOR_WIDTH) by Mathf.Repeat; 0 when there is none.
    /// </summary>
    public float elevator_offset_get(){
        for (int i = 0; i < elevator_list.Count; i++)
        {
            foreach (Transform child in elevator_list[i].transform)
            {
                if (child.name.StartsWith("elevator_box"))
                {
                    float posY = child.transform.position.y;
                    return(Mathf.Repeat(posY, elevator.ELEVATOR_WIDTH));
                }
            }
        }
        return(0f);
    }
    /// <summary>レール生成</summary>
    private RailVertex rail(){
        // Draws every segment in vertex_list and returns its last vertex, or null when the list is
        // empty; each segment must hold at least one vertex.
        RailVertex last = null;
        Vector3 last_r = Vector3.zero;
        Vector3 last_l = Vector3.zero;
        int exit_idx = 0;
        foreach (List<RailVertex> list in vertex_list)
        {
            // Edges reset per segment so each segment opens with its own start ring instead of
            // joining the previous one.
            last_r = Vector3.zero;
            last_l = Vector3.zero;
            last = list[0];
            int iMax = list.Count;
            for (int i = 1; i < iMax; i++)
            {
                RailVertex v = list[i];
                if (v.type == RailVertex.enumRailVertexType.RVT_ENTERTOELEVATOR)
                {
                    float degree = v.degree;
                    // Entry markers are replaced by a vertex at the floor height of the vertex
                    // before, so entries line up with elevator floors.
                    v = elevator_enter(degree, v.bezier_r.magnitude, last);
                    v.degree = 0f;
                }
                rail_vertex(course_parent, last, v, ref last_r, ref last_l);
                last = v;
            }
            mesh_draw(course_parent, rail_material);
            // Stores each segment's end edges so previews can continue the rail without a seam.
            exit_info[exit_idx].rail_last_r = last_r;
            exit_info[exit_idx].rail_last_l = last_l;
            exit_idx++;
        }
        rail_last_r = last_r;
        rail_last_l = last_l;
        return (last);
    }

	/// <summary>各点ごとのレールの生成</summary>
	private void rail_vertex(Transform parent, RailVertex v1, RailVertex v2, ref Vector3 last_r, ref Vector3 last_l)
	{
		
		// Curves get 30 samples. A straight piece, where the forward handle points exactly at v2
		// and both handles line up, uses ceil(distance) samples, at least 3: a length of 7.2 gives
		// 8. The test needs exact float equality.
		int interval = 30;
        Vector3 bezier = v1.bezier_f;
        Vector3 dirtmp = v2.point - v1.point;
        float dt = Vector3.Dot(bezier.normalized, dirtmp.normalized);

        Vector3 fd = v1.bezier_f.normalized;
        Vector3 bd = v2.bezier_r.normalized * -1;
        if (dt == 1.0 && fd == bd)
        {
            float dit = Vector3.Distance(v1.point, v2.point);
            interval = (int)Mathf.Ceil(dit);
            if (interval < 3)
            {
                interval = 3;
            }
        }
         
        Bezier bzr = new Bezier(v1.point, v1.bezier_f, v2.bezier_r, v2.point);
        Vector3 prev = bzr.GetPointAtTime(0f);
        Vector3 prev_r = Vector3.zero;
        Vector3 prev_l = Vector3.zero;
        Vector3 curr_r = Vector3.zero;
        Vector3 curr_l = Vector3.zero;
        Vector3 vdir = Vector3.zero;
        for (int i = 1; i <= interval; i++)
        {
            float deg = Mathf.Lerp(v1.degree, v2.degree, (float)i / (float)interval);
            Vector3 rvec = Vector3.Lerp(v1.bank, v2.bank, (float)i / (float)interval);
            Vector3 curr = bzr.GetPointAtTime((float)i / (float)interval);
            if (i == 1)
            {
                // Equal edges (both zero) mean nothing came before, so the start ring is computed;
                // otherwise the drawing continues from the given edges, swapped back to the local
                // naming.
                if (last_l == last_r)
                {
                    rail_para(prev, curr, rvec, ref prev_l, ref prev_r);
                    vdir = v1.bezier_f;
                    mesh_add(prev_l, prev_r, vdir);
                }
                else
                {
                    prev_l = last_r;
                    prev_r = last_l;
                }
            }

            if (i != interval)
            {
				// When both ends share up, the offset is up turned by 90+deg about the flat travel
				// direction, scaled by RAIL_WIDTH: with deg 0 and unit up, a sideways vector of
				// length 0.1.
				if (v1.up == v2.up) {
                    Vector3 tmpdir = curr - prev;
                    if (tmpdir.x != 0f || tmpdir.z != 0f)
                    {
                        tmpdir.y = 0;
                        Quaternion rot = Quaternion.AngleAxis(90 + deg, tmpdir);
                        rvec = rot * v2.up * RAIL_WIDTH;
                    }
                }

                Vector3 next = bzr.GetPointAtTime((float)(i + 1) / (float)interval);
                rail_para(curr, next, rvec, ref curr_l, ref curr_r);
                vdir = next - curr + (curr - prev);
            }
            else
            {
                // The last sample has no next point, so the previous step is mirrored to set the
                // edge direction, and the ring faces along v2's forward handle.
                Vector3 next = curr + (curr - prev);
                rail_para(curr, next, rvec, ref curr_l, ref curr_r);
                vdir = v2.bezier_f;
            }
            mesh_add(curr_l, curr_r, vdir);

            draw_line(parent, prev_l, curr_l);
            draw_line(parent, prev_r, curr_r);
			prev = curr;
			prev_l = curr_l;
            prev_r = curr_r;
		}
        // Edges are returned swapped; callers pass them back unchanged, which undoes the swap.
        last_r = prev_l;
        last_l = prev_r;
    }

    // レールの前端を取る
    private void rail_para(Vector3 p1, Vector3 p2, Vector3 bank, ref Vector3 n_r, ref Vector3 n_l)
    {

        // AngleAxis(0) leaves bank as it is; 180 degrees about the travel direction flips the part
        // of bank square to it, so a square bank puts the edges at p1+bank and p1-bank. Callers
        // pass their left variable as n_r.
        Vector3 dirFW = p2 - p1;
        Quaternion rot_r = Quaternion.AngleAxis(0, dirFW);
        Quaternion rot_l = Quaternion.AngleAxis(180, dirFW);
        n_r = p1 + rot_r * bank;
        n_l = p1 + rot_l * bank;
    }

    // レールを線で結ぶ
    private void draw_line(Transform parent, Vector3 n1, Vector3 n2)
    {
        // Each piece is centered between the two points and faces from n1 to n2. Lengths below
        // 0.01 become 0.001, and 0.01 is always added for overlap: (0,0,0) to (0,0,1) gives length
        // 1.01 and z scale 0.509.
        Vector3 center_pos = Vector3.Lerp(n1, n2, 0.5f);
        //　奇数だと隠れるライン（Zファイテングによるちらつき）があるのでライン幅を半分ずらす
        float length = Vector3.Distance(n1, n2);
        if (length < 0.01f)
        {
            length = 0.001f;
        }
        length += 0.01f;

        Vector3 line_scale = parts.transform.localScale;
        line_scale.x = 0.04f;
        line_scale.y = 0.04f;
        line_scale.z = length / 2f + 0.004f;                    // 微妙なずれを修正
        parts.transform.localScale = line_scale;
        Quaternion ver = new Quaternion();
        ver.SetLookRotation(n2 - n1);
        Instantiate(parts, center_pos, ver, parent);
    }

    // --point util
    /// <summary>二次元の点と線分の最近点を求める</summary>
    private Vector2 nearestPointOnLine(Vector2 p1, Vector2 p2, Vector2 p, bool isSegment = true)
    {
        // Projects p onto the line through p1 and p2. With isSegment the result is clamped to the
        // ends: p1 (0,0), p2 (2,0), p (3,1) gives t = 1.5, so p2 is returned. Equal end points
        // return p1.
        Vector2 l = p2 - p1;
        // ゼロ除算対策
        if (l.sqrMagnitude == 0)
        {
            return p1;
        }
        float t = (l.x * (p - p1).x + l.y * (p - p1).y) / l.sqrMagnitude;
        if (isSegment)
        {
            // 線分外なら端点を返す
            if (t < 0)
            {
                return p1;
            }
            else if (t > 1)
            {
                return p2;
            }
        }
        Vector2 plist = new Vector2((1 - t) * p1.x + t * p2.x, (1 - t) * p1.y + t * p2.y);
        return plist;
    }

    // 点と線分の距離を求める
    private float lineToPointDistance(Vector2 p1, Vector2 p2, Vector2 p, bool isSegment = true)
    {
        // Distance from p to the nearest point found above.
        Vector2 plist = nearestPointOnLine(p1, p2, p, isSegment);
        float d = (p - plist).magnitude;

        return (d);
    }

    /// <summary>
    /// Per-exit record: its start vertex, the count of the command that made it, the branch (0 or
    /// 1) for switches, the end vertex from addTempVertex, and the edge points rail left there.
    /// </summary>
    class ExitInfo
    {
        public RailVertex start_point;
        public int command_line;
        public int command_subline;
        public RailVertex last_point;
        public Vector3 rail_last_r;
        public Vector3 rail_last_l;
    }
    /// <summary>
    /// Half the gap between the two rails; public static, so any change shifts every rail drawn
    /// later.
    /// </summary>
    public static float RAIL_WIDTH = 0.1f;          // レールの幅

}
