/*
 * Handles the menu scene's buttons by object name. Most actions first close the menu through
 * CanvasMenu and then call the Game component on "Script", change scene or reset ad consent. The
 * ball buttons change the count by one without closing. The reward button opens a confirm dialog
 * only when a rewarded ad is ready; confirming shows the ad, and a granted reward updates the
 * premium save state before the menu closes. Unknown names throw.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class MenuButtonController : BaseButtonController {

    protected override void OnClick(string objectName) {
        if ("Button_Back".Equals(objectName)) {
            Close(false);
        } else if ("Button_Ball_Minus".Equals(objectName)) {
            GameObject obj = GameObject.Find("Canvas_Menu");
            CanvasMenu ui = obj.GetComponent<CanvasMenu>();
            ui.BallCount_Change(-1);
        } else if ("Button_Ball_Plus".Equals(objectName)) {
            GameObject obj = GameObject.Find("Canvas_Menu");
            CanvasMenu ui = obj.GetComponent<CanvasMenu>();
            ui.BallCount_Change(1);
        } else if ("Button_Reward".Equals(objectName)) {
            reward_confirm_dialog();
        } else if ("Button_LoadInitial".Equals(objectName)) {
            Close(false);
            GameObject obj = GameObject.Find("Script");
            Game game = obj.GetComponent<Game>();
            game.course_load_initial();
        } else if ("Button_Load".Equals(objectName)) {
            Close(false);
            GameObject obj = GameObject.Find("Script");
            Game game = obj.GetComponent<Game>();
            game.course_load();
        } else if ("Button_EditMode".Equals(objectName)) {
            Close(false);
            // The banner is removed before loading "Edit", which is loaded non-additively and so
            // replaces the game and menu scenes.
            AdMob.DeleteBanner();
            UnityEngine.SceneManagement.SceneManager.LoadScene("Edit");
        } else if ("Button_Consent_Reset".Equals(objectName)) {
            Close(false);
            AdMob.ConsentReset();
        } else if ("Button_Exit".Equals(objectName)) {
			// ゲームを終了する処理
			Application.Quit();
		} else {
            throw new System.Exception("Not implemented!! : " + objectName);
        }
    }

    public void reward_confirm_dialog() {
        // When no rewarded ad is ready, the click does nothing.
        if (AdMob.RewardIsReady()) {
            var reward_mesg = "Reward is removal of banner advertisement and increase of marbles for 24 hours.";
            CanvasDialog.DialogParam(reward_mesg, reward_exec, reward_cancel, null);
        }
    }

    public void reward_exec() {
        // Readiness is checked again because time passes while the dialog is open.
        if (AdMob.RewardIsReady()) {
            AdMob.RewardShow(rewardad_result);
        }
    }

    public void reward_cancel() {
    }

    /// <summary>
    /// The menu closes whether or not the reward was granted.
    /// </summary>
    public void rewardad_result(bool reward) {
        if (reward) {
            SaveData.premium_update();
        }
        Close(false);
    }

    /// <summary>
    /// Every call in this class passes false as the restart flag.
    /// </summary>
    private void Close(bool restart) {
        GameObject obj = GameObject.Find("Canvas_Menu");
        CanvasMenu ui = obj.GetComponent<CanvasMenu>();
        ui.Close(restart);
    }

}
