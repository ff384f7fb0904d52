/*
 * Drives the Main scene through the test host the way a player would. Each test boots the game and
 * sends commands through Run, such as clicks, drags, taps, keys and frame steps. It then checks
 * the rails from Constract, the Course and Balls objects, the main camera and the UI texts. Saved
 * courses, camera choices and settings are written into SaveData and CourceData before Boot so
 * that the boot picks them up. Boot may run twice in one test to start over with changed settings.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// Scene Main (jobs 1 to 7), through the host as a player uses it.
public class MainTests : Play {
	[Fact]
	public void start_builds_map4_and_releases_the_marbles_from_the_elevator() {
		// The comma locale is set before Boot, so map4 must still parse to the exact points
		// checked below when decimals are written with a comma.
		Comma();
		Boot();
		var rails = Find<Constract>("Script").DrawEditingSphereList();
		// map4 comes out as one rail list that starts at (0.43, 9.75, 0) and ends in the vertex
		// that enters the elevator.
		Assert.Single(rails);
		Assert.Equal(new Vector3(0.43f, 9.75f, 0), rails[0][0].point);
		Assert.Equal(new Vector3(8.43f, 7.25f, -2), rails[0][2].point);
		Assert.Equal(RailVertex.enumRailVertexType.RVT_ENTERTOELEVATOR, rails[0].Last().type);
		Assert.True(GameObject.Find("Course").transform.childCount > 100);
		// By default there are three marbles, each at x 0.25, and the camera starts in the far
		// view at (4, 6, -16); the view-change test returns to this view after its last click.
		Assert.Equal(3, Marbles().Length);
		Assert.All(Marbles(), m => Assert.Equal(0.25f, m.transform.position.x, 3));
		Assert.Equal(new Vector3(4, 6, -16), Camera().position);
	}

	[Fact]
	public void camera_and_course_of_the_last_run_come_back() {
		// Slot 1 holds one elevator at (5, 0, -3) turned 180, an empty rail and two cameras.
		// Because it is marked current, Boot builds it instead of map4, and its first point has x
		// 4.57 rather than map4's 0.43.
		CourceData.save(1, new System.Collections.Generic.List<RailCommand> { RailCommand.CreateElevator(new Vector3(5, 0, -3), 180, 0.05f) },
			new System.Collections.Generic.List<System.Collections.Generic.List<RailVertex>> { new System.Collections.Generic.List<RailVertex>() },
			new System.Collections.Generic.List<RailCamera> { RailCamera.Create(new Vector3(1, 2, -20), Vector3.zero), new RailCamera() });
		SaveData.savedata_current_course = 1;
		// With cam_save(0, 1) stored before Boot, the booted camera starts at (0, 5, -14) rather
		// than in the far view.
		SaveData.cam_save(0, 1);
		Boot();
		Assert.Equal(new Vector3(4.57f, 9.75f, -3), Find<Constract>("Script").DrawEditingSphereList()[0][0].point);
		Assert.Equal(new Vector3(0, 5, -14), Camera().position);
	}

	[Fact]
	public void view_change_goes_through_the_cameras_then_side_and_chase_views_showing_the_speed() {
		SaveData.savedata_check_fps = true;
		Boot();
		// After 30 frames the first click moves to a fixed camera at (16, 8, -2) and hides the
		// marble change button.
		Run("frames 30", "click Button_view_change");
		Assert.Equal(new Vector3(16, 8, -2), Camera().position);
		Assert.False(Active("Button_ball_change"));

		// The second click follows the first marble from one unit up and two behind, and shows a
		// positive speed that the maximum text equals.
		Run("click Button_view_change");
		GameObject marble = Marbles()[0];
		Assert.Equal(marble.transform.position + new Vector3(0, 1, -2), Camera().position);
		Assert.True(float.Parse(Text("Text_Speed")) > 0);
		Assert.Equal(Text("Text_Speed"), Text("Text_Max"));

		// The third click follows from two units to the left. The fourth returns to the far view
		// with the speed text hidden; Active sees it as gone because GameObject.Find skips
		// inactive objects.
		Run("click Button_view_change");
		Assert.Equal(marble.transform.position + new Vector3(-2, 1, 0), Camera().position);
		Run("click Button_view_change");
		Assert.Equal(new Vector3(4, 6, -16), Camera().position);
		Assert.False(Active("Text_Speed"));
	}

	[Fact]
	public void marble_change_makes_the_chase_view_follow_the_next_marble() {
		// With cam_save(1, 0) stored, the booted game already follows a marble at offset (-2, 1,
		// 0), and one ball change click moves that view onto the second marble.
		SaveData.cam_save(1, 0);
		Boot();
		Run("click Button_ball_change");
		Assert.Equal(Marbles()[1].transform.position + new Vector3(-2, 1, 0), Camera().position);
	}

	[Fact]
	public void fallen_marbles_come_back_at_the_elevator_whose_boxes_rise_and_wrap() {
		SaveData.savedata_check_sound = false;
		Boot();
		// With sound off, every marble's AudioSource is disabled after the first frame.
		Run("frames 1");
		Assert.All(Marbles(), m => Assert.False(m.GetComponent<AudioSource>().enabled));
		// Takes the first elevator_box under the first Course child named elevator; its height
		// must rise within ten frames.
		Transform box = GameObject.Find("Course").transform.Cast<Transform>().First(t => t.name.StartsWith("elevator"))
			.Cast<Transform>().First(t => t.name.StartsWith("elevator_box"));
		float y = box.position.y;
		Run("frames 10");
		Assert.True(box.position.y > y);

		// Over 600 frames each box height must stay between -0.1 and ELEVATOR_HEIGHT, and wrapped
		// records any frame where the box went down. highest_after tracks marble 0 only after it
		// has dropped below y 0, so a value over 8 shows it rose again at the elevator.
		float lowest = 99, highest_after = 0;
		bool wrapped = false;
		for (int i = 0; i < 600; i++) {
			y = box.position.y;
			Run("frames 1");
			lowest = Math.Min(lowest, Marbles()[0].transform.position.y);
			if (lowest < 0) highest_after = Math.Max(highest_after, Marbles()[0].transform.position.y);
			Assert.InRange(box.position.y, -0.1f, elevator.ELEVATOR_HEIGHT);
			wrapped |= box.position.y < y;
		}
		Assert.True(wrapped);
		Assert.True(highest_after > 8, "the marble came back at the top of the elevator");
		Assert.Equal(0.25f, Marbles()[0].transform.position.x, 3);
	}

	[Fact]
	public void drag_turns_the_far_camera_within_90_degrees_and_a_tap_hides_the_buttons() {
		Boot();
		// Dragging 300 pixels sideways turns the far camera by 300 / 720 * 100, about 41.7
		// degrees, with a 15 degree pitch. An 1100 pixel drag would give about 152.8 degrees, but
		// the test expects it to stop at 90.
		Run("drag 100 360 400 360");
		Assert.Equal(Quaternion.Euler(15, 300f / 720 * 100, 0) * Vector3.forward, Camera().rotation * Vector3.forward);
		Run("drag 100 360 1200 360");
		Assert.Equal(Quaternion.Euler(15, 90, 0) * Vector3.forward, Camera().rotation * Vector3.forward);

		// A tap on the scene hides the menu and view buttons, and a second tap shows them again.
		Run("tap 600 300");
		Assert.False(Active("Button_Menu"));
		Assert.False(Active("Button_view_change"));
		Run("tap 600 300");
		Assert.True(Active("Button_Menu"));
	}

	[Fact]
	public void fps_is_shown_when_the_fps_setting_is_on() {
		Boot();
		// With the fps setting off, the text stays empty after 70 frames. With it on, the number
		// after the four-character prefix "fps=" must lie between 59 and 62.
		Run("frames 70");
		Assert.Equal("", Text("Text_FPS"));
		SaveData.savedata_check_fps = true;
		Boot();
		Run("frames 70");
		Assert.InRange(float.Parse(Text("Text_FPS").Substring(4)), 59, 62);
	}

	[Fact]
	public void back_key_closes_the_menu_else_sends_the_app_home() {
		Boot();
		Run("click Button_Menu");
		// With the menu open, escape closes the drawer scene and resumes time.
		Run("key escape", "frames 1");
		Assert.DoesNotContain("NavigationDrawer", Player.SceneNames());
		Assert.Equal(1, Time.timeScale);

		// Console output is captured only around the second escape and restored before the
		// asserts, so a failing assert still writes to the real console. With no menu open, the
		// key logs a startActivity call carrying the HOME category.
		var log = new StringWriter();
		TextWriter saved = Console.Out;
		Console.SetOut(log);
		Run("key escape");
		Console.SetOut(saved);
		Assert.Contains("android.intent.category.HOME", log.ToString());
		Assert.Contains("startActivity", log.ToString());
	}

	[Fact]
	public void back_key_and_tap_under_the_load_dialog_leave_it_open() {
		Boot();
		// The load dialog opened from the menu must stay open through both an escape and a tap
		// under it.
		Run("click Button_Menu", "click Button_Load", "key escape", "tap 600 300");
		Assert.Contains("DialogSave", Player.SceneNames());
	}

	[Fact]
	public void constract_builds_elevator_splitter_enter_and_camera_lines() {
		Boot();
		// The course file is written under Resources beside the test binaries, built by its name
		// without .txt, then deleted. Its tab-separated lines give an elevator at (2, 0, 1) turned
		// 90, numbered rail lines, a SWITCH2 with 0.2 and 0.3, an elevator entry, a camera and
		// END.
		string file = Path.Combine(AppContext.BaseDirectory, "Resources", "test_split.txt");
		File.WriteAllText(file,
			"ELEVATOR_BUILD\t2\t0\t1\t90\t0.5\n1\t-1\t0\t0.5\t0\t0\t-0.5\t0\t0\t0\t1\t0\t0\nSWITCH2\t0.2\t0.3\n" +
			"2\t-1\t0\t0.5\t0\t0\t-0.5\t0\t0\t0\t1\t0\t0\nELEVATOR_ENTER\t1\nCAMERA\t1\t2\t3\t10\t20\t0\nEND\n");
		Constract c = Find<Constract>("Script");
		c.build("test_split");
		File.Delete(file);

		var rails = c.DrawEditingSphereList();
		// Three lists result: the elevator exit rail, then one list for each splitter branch.
		Assert.Equal(3, rails.Count);
		// the elevator's exit (turned 90 degrees) and one point below it
		Assert.Equal(new Vector3(2, 9.75f, 1 - 0.43f), rails[0][0].point);
		Assert.Equal(rails[0][0].point + new Vector3(1, -1, 0), rails[0][1].point);
		// the splitter's two branches: the first goes on, then enters the elevator
		Assert.Equal(3, rails[1].Count);
		Assert.Equal(RailVertex.enumRailVertexType.RVT_ENTERTOELEVATOR, rails[1][2].type);
		Assert.Single(rails[2]);
		Assert.Equal(0.5f, (rails[1][0].point - rails[2][0].point).magnitude, 3);
		Assert.Equal(new Vector3(1, 2, 3), c.get_camera_list().Single().point);
		// The splitter appears under Course as a switch2 prefab clone.
		Assert.Contains(GameObject.Find("Course").transform.Cast<Transform>(), t => t.name == "switch2(Clone)");
	}
}
