/*
 * Drives the course editor's file menu through typed commands and checks the result in the loaded
 * scenes, in the slot files under the data folder and in SaveData. Each test starts from
 * EditWithOneLine, so the course has two points and counts as changed. Dialog slots are labelled
 * from 1 but stored from 0: ToggleSlot3 writes slot2.xml and slot2.jpg and makes course 2 current.
 * A slot file keeps only the points after the elevator's exit, so an editor rail of n points loads
 * back with n − 1.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// Course files: new, load, save, save as, exit, export and import (jobs 19 and 20).
public class CourseFileTests : Play {
	/// <summary>
	/// Leaves the editor with the elevator's exit plus one added line, so Points() gives 2 and the
	/// course differs from any saved one.
	/// </summary>
	void EditWithOneLine() {
		Boot();
		Run("click Button_Menu", "click Button_EditMode", "click Button_add_menu", "click Button_Line", "click Button_Decide");
	}

	/// <summary>
	/// Points on the first rail; a fresh course gives 1, the elevator's exit alone.
	/// </summary>
	static int Points() { return Find<Constract>("Script").DrawEditingSphereList()[0].Count; }

	[Fact]
	public void save_as_asks_a_slot_then_a_name_and_writes_the_slot_and_its_capture() {
		EditWithOneLine();
		Run("click Button_Menu", "click Button_SaveAs");
		Assert.Equal("Slot 3", Find<UnityEngine.UI.Toggle>("ToggleSlot3").GetComponentInChildren<UnityEngine.UI.Text>().text);
		Run("toggle ToggleSlot3 on", "click Button_OK");
		Assert.Equal("Slot 3", Find<UnityEngine.UI.InputField>("InputField").text);
		Run("type hill", "click Button_OK");

		// Only Edit is left, so both dialog scenes have closed after the name was confirmed.
		Assert.Equal(new[] { "Edit" }, Player.SceneNames());
		Assert.True(File.Exists(Path.Combine(data, "slot2.xml")));
		Assert.True(File.Exists(Path.Combine(data, "slot2.jpg")));
		Assert.Equal("hill", SaveData.course_name_get(2));
		Assert.Equal(2, SaveData.savedata_current_course);
		// the rail's points after the elevator's exit
		Assert.Single(CourceData.load(2).getVertexList()[0]);
	}

	[Fact]
	public void an_empty_name_becomes_slot_n_and_cancel_in_either_dialog_saves_nothing() {
		EditWithOneLine();
		Run("click Button_Menu", "click Button_SaveAs", "click Button_Cancel");
		// The trailing "frames 1" lets the dialog's unload run, since scene requests are only
		// carried out at the start of the next frame.
		Run("click Button_Menu", "click Button_SaveAs", "toggle ToggleSlot2 on", "click Button_OK", "click Button_Cancel", "frames 1");
		Assert.Equal(new[] { "Edit" }, Player.SceneNames());
		Assert.Empty(Directory.GetFiles(data, "*.xml"));

		SaveData.course_name_set(1, "old");
		// Typing nothing gives the default name "Slot 2", which replaces the "old" name set for
		// index 1.
		Run("click Button_Menu", "click Button_SaveAs", "toggle ToggleSlot2 on", "click Button_OK", "type ", "click Button_OK");
		Assert.Equal("Slot 2", SaveData.course_name_get(1));
		Assert.True(File.Exists(Path.Combine(data, "slot1.xml")));
	}

	[Fact]
	public void save_goes_to_the_current_slot_or_asks_for_one() {
		EditWithOneLine();
		Run("click Button_Menu", "click Button_Save");
		Assert.Contains("DialogSave", Player.SceneNames());
		// The second OK accepts the suggested name; slot index 3 becomes current, so the later
		// Save writes there without a dialog.
		Run("toggle ToggleSlot4 on", "click Button_OK", "click Button_OK");
		Run("click Button_add_menu", "click Button_Line", "click Button_Decide", "click Button_Menu", "click Button_Save");
		Assert.Equal(new[] { "Edit" }, Player.SceneNames());
		// The editor then holds 3 points; the file keeps the 2 after the exit.
		Assert.Equal(2, CourceData.load(3).getVertexList()[0].Count);
	}

	[Fact]
	public void a_changed_course_asks_before_new_yes_saves_no_goes_on_cancel_stays() {
		EditWithOneLine();
		Run("click Button_Menu", "click Button_New");
		Assert.Equal("Course has been changed.\nDo you want to save?", Text("Text"));
		// Cancel keeps the changed course: still 2 points.
		Run("click Button_Cancel", "frames 1");
		Assert.Equal(2, Points());

		// No drops the changes without writing any slot, and the course starts over with 1 point.
		Run("click Button_Menu", "click Button_New", "click Button_No");
		Assert.Equal(1, Points());
		Assert.Empty(Directory.GetFiles(data, "*.xml"));

		Run("click Button_add_menu", "click Button_Line", "click Button_Decide", "click Button_Menu", "click Button_New", "click Button_Yes");
		// Yes on a course without a slot opens the slot dialog; ToggleSlot1 is index 0, and its
		// saved 2 points load back as 1.
		Run("toggle ToggleSlot1 on", "click Button_OK", "click Button_OK");
		Assert.Equal(1, Points());
		Assert.Single(CourceData.load(0).getVertexList()[0]);
	}

	[Fact]
	public void yes_with_a_slot_saves_there_then_new_starts_over_and_load_asks_where_from() {
		EditWithOneLine();
		Run("click Button_Menu", "click Button_SaveAs", "toggle ToggleSlot2 on", "click Button_OK", "click Button_OK");
		Run("click Button_add_menu", "click Button_Line", "click Button_Decide", "click Button_Menu", "click Button_New", "click Button_Yes");
		Assert.Equal(1, Points());
		// Yes saves into the current slot index 1 before starting over: the editor's 3 points are
		// stored as 2.
		Assert.Equal(2, CourceData.load(1).getVertexList()[0].Count);

		Run("click Button_Menu", "click Button_Load", "toggle ToggleSlot2 on", "click Button_OK");
		// The loaded slot (3 points) gets a fourth; Yes saves it as 3 into index 1, then the "Load
		// from" dialog opens.
		Run("click Button_add_menu", "click Button_Line", "click Button_Decide", "click Button_Menu", "click Button_Load", "click Button_Yes");
		Assert.Equal("Load from", Text("Text"));
		Assert.Equal(3, CourceData.load(1).getVertexList()[0].Count);
	}

	[Fact]
	public void load_yes_on_a_never_saved_course_asks_a_slot_and_a_name_then_loads_the_chosen_slot() {
		EditWithOneLine();
		// A course that was never saved needs a slot and a name before the "Load from" dialog
		// appears.
		Run("click Button_Menu", "click Button_Load", "click Button_Yes", "toggle ToggleSlot3 on", "click Button_OK", "type b", "click Button_OK");
		Assert.Equal("Load from", Text("Text"));
		Assert.Equal("b", SaveData.course_name_get(2));
		// ToggleSlot4 is index 3, which has no file, so the editor starts a new course with 1
		// point.
		Run("toggle ToggleSlot4 on", "click Button_OK");
		Assert.Equal(1, Points());
		Assert.Single(CourceData.load(2).getVertexList()[0]);
	}

	[Fact]
	public void exit_saves_when_asked_and_main_then_plays_the_saved_course() {
		EditWithOneLine();
		Run("click Button_Menu", "click Button_SaveAs", "click Button_OK", "click Button_OK");
		Run("click Button_add_menu", "click Button_Line", "click Button_Decide", "click Button_Menu", "click Button_Exit", "click Button_Yes");
		Assert.Equal(new[] { "Main" }, Player.SceneNames());
		Assert.Equal(3, Points());
		// The exit is at x 4.57 and each default line goes 5 to the left, so the third point is at
		// 4.57 − 10 = −5.43.
		Assert.Equal(new Vector3(-5.43f, 9.75f, -3), Find<Constract>("Script").DrawEditingSphereList()[0][2].point);

		// After a fresh boot, Main and then the editor show the course saved at exit.
		Boot();
		Assert.Equal(3, Points());
		Run("click Button_Menu", "click Button_EditMode");
		Assert.Equal(3, Points());
	}

	[Fact]
	public void a_slot_that_cannot_be_written_keeps_the_editor_and_its_changes() {
		EditWithOneLine();
		// A folder named slot1.xml makes writing slot index 1 (ToggleSlot2) fail.
		Directory.CreateDirectory(Path.Combine(data, "slot1.xml"));
		Run("click Button_Menu", "click Button_Exit", "click Button_Yes", "toggle ToggleSlot2 on", "click Button_OK", "click Button_OK");
		Assert.Equal(new[] { "Edit" }, Player.SceneNames());
		Assert.Equal(2, Points());
	}

	[Fact]
	public void load_replaces_the_course_and_a_slot_without_a_file_starts_a_new_one() {
		EditWithOneLine();
		Run("click Button_Menu", "click Button_SaveAs", "toggle ToggleSlot2 on", "click Button_OK", "click Button_OK");
		Run("click Button_Menu", "click Button_New", "click Button_Menu", "click Button_Load");
		Assert.Equal("Load from", Text("Text"));
		Run("toggle ToggleSlot2 on", "click Button_OK");
		Assert.Equal(2, Points());
		Run("click Button_add_menu", "click Button_Line", "click Button_Decide");

		// No discards the third line; ToggleSlot5 is index 4, which has no file, so a new course
		// with 1 point starts.
		Run("click Button_Menu", "click Button_Load", "click Button_No", "toggle ToggleSlot5 on", "click Button_OK");
		Assert.Equal(1, Points());
	}

	[Fact]
	public void export_then_import_brings_the_course_back_through_the_plugin() {
		EditWithOneLine();
		// ToggleSlot6 is the export slot, index 5; a single OK exports it to the shared folder
		// through the plugin.
		Run("click Button_Menu", "click Button_SaveAs", "toggle ToggleSlot6 on", "click Button_OK");
		Assert.True(File.Exists(Path.Combine(data, "shared", "slot5.xml")));
		// Deleting the local copy means the later load can only succeed by importing the shared
		// file.
		File.Delete(Path.Combine(data, "slot5.xml"));

		Run("click Button_Menu", "click Button_New", "click Button_Menu", "click Button_Load", "toggle ToggleSlot6 on", "click Button_OK");
		Assert.Equal(2, Points());
		Assert.Equal(CanvasDialogSave.EXPORT_SLOT, SaveData.savedata_current_course);

		// The imported course is stored locally again, so it survives a new boot.
		Boot();
		Assert.Equal(2, Points());
	}
}
