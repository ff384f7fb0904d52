// Replacement of the Android plugin class jp.gr.java_conf.altador.mor_android_plugin.Consent,
// called by its full name through the AndroidJavaClass stand-in. Google's consent form is not
// rebuilt: consent_exec answers "1" (non-personalised ads). The phone's shared storage that
// course_export and course_import use is the folder "shared" under persistentDataPath.
using System.IO;
using UnityEngine;

namespace jp.gr.java_conf.altador.mor_android_plugin
{
	public static class Consent
	{
		static string shared_file(int slot) {
			string dir = Path.Combine(Application.persistentDataPath, "shared");
			Directory.CreateDirectory(dir);
			return Path.Combine(dir, "slot" + slot + ".xml");
		}

		public static void consent_exec(AndroidJavaObject activity, string objectName, string method) {
			GameObject.Find(objectName).SendMessage(method, "1");
		}

		public static void consent_reset(AndroidJavaObject activity) {
			Debug.Log("Consent: reset");
		}

		public static void course_export(AndroidJavaObject activity, string dir, int slot) {
			File.Copy(dir + "slot" + slot + ".xml", shared_file(slot), true);
			Debug.Log("Consent: exported " + shared_file(slot));
		}

		public static void course_import(AndroidJavaObject activity, string objectName, string method, string dir, int slot) {
			if (!File.Exists(shared_file(slot))) {
				Debug.Log("Consent: nothing to import");
				return;
			}
			File.Copy(shared_file(slot), dir + "slot" + slot + ".xml", true);
			GameObject.Find(objectName).SendMessage(method, string.Empty);
		}
	}
}
