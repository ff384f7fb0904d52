/*
 * Shows a text-entry dialog in an additively loaded DialogInput scene. DialogParam stores the
 * initial text and the result callback in static fields and loads the scene. Awake copies them,
 * prefills the InputField and wires OK and Cancel. Each of those buttons reports once through the
 * callback and then unloads the scene.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.Events;

public class CanvasDialogInput : MonoBehaviour
{
	static GameObject _canvas = null;

    public delegate void onInputResult(string text);
	static onInputResult static_callback_result;
	static string static_input;
	onInputResult callback_result;
	InputField inputObj;

	public static void DialogParam( string text, onInputResult callbackSelect )
	{
		static_input = text;
		static_callback_result = callbackSelect;

		SceneManager.LoadScene( "DialogInput", LoadSceneMode.Additive );
	}

	void Awake()
	{
		// When opened without DialogParam, the dialog prefills placeholder text and only logs the
		// result.
		if( static_callback_result == null ){
			static_input = "temp";
			static_callback_result = DebugResult;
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

		callback_result = static_callback_result;

		inputObj = search( "InputField" ).GetComponent<InputField>();
		inputObj.text = static_input;

		// OKボタン
        GameObject gm_ok = search("Button_OK");
		gm_ok.GetComponent<Button>().GetComponent<Button>().onClick.AddListener(()=>{
			// OK passes the field text unchanged, so an empty string is a valid result.
			callback_result( inputObj.text );
			Close();
		});

		// Cancelボタン
		GameObject gm_cancel = search("Button_Cancel");
		gm_cancel.GetComponent<Button>().GetComponent<Button>().onClick.AddListener(()=>{
			// Cancel passes null, which lets callers tell a cancel apart from an empty entry.
			callback_result( null );
			Close();
		});
	}

	// Use this for initialization
	void Start ()
	{
	}
	
	void BgClicked(BaseEventData eventData)
	{
		// No action required
	}

	void DebugResult( string text )
	{
		Debug.Log( "Result : " + text );
	}

	/// <summary>
	/// Because _canvas is static, this searches the panel of the most recently awoken input dialog;
	/// it returns null with a warning if no match is found.
	/// </summary>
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
		SceneManager.UnloadSceneAsync( "DialogInput" );
	}
}
