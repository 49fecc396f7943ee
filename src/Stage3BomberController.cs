/*
 * A bomber enemy that runs a small state machine every frame once it has landed. It returns to a
 * distance check, which sends it to wander near a pin position, step toward or away from the
 * player, or throw when the cooldown has run out. Walking happens only on frames FFM reports as
 * fixed, and every move state hands control back to the distance check. Throw aims the weapon and
 * plays the throw clip; the weapon fires from Fire, and Update ends the throw once the clip stops
 * playing. Until SetPinPosition is called, the wander anchor is x 0.
 */
using UnityEngine;

public class Stage3BomberController : EnemyBaseController
{
#region AIController
	enum BOMBER_AI_STATE
	{
		_HOLD,
		
		_CHECK_DISTANCE, 
		
		_WAIT,

		_MOVE_IN,
		_MOVE_OUT,
		_THROW,
		
	};

#endregion

#region Constant
	/// <summary>
	/// Start picks moveForce once from this range; it is the distance covered by each Move call.
	/// </summary>
	public float constMoveForceMin;
	public float constMoveForceMax;

	public GameObject weaponObject;
	public AnimationClip idleAnimationClip;
	public AnimationClip walkAnimationClip;
	public AnimationClip throwAnimationClip;
	/// <summary>
	/// True from Throw until the throw clip stops playing; while it is set, the _THROW state will
	/// not start another throw.
	/// </summary>
	bool isThrowing = false;

#endregion

#region AIValue
	BOMBER_AI_STATE currentAIState;
	float currentStateTime;
	/// <summary>
	/// Drops by deltaTime on every frame that is not blocked by knockback, death, burning or shock.
	/// A throw is allowed only below zero, and each throw resets it to 2 seconds.
	/// </summary>
	float throwCooltime = 2.0f;

	/// <summary>
	/// Wander direction near the pin; true means right. It reverses after 2 seconds of wandering.
	/// </summary>
	bool waitMoveDirection = false;
	float currentWaitDirectionTime;
#endregion
	
	
#region AttackPosition
	/// <summary>
	/// X coordinate of the wander anchor. The bomber engages only while the player is within 2.5
	/// units of it.
	/// </summary>
	float pinPosition;
#endregion
	public override void Start ()
	{
		base.Start (); // MUST CALL
		
		moveForce = Random.Range(constMoveForceMin, constMoveForceMax);
		// Difficulty scales life as life * (1 + difficulty); with a difficulty of 1, a life of
		// 10 becomes 20.
		life += life * GameObject.Find("Stage").GetComponent<StageManager>().GetDifficulty();
		
		// Clips are added only when no Animation component exists, so a root that already has one
		// keeps its own clips.
		if(characterRoot.GetComponent<Animation>() == null)
		{
			var anim = characterRoot.AddComponent<Animation>();
			anim.AddClip(idleAnimationClip,idleAnimationClip.name);
			anim.AddClip(walkAnimationClip,walkAnimationClip.name);
			anim.AddClip(throwAnimationClip,throwAnimationClip.name);
			anim.AddClip(dieAnimationClip,dieAnimationClip.name);
		}
		if(characterRoot.GetComponent<AnimationEventListener>() == null)
		{
			characterRoot.AddComponent<AnimationEventListener>();
		}
	}
	
	public override void OnTriggerEnter(Collider other)
	{
		base.OnTriggerEnter(other);
	}

	public override void OnTriggerExit(Collider other)
	{
		base.OnTriggerExit(other);
	}
	
	public override void Update()
	{
		base.Update(); // MUST CALL
		
		// _HOLD is the enum's default value, so a new bomber starts here. This check runs before
		// the blocking flags below, so the bomber leaves hold as soon as it stops falling.
		if(currentAIState == BOMBER_AI_STATE._HOLD)
		{
			// hold
			if(!isFalling)
			{
				ChangeAIState(BOMBER_AI_STATE._CHECK_DISTANCE);
			}
		}
		
		// Each of these early returns freezes the state timer and the throw cooldown while the
		// enemy is disabled.
		if(isKnockback)
			return;
		
		if(isDead)
		{
			return;
		}
		
		if(isBurning)
		{
			return;
		}
		
		if(shockState == 1)
		{
			return;
		}

		// This runs before the switch, so the bomber goes back to the distance check on the same
		// frame the throw clip ends.
		if(isThrowing)
		{
			if(characterRoot.animation.IsPlaying(throwAnimationClip.name) == false)
			{
				isThrowing = false;
				ChangeAIState(BOMBER_AI_STATE._CHECK_DISTANCE);
			}
		}
		
		currentStateTime += Time.deltaTime;
		
		throwCooltime -= Time.deltaTime;
		
		// Signed value: positive means the player is to the right.
		float distanceToPlayer = player.transform.position.x - gameObject.transform.position.x;
		
		switch(currentAIState)
		{
		case BOMBER_AI_STATE._CHECK_DISTANCE: // distance
			{
				// The order of checks decides the result. With the player 3 units from the pin,
				// the bomber waits no matter where it stands. A player 0.2 away makes it back off
				// even if the cooldown is ready. It throws only when the gap is between 0.3 and
				// 1.7 and the cooldown is below 0; otherwise it stays in this state.
				if(Mathf.Abs(player.transform.position.x - pinPosition) > 2.5f) // too far
				{
					// wait
					ChangeAIState(BOMBER_AI_STATE._WAIT);
				}
				else if(Mathf.Abs(distanceToPlayer) < 0.3f)
				{
					// move out
					ChangeAIState(BOMBER_AI_STATE._MOVE_OUT);
				}
				else if(Mathf.Abs(distanceToPlayer) > 1.7f)
				{
					// move in
					ChangeAIState(BOMBER_AI_STATE._MOVE_IN);
				}
				else if(throwCooltime < 0)
				{
					// throw
					ChangeAIState(BOMBER_AI_STATE._THROW);
				}
			}
			break;
		case BOMBER_AI_STATE._WAIT: // wait
			{
				// If the bomber is more than 1 unit from the pin, it walks back toward it and
				// restarts the wander timer; at pin+1.5 it steps left. Inside that band it keeps
				// walking one way and reverses after 2 seconds of fixedDeltaTime.
				if(FFM.IsFixedFrame())
				{
					float offsetFromPin = gameObject.transform.position.x - pinPosition;
					if(Mathf.Abs(offsetFromPin) > 1.0f)
					{
						if(offsetFromPin > 0) // goto left
						{
							Move(false);
							waitMoveDirection = false;
							currentWaitDirectionTime = 0.0f;
						}
						else
						{
							Move(true);
							waitMoveDirection = true;
							currentWaitDirectionTime = 0.0f;
						}
					}
					else
					{
						currentWaitDirectionTime += Time.fixedDeltaTime;
						Move (waitMoveDirection);
						if(currentWaitDirectionTime >= 2.0f)
						{
							waitMoveDirection = !waitMoveDirection;
							currentWaitDirectionTime = 0.0f;
						}
					}
					
				}
				
				
				// This runs on every frame, fixed or not, so _WAIT lasts a single frame before the
				// distance is checked again.
				ChangeAIState(BOMBER_AI_STATE._CHECK_DISTANCE);
			}
			break;
		case BOMBER_AI_STATE._MOVE_IN: // move in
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
					// The state changes only on a fixed frame, so on other frames the bomber stays
					// in _MOVE_IN without moving.
					ChangeAIState(BOMBER_AI_STATE._CHECK_DISTANCE);
					
				}
			}
			
			break;
	
		case BOMBER_AI_STATE._MOVE_OUT: // move out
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
					ChangeAIState(BOMBER_AI_STATE._CHECK_DISTANCE);
				}

			}
			
			break;
		case BOMBER_AI_STATE._THROW: // attack
			// The throw starts only once per entry into this state. The state then holds until the
			// isThrowing block sees the clip end.
			if(isThrowing == false)
			{
				if(distanceToPlayer > 0.0f)
				{
					Throw(true);
				}
				else
				{
					Throw(false);
				}
				throwCooltime = 2.0f;
			}
			break;
		}
	}
	
	
	/// <summary>
	/// Sets the anchor and the wander direction the bomber starts with.
	/// </summary>
	public void SetPinPosition(float pos, bool dir){
		pinPosition = pos;
		waitMoveDirection = dir;
	}
	
	void ChangeAIState(BOMBER_AI_STATE state)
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
		// The sign of localScale.x flips the sprite so it faces the way it walks.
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
	
	void Throw(bool dir)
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
		
		// The weapon is given the direction and the player's position at the moment the throw
		// begins.
		weaponObject.GetComponent<WeaponAttribute>().SetFireDirection(dir);
		weaponObject.GetComponent<WeaponAttribute>().SetPlayerPosition(player.transform.position);
		characterRoot.animation.CrossFade(throwAnimationClip.name);
		
		isThrowing = true;
	}
	
	/// <summary>
	/// Called by name from the character root's AnimationEventListener, on the throw clip's
	/// event.
	/// </summary>
	void Fire()
	{
		weaponObject.GetComponent<WeaponAttribute>().Fire();
	}
}
