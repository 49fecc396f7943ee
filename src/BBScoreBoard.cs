using UnityEngine;

/// <summary>
/// The character ranking, on the persistent "BBScore/BBScoreBoard" object. Each side counts the
/// stage clears of every character (indices 1-10 of DefineClass) and keeps them in PlayerPrefs.
/// Sort picks a side and orders it by clears; on equal clears the lower character index goes first.
/// </summary>
public class BBScoreBoard : MonoBehaviour {

	bool isInit = false;
	int[] sideAClears;
	int[] sideBClears;
	int[] sortedCharacters;

	/// <summary>
	/// Called on every screen; the clears are read from PlayerPrefs only the first time.
	/// </summary>
	public void Initialize() {
		if(isInit == false) {
			sideAClears = LoadClears("BBScoreSideA");
			sideBClears = LoadClears("BBScoreSideB");
			isInit = true;
		}
	}

	//스테이지 클리어 1회 기록
	public void AddRank(int characterIndex, bool sideA) {
		int[] clears = sideA ? sideAClears : sideBClears;
		clears[characterIndex]++;
		PlayerPrefs.SetString(sideA ? "BBScoreSideA" : "BBScoreSideB", string.Join(",", clears));
	}

	public void Sort(bool sideA) {
		sortedCharacters = SortedCharacters(sideA ? sideAClears : sideBClears);
	}

	/// <summary>
	/// 0-based place of the character on the side the last Sort picked.
	/// </summary>
	public int GetRank(int characterIndex) {
		return System.Array.IndexOf(sortedCharacters, characterIndex);
	}

	/// <summary>
	/// Writes both sides' rankings on the board and shows it.
	/// </summary>
	public void Open() {
		ShowSide(sideAClears, "SideA", "SIDE A");
		ShowSide(sideBClears, "SideB", "SIDE B");
		gameObject.transform.localScale = Vector3.one;
	}

	/// <summary>
	/// The board's close button. Hides the board and tells the screen that opened it.
	/// </summary>
	public void Close() {
		AudioController.Play("click_02");
		gameObject.transform.localScale = Vector3.zero;

		TitleSceneScript title = (TitleSceneScript)FindObjectOfType(typeof(TitleSceneScript));
		if(title != null) {
			title.Rankclosed();
		}
		PauseMenuScript pauseMenu = (PauseMenuScript)FindObjectOfType(typeof(PauseMenuScript));
		if(pauseMenu != null) {
			pauseMenu.Rankclosed();
		}
	}

	void ShowSide(int[] clears, string childName, string title) {
		string text = title;
		int[] characters = SortedCharacters(clears);
		for(int i = 0; i < characters.Length; ++i) {
			text += "\n" + (i + 1).ToString() + ". " + DefineClass.GetCharacterName(characters[i]) + " " + clears[characters[i]].ToString();
		}
		tk2dTextMesh textMesh = gameObject.transform.FindChild(childName).gameObject.GetComponent<tk2dTextMesh>();
		textMesh.text = text;
		textMesh.Commit();
	}

	static int[] SortedCharacters(int[] clears) {
		int[] characters = new int[clears.Length - 1];
		for(int i = 0; i < characters.Length; ++i) {
			characters[i] = i + 1;
		}
		// On equal clears the lower character index goes first.
		System.Array.Sort(characters, (a, b) => clears[b] != clears[a] ? clears[b] - clears[a] : a - b);
		return characters;
	}

	static int[] LoadClears(string key) {
		int[] clears = new int[11];
		if(PlayerPrefs.HasKey(key)) {
			string[] saved = PlayerPrefs.GetString(key).Split(',');
			for(int i = 0; i < clears.Length; ++i) {
				clears[i] = int.Parse(saved[i]);
			}
		}
		return clears;
	}
}
