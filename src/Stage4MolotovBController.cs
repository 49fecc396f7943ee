/*
 * An enemy that throws at the side where the player stands, using the player reference from the
 * base controller. Start adds an Animation component with all clips and an AnimationEventListener
 * if they are missing. Triggers have no effect on this enemy. Update returns while knocked back or
 * dead, clears the throwing flag when the throw clip stops, and in the manual state starts a throw
 * only after SetThrow has raised readyToFire. Throw turns the character toward the player, hands
 * direction and the player's position to the WeaponAttribute on weaponObject, and starts the throw
 * clip; Fire forwards to that weapon.
 */
using UnityEngine;

public class Stage4MolotovBController : EnemyBaseController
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
	/// Set by Throw and cleared in Update once the throw clip has stopped; blocks overlapping
	/// throws.
	/// </summary>
	private bool isThrowing = false;
	private MOLOTOV_AI_STATE currentAIState = MOLOTOV_AI_STATE._MANUAL;
	/// <summary>
	/// Raised by SetThrow; consumed by Update when a throw starts.
	/// </summary>
	private bool readyToFire = false;
	
	//	INTERNAL RESOURCE
	public GameObject weaponObject = null;
	public AnimationClip idleAnimaiontClip;
	public AnimationClip WalkAnimationClip;
	public AnimationClip throwAnimationClip;
	
	public override void Start()
	{
		base.Start ();
		
		//	HANDLING COMPONENTS
		if (characterRoot.GetComponent<Animation>() == null)
		{
			// Clips are registered by their own names, since Update and Throw refer to them only
			// by name.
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
	
	/// <summary>
	/// Left empty, so hits of any kind change nothing here.
	/// </summary>
	public override void OnTriggerEnter(Collider other)
	{
		
	}
	
	public override void OnTriggerExit(Collider other)
	{
		base.OnTriggerExit (other);
	}
	
	public override void Update()
	{
		// Both checks come first, so throw tracking and AI pause entirely during knockback or
		// after death.
		if(isKnockback)
			return;
		if(isDead)
			return;
		
		//	THROW ANIMATION HANDLING
		if(isThrowing)
		{
			// Detects the end of the throw clip, which reopens the way for the next throw.
			if(!characterRoot.animation.IsPlaying(this.throwAnimationClip.name))
			{
				isThrowing = false;
			}
		}
		
		//	MOLOTOV AI
		if(currentAIState == MOLOTOV_AI_STATE._MANUAL)
		{
			// Manual mode throws once per SetThrow call from the event; the flag is reset right after.
			if(readyToFire && !isThrowing)
			{
				// A positive difference puts the player to the right, so Throw(true) faces right.
				if(player.transform.position.x - this.gameObject.transform.position.x > 0)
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
						if(player.transform.position.x - this.gameObject.transform.position.x > 0)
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
						if(player.transform.position.x - this.gameObject.transform.position.x > 0)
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
		// Flips only the sign of localScale.x and keeps its size; positive means facing right.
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
		// The aim is the player's position at the moment the throw starts, not when Fire runs.
		weaponObject.GetComponent<WeaponAttribute>().SetPlayerPosition (player.transform.position);
		characterRoot.animation.CrossFade(this.throwAnimationClip.name);
		isThrowing = true;
	}
	
	//	ANIMATION_EVENT: FIRE
	private void Fire()
	{
		// Fires with the direction and aim stored by the most recent Throw.
		weaponObject.GetComponent<WeaponAttribute>().Fire();
	}
	
	// ANIMATION_EVENT: THROW
	public void SetThrow()
	{
		// Only sets the flag; if a throw is still playing, the flag waits until isThrowing clears.
		readyToFire = true;
	}
}
