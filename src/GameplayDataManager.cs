/*
 * Keeps two save slots, side A and side B, each a SIDEDATA record, in PlayerPrefs as one
 * comma-separated string per slot. Initialize must run before the static fields are used. It
 * writes defaults for a slot with no key and otherwise parses the stored text. Gameplay code
 * changes the records in memory and SaveData packs both back. PackingData and ParseDataPack must
 * keep the same field order.
 */
using System;
using UnityEngine;

#region 저장 데이터
public class SIDEDATA {
	public int clearCount;				//클리어 횟수
	public string openedStage;			//오픈된 스테이지
	public string recentStage;			//최근에 플레이 한 스테이지
	public string recentCharacter;		//최근에 플레이 한 캐릭터
	public int money;					//보유 금액
	public int meleeWeaponGrade;		//근접 무기 레벨
	public bool[] rangeWeaponOpen;		//오픈된 원거리 무기
	public int[] rangeWeaponBulletCount;//원거리 무기 총알 개수
	public int lastUsedRangeWeaponIndex;//최근에 사용한 무기
	public int playerLife;				//플레이어 체력

	/// <summary>
	/// These are the values a new slot starts with; only range weapon 0 is open, holding 50
	/// bullets.
	/// </summary>
	public SIDEDATA() {
		//기본 데이터 값
		clearCount = 0;
		openedStage = "1";
		recentStage = "1";
		recentCharacter = "D.O.G.";
		money = 100;
		meleeWeaponGrade = 0;
		// Both arrays have 8 entries, the count that every loop in GameplayDataManager assumes.
		rangeWeaponOpen = new bool[8];
		rangeWeaponBulletCount = new int[8];
		for(int i = 0; i < 8; ++i) {
			if(i == 0) {
				rangeWeaponOpen[i] = true;
				rangeWeaponBulletCount[i] = 50;
			}
			else {
				rangeWeaponOpen[i] = false;
				rangeWeaponBulletCount[i] = 0;
			}
		}
		lastUsedRangeWeaponIndex = 0;
		playerLife = DefineClass.playerMaxLife;
	}
}
#endregion

public static class GameplayDataManager
{
	#region Variables
	private static bool isInit;
	public static SIDEDATA sideAData;	//A 데이터
	public static SIDEDATA sideBData;	//B 데이터

	public static string selectedPlaySide = "A";	//선택된 사이드(기본: SIDE A)
	public static string selectedPlayStage = "1";	//선택된 스테이지(기본: 1-1)
	#endregion

	#region Functions
	//SIDE A, B 데이터 초기화 함수
	//처음에는 저장된 데이터가 없으니 초기값으로 설정,
	//그 후부터는 저장된 데이터 불러오기
	public static void Initialize() {
		// The flag makes later calls do nothing, so repeated calls do not reload and overwrite
		// in-memory changes.
		if(!isInit) {
			sideAData = new SIDEDATA();
			sideBData = new SIDEDATA();

			//A 데이터를 불러온다.
			if(!PlayerPrefs.HasKey("SidaASavaData")) {
				//Create
				PlayerPrefs.SetString("SidaASavaData", PackingData(sideAData));
			}
			else {
				//Load
				sideAData = ParseDataPack(PlayerPrefs.GetString("SidaASavaData"));
			}

			//B 데이터를 불러온다.
			if(!PlayerPrefs.HasKey("SidaBSavaData")) {
				//Create
				PlayerPrefs.SetString("SidaBSavaData", PackingData(sideBData));
			}
			else {
				//Load
				sideBData = ParseDataPack(PlayerPrefs.GetString("SidaBSavaData"));
			}

			isInit = true;
		}
	}

	//데이터를 저장하는 함수
	//Player Prefs를 이용해서 레지스트리에 저장 시킨다
	public static void SaveData() {
		// Both slots are always written together, whichever one changed.
		PlayerPrefs.SetString("SidaASavaData", PackingData(sideAData));
		PlayerPrefs.SetString("SidaBSavaData", PackingData(sideBData));
	}

	public static void CheckData() {
		Debug.Log("SIDE A ===========================");
		DebugLog(sideAData);
		Debug.Log("SIDE B ===========================");
		DebugLog(sideBData);
		Debug.Log("==================================");
	}

	//모든 데이터 삭제
	public static void Delete() {
		// DeleteAll clears every PlayerPrefs key, not only the two slots; Initialize then writes
		// fresh defaults back for both.
		PlayerPrefs.DeleteAll();
		sideAData = null;
		sideBData = null;
		isInit = false;
		Initialize();
	}

	//클리어 카운트를 1증가 시킨다.
	public static void ClearCountUp(string side) {
		// A clear restarts the slot. clearCount rises by one and recentCharacter is kept, but
		// progress and weapons reset, and money goes to 0 instead of the 100 a new slot starts
		// with. Nothing is written to PlayerPrefs here, so SaveData must follow to keep the
		// change. A side other than A or B changes nothing.
		if(side == "A") {
			sideAData.clearCount++;
			sideAData.openedStage = "1";
			sideAData.recentStage = "1";
			sideAData.money = 0;
			sideAData.meleeWeaponGrade = 0;
			for(int i = 0; i < 8; ++i) {
				if(i == 0) {
					sideAData.rangeWeaponOpen[i] = true;
					sideAData.rangeWeaponBulletCount[i] = 50;
				}
				else {
					sideAData.rangeWeaponOpen[i] = false;
					sideAData.rangeWeaponBulletCount[i] = 0;
				}
			}
			sideAData.lastUsedRangeWeaponIndex = 0;
			sideAData.playerLife = DefineClass.playerMaxLife;
		}
		else if(side == "B") {
			sideBData.clearCount++;
			sideBData.openedStage = "1";
			sideBData.recentStage = "1";
			sideBData.money = 0;
			sideBData.meleeWeaponGrade = 0;
			for(int i = 0; i < 8; ++i) {
				if(i == 0) {
					sideBData.rangeWeaponOpen[i] = true;
					sideBData.rangeWeaponBulletCount[i] = 50;
				}
				else {
					sideBData.rangeWeaponOpen[i] = false;
					sideBData.rangeWeaponBulletCount[i] = 0;
				}
			}
			sideBData.lastUsedRangeWeaponIndex = 0;
			sideBData.playerLife = DefineClass.playerMaxLife;
		}
	}

	private static void DebugLog(SIDEDATA data) {
		Debug.Log("ClearCount : " + data.clearCount.ToString());
		Debug.Log("OpenedStage : " + data.openedStage);
		Debug.Log("RecentStage : " + data.recentStage);
		Debug.Log("RecentCharacter : " + data.recentCharacter);
		Debug.Log("Money : " + data.money.ToString());
		Debug.Log("MeleeWeaponGrade : " + data.meleeWeaponGrade.ToString());
		string stringData = string.Empty;
		for(int i = 0; i < 8; ++i) {
			stringData += data.rangeWeaponOpen[i].ToString();
			stringData += ",";
			stringData += data.rangeWeaponBulletCount[i].ToString();
			stringData += ",";
		}
		Debug.Log("RangeWeaponData : " + stringData);
		Debug.Log("lastUsedRangeWeaponIndex : " + data.lastUsedRangeWeaponIndex.ToString());
		Debug.Log("playerLife : " + data.playerLife.ToString());
	}

	//SIDE 데이터를 문자열로 변환
	//id 순서
	//0, 클리어 횟수
	//1, 오픈된 스테이지
	//2, 최근 플레이 한 스테이지
	//3, 최근 플레이 한 캐릭터
	//4, 보유 금액
	//5, meleeWeapon Upgrade Level
	//6, rangeWeaponOpen
	//7, rangeWeaponBulletCount
	//8, lastUsedRangeWeaponIndex
	//9, playerLife
	private static string PackingData(SIDEDATA data) {
		// A slot packs to 24 fields: six scalars, eight pairs of True/False and bullet count, then
		// the weapon index and life, e.g. 0,1,1,D.O.G.,100,0,True,50,False,0,... The text fields
		// must hold no commas, or every later field shifts when the string is split.
		string data_pack = string.Empty;
		data_pack += data.clearCount.ToString();
		data_pack += ",";
		data_pack += data.openedStage;
		data_pack += ",";
		data_pack += data.recentStage;
		data_pack += ",";
		data_pack += data.recentCharacter;
		data_pack += ",";
		data_pack += data.money.ToString();
		data_pack += ",";
		data_pack += data.meleeWeaponGrade.ToString();
		data_pack += ",";
		for(int i = 0; i < 8; ++i) {
			data_pack += data.rangeWeaponOpen[i].ToString();
			data_pack += ",";
			data_pack += data.rangeWeaponBulletCount[i].ToString();
			data_pack += ",";
		}
		data_pack += data.lastUsedRangeWeaponIndex.ToString();
		data_pack += ",";
		data_pack += data.playerLife.ToString();

		return data_pack;
	}

	//PlayerPref로 읽어 들인 문자열을 데이터 형식으로 변환
	private static SIDEDATA ParseDataPack(string pack) {
		// Because parsing starts from a default record, a bool entry that is neither True nor
		// False only logs an error and keeps its default: open for weapon 0, closed for the rest.
		SIDEDATA data_pack = new SIDEDATA();

		// Fields are read by position in PackingData's order. A number that int.Parse rejects
		// throws FormatException, and a string with fewer than 24 fields throws
		// IndexOutOfRangeException.
		string[] parsePack = pack.Split(new char[] {','});
		int currentIndex = 0;

		data_pack.clearCount = int.Parse(parsePack[currentIndex]);
		++currentIndex;

		data_pack.openedStage = parsePack[currentIndex];
		++currentIndex;

		data_pack.recentStage = parsePack[currentIndex];
		++currentIndex;

		data_pack.recentCharacter = parsePack[currentIndex];
		++currentIndex;

		data_pack.money = int.Parse(parsePack[currentIndex]);
		++currentIndex;

		data_pack.meleeWeaponGrade = int.Parse(parsePack[currentIndex]);
		++currentIndex;

		for(int i = 0; i < 8; ++i) {
			if(parsePack[currentIndex] == "False") {
				data_pack.rangeWeaponOpen[i] = false;
			}
			else if(parsePack[currentIndex] == "True") {
				data_pack.rangeWeaponOpen[i] = true;
			}
			else {
				Debug.LogError(parsePack[currentIndex]);
			}
			++currentIndex;

			data_pack.rangeWeaponBulletCount[i] = int.Parse(parsePack[currentIndex]);
			++currentIndex;
		}

		data_pack.lastUsedRangeWeaponIndex = int.Parse(parsePack[currentIndex]);
		++currentIndex;

		data_pack.playerLife = int.Parse(parsePack[currentIndex]);
		++currentIndex;

		return data_pack;
	}
	#endregion
}
