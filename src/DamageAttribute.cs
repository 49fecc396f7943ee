/*
 * Drives a projectile or hit area. Active arms it, and Update moves flat and falling bullets on
 * fixed frames and ends the object after activeTime seconds. Collision code reads GetDamage and
 * knockbackValue and calls BulletDestroy. Curved and water cannon kinds leave movement to their
 * controllers, and ray kinds resolve one raycast inside Active. An activeTime of -1 turns the
 * timeout off, and objects named bullet_laser then follow a timed fire-and-hide sequence. RPG
 * bullets become a short area hit instead of vanishing.
 */
using UnityEngine;

public class DamageAttribute : MonoBehaviour {

	//damage enumberate
	public enum DAMAGE_TYPE{
		_AREA_HIT,
		_AREA_CONTINUOUS,
		_BULLET_FLAT,
		_BULLET_FALL,
		_BULLET_CURVED,
		_WATERCANON,
		_BULLET_RAY,
	}

	FixedFrameManager FFM;

	//base position *use only curved type
	public float basePositionX;
	public float basePositionY;
	public float basePositionZ;

	//damge type
	public DAMAGE_TYPE damageType;

	//damage value
	public int minDamage;
	public int maxDamage;

	//auto active time
	public float activeTime;

	//knockback value
	public float knockbackValue;

	//critical rate
	public float criticalRate;

	//active check value
	float activedDeltaTime;
	public bool isActiveReal;

	//associated script
	public CurvedBulletBaseController curvedBulletcontroller;

	public WaterCanonController waterCanonController;

	//laser
	bool isLaserActived;

	void Start() {
		FFM = GameObject.Find("FixedFrameObject").GetComponent<FixedFrameManager>();
	}

	//bullet move
	public bool bulletMoveDirection = true;
	public float constBulletMoveForce = 0.05f;

	void Update() {

		// Steps happen only on frames FFM reports as fixed, so the default 0.05 moves a flat
		// bullet 0.05 units along x per fixed frame, toward +x when bulletMoveDirection is true.
		if( FFM.IsFixedFrame() ) {
			if(damageType == DAMAGE_TYPE._BULLET_FLAT) {
				if(bulletMoveDirection) {
					gameObject.transform.position+=Vector3.right*constBulletMoveForce;
				}
				else {
					gameObject.transform.position-=Vector3.right*constBulletMoveForce;
				}
			}
			else if(damageType == DAMAGE_TYPE._BULLET_FALL) {
					gameObject.transform.position-=Vector3.up*constBulletMoveForce;
			}
		}


		//lasttime over - bullet auto destroy
		if(activeTime!=-1) {
			if(activedDeltaTime>=activeTime) {
				isActiveReal = false;
				gameObject.SetActive(false);
				
				if(damageType!=DAMAGE_TYPE._AREA_HIT) {
					//bazooka bullet explosion
					if(gameObject.name.Contains("bullet_rpg")) {
						// Reuses this object as the blast, with 70 damage, a 0.16 s life,
						// knockback 2 and a 20% critical chance. ChangeDamageType zeroes the
						// timer, so the blast expires through the _AREA_HIT branch 0.16 s later.
						// The object was just hidden, so it is shown again.
						ChangeDamageType(DAMAGE_TYPE._AREA_HIT, 70, 70, 0.16f, 2.0f, 0.2f);
						gameObject.SetActive(true);
						gameObject.GetComponent<BoxCollider>().size = new Vector3(1,1,40);
						GameObject.Find("FXManager").GetComponent<FXManager>().SpawnParticle(FX_NAME._EXPLOSION_SMALL, gameObject.transform.position);
					}
					//bullet destroy
					else {
						Destroy(gameObject);
					}
				}
				else {
					//bullet destroy
					if(gameObject.layer == LayerMask.NameToLayer("player_attack")) {
						Destroy(gameObject);
					}
				}

			}
		}
		//laser case
		else {
			// With no timeout, a laser counts from Active. At 0.4 s its collider and laser child
			// turn on and the player's FireLaser runs once, at 0.95 s the collider and mesh go
			// off, and at 1.1 s it is destroyed.
			if(gameObject.name.Contains("bullet_laser")) {
				if(!isLaserActived) {
					//add laser object - delay 0.4
					if(activedDeltaTime>=0.4f) {
						gameObject.collider.enabled = true;
						gameObject.transform.FindChild("laser").gameObject.SetActive(true);
						//laser hit check
						isLaserActived = true;
						GameObject.Find("Player").GetComponent<PlayerController>().FireLaser();
					}
				}
				else {
					//start disapear effect
					if(activedDeltaTime>=0.95f) {
						gameObject.collider.enabled = false;
						gameObject.GetComponent<MeshRenderer>().enabled = false;
					}
					//destroy
					if(activedDeltaTime>=1.1f) {
						Destroy(gameObject);
					}
				}
			}
		}

		activedDeltaTime += Time.deltaTime;
	}




	//use Ray attack type bullet with cardreader active
	public void Active() {
		Active(true);
	}

	//for bullet
	//dir == true - right
	//dir == false - left
	public void Active(bool dir) {
		Active(dir, Vector3.zero);
	}
	
	/// <summary>
	/// Zeroes the timer and sets the direction, true meaning +x; lasers keep their collider off
	/// here because Update enables it after 0.4 s.
	/// </summary>
	public void Active(bool dir, Vector3 playerPos) {

		isActiveReal = true;
		gameObject.SetActive(true);
		enabled = true;

		if(!gameObject.name.Contains("bullet_laser")) {
			//active effect
			if(gameObject.collider!=null)
				gameObject.collider.enabled = true;
		}

		activedDeltaTime = 0;
		bulletMoveDirection = dir;

		//for curved type bullets
		if(damageType == DAMAGE_TYPE._BULLET_CURVED) {
			// Active(bool) passes Vector3.zero here, so only callers of this overload supply a
			// real player position.
			curvedBulletcontroller.Active( dir, playerPos );
		}
		else if(damageType == DAMAGE_TYPE._WATERCANON) {
			waterCanonController.Active( dir );
		}
		//for ray type bullets
		else if(damageType == DAMAGE_TYPE._BULLET_RAY) {
			// Ray bullets hit instantly. One 2.4 unit cast goes toward the facing side on the
			// enemy and field_object layers, the nearest hit gets OnRayBulletHitted, and the
			// bullet is destroyed whether it hits or misses.
			RaycastHit hit;
			Ray ray;
			if(dir) {
				ray = new Ray(gameObject.transform.position, Vector3.right);
			}
			else {
				ray = new Ray(gameObject.transform.position, -Vector3.right);
			}
			if(Physics.Raycast(ray, out hit, 2.4f, 1 << LayerMask.NameToLayer("enemy")|1 << LayerMask.NameToLayer("field_object"))) {
				if(hit.collider.gameObject.layer == LayerMask.NameToLayer("enemy")) {

					if(hit.collider.gameObject.tag == "enemy-fieldwaterman") {
						hit.collider.gameObject.GetComponent<Stage4FieldWaterCanonManController>().OnRayBulletHitted(gameObject);
					}
					else {
						hit.collider.gameObject.SendMessage("OnRayBulletHitted", gameObject);
					}
				}
				else if(hit.collider.gameObject.layer == LayerMask.NameToLayer("field_object")) {

					// A LimitWall absorbs the ray with no effect, which shields anything behind it
					// because only the nearest hit is reported.
					if(hit.collider.gameObject.name.Contains("LimitWall")) {

					}
					else if (hit.collider.gameObject.name == "APC") {
						hit.collider.gameObject.GetComponent<Stage1APCController>().OnRayBulletHitted(gameObject);
					}
					else if (hit.collider.gameObject.name == "Trash") {
						hit.collider.gameObject.GetComponent<Stage4TrashHeapController>().OnRayBulletHitted(gameObject);
					}
					else if (hit.collider.gameObject.name == "Door") {
						hit.collider.gameObject.GetComponent<Stage06LockDoorController>().OnRayBulletHitted(gameObject);
					}
					else if (hit.collider.gameObject.name == "AxBox") {
						hit.collider.gameObject.GetComponent<Stage06AxBoxController>().OnRayBulletHitted(gameObject);
					}
					else {
						hit.collider.gameObject.GetComponent<FieldObjectAttribute>().OnRayBulletHitted(gameObject);
					}
				}
			}
			Destroy(gameObject);
		}
	}

	//bullet collide with object and destroy
	public void BulletDestroy() {
		// Other damage types ignore this call. An RPG bullet turns into its blast without being
		// reactivated, and the timeout then handles its removal.
		if(damageType == DAMAGE_TYPE._BULLET_FLAT || damageType == DAMAGE_TYPE._BULLET_CURVED) {
			if(gameObject.name.Contains("bullet_rpg")) {
				ChangeDamageType(DAMAGE_TYPE._AREA_HIT, 70, 70, 0.16f, 2.0f, 0.2f);
				gameObject.GetComponent<BoxCollider>().size = new Vector3(1,1,40);
				GameObject.Find("FXManager").GetComponent<FXManager>().SpawnParticle(FX_NAME._EXPLOSION_SMALL, gameObject.transform.position);
			}
			else {
				Destroy(gameObject);
			}
		}
	}

	//get damage amount with applying critical rate
	public int GetDamage() {
		// The int Range excludes its upper bound, hence the +1: min 3 and max 5 give 3, 4 or 5. A
		// roll below criticalRate doubles the result, so a rate of 0.2 doubles about one hit in
		// five, turning 5 into 10.
		int damageAmount = Random.Range(minDamage, maxDamage+1);
		
		float criticalValue = Random.Range(0f, 1.0f);
		if(criticalValue < criticalRate) {
			damageAmount*=2;
		}

		return damageAmount;
	}




	//change damage type
	//for change damage type
	public void ChangeDamageType(DAMAGE_TYPE type, int min, int max, float time, float knockback, float critical) {
		damageType=type;
		minDamage=min;
		maxDamage=max;
		activeTime=time;
		knockbackValue=knockback;
		criticalRate=critical;
		activedDeltaTime=0;
	}

	/// <summary>
	/// Scales both bounds by 1 + difficulty: a range of 10 to 20 stays the same at 0, becomes 20 to
	/// 40 at 1 and 30 to 60 at 2, and a second call compounds on the first.
	/// </summary>
	public void SetDifficulty(int difficulty) {
		minDamage+=(minDamage*difficulty);
		maxDamage+=(maxDamage*difficulty);
	}
}
