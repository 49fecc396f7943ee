/*
 * An enemy that patrols back and forth and shoots the water cannon on a cooldown. It stays in the
 * hold state until it is no longer falling, then walks, reversing every 3 counted seconds or on
 * touching a field object. Once the cooldown runs out it switches to shooting. The shot always
 * faces right, aims at the player's position and plays the shoot clip; when the clip ends it
 * returns to waiting. Water-tagged player attacks stun it for 3 seconds, during which it neither
 * moves nor starts a shot.
 */
using UnityEngine;

public class Stage4WaterCanonAController : EnemyBaseController
{
	//	WCMAN STATE
	enum WCMAN_AI_STATE
	{
		_HOLD,
		_WAIT,
		_SHOOT
	}
	
	//	INTENRAL RESOURCE
	public GameObject weaponObject;
	public AnimationClip idleAnimationClip;
	public AnimationClip walkAnimationClip;
	public AnimationClip shootAnimationClip;
	private bool moveDirection = true;
	private float curMoveDirectionTime;
	/// <summary>
	/// Starts at 2, so the first shot comes about 2 seconds after leaving knockback-free time
	/// begins; later shots reset it to 3.
	/// </summary>
	private float shootCooltime = 2;
	private bool isShooting = false;
	
	//	STUN HANDLING
	private bool isStuned = false;
	private float stunTime = 0;
	
	//	AI STATE
	private WCMAN_AI_STATE currentAIState;
	private float currentStateTime;
	
	public override void Start()
	{
		base.Start ();
		
		//	HANDLING COMPONENTS
		if (characterRoot.GetComponent<Animation>() == null)
		{
			var anim = characterRoot.AddComponent<Animation>();
			anim.AddClip(this.idleAnimationClip, this.idleAnimationClip.name);
			anim.AddClip(this.walkAnimationClip, this.walkAnimationClip.name);
			anim.AddClip(this.shootAnimationClip, this.shootAnimationClip.name);
			anim.AddClip(this.dieAnimationClip, this.dieAnimationClip.name);
			anim.AddClip(this.laughAnimationClip, this.laughAnimationClip.name);
		}
		if (characterRoot.GetComponent<AnimationEventListener>() == null)
		{
			characterRoot.AddComponent<AnimationEventListener>();
		}
	}
	
	public override void OnTriggerEnter(Collider other)
	{
		if(other.gameObject.layer == LayerMask.NameToLayer("player_attack"))
		{
			if(other.gameObject.tag == "water")
			{
				isStuned = true;
				// A repeated water hit restarts the stun at 3 seconds.
				stunTime = 3;
			}
			return;
		}
		else if(other.gameObject.layer == LayerMask.NameToLayer("field_object"))
		{	
			// Bumping into a field object reverses the patrol and restarts its 3 second timer.
			moveDirection = !moveDirection;
			curMoveDirectionTime = 0;
			return;
		}
	}
	
	public override void OnTriggerExit(Collider other)
	{
		base.OnTriggerExit (other);
	}
	
	public override void Update()
	{
		base.Update ();
		
		//	CHANGE TO WAIT MODE
		if(currentAIState == WCMAN_AI_STATE._HOLD)
		{
			// Checked before the knockback return, so the switch to waiting can happen even while
			// knocked back.
			if(!isFalling)
			{
				currentAIState = WCMAN_AI_STATE._WAIT;
			}
		}
		if(isKnockback)
			return;
		
		//	SHOOT ANIMATION HANDLING
		if(isShooting)
		{
			if(!characterRoot.animation.IsPlaying(this.shootAnimationClip.name))
			{
				// The end of the shoot clip ends the shoot state, so the cooldown starts mattering
				// again.
				isShooting = false;
				ChangeAIState(WCMAN_AI_STATE._WAIT);
			}
		}
		
		currentStateTime += Time.deltaTime;
		// The cooldown runs down during the shot and during a stun. With a 1 second clip, about 2
		// seconds of waiting follow each shot.
		shootCooltime -= Time.deltaTime;
		
		//	STUN HANDLING
		if(isStuned)
		{
			stunTime -= Time.deltaTime;
			if(stunTime <= 0)
			{
				isStuned = false;
			}
			return;
		}
		
		//	WCMAN AI
		switch(currentAIState)
		{
			case WCMAN_AI_STATE._WAIT:
				if(FFM.IsFixedFrame())
				{
					// Time is added only on fixed frames, so the 3 second reversal counts only
					// those frames' deltaTime.
					curMoveDirectionTime += Time.deltaTime;
					Move(moveDirection);
					if(curMoveDirectionTime >= 3)
					{
						moveDirection = !moveDirection;
						curMoveDirectionTime = 0;
					}
				}	
				// Checked every frame, not only on fixed frames.
				if(shootCooltime <= 0)
				{
					ChangeAIState(WCMAN_AI_STATE._SHOOT);
				}
				break;
			
			case WCMAN_AI_STATE._SHOOT:
				if(!isShooting)
				{
					// The isShooting guard means one shot per visit to this state, and the
					// cooldown is set back to 3 at once.
					Shoot(true);
					shootCooltime = 3;
				}
				break;
		}
	}
	
	private void ChangeAIState(WCMAN_AI_STATE state)
	{
		currentAIState = state;
		currentStateTime = 0;
	}
	
	//	MOVE CONTROL
	private void Move(bool dir)
	{
		// The walk clip is crossfaded only when not already playing, so each step does not restart
		// it.
		if(!characterRoot.animation.IsPlaying(this.walkAnimationClip.name))
		{
			characterRoot.animation.CrossFade(this.walkAnimationClip.name);
		}
		if(dir)
		{
			var charScale = this.gameObject.transform.localScale;
			charScale.x = Mathf.Abs (charScale.x);
			this.gameObject.transform.localScale = charScale;
			// Moves moveForce, from the base controller, per fixed frame.
			this.gameObject.transform.position += Vector3.right * moveForce;
		}
		else
		{
			var charScale = this.gameObject.transform.localScale;
			charScale.x = -Mathf.Abs (charScale.x);
			this.gameObject.transform.localScale = charScale;
			this.gameObject.transform.position -= Vector3.right * moveForce;
		}
	}
	
	//	SHOOT CONTROL
	private void Shoot(bool dir)
	{
		if(dir)
		{
			var charScale = this.gameObject.transform.localScale;
			charScale.x = Mathf.Abs (charScale.x);
			this.gameObject.transform.localScale = charScale;
		}
		else
		{
			var charScale = this.gameObject.transform.localScale;
			charScale.x = -Mathf.Abs (charScale.x);
			this.gameObject.transform.localScale = charScale;
		}
		weaponObject.GetComponent<WeaponAttribute>().SetFireDirection (dir);
		// Aims at where the player is when the shot starts.
		weaponObject.GetComponent<WeaponAttribute>().SetPlayerPosition (player.transform.position);
		characterRoot.animation.CrossFade(this.shootAnimationClip.name);
		isShooting = true;
	}
	
	//	ANIMATION_EVENT: FIRE
	private void Fire()
	{
		// Fires with the direction and aim stored by the last Shoot.
		weaponObject.GetComponent<WeaponAttribute>().Fire();
	}
}
