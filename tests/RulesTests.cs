/*
 * Checks the game's own classes without booting: course save and load per slot, ball count limits,
 * the 24 hour premium, slot names, the Bezier curve and the slider value converter. Each test
 * expects SaveData defaults such as three balls and no premium.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The game's own classes that the jobs rest on.
public class RulesTests : Play {
	[Fact]
	public void course_saved_to_a_slot_loads_back_the_same() {
		// The comma locale stays in force through both save and load, so the slot round trip must
		// not depend on the decimal separator.
		Comma();
		var commands = new List<RailCommand> { RailCommand.CreateElevator(new Vector3(5, 0, -3), 180, 0.5f), RailCommand.CreateSplitter(0.2f, 0.3f) };
		var vertices = new List<List<RailVertex>> { new List<RailVertex> { new RailVertex(new Vector3(1, -0.5f, 0), new Vector3(0.25f, 0, 0)) }, new List<RailVertex>() };
		vertices[0][0].degree = 30;
		var cameras = new List<RailCamera> { RailCamera.Create(new Vector3(1, 2, 3), new Vector3(10, 20, 0)) };

		// Save returns true. After loading, the elevator's param1 holds only the 180 turn, the
		// splitter's holds both of its values, and the vertex keeps its point, bezier_f and
		// degree. An empty rail list comes back empty, and an unsaved slot loads as null.
		Assert.True(CourceData.save(2, commands, vertices, cameras));
		CourceData data = CourceData.load(2);

		List<RailCommand> c = data.getCommanList();
		Assert.Equal(new[] { RailCommand.enumRailCommandType.RCT_ELEVATOR, RailCommand.enumRailCommandType.RCT_SPLITTER }, c.ConvertAll(x => x.type));
		Assert.Equal(new Vector3(5, 0, -3), c[0].point);
		Assert.Equal(new[] { 180f }, c[0].param1);
		Assert.Equal(new[] { 0.2f, 0.3f }, c[1].param1);
		List<List<RailVertex>> v = data.getVertexList();
		Assert.Equal(2, v.Count);
		Assert.Equal(new Vector3(1, -0.5f, 0), v[0][0].point);
		Assert.Equal(new Vector3(0.25f, 0, 0), v[0][0].bezier_f);
		Assert.Equal(30, v[0][0].degree);
		Assert.Empty(v[1]);
		Assert.Equal(new Vector3(10, 20, 0), data.rail_cam_list[0].rot);
		Assert.Null(CourceData.load(3));
	}

	[Fact]
	public void ball_count_stays_within_its_limits_and_premium_raises_them() {
		// Without premium, the count defaults to 3 and ball_set clamps to 1 through 5, returning
		// and storing the clamped value: 0 gives 1 and 6 gives 5.
		Assert.Equal(3, SaveData.savedata_ball_count());
		Assert.Equal(1, SaveData.savedata_ball_set(0));
		Assert.Equal(5, SaveData.savedata_ball_set(6));
		Assert.Equal(5, SaveData.savedata_ball_count());

		// premium_update raises the top to 10, so 11 gives 10.
		SaveData.premium_update();
		Assert.Equal(10, SaveData.savedata_ball_set(11));
		Assert.Equal(10, SaveData.savedata_ball_count());
	}

	[Fact]
	public void premium_comes_only_from_the_reward_and_ends_after_24_hours() {
		Assert.False(SaveData.savedata_is_premium());
		SaveData.premium_update();
		Assert.True(SaveData.savedata_is_premium());
		SaveData.savedata_ball_set(10);
		// The end time is read back as UtcNow ticks plus 24 hours, stored as a string under
		// premium_end; the range allows for time passing in between.
		long end = long.Parse(PlayerPrefs.GetString("premium_end", "0"));
		Assert.InRange(new System.DateTime(end) - System.DateTime.UtcNow, System.TimeSpan.FromHours(23.9), System.TimeSpan.FromHours(24));

		// An end one second in the past ends premium, and the stored 10 reads back as 5.
		PlayerPrefs.SetString("premium_end", System.DateTime.UtcNow.AddSeconds(-1).Ticks.ToString());
		Assert.False(SaveData.savedata_is_premium());
		Assert.Equal(5, SaveData.savedata_ball_count());
	}

	[Fact]
	public void an_unnamed_slot_is_called_slot_n() {
		// Slot indexes start at 0, and an unnamed slot reads as Slot n+1.
		Assert.Equal("Slot 1", SaveData.course_name_get(0));
		SaveData.course_name_set(0, "hill");
		Assert.Equal("hill", SaveData.course_name_get(0));
		Assert.Equal("Slot 6", SaveData.course_name_get(5));
	}

	[Fact]
	public void bezier_runs_from_p0_to_p1_through_its_handles() {
		var b = new Bezier(Vector3.zero, new Vector3(1, 0, 0), new Vector3(0, 1, 0), new Vector3(2, 0, 0));
		Assert.Equal(Vector3.zero, b.GetPointAtTime(0));
		Assert.Equal(new Vector3(2, 0, 0), b.GetPointAtTime(1));
		// (p0 + 3 c0 + 3 c1 + p1) / 8, c0 = (1,0,0), c1 = (2,1,0)
		Assert.Equal(new Vector3(1.375f, 0.375f, 0), b.GetPointAtTime(0.5f));
	}

	[Fact]
	public void slider_value_converter_steps_from_min_to_max_and_its_buttons_step_it() {
		var slider = new GameObject("Slider").AddComponent<Slider>();
		var text = new GameObject("Text_Value").AddComponent<Text>();
		var plus = new GameObject("Button_Plus");
		plus.AddComponent<Button>();
		var minus = new GameObject("Button_Minus");
		minus.AddComponent<Button>();
		// The range is -5 to 5 with step 0.1, starting at 0.3; update returns that value and also
		// writes it to the text.
		var conv = new SliderValueConverter(slider, text, -5, 5, 0.1f, 0.3f);
		Assert.Equal(0.3f, conv.update());
		Assert.Equal("0.3", text.text);

		conv.setIncrementButton(plus, minus);
		// Plus and minus move one step of 0.1. A slider value past either end reads as 5 or -5,
		// and plus at 5 stays at 5.
		plus.GetComponent<Button>().onClick.Invoke();
		Assert.Equal(0.4f, conv.update());
		slider.value = 1000;
		Assert.Equal(5f, conv.update());
		plus.GetComponent<Button>().onClick.Invoke();
		Assert.Equal(5f, conv.update());
		minus.GetComponent<Button>().onClick.Invoke();
		Assert.Equal(4.9f, conv.update());
		slider.value = -3;
		Assert.Equal(-5f, conv.update());
	}
}
