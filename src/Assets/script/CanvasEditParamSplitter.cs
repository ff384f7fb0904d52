/*
 * Decide/cancel panel for a splitter edit. Awake finds Edit on the "Script" object and wires
 * Decide and Cancel to splitter_decide or splitter_cancel, each followed by Close. Close logs the
 * active scene's name and unloads the EditParamSplitter scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class CanvasEditParamSplitter : MonoBehaviour {
	
	private static GameObject _canvas;
	private Edit script_edit;

	void Awake () {
		var script_obj = GameObject.Find("Script");
		script_edit = script_obj.GetComponent<Edit>();

		// search reads this static field, so it is set before the button lookups.
		_canvas = transform.Find("Panel").gameObject;
		search("Button_Decide").GetComponent<Button>()
			.onClick.AddListener(() => {
				script_edit.splitter_decide();
				Close();
			});
		search("Button_Cancel").GetComponent<Button>()
			.onClick.AddListener(() => {
			    script_edit.splitter_cancel();
			    Close();
			});
	}

	void Start () {
		
	}

	/// <summary>
	/// Tries a path lookup under the panel, then a direct-child name match. It returns null with a
	/// warning otherwise.
	/// </summary>
	private static GameObject search(string name) {
		Transform t = _canvas.transform.Find(name);
		if (t != null) {
			return t.gameObject;
		}

		foreach (Transform child in _canvas.transform) {
			if (child.name == name) {
				return child.gameObject;
			}
		}
		Debug.LogWarning("Not found objname:" + name);
		return null;
	}

	public static void SetActive(string name, bool b) {
		GameObject o = search(name);
		if (o != null) {
			o.SetActive(b);
		}
	}

	public void Close() {
        // Logs which scene is active at the moment this panel's scene is unloaded.
        string str = SceneManager.GetActiveScene().name;
        Debug.LogWarning("currentScene:" + str);
		SceneManager.UnloadSceneAsync("EditParamSplitter");
	}
}
