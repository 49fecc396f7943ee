using UnityEngine;

public class EnemyBaseController : MonoBehaviour {

	protected FixedFrameManager FFM;

	//character root object
	protected GameObject characterRoot;

	//falldown state
	protected bool isFalling = true;
	float fallDownVelocity;
	float constKnockbackForce = 0.08f;
	float constGravityAcc = 0.0055f;
	float constKnockbackUpForce = 0.017f;

	//knockback state
	protected bool isKnockback;

	//shock state - 0: none, 1: start shock, 2: end shock
	protected int shockState;
	/// <summary>
	/// Shock timeline: state 1 for 1.0s with the body hidden, then state 2 until 1.5s, during which
	/// a new shock is not accepted.
	/// </summary>
	protected float shockedTime;
	public GameObject shocked;

	//shocked animaiton event
	protected bool isShockEnd;

	//fire state - burning
	protected GameObject burning;
	protected GameObject burned;
	protected bool isBurning;
	protected float burningTime;

	//my move force
	public float moveForce;

	//player object
	protected GameObject player;

	//fx point
	public GameObject FXPoint;

	public int life;

	//is base enemy - enemy goes away when exceed 3.5m
	public bool isBaseEnemy;

	//if is dead, body remove from world
	protected bool isDead;

	public AnimationClip dieAnimationClip;

	public AnimationClip laughAnimationClip;
	

	public virtual void Start() {

		FFM = GameObject.Find("FixedFrameObject").GetComponent<FixedFrameManager>();

		BoxCollider boxCollider;
		//add collider to body - non block
		if(gameObject.GetComponent<BoxCollider>()==null) {

			boxCollider=gameObject.AddComponent<BoxCollider>();

			boxCollider.isTrigger = true;
			//standard width
			boxCollider.size = new Vector3(0.205044f, 0.4374509f, 10f);
			//center position movement
			boxCollider.center = new Vector3(0,boxCollider.size.y*0.5f,0);

		}

		//gif rigidbody
		Rigidbody rigidbody;
		//if not - add rigidbody - non gravity
		if(gameObject.GetComponent<Rigidbody>()==null) {

			// A kinematic rigidbody is needed so trigger callbacks fire; position is driven by
			// Update, not physics.
			rigidbody=gameObject.AddComponent<Rigidbody>();
			rigidbody.useGravity = false;
			rigidbody.isKinematic = true;
		}

		//get character object
		foreach(Transform child in gameObject.transform) {
			if(child.tag == "character_root") {
				characterRoot = child.gameObject;
			}
		}

		player = GameObject.Find("Player");

		//check current scale
		if(player.transform.position.x - gameObject.transform.position.x < 0) {
			gameObject.transform.localScale = new Vector3(-1,1,1);
		}

		//shock effect
		shocked.SetActive( false );

		//fire effect
		if(burning == null) {

			burning = (GameObject)Instantiate(Resources.Load("Prefabs/state/burning", typeof(GameObject)));
		
			//set parent
			burning.transform.parent = gameObject.transform;
			
			//set scale, position
			burning.transform.localPosition = shocked.transform.localPosition;
			burning.transform.localScale = Vector3.one;
			
			burning.SetActive(false);
		}
		else {
			burning.SetActive(false);
		}

		//fire ending effect
		if(burned == null) {
			
			burned = (GameObject)Instantiate(Resources.Load("Prefabs/state/burned", typeof(GameObject)));
			
			//set parent
			burned.transform.parent = gameObject.transform;
			
			//set scale, position
			burned.transform.localPosition = shocked.transform.localPosition;
			burned.transform.localScale = Vector3.one;
			
			burned.SetActive(false);
		}
		else {
			burned.SetActive(false);
		}
	}

	public virtual void OnTriggerEnter(Collider other) {

		if(other.gameObject.layer == LayerMask.NameToLayer("player_attack")) {



			//emergency use before define - knockback only
			if(other.gameObject.tag == "water") {
				// Water deals no damage; its DamageAttribute sits on the parent object.
				Knockback(other.gameObject.transform.parent.gameObject.GetComponent<DamageAttribute>().knockbackValue);
			}
			else if(other.gameObject.name.Contains("bullet_taiser")) {

				//get damage value
				if(other.GetComponent<DamageAttribute>()!=null) {
					life-=other.gameObject.GetComponent<DamageAttribute>().GetDamage();

					// Only the first taser hit starts the shock; further hits while shocked only
					// bleed.
					if(shockState==0) {
						shockState=1;
						shockedTime=0;
						//shock effect
						//disable root
						characterRoot.SetActive(false);
						shocked.SetActive(true);
					}
					else {
						// The no-puddle blood effect is used when FXPoint is above -0.3 on y.
						if(FXPoint.transform.position.y>-0.3f) {
							GameObject.Find("FXManager").GetComponent<FXManager>().SpawnParticle(FX_NAME._BLOOD_NO_PUDDLE, FXPoint.transform.position);
						}
						else {
							GameObject.Find("FXManager").GetComponent<FXManager>().SpawnParticle(FX_NAME._BLOOD, FXPoint.transform.position);
						}
					}

					//life check
					if(life<=0) {
						Die(true);
					}
				}

				//kill bullet
				other.GetComponent<DamageAttribute>().BulletDestroy();
			}
			//burn case
			else if(other.gameObject.name.Contains("bullet_Flame")) {

				//get damage value
				if(other.GetComponent<DamageAttribute>()!=null) {
					// Flame hits on a dead-life enemy add no damage; death waits until burning has
					// lasted over 0.5s.
					if(life>0) {
						life-=other.gameObject.GetComponent<DamageAttribute>().GetDamage();
						isBurning = true;
						burningTime=0;

						//burning effect
						//disable root
						characterRoot.SetActive(false);
						burning.SetActive(true);
					}

					//life check
					if(life<=0 && burningTime>0.5f) {
						Die(true);
					}
				}
			}
			else {
				if(FXPoint.transform.position.y>-0.3f) {
					GameObject.Find("FXManager").GetComponent<FXManager>().SpawnParticle(FX_NAME._BLOOD_NO_PUDDLE, FXPoint.transform.position);
				}
				else {
					GameObject.Find("FXManager").GetComponent<FXManager>().SpawnParticle(FX_NAME._BLOOD, FXPoint.transform.position);
				}

				//get damage value
				if(other.GetComponent<DamageAttribute>()!=null) {

					life-=other.gameObject.GetComponent<DamageAttribute>().GetDamage();

					//life check
					if(life<=0) {
						Die(true);
					}
				}

				//knockback value
				Knockback(other.gameObject.GetComponent<DamageAttribute>().knockbackValue);

				//kill bullet
				other.GetComponent<DamageAttribute>().BulletDestroy();
			}
		}
	}

	public void OnRayBulletHitted(GameObject bullet) {
		if(FXPoint.transform.position.y>-0.3f) {
			GameObject.Find("FXManager").GetComponent<FXManager>().SpawnParticle(FX_NAME._BLOOD_NO_PUDDLE, FXPoint.transform.position);
		}
		else {
			GameObject.Find("FXManager").GetComponent<FXManager>().SpawnParticle(FX_NAME._BLOOD, FXPoint.transform.position);
		}
		
		//get damage value
		if(bullet.GetComponent<DamageAttribute>()!=null) {
			
			life-=bullet.GetComponent<DamageAttribute>().GetDamage();
			
			//life check
			if(life<=0) {
				Die(true);
			}
		}

		
		//knockback value
		Knockback(bullet.GetComponent<DamageAttribute>().knockbackValue);
	}

	
	/// <summary>
	/// While in shock state 1, the shock spreads to every enemy overlapping this trigger.
	/// </summary>
	public virtual void OnTriggerStay(Collider other) {

		//shock effect
		//set all collider enemies - shockState=true
		if(shockState==1) {
			if(other.gameObject.layer == LayerMask.NameToLayer("enemy")) {
				other.gameObject.GetComponent<EnemyBaseController>().ReceiveShock();
			}
		}
	}
	
	public virtual void OnTriggerExit(Collider other) {
	}

	public void ReceiveShock() {
		if(shockState==0) {
			shockState=1;
			shockedTime=0;
			//disable root
			characterRoot.SetActive(false);
			shocked.SetActive(true);
		}
	}


	public virtual void Update() {

		//shock state check
		if(shockState!=0) {

			shockedTime+=Time.deltaTime;
			
			if(shockState==1) {
				if(shockedTime>1.0f) {
					shockState=2;

					//shock state end
					isShockEnd = true;

					shocked.SetActive( false );
					// A burning body stays hidden behind its flames until the burning ends.
					characterRoot.SetActive(!isBurning);
				}
			}
			else if(shockState==2) {
				if(shockedTime>1.5f) {
					shockState=0;
					shockedTime=0;
				}
			}
		}

		
		//fire state check
		if(isBurning) {
			burningTime+=Time.deltaTime;
			// Burning drains 1 life per fixed frame; -9999 is treated as excluded from this drain.
			if(FFM.IsFixedFrame()&& life!=-9999) {
				life--;

				//life check
				if(life<=0 && burningTime>0.5f) {
					Die(true);
				}
			}
			if(life>0 || life==-9999) {
				if(burningTime>2.0f) {
					
					isBurning=false;
					burningTime=0;

					burning.SetActive(false);
					// A shocked body stays hidden until the shock ends.
					characterRoot.SetActive(shockState != 1);
				}
			}

		}
		
		//falldown check
		if(isFalling == false) {

			//just set position to field
			Vector3 center = gameObject.transform.position;
			// When grounded, snaps to the field by casting down from y=5 over 10 units, so ground
			// must lie between y=5 and y=-5.
			center.y = 5;
			RaycastHit hit;
			
			if(Physics.Raycast(new Ray(center, -Vector3.up), out hit, 10f ,1<<LayerMask.NameToLayer("field"))) {

				//apply field
				gameObject.transform.position = hit.point;
			}
		}
		else {
			
			if( FFM.IsFixedFrame() ) {
				Vector3 center = gameObject.transform.position;
				// Negative velocity moves upward, so a knockback first lifts, then gravity adds
				// 0.0055 per fixed frame.
				center.y-=fallDownVelocity;

				//knockback force
				//add x axis force
				if(isKnockback) {

					if(player.transform.position.x > center.x) {
						center.x-=constKnockbackForce;
					}
					else {
						center.x+=constKnockbackForce;						
					}
				}
					
				
				gameObject.transform.position = center;
				
				fallDownVelocity+=constGravityAcc;

				if(fallDownVelocity>0) {
					isFalling = true;
				}
				
				RaycastHit hit;
				
				if(Physics.Raycast(new Ray(center, -Vector3.up), out hit, 10f ,1<<LayerMask.NameToLayer("field"))) {
					
					//can't fall
					if(hit.distance < fallDownVelocity) {
						fallDownVelocity = 0;
						
						isFalling = false;
						//init knockback
						isKnockback = false;
					}
				}
				else {
					//field hole - this values are not realistic, don't use
					fallDownVelocity = 0;
					
					isFalling = false;
					//init knockback
					isKnockback = false;
				}
			}
		}



		//away check to player if base enemy
		if(isBaseEnemy) {
			if(Mathf.Abs(gameObject.transform.position.x - player.transform.position.x) > 3.5f) {
				Die(false);
			}
		}
	}
	

	protected void Knockback(float amount) {
		
		//fall down
		fallDownVelocity = -(constKnockbackUpForce*amount);
		
		isFalling = true;

		isKnockback = true;
	}

	public bool IsDead() {
		return isDead;
	}
	
	public void Die(bool getMoney) {

		//if enemy is dead - don't die again
		if(isDead) {
			return;
		}

		//get player money
		if(getMoney) {

			// The reference is refreshed if the cached object is no longer on the Player layer.
			if(player.layer!=LayerMask.NameToLayer("Player")) {
				player = GameObject.Find("Player");
			}

			// Integer Random.Range gives 8 to 22 coins.
			player.GetComponent<PlayerController>().AddMoney(Random.Range(8, 23));
			AudioController.Play("die_male");
		}

		
		isDead = true;

		//disable collider
		this.gameObject.GetComponent<BoxCollider>().enabled = false;

			// A shock ends with death: the body shows burned or dying, not shocked.
			shocked.SetActive(false);
			if(isBurning) {
				burning.SetActive(false);
				burned.SetActive(true);

				characterRoot.SetActive(false);
				// A zero MoveAdd serves only as a timer to call the end callback after 1.4s.
				iTween.MoveAdd(gameObject, iTween.Hash("x", 0f, "time", 1.4f,"oncomplete", "BurnedAnimaionEnd"));
			}
			else {
				characterRoot.SetActive(true);
				characterRoot.animation.Play(dieAnimationClip.name);
				iTween.MoveAdd(gameObject, iTween.Hash("x", 0f, "time", 2.5f,"oncomplete", "DieAnimaionEnd"));
			}
	}

	public void BurnedAnimaionEnd() {
		Destroy(gameObject);
	}

	public void DieAnimaionEnd() {
		Vector3 soulCenter = gameObject.transform.position;

		//create soul to right or left
		if(gameObject.transform.localScale.x>0) {
			// Soul spawns 0.18 behind the facing direction set by x scale.
			soulCenter.x-=0.18f;
			GameObject.Find("FXManager").GetComponent<FXManager>().SpawnParticle(FX_NAME._SOUL, soulCenter);
		}
		else {
			soulCenter.x+=0.18f;
			GameObject.Find("FXManager").GetComponent<FXManager>().SpawnParticle(FX_NAME._SOUL, soulCenter);
		}

		Destroy(gameObject);
	}

	public void Freeze(bool b) {
		if(b) {
			enabled = false;
			characterRoot.animation.Stop();
		}
		else {
			enabled = true;
		}
	}

	//special laugh animation - no rotation
	public void Laugh() {
		if(isDead==false) {
			// Disabling the component stops Update, so falling, burning and shock timers pause.
			enabled = false;

			//disable life
			gameObject.collider.enabled = false;
			//change animation
			characterRoot.animation.Play(laughAnimationClip.name);
		}
	}
}
