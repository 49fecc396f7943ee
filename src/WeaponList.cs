/*
 * Replaces each prefab in the melee and range arrays with an instance parented under this object
 * at height 10, so later code uses the spawned weapons. PushPlayData writes the bullet counts of
 * the range weapons that are active in the hierarchy into the play data of the selected side.
 */
using UnityEngine;

public class WeaponList : MonoBehaviour {
	public GameObject[] meleeWeapons;
	public GameObject[] rangeWeapons;

	void Awake(){
		for(int i=0;i<meleeWeapons.Length;i++){
			GameObject obj = Instantiate(meleeWeapons[i],Vector3.up*10,Quaternion.identity) as GameObject;
			obj.transform.parent = gameObject.transform;
			meleeWeapons[i] = obj;
		}	

		for(int i=0;i<rangeWeapons.Length;i++){
            GameObject obj = Instantiate(rangeWeapons[i], Vector3.up * 10, Quaternion.identity) as GameObject;
			obj.transform.parent = gameObject.transform;
			rangeWeapons[i] = obj;
		}	
	}

	public void PushPlayData(){
        for (int i = 0; i < rangeWeapons.Length; i++)
        {
            // Inactive weapons are skipped, so their stored counts keep their previous values.
            if (rangeWeapons[i].activeInHierarchy)
            {
                if(GameplayDataManager.selectedPlaySide == "A")
                {
                    // Index i in rangeWeapons is written to the same index in
                    // rangeWeaponBulletCount. A side other than "A" or "B" stores nothing.
                    GameplayDataManager.sideAData.rangeWeaponBulletCount[i] = rangeWeapons[i].GetComponent<WeaponAttribute>().currentBulletCount;
                }
                else if (GameplayDataManager.selectedPlaySide == "B")
                {
                    GameplayDataManager.sideBData.rangeWeaponBulletCount[i] = rangeWeapons[i].GetComponent<WeaponAttribute>().currentBulletCount;

				}
            }
        }
	}


}
