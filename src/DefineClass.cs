/*
 * Holds global game tables: fixed prices and a stage count set as field initializers, and
 * per-weapon price and ammo arrays that stay null until Initialize fills them once. The character
 * helpers map between 1-based indices and display names and give each name a tagline.
 */
using UnityEngine;
using System.Collections.Generic;

public static class DefineClass {

	//define things
	public static int lastStage = 06;


	//global value
	public static int playerMaxLife = 1000;


	public static int firstAidPrice = 250;
	public static int handHammerPrice = 750;
	public static int bigHammerPrice = 1300;


	//weapons Info
	//0 doctor(basic), 1 dog, 2 psycho, 3 wizard, 4 CEO, 5 justMan, 6 shock, 7 Princess
	public static int[] rangeWeaponPrice;
	/// <summary>
	/// All four arrays have 8 slots indexed 0 to 7 in the order listed above, unlike the character
	/// helpers below, which number 10 names from 1.
	/// </summary>
	public static int[] bulletPrice;
	public static int[] bulletBaseCount;
	public static int[] bulletMaxCount;

	/// <summary>
	/// Makes Initialize run only once, so later calls keep any array values changed at runtime.
	/// </summary>
	static bool isInit = false;
	//base char menu
	static Dictionary<string, int> charNameKR;
	//english
	static Dictionary<string, int> charNameEN;

	
	/// <summary>
	/// Must run before any of the four arrays is read.
	/// </summary>
	public static void Initialize() {
		if(isInit==false) {

			//weapon price
			rangeWeaponPrice = new int[8];
			bulletPrice = new int[8];
			//bullet base count
			bulletBaseCount = new int[8];
			//bullet max count
			bulletMaxCount = new int[8];

			rangeWeaponPrice[0] = 0; 		//doctor
			rangeWeaponPrice[1] = 350; 	//dog
			rangeWeaponPrice[2] = 500;	//psycro
			rangeWeaponPrice[3] = 850;	//wizard
			//CEO
			rangeWeaponPrice[4] = 1250;
			//justman
			rangeWeaponPrice[5] = 2800;
			//shock
			rangeWeaponPrice[6] = 6500;
			//princess
			rangeWeaponPrice[7] = 9000;

			bulletPrice[0] = 100; 		//doctor
			bulletPrice[1] = 180; 	//dog
			bulletPrice[2] = 350;	//psycro
			bulletPrice[3] = 600;	//wizard
			//CEO
			bulletPrice[4] = 800;
			//justman
			bulletPrice[5] = 1450;
			//shock
			bulletPrice[6] = 6000;
			//princess
			bulletPrice[7] = 6500;

			bulletBaseCount[0] = 50;	//doctor
			bulletBaseCount[1] = 100;//dog
			bulletBaseCount[2] = 80;	//psycho
			bulletBaseCount[3] = 35;	//wizard
			//CEO
			bulletBaseCount[4] = 250;
			//justMan
			bulletBaseCount[5] = 10;
			//shock
			bulletBaseCount[6] = 50;
			//princess
			bulletBaseCount[7] = 30;


			// Each max pairs with the base count in the same slot and is six times it in six of
			// the eight slots; the exceptions are 90 for a base of 10 and 200 for a base of 50.
			bulletMaxCount[0] = 300;	//doctor
			bulletMaxCount[1] = 600;	//dog
			bulletMaxCount[2] = 480;	//psycho
			bulletMaxCount[3] = 210;	//wizard
			//CEO
			bulletMaxCount[4] = 1500;
			//justMan
			bulletMaxCount[5] = 90;
			//shock
			bulletMaxCount[6] = 200;
			//princess
			bulletMaxCount[7] = 180;



			isInit = true;
		}
	}

	/// <summary>
	/// Indices outside 1 to 10, including 0, give an empty string; GetCharacterIndex is the exact
	/// inverse and returns 0 for unknown names.
	/// </summary>
	public static string GetCharacterName(int index) {
		switch(index) {
		case 1:
			return "Doctor";
		case 2:
			return "D.O.G.";
		case 3:
			return "Psychic";
		case 4:
			return "White Wizard";
		case 5:
			return "Governor";
		case 6:
			return "Accusation Man";
		case 7:
			return "CEO";
		case 8:
			return "Special Force";
		case 9:
			return "Princess";
		case 10:
			return "Coffee Mania";
		}
		
		return string.Empty;
	}

	public static int GetCharacterIndex(string name) {
		switch(name) {
		case "Doctor":
			return 1;
		case "D.O.G.":
			return 2;		
		case "Psychic":
			return 3;
		case "White Wizard":
			return 4;
		case "Governor":
			return 5;
		case "Accusation Man":
			return 6;
		case "CEO":
			return 7;
		case "Special Force":
			return 8;
		case "Princess":
			return 9;
		case "Coffee Mania":
			return 10;
		}

		return 0;
	}

	/// <summary>
	/// Unknown names give "default", while Princess, Special Force and Coffee Mania give an empty
	/// string, so the two cases stay distinguishable.
	/// </summary>
	public static string GetCharacterDescription(string name) {
		switch(name) {
		case "Accusation Man":
			return "NEVER Give up!";
		case "D.O.G.":
			return "Doom Of Generation(?)";
		case "Doctor":
			return "do you have some VIRUS?";
		case "Governor":
			return "I'm governor.";
		case "White Wizard":
			return "I'll be BACK.";
		case "CEO":
			return "I did. I Know.";
		case "Princess":
			return string.Empty;
		case "Psychic":
			return "Look my eyes straight.";
		case "Special Force":
			return string.Empty;
		case "Coffee Mania":
			return string.Empty;
		}

		return "default";
	}
}
