/*
 * A water cannon enemy with three phases held in activeState. In phase 0 it patrols, reversing
 * every 5 seconds, ignores triggers, and skips the base Update. SetActive moves it to phase 1,
 * which runs a distance state machine: wait, close in, back off, or shoot. Drop ends phase 1: it
 * hides the weapon, and after a melee hit from behind it also drops the tank. Phase 2 then walks
 * left until the player is more than 3 units to its right and calls Die. Objects not named as
 * clones start with their collider off until SetActive.
 */
using UnityEngine;

public class Stage4FieldWaterCanonManController : EnemyBaseController {
#region AIController
	enum WCMAN_AI_STATE
	{
		_CHECK_DISTANCE, 
		
		_WAIT,

		_MOVE_IN,
		_MOVE_OUT,
		_SHOOT,
		
	};
	#endregion
	WCMAN_AI_STATE currentAIState;
	float currentStateTime;
	/// <summary>
	/// Starts at 2.5 seconds, but each shot resets it to 2.0.
	/// </summary>
	float shootCooltime = 2.5f;

#region Constant
	public GameObject weaponObject;

	
	/// <summary>
	/// 0 = patrol, 1 = engaged, 2 = retreating after Drop.
	/// </summary>
	int activeState = 0;
	public AnimationClip idleAnimationClip;
	public AnimationClip walkAnimationClip;
	public AnimationClip shootAnimationClip;
	bool isShooting = false;
	
	bool moveDirection;
	float curMoveDirectionTime;
#endregion
	
	public override void Start ()
	{
		base.Start ();

		if(characterRoot.GetComponent<Animation>() == null)
		{
			var anim = characterRoot.AddComponent<Animation>();
			anim.AddClip(idleAnimationClip,idleAnimationClip.name);
			anim.AddClip(walkAnimationClip,walkAnimationClip.name);
			anim.AddClip(shootAnimationClip,shootAnimationClip.name);
			anim.AddClip(dieAnimationClip,dieAnimationClip.name);
		}
		
		if(characterRoot.GetComponent<AnimationEventListener>() == null)
		{
			characterRoot.AddComponent<AnimationEventListener>();
		}
		// Arm_B stays hidden until Drop(true) shows it.
		characterRoot.transform.FindChild("Arm_B").gameObject.SetActive(false);
		// Only objects whose names contain "(Clone)", as Instantiate names them, keep their
		// collider at start.
		if(!this.gameObject.name.Contains("(Clone)"))
		{
			this.gameObject.collider.enabled = false;
		}
	}
	
	public void OnTriggerEnter(Collider other)
	{
		
		// While patrolling, every trigger is ignored.
		if(activeState > 0)
		{
			if(other.gameObject.layer == LayerMask.NameToLayer("player_attack"))
			{
				
				if(other.gameObject.tag == "range")
				{
					if(other.gameObject.name.Contains("bullet_taiser")) // electric shock
					{			
						// The first taser hit shocks the enemy. Further taser hits while it is
						// shocked only spawn blood, using the puddle-less effect when FXPoint is
						// above y -0.3.
						if(shockState == 0) // electric shock
						{
							shockState = 1;
							shockedTime = 0.0f;
							
							characterRoot.SetActive(false);
							shocked.SetActive(true);
							
						}
						else if(shockState == 1) // dying animation (only blink)
						{
							if(FXPoint.transform.position.y > -0.3f)
							{
								GameObject.Find("FXManager").GetComponent<FXManager>().SpawnParticle(FX_NAME._BLOOD_NO_PUDDLE,FXPoint.transform.position);
							}
							else
							{
								GameObject.Find("FXManager").GetComponent<FXManager>().SpawnParticle(FX_NAME._BLOOD,FXPoint.transform.position);
							}
						}
					}
					else if(other.gameObject.name.Contains("bullet_Flame"))
					{
						if(other.GetComponent<DamageAttribute>() != null)
						{
							isBurning = true;
							burningTime = 0.0f;
							
							characterRoot.SetActive(false);
							burning.SetActive(true);
							
						}
					}
					// Every range hit, taser and flame included, drops the weapon without
					// releasing the tank.
					Drop(false);
				}
				
				
				if(other.gameObject.tag == "melee")
				{
					// Drop(true) happens only when the melee hit comes from behind: from the left
					// while facing right, or from the right while facing left.
					if(this.gameObject.transform.localScale.x > 0)
					{
						if(other.gameObject.transform.position.x < this.gameObject.transform.position.x)
						{
							Drop(true);
						}
						else
						{
							Drop(false);
						}
					}
					else
					{
						if(other.gameObject.transform.position.x > this.gameObject.transform.position.x)
						{
							Drop(true);
						}
						else
						{
							Drop(false);
						}
					}
					
				}
				
				// Range or melee objects that carry a DamageAttribute are destroyed on contact.
				if(other.GetComponent<DamageAttribute>() != null) // if able bullets
				{
					other.GetComponent<DamageAttribute>().BulletDestroy();
				}
			}
		}
	}
	public void OnRayBulletHitted(GameObject bullet)
	{
		Drop(false);
	}
	
	
	public override void OnTriggerExit(Collider other)
	{
		base.OnTriggerExit(other);
	}
	
	// Update is called once per frame
	public override void Update () 
	{
		
		// The patrol timer adds deltaTime on every frame, while steps happen only on fixed frames;
		// the direction flips after 5 seconds.
		if(activeState == 0)
		{
			if(FFM.IsFixedFrame())
			{
				Move(moveDirection);

			}
			curMoveDirectionTime += Time.deltaTime;
			if(curMoveDirectionTime >= 5.0f)
			{
				moveDirection = !moveDirection;
				curMoveDirectionTime = 0.0f;
			}
		}
		else if(activeState == 1)
		{
			base.Update(); // MUST CALL
			
			if(shockState == 1) // shucked
			{
				return;
			}
			
			if(isKnockback)
				return;
			
			if(isBurning)
			{
				return;
			}
				

			if(isShooting)
			{
				if(characterRoot.animation.IsPlaying(shootAnimationClip.name) == false)
				{
					isShooting = false;
					ChangeAIState(WCMAN_AI_STATE._CHECK_DISTANCE);
				}
			}
			
			currentStateTime += Time.deltaTime;
			
			shootCooltime -= Time.deltaTime;
			
			float distanceToPlayer = player.transform.position.x - gameObject.transform.position.x;
			
			switch(currentAIState)
			{
			case WCMAN_AI_STATE._CHECK_DISTANCE: // distance
				{
					// The order decides the outcome. Beyond 3 it waits, under 0.5 it backs off,
					// and between 2.5 and 3 it closes in. It shoots only when the gap is between
					// 0.5 and 2.5 and the cooldown is below 0.
					if(Mathf.Abs(distanceToPlayer) > 3) // too far
					{
						// wait
						ChangeAIState(WCMAN_AI_STATE._WAIT);
					}
					else if(Mathf.Abs(distanceToPlayer) < 0.5f)
					{
						// move out
						ChangeAIState(WCMAN_AI_STATE._MOVE_OUT);
					}
					else if(Mathf.Abs(distanceToPlayer) > 2.5)
					{
						// move in
						ChangeAIState(WCMAN_AI_STATE._MOVE_IN);
					}
					else if(shootCooltime < 0)
					{
						// shoot
						ChangeAIState(WCMAN_AI_STATE._SHOOT);
					}
				}
				break;
			case WCMAN_AI_STATE._WAIT:
				{
					if(FFM.IsFixedFrame())
					{	
						// Time is added only on fixed frames here, so the 4-second flip counts the
						// deltas of fixed frames alone.
						curMoveDirectionTime += Time.deltaTime;
						Move (moveDirection);
						if(curMoveDirectionTime >= 4.0f)
						{
							moveDirection = !moveDirection;
							curMoveDirectionTime = 0.0f;
						}
					}
					
					
					ChangeAIState(WCMAN_AI_STATE._CHECK_DISTANCE);
				}
				break;
			case WCMAN_AI_STATE._MOVE_IN:
				{
					if(FFM.IsFixedFrame())
					{
						if(distanceToPlayer > 0.0f)
						{
							Move(true);
						}
						else
						{
							Move(false);
						}
						ChangeAIState(WCMAN_AI_STATE._CHECK_DISTANCE);
						
					}
				}
				break;
				
			case WCMAN_AI_STATE._MOVE_OUT:
				{
					if(FFM.IsFixedFrame())
					{
						if(distanceToPlayer > 0.0f)
						{
							Move(false);
						}
						else
						{
							Move(true);
						}
						ChangeAIState(WCMAN_AI_STATE._CHECK_DISTANCE);
					}
					
				}
				
				break;
			case WCMAN_AI_STATE._SHOOT:

					// A shot starts once per entry into this state; the state holds until the
					// isShooting check above sees the shoot clip end.
					if(isShooting == false)
					{
						if(distanceToPlayer > 0.0f)
						{
							Shoot(true);
						}
						else
						{
							Shoot(false);
						}
						shootCooltime = 2.0f;
					}

				break;
			}
		}
		else if(activeState == 2)
		{		
			base.Update(); // MUST CALL
		
			if(shockState == 1) // shucked
			{
				return;
			}
		
			if(isKnockback)
				return;
		
			if(isBurning)
			{
				return;
			}
			
			// After Drop it walks left on every fixed frame.
			if(FFM.IsFixedFrame())
			{
				Move (false);
			}
			
			float distanceToPlayer = player.transform.position.x - gameObject.transform.position.x;
			
			// Once the player is more than 3 units to its right, it dies.
			if(distanceToPlayer > 3) // too far
			{
				Die(false);
			}
			
		}

	}
	

	void ChangeAIState(WCMAN_AI_STATE state)
	{
		currentAIState = state;
		currentStateTime = 0.0f;
	}
	
	void Move(bool dir)
	{
		if(characterRoot.animation.IsPlaying(walkAnimationClip.name) == false)
		{
			characterRoot.animation.CrossFade(walkAnimationClip.name);	
		}
		if(dir) // right
		{
			Vector3 scale = gameObject.transform.localScale;
			scale.x = Mathf.Abs(scale.x);
			gameObject.transform.localScale = scale;
			gameObject.transform.position += Vector3.right * moveForce;
		}
		else
		{
			Vector3 scale = gameObject.transform.localScale;
			scale.x = -Mathf.Abs(scale.x);
			gameObject.transform.localScale = scale;
			gameObject.transform.position -= Vector3.right * moveForce;
		}
	}
	
	void Shoot(bool dir)
	{
		if(dir)
		{
			Vector3 scale = gameObject.transform.localScale;
			scale.x = Mathf.Abs(scale.x);
			gameObject.transform.localScale = scale;
		}
		else
		{
			Vector3 scale = gameObject.transform.localScale;
			scale.x = -Mathf.Abs(scale.x);
			gameObject.transform.localScale = scale;
		}
		
		weaponObject.GetComponent<WeaponAttribute>().SetFireDirection(dir);
		weaponObject.GetComponent<WeaponAttribute>().SetPlayerPosition(player.transform.position);
		characterRoot.animation.CrossFade(shootAnimationClip.name);
		
		isShooting = true;
	}
	
	/// <summary>
	/// Fires the weapon with the direction and player position that Shoot stored.
	/// </summary>
	void Fire()
	{
		weaponObject.GetComponent<WeaponAttribute>().Fire();
	}
	
	/// <summary>
	/// Switches to the engaged phase with a fixed moveForce of 0.02; patrol speed comes from the
	/// base class.
	/// </summary>
	public void SetActive()
	{
		activeState = 1;
		moveForce = 0.02f;
		if(this.gameObject.collider)
			this.gameObject.collider.enabled = true;
	}
	
	/// <summary>
	/// Both cases hide the weapon and enter phase 2. With drop true, it also tells the Stage to
	/// DropWatertank at its position, shows Arm_B, swaps the arm and body sprites to their "lose"
	/// versions, and disables its box collider.
	/// </summary>
	public void Drop(bool drop)
	{
		if(drop)
		{
			GameObject.Find("Stage").SendMessage("DropWatertank", this.gameObject.transform.position);
			tk2dSprite spriteOrigin = characterRoot.transform.FindChild("Arm_F").gameObject.GetComponent<tk2dSprite>();
			tk2dSprite spriteOrigin2 = characterRoot.transform.FindChild("Arm_F").gameObject.GetComponent<tk2dSprite>();
			
			characterRoot.transform.FindChild("Arm_B").gameObject.SetActive(true);
			spriteOrigin2.spriteId = spriteOrigin.GetSpriteIdByName("watercanon_arm_f_lose");
			characterRoot.transform.FindChild("Body").gameObject.GetComponent<tk2dSprite>().spriteId = spriteOrigin.GetSpriteIdByName("watercanon_body_lose");	
            this.gameObject.GetComponent<BoxCollider>().enabled = false;
		}
		weaponObject.SetActive(false);
		activeState = 2;
	}
}
