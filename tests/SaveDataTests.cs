/*
 * Tests of GameplayDataManager's two side saves. Each side is packed into one comma-joined
 * PlayerPrefs string, read back on the next run, reset by a full clear of that side, and restored
 * to its defaults by Delete.
 */
using UnityEngine;
using Xunit;

public class SaveDataTests {

	[Fact]
	public void BothSidesArePackedIntoPlayerPrefsAndReadBackInTheNextRun() {
		Play.Start("Title");
		GameplayDataManager.sideAData.money = 777;
		GameplayDataManager.sideAData.recentCharacter = "White Wizard";
		GameplayDataManager.sideAData.rangeWeaponOpen[3] = true;
		GameplayDataManager.sideAData.rangeWeaponBulletCount[3] = 35;
		GameplayDataManager.sideBData.openedStage = "4";
		GameplayDataManager.sideBData.playerLife = 640;
		GameplayDataManager.SaveData();

		// The eight ranged weapons are stored as open,count pairs in index order, so the fourth
		// pair is True,35. The last two fields are the last-used weapon index and the life.
		Assert.Equal("0,1,1,White Wizard,777,0,True,50,False,0,False,0,True,35,False,0,False,0,False,0,False,0,0,1000", PlayerPrefs.GetString("SidaASavaData"));

		Play.Restart("Title");
		SIDEDATA a = GameplayDataManager.sideAData;
		Assert.Equal(777, a.money);
		Assert.Equal("White Wizard", a.recentCharacter);
		Assert.True(a.rangeWeaponOpen[3]);
		Assert.Equal(35, a.rangeWeaponBulletCount[3]);
		Assert.Equal("4", GameplayDataManager.sideBData.openedStage);
		Assert.Equal(640, GameplayDataManager.sideBData.playerLife);
	}

	[Fact]
	public void AFullClearCountsUpAndResetsOnlyThatSide() {
		Play.Start("Title");
		SIDEDATA a = GameplayDataManager.sideAData;
		a.openedStage = "8";
		a.recentStage = "8";
		a.money = 5000;
		a.meleeWeaponGrade = 2;
		a.rangeWeaponOpen[5] = true;
		a.rangeWeaponBulletCount[0] = 300;
		a.lastUsedRangeWeaponIndex = 5;
		a.playerLife = 10;
		GameplayDataManager.sideBData.money = 4000;

		GameplayDataManager.ClearCountUp("A");
		// C is neither side, so this call changes nothing; side B's clear count and money show
		// that below.
		GameplayDataManager.ClearCountUp("C");

		Assert.Equal(1, a.clearCount);
		Assert.Equal("1", a.openedStage);
		Assert.Equal("1", a.recentStage);
		Assert.Equal(0, a.money);
		Assert.Equal(0, a.meleeWeaponGrade);
		Assert.False(a.rangeWeaponOpen[5]);
		// The reset sets the pistol back to 50 bullets, not 0.
		Assert.Equal(50, a.rangeWeaponBulletCount[0]);
		Assert.Equal(0, a.lastUsedRangeWeaponIndex);
		Assert.Equal(1000, a.playerLife);
		Assert.Equal(0, GameplayDataManager.sideBData.clearCount);
		Assert.Equal(4000, GameplayDataManager.sideBData.money);
	}

	[Fact]
	public void DeleteStartsOverWithTheDefaults() {
		Play.Start("Title");
		GameplayDataManager.sideAData.money = 9000;
		GameplayDataManager.SaveData();

		GameplayDataManager.Delete();

		Assert.Equal(100, GameplayDataManager.sideAData.money);
		Assert.Equal("D.O.G.", GameplayDataManager.sideAData.recentCharacter);
		Assert.Equal("0,1,1,D.O.G.,100,0,True,50,False,0,False,0,False,0,False,0,False,0,False,0,False,0,0,1000", PlayerPrefs.GetString("SidaASavaData"));
		// Delete also removes this key, along with resetting the save string.
		Assert.False(PlayerPrefs.HasKey("BGM_Enabled"));
	}
}
