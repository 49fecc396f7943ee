/*
 * Shows a ratio by scaling lifeBar's x, with negative values clamped to zero.
 */
using UnityEngine;

public class EventLifeBarScript : MonoBehaviour {
	
	public GameObject lifeBar;
	
	public void SetLifeBar(float ratio){
		if(ratio < 0)
			ratio = 0;
		lifeBar.transform.localScale = new Vector3(ratio, 1, 1);
	}
}
