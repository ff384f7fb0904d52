/*
 * Routes game-screen button clicks by object name. The view and ball buttons call the Game
 * component on "Script", and the menu button pauses time, mutes audio and loads the
 * NavigationDrawer scene additively over the game. Unknown names throw.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameButtonController : BaseButtonController {

    protected override void OnClick(string objectName) {
        if ("Button_view_change".Equals(objectName)) {
            Button1Click();
        } else if ("Button_ball_change".Equals(objectName)) {
            Button2Click();
        } else if ("Button_Menu".Equals(objectName)) {
            Time.timeScale = 0;
            AudioListener.volume = 0;
            UnityEngine.SceneManagement.SceneManager.LoadScene("NavigationDrawer", UnityEngine.SceneManagement.LoadSceneMode.Additive);
        } else {
            throw new System.Exception("Not implemented!! : " + objectName);
        }
    }

    private void Button1Click() {
        // The "Script" object must carry the Game component.
        GameObject obj = GameObject.Find("Script");
        Game game = obj.GetComponent<Game>();
        game.view_change();
    }

    private void Button2Click() {
        GameObject obj = GameObject.Find("Script");
        Game game = obj.GetComponent<Game>();
        game.ball_change();
    }
}
