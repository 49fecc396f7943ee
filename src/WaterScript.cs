/*
 * A "molotov"-tagged object entering this trigger drops.
 */
using UnityEngine;

public class WaterScript : MonoBehaviour {

	void OnTriggerEnter(Collider other)
	{
		if( other.gameObject.tag == "molotov" )
		{
			other.gameObject.GetComponent<CocktailController>().Drop();
		}
	}
}
