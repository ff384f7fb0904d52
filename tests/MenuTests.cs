/*
 * Exercises the side menu: ball count, the sound and fps toggles, course loading, edit mode, exit,
 * ad consent and the rewarded video. Each test boots, opens NavigationDrawer with Button_Menu and
 * clicks through it with Run. It then checks SaveData, Time.timeScale, the scene list from Player,
 * and the ad objects. Ads are observed through static members such as BannerView.Shown and
 * RewardBasedVideoAd.Instance, and LoadForTest sets up a reward ad that does or does not end in
 * premium.
 */
using System.Collections.Generic;
using System.IO;
using GoogleMobileAds.Api;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The side menu, ads, consent and the reward (jobs 8 to 11).
public class MenuTests : Play {
	[Fact]
	public void menu_changes_marbles_sound_and_fps_and_closing_restarts_the_marbles() {
		Boot();
		// Three plus clicks from the default 3 stop at 5, the limit without premium. Time stays
		// stopped at timeScale 0 while the menu is open.
		Run("click Button_Menu", "click Button_Ball_Plus", "click Button_Ball_Plus", "click Button_Ball_Plus");
		Assert.Equal(0, Time.timeScale);
		Assert.Equal("5", Text("Text_BallCount"));
		// Closing with Back restarts the marbles: five exist, all of them silent, and after 70
		// frames the fps text is shown.
		Run("toggle Toggle_Sound off", "toggle Toggle_FPS on", "click Button_Back", "frames 70");

		Assert.DoesNotContain("NavigationDrawer", Player.SceneNames());
		Assert.Equal(1, Time.timeScale);
		Assert.Equal(5, Marbles().Length);
		Assert.All(Marbles(), m => Assert.False(m.GetComponent<AudioSource>().enabled));
		Assert.StartsWith("fps=", Text("Text_FPS"));

		// One minus click followed by "bg" also closes the drawer and leaves four marbles.
		Run("click Button_Menu", "click Button_Ball_Minus", "bg", "frames 1");
		Assert.DoesNotContain("NavigationDrawer", Player.SceneNames());
		Assert.Equal(4, Marbles().Length);
	}

	[Fact]
	public void load_initial_course_plays_map4_again() {
		// Slot 0 is saved and marked current so that Boot plays it; LoadInitial must replace it
		// with map4 and set the current course to -1.
		CourceData.save(0, new List<RailCommand> { RailCommand.CreateElevator(new Vector3(5, 0, -3), 180, 0.05f) },
			new List<List<RailVertex>> { new List<RailVertex>() }, new List<RailCamera> { new RailCamera() });
		SaveData.savedata_current_course = 0;
		Boot();
		Run("click Button_Menu", "click Button_LoadInitial");
		Assert.Equal(new Vector3(0.43f, 9.75f, 0), Find<Constract>("Script").DrawEditingSphereList()[0][0].point);
		Assert.Equal(-1, SaveData.savedata_current_course);
	}

	[Fact]
	public void load_plays_a_saved_slot_and_import_with_nothing_to_import_changes_nothing() {
		CourceData.save(2, new List<RailCommand> { RailCommand.CreateElevator(new Vector3(5, 0, -3), 180, 0.05f) },
			new List<List<RailVertex>> { new List<RailVertex>() }, new List<RailCamera> { new RailCamera() });
		Boot();
		// In the dialog titled "Load from", choosing ToggleSlot6, where nothing is saved, leaves
		// map4 in place and the current course at -1.
		Run("click Button_Menu", "click Button_Load");
		Assert.Equal("Load from", Text("Text"));
		Run("toggle ToggleSlot6 on", "click Button_OK");
		Assert.Equal(new Vector3(0.43f, 9.75f, 0), Find<Constract>("Script").DrawEditingSphereList()[0][0].point);
		Assert.Equal(-1, SaveData.savedata_current_course);

		// ToggleSlot3 is index 2, matching the Slot n naming, so it loads the course saved there
		// (first point x 4.57), makes it current and resumes time.
		Run("click Button_Menu", "click Button_Load", "toggle ToggleSlot3 on", "click Button_OK");
		Assert.Equal(new Vector3(4.57f, 9.75f, -3), Find<Constract>("Script").DrawEditingSphereList()[0][0].point);
		Assert.Equal(2, SaveData.savedata_current_course);
		Assert.Equal(1, Time.timeScale);
	}

	[Fact]
	public void edit_mode_removes_the_banner_and_opens_the_editor_and_exit_quits() {
		Boot();
		// The banner shown at boot is gone once edit mode opens, and Edit is then the only loaded
		// scene.
		Assert.NotNull(BannerView.Shown);
		Run("click Button_Menu", "click Button_EditMode", "frames 1");
		Assert.Null(BannerView.Shown);
		Assert.Equal(new[] { "Edit" }, Player.SceneNames());

		Boot();
		// Exit ends the host, which Host.Done reports.
		Run("click Button_Menu", "click Button_Exit");
		Assert.True(Host.Done);
	}

	[Fact]
	public void consent_is_asked_once_and_again_after_a_reset_and_1_asks_for_non_personalised_ads() {
		Boot();
		// A fresh boot records consent 1, which puts npa "1" in the reward ad request; with
		// consent 2 stored, the key is absent.
		Assert.Equal(1, SaveData.savedata_gdpr_consent);
		Assert.Equal("1", RewardBasedVideoAd.Instance.Request.Extras["npa"]);

		SaveData.savedata_gdpr_consent = 2;
		Boot();
		Assert.False(RewardBasedVideoAd.Instance.Request.Extras.ContainsKey("npa"));

		// The AdMob component is kept from before the reset. Afterwards it compares equal to null,
		// as Unity does for destroyed objects, and a new one is found on Script. The reset logs
		// "Consent: reset" and a plugin call, and consent is back to 1.
		AdMob asked = Find<AdMob>("Script");
		var log = new StringWriter();
		System.IO.TextWriter saved = System.Console.Out;
		System.Console.SetOut(log);
		Run("click Button_Menu", "click Button_Consent_Reset", "frames 1");
		System.Console.SetOut(saved);
		Assert.Contains("Consent: reset", log.ToString());
		Assert.Contains("Plugin call", log.ToString());
		Assert.Equal(1, SaveData.savedata_gdpr_consent);
		Assert.True(asked == null);
		Assert.NotNull(Find<AdMob>("Script"));
	}

	[Fact]
	public void the_reward_makes_the_player_premium_for_a_day() {
		Boot();
		Run("click Button_Menu");
		// Before any reward ad loads, the button is not interactable, so Host.Run is called
		// directly because the Run helper would fail on its non-null message.
		Assert.False(Find<Button>("Button_Reward").interactable);
		Assert.StartsWith("no active, interactable button", Host.Run("click Button_Reward"));
		Assert.DoesNotContain("Dialog", Player.SceneNames());
		Run("bg", "frames 1");

		// A loaded ad that grants no reward leaves the player without premium after Yes.
		RewardBasedVideoAd.Instance.LoadForTest(false);
		Run("click Button_Menu", "click Button_Reward", "click Button_Yes", "frames 1");
		Assert.False(SaveData.savedata_is_premium());

		// With a rewarding ad, Yes grants premium, removes the banner, closes the drawer and
		// raises the ball limit, so asking for 12 gives 10.
		RewardBasedVideoAd.Instance.LoadForTest(true);
		Run("click Button_Menu");
		Assert.True(Find<Button>("Button_Reward").interactable);
		Run("click Button_Reward");
		Assert.Contains("Dialog", Player.SceneNames());
		Run("click Button_Yes", "frames 1");

		Assert.True(SaveData.savedata_is_premium());
		Assert.Null(BannerView.Shown);
		Assert.DoesNotContain("NavigationDrawer", Player.SceneNames());
		Assert.Equal(10, SaveData.savedata_ball_set(12));
	}
}
