/*
 * Lets the user pick one of six course slots to save to or load from, in an additively loaded
 * DialogSave scene. DialogParam stores the message, the save or load mode, the export visibility
 * and the result callback in static fields, then loads the scene. Awake labels the toggles with
 * course names and wires OK and Cancel. The callback receives the chosen slot index, or -1 on
 * cancel. Saving to a normal slot first opens CanvasDialogInput to name the course, and
 * onInputResult finishes the save after that dialog returns.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.Events;

public class CanvasDialogSave : MonoBehaviour
{
	/// <summary>
	/// Index of the last toggle; instead of holding a course, it is labelled Export or Import and
	/// is shown only when export_flag is set.
	/// </summary>
	public static int EXPORT_SLOT = 5;
	static GameObject _canvas;

    public delegate void onResult(int pos);
	static onResult static_callback_result;
	static string static_message;
	static bool static_save_flag;
	static bool static_export_flag;
	onResult callback_result;

	string[] toggle_slot = {
		"ToggleSlot1",
		"ToggleSlot2",
		"ToggleSlot3",
		"ToggleSlot4",
		"ToggleSlot5",
		"ToggleSlot6"
	};

	bool save_flag;
	int selected_slot;

	public static void DialogParam( string message, bool save_flag, onResult callbackSelect, bool export_flag = false )
	{
		static_message = message;
		static_save_flag = save_flag;
		static_export_flag = export_flag;
		static_callback_result = callbackSelect;

		SceneManager.LoadScene( "DialogSave", LoadSceneMode.Additive );
	}

	void Awake()
	{
		if( static_callback_result == null ){
			static_message = "dummy message";
			static_callback_result = DebugResult;
			static_save_flag = false;
			static_export_flag = false;
		}

		// get object
        _canvas = transform.Find("Panel").gameObject;

		// backup touch
		GameObject bg = GameObject.Find("menu_bg");
		bg.AddComponent<EventTrigger>();		// background object have "EventTrigger" component
		EventTrigger trigger = bg.GetComponent<EventTrigger>();
		EventTrigger.Entry entry = new EventTrigger.Entry();
		entry.eventID = EventTriggerType.PointerClick;
		entry.callback.AddListener(BgClicked);
		trigger.triggers.Add(entry);

		save_flag = static_save_flag;
		search("Text").GetComponent<Text>().text = static_message;

		callback_result = static_callback_result;

		// OKボタン
        GameObject gm_ok = search("Button_OK");
		gm_ok.GetComponent<Button>().GetComponent<Button>().onClick.AddListener(()=>{
			// GetSelect returns the first toggle that is on, or -1 if none is on.
			selected_slot = GetSelect();
			if( save_flag ){
				if( selected_slot == EXPORT_SLOT ){		// export
					Close();
					callback_result( selected_slot );
				}
				else{
					// The naming dialog opens on top with the slot's current name; this dialog
					// stays loaded until onInputResult closes it.
					string course_name = SaveData.course_name_get( selected_slot );
					CanvasDialogInput.DialogParam( course_name, onInputResult );
				}
			}
			else{
				Close();
				callback_result( selected_slot );
			}
		});

		// Cancelボタン
		GameObject gm_cancel = search("Button_Cancel");
		gm_cancel.GetComponent<Button>().GetComponent<Button>().onClick.AddListener(()=>{
			callback_result( -1 );
			Close();
		});

		for( int i = 0; i < toggle_slot.Length; ++i ){
			GameObject toggle_obj = search(toggle_slot[i]);
			Toggle toggle = toggle_obj.GetComponent<Toggle>();
			Text toggle_text = toggle.GetComponentInChildren<Text>();
			if( i != EXPORT_SLOT ){
				toggle_text.text = SaveData.course_name_get(i);
			}
			else{
				// The label follows the save flag: Export when saving, Import when loading.
				toggle_text.text = static_save_flag ? "Export" : "Import";
				toggle_obj.SetActive( static_export_flag );
			}
		}
	}

	// Use this for initialization
	void Start ()
	{
	}
	
	void BgClicked(BaseEventData eventData)
	{
		// No action required
	}

	void DebugResult( int pos )
	{
		Debug.Log( "Result : " + pos );
	}

	// どれかのトグルがOnになっているスロットを取得
	int GetSelect()
	{
		for( int i = 0; i < toggle_slot.Length; ++i ){
			if( search( toggle_slot[i] ).GetComponent<Toggle>().isOn ) return i;
		}
		return -1;
	}

	void onInputResult( string text )
	{
		// Cancelling the naming dialog cancels the whole save with -1, and no name is stored.
		if( text == null ){	// Cancel
			callback_result( -1 );
			Close();
			return;
		}

		if( text == string.Empty ){
			// An empty name falls back to a one-based label, so slot index 2 becomes "Slot 3".
			text = "Slot " + (selected_slot + 1);
		}

		// 名前を保存
		SaveData.course_name_set( selected_slot, text );
		callback_result( selected_slot );
		Close();
	}

	static GameObject search( string name )
	{
		Transform tf = _canvas.transform.Find( name );
		if( tf != null ){
			return tf.gameObject;
		}
		foreach( Transform child in _canvas.transform ){
			if( child.name == name){
				return child.gameObject;
			}
		}
		Debug.LogWarning( "Not found objname:" + name );
		return null;
	}

    public static void SetActive( string name, bool b ) {
		GameObject obj = search(name);
        if( obj != null ) obj.SetActive( b );
    }

	public void Close()
	{
		SceneManager.UnloadSceneAsync( "DialogSave" );
	}
}
