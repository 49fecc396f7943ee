/*
 * Gives a destructible scene object hit points that player attacks wear down, showing hit sparks,
 * a shake and staged damage visuals. Trigger hits and ray hits follow the same path. A spark
 * appears on the side the bullet came from, the bullet's damage is subtracted, and then the object
 * is either marked for removal or more Damage_ children are shown. Removal waits for Update, which
 * first frees the player's movement limit if the player is overlapping, then plays a ground
 * explosion and destroys the object.
 */
using UnityEngine;

public class FieldObjectAttribute : MonoBehaviour {

	public GameObject FXPoint_Left;
	public GameObject FXPoint_Right;
	public GameObject FXPoint_Down;

	public int maxLife;
	public int curLife;

	private bool willDestroy;

	private bool isStayPlayer;
	private GameObject player;

	private int DamageFXCount;

	// Use this for initialization
	void Start () {
		// Life grows by half of difficulty times the base, truncated to an int; with a base of 100
		// and difficulty 1 it becomes 150.
		maxLife += (int)(maxLife * GameObject.Find("Stage").GetComponent<StageManager>().GetDifficulty() * 0.5f);
		curLife = maxLife;
		foreach(Transform child in gameObject.transform) {
			// Children are counted here by a name match, but later looked up by exact name, so
			// they must be named Damage_1 up to Damage_N.
			if(child.name.Contains("Damage_")) {
				DamageFXCount++;
			}
		}
	}

	public virtual void OnTriggerEnter(Collider other) {
		if(other.gameObject.layer == LayerMask.NameToLayer("player_attack")) {
			if(other.gameObject.transform.position.x > gameObject.transform.position.x) {
				GameObject.Find("FXManager").GetComponent<FXManager>().SpawnParticle(FX_NAME._HIT_RED, FXPoint_Right.transform.position);
			}
			else {
				GameObject.Find("FXManager").GetComponent<FXManager>().SpawnParticle(FX_NAME._HIT_RED, FXPoint_Left.transform.position);
			}

			if(other.GetComponent<DamageAttribute>() != null) {
				curLife -= other.gameObject.GetComponent<DamageAttribute>().GetDamage();
				other.GetComponent<DamageAttribute>().BulletDestroy();
			}

			if(curLife <= 0) {
				willDestroy = true;
			}
			else {
				Shake();

				// The life bar is cut into DamageFXCount + 2 equal steps. With maxLife 100 and
				// three damage children the step is 20, so Damage_1 shows below 80, Damage_2 below
				// 60 and Damage_3 below 40.
				int dmgFXTerm = maxLife / (DamageFXCount + 2);
				for(int i = 1; i <= DamageFXCount; ++i) {
					if(curLife < maxLife - dmgFXTerm * i && !gameObject.transform.FindChild("Damage_" + i).gameObject.activeInHierarchy) {
						gameObject.transform.FindChild("Damage_" + i).gameObject.SetActive(true);
						AudioController.Play("gas_leak");
					}
				}
			}
		}
	}

	public void OnRayBulletHitted(GameObject bullet) {
		if(bullet.transform.position.x > gameObject.transform.position.x) {
			GameObject.Find("FXManager").GetComponent<FXManager>().SpawnParticle(FX_NAME._HIT_RED, FXPoint_Right.transform.position);
		}
		else {
			GameObject.Find("FXManager").GetComponent<FXManager>().SpawnParticle(FX_NAME._HIT_RED, FXPoint_Left.transform.position);
		}

		if(bullet.GetComponent<DamageAttribute>() != null) {
			curLife -= bullet.GetComponent<DamageAttribute>().GetDamage();
			bullet.GetComponent<DamageAttribute>().BulletDestroy();
		}

		if(curLife <= 0) {
			willDestroy = true;
		}
		else {
			Shake();

			int dmgFXTerm = maxLife / (DamageFXCount + 2);
			for(int i = 1; i <= DamageFXCount; ++i) {
				if(curLife < maxLife - dmgFXTerm * i && !gameObject.transform.FindChild("Damage_" + i).gameObject.activeInHierarchy) {
					gameObject.transform.FindChild("Damage_" + i).gameObject.SetActive(true);
				}
			}
		}
	}

	void OnTriggerStay(Collider other) {
		if(other.gameObject.layer == LayerMask.NameToLayer("player")) {
			isStayPlayer = true;
			player = other.gameObject;
		}
	}

	// Update is called once per frame
	void Update () {
		// Removal is done here rather than in the hit handler, so the overlap state gathered by
		// OnTriggerStay can release the player's move limit first.
		if(willDestroy) {
			if(isStayPlayer) {
				if(player.transform.position.x > gameObject.transform.position.x) {
					player.GetComponent<PlayerController>().ResetMoveLimitLeft();
				}
				else {
					player.GetComponent<PlayerController>().ResetMoveLimitRight();
				}
			}
			Destroy();
		}
		// OnTriggerStay sets these again on each physics step, so clearing them every frame makes
		// them mean that the player overlaps right now.
		isStayPlayer = false;
		player = null;
	}

	public void Destroy() {
		GameObject.Find("FXManager").GetComponent<FXManager>().SpawnParticle(FX_NAME._GROUNDEXPLOSION, FXPoint_Down.transform.position);
		Destroy(gameObject);
	}
	
	private void Shake() {
		iTween.ShakePosition(gameObject, new Vector3(0.03f, 0.05f, 0.0f), 0.2f);
	}
}
