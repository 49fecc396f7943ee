/*
 * Drives the pause menu's five tk2d buttons: toggling background music and sound effects, opening
 * the score board, and handing exit and close to the stage's StageManager. Awake looks up the
 * camera, stage and button objects by name once, and every handler relies on those lookups having
 * run. The music and effects toggles each flip the audio, swap the button's sprite and save the
 * new state under a PlayerPrefs key.
 */
using UnityEngine;

public class PauseMenuScript : MonoBehaviour
{
    private GameObject buttonBGM, buttonSFX, buttonRank, buttonExit, buttonClose, mainCamera, stage;

	void Awake()
	{
		mainCamera = GameObject.Find("Main Camera");
		stage = GameObject.Find("Stage");
        buttonBGM = gameObject.transform.FindChild("BGM").gameObject;
        buttonSFX = gameObject.transform.FindChild("SFX").gameObject;
        buttonRank = gameObject.transform.FindChild("Rank").gameObject;
        buttonExit = gameObject.transform.FindChild("Exit").gameObject;
        buttonClose = gameObject.transform.FindChild("Close").gameObject;

        // Each button is pointed at the Camera under the parent's Base child, so that path must
        // exist next to this menu or the chained lookups throw in Awake.
        buttonBGM.GetComponent<tk2dButton>().viewCamera  = gameObject.transform.parent.FindChild("Base/Camera").gameObject.camera;
        buttonSFX.GetComponent<tk2dButton>().viewCamera  = gameObject.transform.parent.FindChild("Base/Camera").gameObject.camera;
        buttonRank.GetComponent<tk2dButton>().viewCamera = gameObject.transform.parent.FindChild("Base/Camera").gameObject.camera;
        buttonExit.GetComponent<tk2dButton>().viewCamera = gameObject.transform.parent.FindChild("Base/Camera").gameObject.camera;
        buttonClose.GetComponent<tk2dButton>().viewCamera = gameObject.transform.parent.FindChild("Base/Camera").gameObject.camera;
	}

    public void BGMButtonPressed()
    {
        AudioController.Play("click_02");

        // Only the exact value off counts as muted; a missing key or any other value is treated as
        // on, so the first press stops the music.
        if (PlayerPrefs.GetString ("BGM_Enabled") == "off") {
            //There's no built-in functionality to unmute so this will have to do
            mainCamera.GetComponent<AudioSource> ().Play ();
            gameObject.transform.FindChild ("BGM").gameObject.GetComponent<tk2dSprite> ().spriteId = gameObject.transform.FindChild ("BGM").gameObject.GetComponent<tk2dSprite> ().GetSpriteIdByName ("bgm_on");
            PlayerPrefs.SetString ("BGM_Enabled", "on");
        } else {
            mainCamera.GetComponent<AudioSource> ().Stop ();
            gameObject.transform.FindChild ("BGM").gameObject.GetComponent<tk2dSprite> ().spriteId = gameObject.transform.FindChild ("BGM").gameObject.GetComponent<tk2dSprite> ().GetSpriteIdByName ("bgm_off");
            PlayerPrefs.SetString ("BGM_Enabled", "off");
        }
    }

    public void SFXButtonPressed()
    {
        AudioController.Play("click_02");

        // The state comes from the category's live volume, not from SFX_Enabled, which is only
        // written here; any nonzero volume such as 0.5 counts as on and drops to 0.
        if (AudioController.GetCategory("SFX").Volume == 0.0f)
        {
			AudioController.GetCategory("SFX").Volume = 1.0f;
            gameObject.transform.FindChild("SFX").gameObject.GetComponent<tk2dSprite>().spriteId = gameObject.transform.FindChild("SFX").gameObject.GetComponent<tk2dSprite>().GetSpriteIdByName("sfx_on");
            PlayerPrefs.SetString("SFX_Enabled", "on");
        }
        else
        {
			AudioController.GetCategory("SFX").Volume = 0.0f;
            gameObject.transform.FindChild("SFX").gameObject.GetComponent<tk2dSprite>().spriteId = gameObject.transform.FindChild("SFX").gameObject.GetComponent<tk2dSprite>().GetSpriteIdByName("sfx_off");
            PlayerPrefs.SetString("SFX_Enabled", "off");
        }
    }

    public void RankButtonPressed()
    {
        AudioController.Play("click_02");
        GameObject BBScoreBoard = GameObject.Find ("BBScore").transform.FindChild ("BBScoreBoard").gameObject;
        BBScoreBoard.transform.localPosition = new Vector3 (10f, 10f, -5f);
        BBScoreBoard.GetComponent<BBScoreBoard> ().Open();
        // Scaling x and y to zero hides the menu while the board is open without deactivating it;
        // Rankclosed restores full scale.
        this.gameObject.transform.localScale = new Vector3 (0f, 0f, 1f);
    }

    public void Rankclosed() {
        this.gameObject.transform.localScale = new Vector3 (1f, 1f, 1f);
    }

    public void ExitButtonPressed()
    {
        AudioController.Play("click_02");
        stage.GetComponent<StageManager> ().QuitStage ();
    }

    public void CloseButtonPressed()
    {
        // Unlike the other handlers, closing plays no click sound.
        stage.GetComponent<StageManager> ().OnPauseMenuClose ();
    }
}
