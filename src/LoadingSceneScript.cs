/*
 * Shows a pulsing text while another scene loads in the background. The target scene's name is
 * read from the NextScene preference that other scenes set before they load this one.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LoadingSceneScript : MonoBehaviour
{
	private bool alphaAdd = true;
	
	IEnumerator Start() {
		
		// Assets and memory from the previous scene are released before the next scene loads.
		Resources.UnloadUnusedAssets();
		GC.Collect();
		
		AsyncOperation async = Application.LoadLevelAsync(PlayerPrefs.GetString("NextScene"));
		yield return async;
		Debug.Log ("Loading complete");
	}
	
	/// <summary>
	/// Each fixed step changes alpha by 0.05. The alpha rises until it reaches 1, then falls to 0.1
	/// and rises again.
	/// </summary>
	void FixedUpdate()
	{
		if (alphaAdd)
		{
			Color aColor = gameObject.GetComponent<tk2dTextMesh>().color;
			aColor.a += 0.05f;
			gameObject.GetComponent<tk2dTextMesh>().color = aColor;
			gameObject.GetComponent<tk2dTextMesh>().Commit();
			if (aColor.a >= 1.0f)
				alphaAdd = false;
		}
		else
		{
			Color aColor = gameObject.GetComponent<tk2dTextMesh>().color;
			aColor.a -= 0.05f;
			gameObject.GetComponent<tk2dTextMesh>().color = aColor;
			gameObject.GetComponent<tk2dTextMesh>().Commit();
			if (aColor.a <= 0.1f)
				alphaAdd = true;
		}
	}
}
