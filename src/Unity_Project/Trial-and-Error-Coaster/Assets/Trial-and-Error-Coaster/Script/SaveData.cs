/*
 * Reads and writes the game's settings in PlayerPrefs; each setter saves at once, and the ball
 * count is clamped to a range that widens while the premium time lasts.
 */
using UnityEngine;

// PlayerPrefsに保存する設定
public static class SaveData {
	const int BALL_DEFAULT = 3;
	const int BALL_MIN = 1;
	const int BALL_MAX = 5;
	const int BALL_MAX_PREMIUM = 10;
	const double PREMIUM_HOURS = 24;

	public static int savedata_gdpr_consent {
		get { return PlayerPrefs.GetInt("gdpr_consent", 0); }
		set { set_int("gdpr_consent", value); }
	}

	// 最後に開いたコース(-1:なし)
	public static int savedata_current_course {
		get { return PlayerPrefs.GetInt("current_course", -1); }
		set { set_int("current_course", value); }
	}

	public static bool savedata_check_sound {
		get { return PlayerPrefs.GetInt("check_sound", 1) != 0; }
		set { set_int("check_sound", value ? 1 : 0); }
	}

	public static bool savedata_check_fps {
		get { return PlayerPrefs.GetInt("check_fps", 0) != 0; }
		set { set_int("check_fps", value ? 1 : 0); }
	}

	public static string course_name_get(int slot) {
		// Slot 0 is named Slot 1 until a name is stored.
		return PlayerPrefs.GetString("course_name" + slot, "Slot " + (slot + 1));
	}

	public static void course_name_set(int slot, string name) {
		PlayerPrefs.SetString("course_name" + slot, name);
		PlayerPrefs.Save();
	}

	static int ball_max() {
		return savedata_is_premium() ? BALL_MAX_PREMIUM : BALL_MAX;
	}

	public static int savedata_ball_count() {
		// Clamped on read too: a stored 8 reads as 5 normally and as 8 while premium, so the count
		// can drop when premium ends.
		return Mathf.Clamp(PlayerPrefs.GetInt("ball_count", BALL_DEFAULT), BALL_MIN, ball_max());
	}

	// 範囲内に収めて保存し、保存した数を返す
	public static int savedata_ball_set(int count) {
		count = Mathf.Clamp(count, BALL_MIN, ball_max());
		set_int("ball_count", count);
		return count;
	}

	public static void cam_save(int cam_type, int cam_index) {
		// Not saved here; the Save in set_int for cam_index writes both values.
		PlayerPrefs.SetInt("cam_type", cam_type);
		set_int("cam_index", cam_index);
	}

	public static void cam_load(ref int cam_type, ref int cam_index) {
		cam_type = PlayerPrefs.GetInt("cam_type", 0);
		cam_index = PlayerPrefs.GetInt("cam_index", 0);
	}

	// リワード広告の報酬: 今から24時間プレミアム
	public static void premium_update() {
		// The end time is stored as UTC ticks in a string, 24 hours from now, so a new reward
		// restarts the time from now and does not add to what is left.
		PlayerPrefs.SetString("premium_end", System.DateTime.UtcNow.AddHours(PREMIUM_HOURS).Ticks.ToString());
		PlayerPrefs.Save();
	}

	public static bool savedata_is_premium() {
		// With no stored end time, 0 ticks makes this false.
		long end = long.Parse(PlayerPrefs.GetString("premium_end", "0"));
		return System.DateTime.UtcNow.Ticks < end;
	}

	static void set_int(string key, int value) {
		PlayerPrefs.SetInt(key, value);
		PlayerPrefs.Save();
	}
}
