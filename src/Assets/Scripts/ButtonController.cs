/*
 * Routes UI button clicks by the name of the clicked object. A UI event calls the parameterless
 * OnClick on the pressed object, which forwards that object's GameObject name to the controller
 * held in button. That controller's OnClick(string) override then picks the action.
 * ButtonControllerEdit maps edit-screen button names to calls on the Edit component of the object
 * named Script, which it looks up once in Start.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// button controller base class
/// </summary>
public class BaseButtonController:MonoBehaviour
{
    /// <summary>
    /// for UI after thread.
    /// called from eventlistener.
    /// </summary>
    public BaseButtonController button;

    /// <summary>
    /// The button field may point at another component, so one derived controller can serve many
    /// buttons and tell them apart by name; a null field throws rather than ignoring the click.
    /// </summary>
    public void OnClick() {
        if (null == button) {
            throw new System.Exception("Button instance is null!!");
        }
        button.OnClick(gameObject.name);
    }

    protected virtual void OnClick(string objectName) {
        Debug.Log("Base Button");
    }
}

/// <summary>
/// 継承先
/// </summary>
public class ButtonControllerEdit:BaseButtonController
{
    Edit editobj;
    
    void Start(){
        GameObject gm = GameObject.Find("Script");
        editobj = gm.GetComponent<Edit>();
        
    }
    
    // override
    protected override void OnClick(string objectName) {
        if ("Button_Menu".Equals(objectName)) {
            // A timeScale of 0 pauses time-driven updates while the menu scene is loaded on top of
            // the edit scene.
            Time.timeScale = 0;
            SceneManager.LoadScene( "EditMenu", LoadSceneMode.Additive );
            return;
        }
        if ("Button_add_menu".Equals(objectName)) {
            editobj.onAddButton();
            return;
        }
        if ("Button_add_delete".Equals(objectName)) {
            editobj.onAddDelete();
            return;
        }
        if ("Button_view_xy".Equals(objectName)) {
            editobj.view_change( Edit.enumCamDir.CD_XY );
            return;
        }
        if ("Button_view_xz".Equals(objectName)) {
            editobj.view_change( Edit.enumCamDir.CD_XZ );
            return;
        }
        if ("Button_view_yz".Equals(objectName)) {
            editobj.view_change( Edit.enumCamDir.CD_YZ );
            return;
        }
        if ("Button_view_side".Equals(objectName)) {
            editobj.view_change( Edit.enumCamDir.CD_SIDE );
            return;
        }
        if ("Button_view_rotation".Equals(objectName)) {
            editobj.view_change( Edit.enumCamDir.CD_ROTATION );
            return;
        }
        if ("Button_view_reset".Equals(objectName)){
            editobj.view_reset();
            return;
        }
        
        // Any name not matched above throws, so every new button needs a branch here.
        throw new System.Exception("Not implemented!! : " + objectName);
    }
    
    public void callback(){
        Debug.Log( "コールバック" );
    }
}
