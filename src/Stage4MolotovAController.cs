/*
 * An enemy that throws at the side where the waterCanonMan object stands. Start adds an Animation
 * component with every clip registered, and an AnimationEventListener, if they are missing. Update
 * does nothing while knocked back or dead, and counts down a stun started by water-tagged
 * triggers. Otherwise it clears the throwing flag once the throw clip stops, and in the manual
 * state throws only after SetThrow has raised readyToFire. Throw turns the character toward the
 * target, passes direction and target position to the WeaponAttribute on weaponObject, and starts
 * the throw clip; Fire then forwards to that weapon.
 */
using UnityEngine;

public class Stage4MolotovAController : EnemyBaseController
{
	//	MOLOTOV MAN AI STATE
	enum MOLOTOV_AI_STATE
	{
		_MANUAL,
		_HOLD,
		_MOVE,
		_ATTACK
	}
	/// <summary>
	/// True from Throw until Update sees the throw clip no longer playing; while set, no new throw
	/// starts.
	/// </summary>
	private bool isThrowing = false;
	private MOLOTOV_AI_STATE currentAIState = MOLOTOV_AI_STATE._MANUAL;
	/// <summary>
	/// Raised by SetThrow and cleared by the manual branch of Update as soon as a throw starts.
	/// </summary>
	private bool readyToFire = false;
	
	//	STUN HANDLING
	private bool isStuned = false;
	/// <summary>
	/// Seconds of stun left; set by OnTriggerEnter and reduced by Update.
	/// </summary>
	private float stunTime = 0;
	
	//	INTERNAL RESOURCE
	public GameObject weaponObject = null;
	public AnimationClip idleAnimaiontClip;
	public AnimationClip WalkAnimationClip;
	public AnimationClip throwAnimationClip;
	
	//	ETC
	public GameObject waterCanonMan;

	public override void Start()
	{
		base.Start ();
		
		//	HANDLING COMPONENTS
		if (characterRoot.GetComponent<Animation>() == null)
		{
			// Clips are registered under their own names because every later call plays them by
			// name; the die and laugh clips come from the base controller.
			var anim = characterRoot.AddComponent<Animation>();
			anim.AddClip(this.idleAnimaiontClip, this.idleAnimaiontClip.name);
			anim.AddClip(this.WalkAnimationClip, this.WalkAnimationClip.name);
			anim.AddClip(this.throwAnimationClip, this.throwAnimationClip.name);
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
		// Only triggers on the enemy_attack layer do anything, and the base handler is not called.
		if(other.gameObject.layer == LayerMask.NameToLayer("enemy_attack"))
		{
			if(other.gameObject.tag == "water")
			{
				isStuned = true;
				// A second water hit restarts the stun at 5 seconds rather than adding to it.
				stunTime = 5;
			}
			return;
		}
	}
	
	public override void OnTriggerExit(Collider other)
	{
		base.OnTriggerExit (other);
	}
	
	public override void Update()
	{
		// These come before the stun check, so the stun timer pauses during knockback or death.
		if(isKnockback)
			return;
		if(isDead)
			return;
		
		if(isStuned)
		{
			// At 60 frames per second deltaTime is about 0.0167, so a 5 second stun lasts about
			// 300 frames; the return skips throw tracking and AI until it ends.
			stunTime -= Time.deltaTime;
			if(stunTime <= 0)
			{
				isStuned = false;
			}
			return;
		}
		
		//	THROW ANIMATION HANDLING
		if(isThrowing)
		{
			if(!characterRoot.animation.IsPlaying(this.throwAnimationClip.name))
			{
				isThrowing = false;
			}
		}
		
		//	MOLOTOV AI
		if(currentAIState == MOLOTOV_AI_STATE._MANUAL)
		{
			// In manual mode a throw happens only after a SetThrow call from the event, and the flag
			// is consumed so one call gives one throw.
			if(readyToFire && !isThrowing)
			{
				// A positive difference means the target is to the right, so Throw(true) faces
				// right.
				if(waterCanonMan.transform.position.x - this.gameObject.transform.position.x > 0)
				{
					Throw (true);
				}
				else
				{
					Throw (false);
				}
				readyToFire = false;
			}
		}
		else
		{
			switch(currentAIState)
			{
				case MOLOTOV_AI_STATE._MOVE:
					if(FFM.IsFixedFrame())
					{
						if(waterCanonMan.transform.position.x - this.gameObject.transform.position.x > 0)
						{
							Move (true);
						}
						else
						{
							Move (false);
						}
					}
					break;
				case MOLOTOV_AI_STATE._ATTACK:
					if(!isThrowing)
					{
						if(waterCanonMan.transform.position.x - this.gameObject.transform.position.x > 0)
						{
							Throw (true);
						}
						else
						{
							Throw (false);
						}
					}
					break;
			}
		}
	}
	
	//	MOVE CONTROL
	private void Move(bool dir)
	{
		
	}
	
	//	THROW CONTROL
	private void Throw(bool dir)
	{
		// Only the sign of localScale.x changes, so the character's size is kept; positive means
		// facing right.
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
		// Direction and aim are set before the clip starts, so a later Fire call uses this throw's
		// values.
		weaponObject.GetComponent<WeaponAttribute>().SetFireDirection (dir);
		weaponObject.GetComponent<WeaponAttribute>().SetPlayerPosition (waterCanonMan.transform.position);
		characterRoot.animation.CrossFade(this.throwAnimationClip.name);
		isThrowing = true;
	}
	
	//	ANIMATION_EVENT: FIRE
	private void Fire()
	{
		// Does nothing but forward to the weapon, which fires with whatever the last Throw set.
		weaponObject.GetComponent<WeaponAttribute>().Fire();
	}
	
	// ANIMATION_EVENT: THROW
	public void SetThrow()
	{
		// Only raises the flag; the throw happens in a later Update, and waits there while a throw
		// is still in progress.
		readyToFire = true;
	}
}
