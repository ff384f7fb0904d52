/*
 * Shows a yes/no/cancel dialog in an additively loaded Dialog scene. Callers pass the message and
 * callbacks to DialogParam, which stores them in static fields and loads the scene. Awake, on the
 * component in that scene, copies them into instance fields, fills in the text and wires the
 * buttons. Each button runs its callback and then unloads the scene through Close. The static
 * panel reference lets search and SetActive reach the open dialog from other code.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.Events;

public class CanvasDialog : MonoBehaviour
{
	static GameObject _canvas = null;

    public delegate void onSelect();
	static onSelect static_callback_yes;
	static onSelect static_callback_no;
	static onSelect static_callback_cancel;
	static string static_message;
	onSelect callback_yes;
	onSelect callback_no;
	onSelect callback_cancel;

	public static void DialogParam( string message, onSelect callbackYes, onSelect callbackNo = null, onSelect callbackCancel = null )
	{
		static_message = message;
		static_callback_yes = callbackYes;
		static_callback_no = callbackNo;
		static_callback_cancel = callbackCancel;

		SceneManager.LoadScene( "Dialog", LoadSceneMode.Additive );
	}

	void Awake()
	{
		// If the scene starts without DialogParam, a placeholder message is shown and Yes only
		// closes the dialog.
		if( static_callback_yes == null ){
			static_message = "dummy message";
			static_callback_yes = Close;
		}

		// get object
        _canvas = transform.Find("Panel").gameObject;

		// backup touch
		GameObject bg = GameObject.Find("menu_bg");
		// Backdrop clicks go to BgClicked, which ignores them, so tapping outside the panel
		// neither closes the dialog nor fires a callback.
		bg.AddComponent<EventTrigger>();		// background object have "EventTrigger" component
		EventTrigger trigger = bg.GetComponent<EventTrigger>();
		EventTrigger.Entry entry = new EventTrigger.Entry();
		entry.eventID = EventTriggerType.PointerClick;
		entry.callback.AddListener(BgClicked);
		trigger.triggers.Add(entry);
		
		// message
		search("Text").GetComponent<Text>().text = static_message;

		callback_yes = static_callback_yes;
		callback_no = static_callback_no;
		callback_cancel = static_callback_cancel;

		// Yesボタン
        GameObject gm_yes = search("Button_Yes");
		// A null callback hides its button; for example DialogParam(msg, yes) shows only Yes.
		gm_yes.SetActive( callback_yes != null );

		if( callback_yes != null ){
			gm_yes.GetComponent<Button>().GetComponent<Button>().onClick.AddListener(()=>{
				callback_yes();
				Close();
			});
		}

		// Noボタン
		GameObject gm_no = search("Button_No");
		gm_no.SetActive( callback_no != null );
		if( callback_no != null ){
			gm_no.GetComponent<Button>().GetComponent<Button>().onClick.AddListener(()=>{
				callback_no();
				Close();
			});
		}
		
		// Cancelボタン
		GameObject gm_cancel = search("Button_Cancel");
		gm_cancel.SetActive( callback_cancel != null );
		if( callback_cancel != null ){
			gm_cancel.GetComponent<Button>().GetComponent<Button>().onClick.AddListener(()=>{
				callback_cancel();
				Close();
			});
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

	static GameObject search( string name )
	{
		// Transform.Find handles direct children and paths; the loop then checks direct children
		// by name, and null is returned with a warning when neither finds a match.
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
		SceneManager.UnloadSceneAsync( "Dialog" );
	}
}
