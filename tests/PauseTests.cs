/*
 * The in-stage pause menu is checked: when pausing is refused, how a pause freezes the stage, the
 * sound switches, the swap between the menu and the rank board, and Exit, which ends the stage as
 * a fail. Enter starts from the title with a saved recent character, which the rank board later
 * shows.
 */
using UnityEngine;
using Xunit;

public class PauseTests {

	static void Enter() {
		Play.Start("Title");
		GameplayDataManager.sideAData.recentCharacter = "Doctor";
		StageScene.Enter("Stage1SideA", "1", typeof(Stage1SideAEvent), StageScene.Stage1SideA);
	}

	static bool Paused() {
		return Play.Obj("HUD/PauseMenu").activeSelf;
	}

	[Fact]
	public void PauseIsRefusedUntilTheWalkInEndsThenFreezesTheStageUntilClosed() {
		Enter();
		// Pausing is refused at once and again after 1 s; the walk-in is still running.
		StageScene.Touch("Right/Pause");
		Assert.False(Paused());
		Engine.Run(1);
		StageScene.Touch("Right/Pause");
		Assert.False(Paused());
		Engine.Run(5);
		// Two Second touches put a bullet under BulletRoot to watch alongside the first enemy.
		StageScene.Touch("Right/Second");
		StageScene.Touch("Right/Second");
		Transform enemy = Play.Obj("EnemyRoot").transform.GetChild(0);
		Transform bullet = Play.Obj("BulletRoot").transform.GetChild(0);
		Vector3 enemyAt = enemy.position;
		Vector3 bulletAt = bullet.position;

		StageScene.Touch("Right/Pause");
		Assert.True(Paused());
		// The pause sets time scale to 0, hides the pause button and fades the screen to alpha
		// 0.8.
		Assert.Equal(0f, Time.timeScale);
		Assert.False(Play.Obj("HUD/Base/Right/Pause").activeSelf);
		Assert.Equal(0.8f, Play.Obj("HUD/Fade").GetComponent<tk2dSlicedSprite>().color.a, 3);
		Assert.Equal("click_03", AudioController.LastPlayed.Split(' ')[0]);
		Engine.Run(2);
		// Two seconds paused leave the enemy and the bullet where they were.
		Assert.Equal(enemyAt, enemy.position);
		Assert.Equal(bulletAt, bullet.position);

		Play.Press("HUD/PauseMenu", "CloseButtonPressed");
		Assert.False(Paused());
		Assert.Equal(1f, Time.timeScale);
		Assert.True(Play.Obj("HUD/Base/Right/Pause").activeSelf);
		Assert.False(Play.Obj("HUD/Fade").activeSelf);
		Engine.Run(0.2f);
		// 0.2 s after closing, the bullet and the enemy have moved again.
		Assert.NotEqual(bulletAt, bullet.position);
		Assert.NotEqual(enemyAt, enemy.position);
		Assert.Empty(Debug.errors);
	}

	[Fact]
	public void ThePauseMenusSwitchesAreTheTitlesAndItsRankBoardTellsTheMenuWhenItCloses() {
		Enter();
		Engine.Run(3);
		StageScene.Touch("Right/Pause");
		Assert.True(Play.Obj("Main Camera").GetComponent<AudioSource>().isPlaying);
		Play.Press("HUD/PauseMenu", "BGMButtonPressed");
		// The pause menu's switches save the same keys as the title's.
		Assert.Equal("off", PlayerPrefs.GetString("BGM_Enabled"));
		Assert.Equal("bgm_off", Play.Sprite("HUD/PauseMenu/BGM"));
		Assert.False(Play.Obj("Main Camera").GetComponent<AudioSource>().isPlaying);
		Play.Press("HUD/PauseMenu", "SFXButtonPressed");
		Assert.Equal("off", PlayerPrefs.GetString("SFX_Enabled"));
		Assert.Equal("sfx_off", Play.Sprite("HUD/PauseMenu/SFX"));
		Assert.Equal(0f, AudioController.GetCategory("SFX").Volume);
		Play.Press("HUD/PauseMenu", "SFXButtonPressed");
		Assert.Equal("sfx_on", Play.Sprite("HUD/PauseMenu/SFX"));

		Play.Press("HUD/PauseMenu", "RankButtonPressed");
		// The rank board scales to full while the pause menu scales to 0 on x, and Close swaps
		// them back.
		Assert.Equal(Vector3.one, Play.Obj("BBScore/BBScoreBoard").transform.localScale);
		Assert.Equal(0f, Play.Obj("HUD/PauseMenu").transform.localScale.x);
		// The board lists the Doctor set in Enter with score 0.
		Assert.StartsWith("SIDE A\n1. Doctor 0", Play.Text("BBScore/BBScoreBoard/SideA"));
		Play.Press("BBScore/BBScoreBoard", "Close");
		Assert.Equal(Vector3.one, Play.Obj("HUD/PauseMenu").transform.localScale);
		Assert.Equal(0f, Play.Obj("BBScore/BBScoreBoard").transform.localScale.x);

		// Exit quits the stage: the stage is lost and the game goes back to select.
		Play.Press("HUD/PauseMenu", "ExitButtonPressed");
		Assert.False(Paused());
		Assert.Equal(1f, Time.timeScale);
		Assert.True(Play.Obj("HUD/Alert/Text_Gameover").activeSelf);
		Assert.False(StageScene.Player().enabled);
		// After the exit, the fail leads to the Select level within 3.5 s.
		Engine.Run(3.5f);
		Assert.Equal("Select", Application.loadedLevelName);
		Assert.Empty(Debug.errors);
	}
}
