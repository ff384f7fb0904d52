/*
 * Tests the course editor by booting into edit mode and typing clicks, slider values, toggles, key
 * presses, taps and drags. Drag and tap positions are world points turned into screen points
 * through the Main Camera. Results are read back from the Constract rails, from the marker clones
 * under CourseEditing, from the scene list and from the camera's transform. A new course's
 * elevator exit is at (4.57, 9.75, −3), and most expected points are offsets from it.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The course editor (jobs 12 to 18), with clicks, sliders, taps and drags.
public class EditTests : Play {
	void Edit() {
		Boot();
		Run("click Button_Menu", "click Button_EditMode");
	}

	/// <summary>
	/// One list per rail; rail 0 starts at the elevator's exit.
	/// </summary>
	static List<List<RailVertex>> Rails() { return Find<Constract>("Script").DrawEditingSphereList(); }

	static Vector3 Last() { return Rails()[0].Last().point; }

	// the screen point of a world point, as the typed commands take it
	static string At(Vector3 p) {
		// Going through the camera makes a drag start on the marker drawn at p; invariant culture
		// keeps a dot as the decimal sign on any machine.
		Vector3 s = Find<Camera>("Main Camera").WorldToScreenPoint(p);
		return string.Format(CultureInfo.InvariantCulture, "{0} {1}", s.x, s.y);
	}

	/// <summary>
	/// Copies are named after their prefab plus "(Clone)", so this finds every marker made from
	/// that prefab.
	/// </summary>
	static Vector3[] Marks(string name) {
		return GameObject.Find("CourseEditing").transform.Cast<Transform>().Where(t => t.name == name + "(Clone)").Select(t => t.position).ToArray();
	}

	[Fact]
	public void start_is_a_new_course_with_one_elevator_grid_lines_and_the_arrow_at_the_end() {
		Edit();
		Assert.Equal(new[] { "Edit" }, Player.SceneNames());
		Assert.Equal(new Vector3(4.57f, 9.75f, -3), Last());
		Assert.Equal(2, GameObject.Find("BG").transform.childCount);
		Assert.True(Find<UnityEngine.UI.Toggle>("ToggleModeAdd").isOn);
		Assert.True(Active("Button_add_menu"));
		Assert.Single(GameObject.Find("CourseEditing").transform.Cast<Transform>(), t => t.name == "dbgline(Clone)");
	}

	[Fact]
	public void a_line_is_added_where_its_point_is_dragged_and_cancel_adds_nothing() {
		Edit();
		Run("click Button_add_menu", "click Button_Line", "click Button_Cancel");
		Assert.Single(Rails()[0]);

		Run("click Button_add_menu", "click Button_Line");
		Vector3 p = Marks("add_point")[0];
		// The new line's point is placed 5 left of the exit: 4.57 − 5 = −0.43.
		Assert.Equal(new Vector3(-0.43f, 9.75f, -3), p);
		Run("drag " + At(p) + " " + At(p + new Vector3(0, -1, 0)), "slider Bank/Slider 120");
		// the elevator's exit handle, dragged to 2 from the exit, keeps its length in the elevator command
		Run("drag " + At(Marks("add_handle")[1]) + " " + At(new Vector3(2.57f, 9.75f, -3)), "click Button_Decide");
		Assert.Equal(1.55f, Rails()[0][0].bezier_f.magnitude, 2);
		Assert.Equal(2, Rails()[0].Count);
		// The point was dragged 1 down, from 9.75 to 8.75.
		Assert.Equal(new Vector3(-0.43f, 8.75f, -3), Last());
		Assert.Equal(30, Rails()[0].Last().degree);
	}

	[Fact]
	public void a_curve_turns_one_way_and_reversed_the_other() {
		Edit();
		// With both runways at 0, the curve alone moves the end 1 toward −x and 1 toward +z.
		Run("click Button_add_menu", "click Button_Curve", "slider Degree/Slider 18", "slider RunwayPre/Slider 0", "slider RunwayPost/Slider 0", "click Button_Decide");
		Vector3 turned = Last();
		Assert.Equal(4.57f - 1, turned.x, 3);
		Assert.Equal(-3 + 1, turned.z, 3);

		// Deleting the first curve makes the reversed one start at the exit too, so only the z
		// side changes.
		Run("click Button_add_delete", "click Button_add_menu", "click Button_Curve", "toggle ToggleReverse on", "click Button_Decide");
		Assert.Equal(4.57f - 1, Last().x, 3);
		Assert.Equal(-3 - 1, Last().z, 3);
	}

	[Fact]
	public void a_loop_comes_back_to_its_start_shifted_by_its_offset() {
		Edit();
		Run("click Button_add_menu", "click Button_Loop", "slider Radius/Slider 18", "click Button_Decide");
		List<RailVertex> rail = Rails()[0];
		Assert.Equal(3, rail.Count);
		Assert.Equal(9.75f + 4, rail[1].point.y, 3);
		// The loop ends back at the exit, 0.3 further along z, and its middle point is 4 above it.
		Assert.Equal(new Vector3(4.57f, 9.75f, -3 + 0.3f), rail[2].point);
	}

	[Fact]
	public void a_splitter_splits_the_rail_in_two_and_delete_takes_it_back() {
		Edit();
		Run("click Button_add_menu", "click Button_Splitter");
		// A splitter added while the rail is only the exit adds nothing.
		Assert.Single(Rails());
		Run("click Button_add_menu", "click Button_Line", "click Button_Decide");
		Run("click Button_add_menu", "click Button_Splitter", "click Button_Decide");
		// The splitter makes three rails, and the first now ends in an RVT_END vertex.
		Assert.Equal(3, Rails().Count);
		Assert.Equal(RailVertex.enumRailVertexType.RVT_END, Rails()[0].Last().type);

		Run("click Button_add_menu", "click Button_Line", "click Button_Decide");
		// Later lines go to rail 1; rail 2 keeps its single start vertex.
		Assert.Equal(2, Rails()[1].Count);
		Assert.Single(Rails()[2]);

		// Two deletes remove the line and then the splitter; the first rail's end reverts to
		// RVT_POINT.
		Run("click Button_add_delete", "click Button_add_delete");
		Assert.Single(Rails());
		Assert.Equal(RailVertex.enumRailVertexType.RVT_POINT, Rails()[0].Last().type);
		Run("click Button_add_delete", "click Button_add_delete");
		Assert.Single(Rails()[0]);
	}

	[Fact]
	public void a_rail_into_the_elevator_ends_the_course_and_edit_mode_follows() {
		Edit();
		Run("click Button_add_menu", "click Button_Line", "click Button_Decide");
		Run("click Button_add_menu", "click Button_ToElevator", "click Button_Decide");
		RailVertex enter = Rails()[0].Last();
		Assert.Equal(RailVertex.enumRailVertexType.RVT_ENTERTOELEVATOR, enter.type);
		// The entry point lies 0.5 below the exit: 9.75 − 0.5 = 9.25.
		Assert.Equal(new Vector3(4.57f, 9.25f, -3), enter.point);
		Assert.True(Find<UnityEngine.UI.Toggle>("ToggleModeEdit").isOn);
		Assert.False(Active("Button_add_menu"));
	}

	[Fact]
	public void edit_mode_moves_a_point_within_the_limits_and_cancel_restores_it() {
		Edit();
		Run("click Button_add_menu", "click Button_Line", "click Button_Decide", "toggle ToggleModeEdit on");
		Vector3 p = Last();
		Run("tap " + At(p));
		Assert.Contains("EditParam", Player.SceneNames());
		// The point at 8.75 is dragged toward −6.25, and the editor stops it at y 0.
		Run("drag " + At(p) + " " + At(p + new Vector3(0, -15, 0)));
		Assert.Equal(0, Last().y);
		// Cancel puts back the position the point had when the dialog opened.
		Run("click Button_Cancel");
		Assert.Equal(p, Last());

		Run("tap " + At(p), "drag " + At(p) + " " + At(p + new Vector3(0, 1, 0)), "slider Bank/Slider 100", "click Button_Decide");
		Assert.Equal(p + new Vector3(0, 1, 0), Last());
		Assert.Equal(10, Rails()[0].Last().degree);
	}

	[Fact]
	public void edit_mode_moves_and_turns_the_elevator_in_15_degree_steps() {
		Edit();
		Run("toggle ToggleModeEdit on");
		// The last add_prevpoint marker is taken to be the elevator.
		Vector3 e = Marks("add_prevpoint").Last();
		Run("tap " + At(e));
		Assert.Contains("EditParamElevator", Player.SceneNames());
		Vector3 handle = Marks("add_handle")[0];
		// the handle dragged to the other side turns the exit from 180 to 0 degrees
		Run("drag " + At(handle) + " " + At(e + new Vector3(2, 0, 0)), "click Button_Decide");
		// The elevator's centre is at x 5; the exit at 4.57 (0.43 to its left) moves to 5 + 0.43 =
		// 5.43.
		Assert.Equal(new Vector3(5.43f, 9.75f, -3), Rails()[0][0].point);

		// Cancel drops both the direction change and the move.
		Run("tap " + At(e), "slider Direction/Slider 3", "drag " + At(e) + " " + At(e + new Vector3(1, 0, 0)), "click Button_Cancel");
		Assert.Equal(new Vector3(5.43f, 9.75f, -3), Rails()[0][0].point);

		Run("tap " + At(e), "slider Direction/Slider 3", "click Button_Decide");
		// Three steps of 15 degrees turn the exit to 45 degrees, so each axis moves 0.43 · 0.7071
		// from the centre.
		Assert.Equal(new Vector3(5 + 0.43f * 0.7071f, 9.75f, -3 - 0.43f * 0.7071f), Rails()[0][0].point);
	}

	[Fact]
	public void camera_mode_adds_moves_and_deletes_cameras_that_main_then_shows() {
		Edit();
		Run("toggle ToggleModeCamera on", "click Button_cam_add");
		Assert.True(Find<UnityEngine.UI.Toggle>("Toggle_Cam_2").isOn);
		// A 100-pixel drag up moves the new camera 2.5 forward, from z −14 to −11.5.
		Run("drag 640 360 640 460");
		Assert.Equal(new Vector3(0, 5, -11.5f), Camera().position);
		Run("toggle Toggle_Cam_move_height on", "drag 640 360 640 460");
		Assert.Equal(new Vector3(0, 7.5f, -11.5f), Camera().position);
		Run("toggle Toggle_Cam_move_rotate on", "drag 640 360 740 360");
		Assert.Equal(25, Camera().rotation.eulerY(), 1);

		// Two deletes leave camera 1 alone, back at its start (0, 5, −14).
		Run("toggle Toggle_Cam_1 on", "click Button_cam_del", "click Button_cam_del");
		Assert.True(Active("Toggle_Cam_1"));
		Assert.False(Active("Toggle_Cam_2"));
		Assert.Equal(new Vector3(0, 5, -14), Camera().position);
	}

	[Fact]
	public void a_new_course_enters_camera_mode_at_its_one_camera_after_the_second_was_chosen() {
		Edit();
		// A new course resets the camera list to one, even though camera 2 was chosen before.
		Run("toggle ToggleModeCamera on", "click Button_cam_add", "toggle ToggleModeAdd on", "click Button_Menu", "click Button_New", "toggle ToggleModeCamera on");
		Assert.True(Find<UnityEngine.UI.Toggle>("Toggle_Cam_1").isOn);
		Assert.False(Active("Toggle_Cam_2"));
	}

	[Fact]
	public void views_look_along_each_axis_and_a_drag_pans() {
		Edit();
		Vector3 target = Last();
		// The top view sits 10 above the target; each press of the yz view swaps between the −x
		// and +x sides.
		Run("click Button_view_xz");
		Assert.Equal(target + new Vector3(0, 10, 0), Camera().position);
		Run("click Button_view_yz");
		Assert.Equal(target + new Vector3(-10, 0, 0), Camera().position);
		Run("click Button_view_yz");
		Assert.Equal(target + new Vector3(10, 0, 0), Camera().position);
		Run("click Button_view_reset", "slider Slider 100");
		Assert.Equal(target + new Vector3(0, 0, -8), Camera().position);
		Run("click Button_view_rotation", "drag 640 360 740 360");
		// A rotating drag keeps the distance of 8 and swings the camera toward −x.
		Assert.Equal(8, (Camera().position - target).magnitude, 3);
		Assert.True(Camera().position.x < target.x);
		Run("click Button_view_reset", "drag 640 360 740 360");
		// In pan mode a 100-pixel drag to the right moves the camera 1.6037 toward −x.
		Assert.Equal(target.x - 1.6037f, Camera().position.x, 3);
	}

	[Fact]
	public void marble_test_runs_marbles_on_the_edited_course_and_back_key_goes_home() {
		Edit();
		Run("toggle ToggleMarble on", "frames 5");
		Assert.Equal(3, Marbles().Length);
		Assert.All(Marbles(), m => Assert.Equal(4.75f, m.transform.position.x, 3));
		Run("toggle ToggleMarble off");
		Assert.Empty(Marbles());

		// Escape stands for the back key; console output is captured while it runs, and the home
		// intent's category is looked for there.
		var log = new StringWriter();
		TextWriter saved = System.Console.Out;
		System.Console.SetOut(log);
		Run("key escape");
		System.Console.SetOut(saved);
		Assert.Contains("android.intent.category.HOME", log.ToString());
	}
}

static class Rotation {
	/// <summary>
	/// Yaw of the rotated forward vector, from atan2(x, z): (0, 0, 1) gives 0 and (1, 0, 0) gives
	/// 90 degrees.
	/// </summary>
	public static float eulerY(this Quaternion q) {
		Vector3 f = q * Vector3.forward;
		return (float)System.Math.Atan2(f.x, f.z) * Mathf.Rad2Deg;
	}
}
