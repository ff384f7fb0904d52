/*
 * Gives every test a fresh game: its own temporary data folder, passed on through
 * UNITY_PERSISTENT_DATA_PATH, helpers to boot the host, send commands and find scene objects, and
 * checks at disposal. Parallel runs are off because the culture, the environment variable and the
 * static Host are shared across the process.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts the game afresh in its own data folder, as a player starting the app.
public abstract class Play : IDisposable {
	/// <summary>
	/// A new GUID for each instance keeps each test's saves apart.
	/// </summary>
	protected readonly string data = Path.Combine(Path.GetTempPath(), "coaster-test-" + Guid.NewGuid());

	protected Play() {
		Directory.CreateDirectory(data);
		Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", data);
	}

	public void Dispose() {
		// The culture is reset first because Comma changes it for the running thread. Then any
		// exception the player recorded fails the test, and the folder with all its saves is
		// removed.
		CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
		Assert.Empty(Player.Exceptions);
		Directory.Delete(data, true);
	}

	protected void Boot() { Host.Boot(); }

	// a phone whose locale writes 0,5 for 0.5
	protected static void Comma() {
		var comma = (CultureInfo)CultureInfo.InvariantCulture.Clone();
		comma.NumberFormat.NumberDecimalSeparator = ",";
		comma.NumberFormat.NumberGroupSeparator = ".";
		CultureInfo.CurrentCulture = comma;
	}

	protected string Run(params string[] commands) {
		string last = null;
		foreach (string c in commands) {
			last = Host.Run(c);
			// Every command must return null, except "show", which may return text; the last
			// result is returned.
			Assert.True(c == "show" || last == null, c + ": " + last);
		}
		return last;
	}

	protected static T Find<T>(string name) where T : Component {
		// Throws a NullReferenceException when no active object has the name; Active is the check
		// for presence.
		return GameObject.Find(name).GetComponent<T>();
	}

	protected static GameObject[] Marbles() {
		return GameObject.Find("Balls").transform.Cast<Transform>().Select(t => t.gameObject).ToArray();
	}

	protected static Transform Camera() { return GameObject.Find("Main Camera").transform; }

	protected static bool Active(string name) { return GameObject.Find(name) != null; }

	protected static string Text(string name) { return Find<Text>(name).text; }
}
