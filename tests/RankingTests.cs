/*
 * Tests of BBScoreBoard, the per-side clear ranking that the title screen opens. AddRank records a
 * character's clear on side A when its flag is true and on side B when false; the counts survive a
 * restart, and after Initialize, Sort orders one side's characters by clears.
 */
using UnityEngine;
using Xunit;

public class RankingTests {

	static BBScoreBoard Board() {
		return Play.Obj("BBScore/BBScoreBoard").GetComponent<BBScoreBoard>();
	}

	[Fact]
	public void ClearsAreKeptPerSideAndRankTheCharacters() {
		Play.Start("Title");
		Board().AddRank(DefineClass.GetCharacterIndex("CEO"), true);
		Board().AddRank(DefineClass.GetCharacterIndex("CEO"), true);
		Board().AddRank(DefineClass.GetCharacterIndex("Doctor"), true);
		Board().AddRank(DefineClass.GetCharacterIndex("Princess"), false);

		// The restart shows that the added clears were kept rather than held only in memory.
		Play.Restart("Title");
		Board().Initialize();
		Board().Sort(true);
		Assert.Equal(0, Board().GetRank(DefineClass.GetCharacterIndex("CEO")));
		Assert.Equal(1, Board().GetRank(DefineClass.GetCharacterIndex("Doctor")));
		// Characters with equal clears keep the order of their indices.
		Assert.Equal(2, Board().GetRank(DefineClass.GetCharacterIndex("D.O.G.")));
		// Every other character is tied at zero clears and ordered by index, which leaves Coffee
		// Mania last of the ten.
		Assert.Equal(9, Board().GetRank(DefineClass.GetCharacterIndex("Coffee Mania")));

		Board().Sort(false);
		Assert.Equal(0, Board().GetRank(DefineClass.GetCharacterIndex("Princess")));
		Assert.Equal(1, Board().GetRank(DefineClass.GetCharacterIndex("Doctor")));
	}

	[Fact]
	public void TheTitleOpensTheBoardAndClosingItBringsTheButtonsBack() {
		Play.Start("Title");
		Board().AddRank(DefineClass.GetCharacterIndex("CEO"), false);
		Engine.Run(4.5f);
		GameObject start = Play.Obj("Title/buttons/startButton");
		float x = start.transform.position.x;

		Play.Press("Title", "Option");
		Engine.Run(0.6f);
		Play.Press("Title", "RankPressed");
		Assert.Equal(Vector3.one, Board().transform.localScale);
		// The CEO clear was added with false, so it is listed under side B.
		Assert.StartsWith("SIDE B\n1. CEO 1", Play.Obj("BBScore/BBScoreBoard/SideB").GetComponent<tk2dTextMesh>().shownText);
		Engine.Run(0.6f);

		Play.Press("BBScore/BBScoreBoard", "Close");
		Engine.Run(0.6f);
		Assert.Equal(Vector3.zero, Board().transform.localScale);
		// After the board closes, the start button is back where it stood before the option menu
		// opened.
		Assert.Equal(x, start.transform.position.x, 3);
	}
}
