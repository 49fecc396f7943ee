/*
 * Drives an enemy that switches between a melee and a ranged weapon by its distance to the player.
 * _CHECK_DISTANCE picks a target distance and a weapon, _MOVE_IN and _MOVE_OUT walk toward or away
 * from the player until moveDistance is used up, _SHOOT fires once and re-checks, and _SWING,
 * entered when the player touches its trigger, swings until the player leaves. curMode tracks the
 * shown weapon so the two mode methods only swap when needed. Update skips the AI while dead, in
 * shock state 1, knocked back or burning, and while the player's IsHoleIn is true it just walks
 * the way it faces.
 */
using UnityEngine;

public class EnemySwitchController : EnemyBaseController
{
	public GameObject meleeWeaponObject;
	public GameObject rangeWeaponObject;
	
	public AnimationClip walkAnimationClip;
	public AnimationClip swingAnimationClip;
	public AnimationClip shootAnimationClip;
	
	private bool isShooting = false;
	private bool isSwinging = false;
	
	public float constMoveForceMin;
	public float constMoveForceMax;
	
	public float meleeRange = 1.4f;
	public float shootRange = 3.5f;
	
	enum POLICE_AI_STATE{
		_HOLD,
		_CHECK_DISTANCE,_MOVE_OUT,_MOVE_IN,_SHOOT,_SWING
	}
	/// <summary>
	/// Not assigned here, so it starts at _HOLD, the enum's first value, and leaves it once the
	/// enemy stops falling.
	/// </summary>
	private POLICE_AI_STATE currentAIState;
	/// <summary>
	/// 1 is melee, 0 is ranged; -1 matches neither, so the next mode call always reapplies its
	/// weapon setup.
	/// </summary>
	private int curMode = 1;
	private int shootCount = 0;
	private float moveDistance;
	
	// Use this for initialization
	public override void Start ()
	{
		base.Start ();
		moveForce = Random.Range(constMoveForceMin, constMoveForceMax);
		if(characterRoot.GetComponent<Animation>() == null){
			Animation animation = characterRoot.AddComponent<Animation>();
			animation.AddClip(walkAnimationClip, walkAnimationClip.name);
			animation.AddClip(swingAnimationClip, swingAnimationClip.name);
			animation.AddClip(shootAnimationClip, shootAnimationClip.name);
			animation.AddClip(dieAnimationClip, dieAnimationClip.name);
			animation.AddClip(laughAnimationClip, laughAnimationClip.name);
		}
		if(characterRoot.GetComponent<AnimationEventListener>() == null){
			characterRoot.AddComponent<AnimationEventListener>();
		}
		// curMode starts at 1, so this call does switch to the ranged weapon.
		ChangeRangeMode();
	}
	
	public override void OnTriggerEnter(Collider other)
	{
		base.OnTriggerEnter (other);
		if(other.gameObject.layer==LayerMask.NameToLayer("player")){
			currentAIState = POLICE_AI_STATE._SWING;
		}
		else if(other.gameObject.layer==LayerMask.NameToLayer("field_object")){
			// Hitting a limit wall while backing off turns the retreat into an approach with the
			// remaining moveDistance, so the enemy turns back toward the player.
			if(other.gameObject.name == "LimitWall_Left" || other.gameObject.name == "LimitWall_Right"){
				if(currentAIState==POLICE_AI_STATE._MOVE_OUT){
					currentAIState=POLICE_AI_STATE._MOVE_IN;
				}
			}
		}
	}
	public override void OnTriggerStay(Collider other)
	{
		base.OnTriggerStay (other);
		
	}
	public override void OnTriggerExit(Collider other)
	{
		base.OnTriggerExit (other);
		if(other.gameObject.layer==LayerMask.NameToLayer("player")){
			currentAIState = POLICE_AI_STATE._CHECK_DISTANCE;
		}
	}
	
	// Update is called once per frame
	public override void Update ()
	{
		base.Update ();
		
		if(isDead)
			return;
		
		if((currentAIState == POLICE_AI_STATE._HOLD)&& !isFalling){
			currentAIState = POLICE_AI_STATE._CHECK_DISTANCE;
		}
		
		// These flags clear before the shock check, so they still reset while shockState is 1.
		if(isShooting && !characterRoot.animation.IsPlaying(shootAnimationClip.name)){
			isShooting = false;
		}
		
		if(isSwinging && !characterRoot.animation.IsPlaying(swingAnimationClip.name)){
			isSwinging = false;
		}
		
		if(shockState == 1)
			return;
		
		// After a shock ends, curMode -1 forces the next mode change to reapply the weapons, and
		// the AI restarts from _CHECK_DISTANCE.
		if(shockState == 2 && isShockEnd){
			curMode = -1;
			currentAIState = POLICE_AI_STATE._CHECK_DISTANCE;
			isShockEnd = false;
		}
		
		if(isKnockback)
			return;
		
		if(isBurning)
			return;
		
		
		if(player.GetComponent<PlayerController>().IsHoleIn()){
			if(FFM.IsFixedFrame()){
				if(this.gameObject.transform.localScale.x > 0){
					Move(true);
				}else{
					Move(false);
				}
			}
		}else{
			switch(currentAIState){
			case POLICE_AI_STATE._CHECK_DISTANCE:
				float distance = Mathf.Abs(player.transform.position.x-gameObject.transform.position.x);
				// With the defaults 1.4 and 3.5: at 1 unit it closes in with the melee weapon over
				// the full 1 unit; at 2.5 it backs off 1 unit with the gun, or shoots at once if
				// that is under one step; at 5 it walks in 1.5 units with the gun.
				if(distance < meleeRange){
					currentAIState=POLICE_AI_STATE._MOVE_IN;
					ChangeMeleeMode();
					moveDistance = distance;
				}else if(distance < shootRange){
					currentAIState=POLICE_AI_STATE._MOVE_OUT;
					ChangeRangeMode();
					moveDistance = shootRange - distance;
					if(moveDistance < moveForce){
						moveDistance = 0;
						currentAIState=POLICE_AI_STATE._SHOOT;
						shootCount=0;
					}
				}else{
					currentAIState=POLICE_AI_STATE._MOVE_IN;
					ChangeRangeMode();
					moveDistance = distance - shootRange;
				}
				break;
			case POLICE_AI_STATE._MOVE_OUT:
				if(FFM.IsFixedFrame()){
					if(player.transform.position.x-gameObject.transform.position.x>0){
						Move(false);
					}else{
						Move(true);
					}
				}
				break;
			case POLICE_AI_STATE._MOVE_IN:
				if(FFM.IsFixedFrame()){
					if(player.transform.position.x-gameObject.transform.position.x>0){
						Move(true);
					}else{
						Move(false);
					}
				}
				break;
			case POLICE_AI_STATE._SHOOT:
				ChangeRangeMode();
				if(!isShooting){
					if(player.transform.position.x-gameObject.transform.position.x>0){
						Shoot(true);
					}else{
						Shoot(false);
					}
				}
				break;
			case POLICE_AI_STATE._SWING:
				ChangeMeleeMode();
				if(!isSwinging){
					Swing();
				}
				break;
			}
		}
	}
	
	public void ChangeMeleeMode()
	{
		if(curMode!=1){
			meleeWeaponObject.GetComponent<WeaponAttribute>().SetActive(true);
			rangeWeaponObject.GetComponent<WeaponAttribute>().SetActive(false);
			if(gameObject.name.Contains("RiotPolice")){
				characterRoot.transform.FindChild("Arm_B").gameObject.SetActive(true);
				characterRoot.transform.FindChild("Arm_F").gameObject.GetComponent<tk2dSprite>().spriteId = characterRoot.transform.FindChild("Arm_F").gameObject.GetComponent<tk2dSprite>().GetSpriteIdByName("riotpolice_arm_f_shield");
			}
			curMode = 1;
		}
	}
	
	public void ChangeRangeMode()
	{
		if(curMode!=0){
			meleeWeaponObject.GetComponent<WeaponAttribute>().SetActive(false);
			rangeWeaponObject.GetComponent<WeaponAttribute>().SetActive(true);
			if(gameObject.name.Contains("RiotPolice")){
				characterRoot.transform.FindChild("Arm_B").gameObject.SetActive(false);
				characterRoot.transform.FindChild("Arm_F").gameObject.GetComponent<tk2dSprite>().spriteId = characterRoot.transform.FindChild("Arm_F").gameObject.GetComponent<tk2dSprite>().GetSpriteIdByName("riotpolice_arm_f_gun");
			}
			curMode = 0;
		}
	}
	
	private void Move(bool dir)
	{
			if(!characterRoot.animation.IsPlaying(walkAnimationClip.name)){
				characterRoot.animation.CrossFade(walkAnimationClip.name);
			}
			if(dir){
				Vector3 localScale = gameObject.transform.localScale;
				localScale.x = Mathf.Abs(localScale.x);
				gameObject.transform.localScale = localScale;
				gameObject.transform.position += Vector3.right * moveForce;
			}else{
				Vector3 localScale = gameObject.transform.localScale;
				localScale.x = -Mathf.Abs(localScale.x);
				gameObject.transform.localScale = localScale;
				gameObject.transform.position -= Vector3.right * moveForce;
			}
			// moveDistance counts down by one step per call; at zero a retreat ends in _SHOOT and
			// an approach in a new distance check.
			moveDistance -= moveForce;
			if(moveDistance <= 0){
				if(currentAIState==POLICE_AI_STATE._MOVE_OUT){
					currentAIState=POLICE_AI_STATE._SHOOT;
					shootCount=0;
				}else if(currentAIState == POLICE_AI_STATE._MOVE_IN){
					currentAIState=POLICE_AI_STATE._CHECK_DISTANCE;
				}
			}
	}
	
	private void Shoot(bool dir)
	{
		// The first call fires; the next call, made once the shoot clip has ended, sends the AI
		// back to _CHECK_DISTANCE, so each visit to _SHOOT fires one shot.
		shootCount++;
		if(shootCount > 1){
			currentAIState=POLICE_AI_STATE._CHECK_DISTANCE;
		}else{
			if(dir){
				Vector3 localScale = gameObject.transform.localScale;
				localScale.x = Mathf.Abs(localScale.x);
				gameObject.transform.localScale = localScale;
			}else{
				Vector3 localScale = gameObject.transform.localScale;
				localScale.x = -Mathf.Abs(localScale.x);
				gameObject.transform.localScale = localScale;
			}
			// The ranged weapon is aimed the same way the body now faces.
			rangeWeaponObject.GetComponent<WeaponAttribute>().SetFireDirection(dir);
			characterRoot.animation.CrossFade(shootAnimationClip.name);
			isShooting = true;
		}
	}
	
	private void Swing()
	{
		characterRoot.animation.CrossFade(swingAnimationClip.name);
		isSwinging = true;
	}
	
	private void Fire()
	{
		// Fires whichever weapon matches the action in progress, melee first; with neither flag
		// set it only logs.
		if(isSwinging){
			meleeWeaponObject.GetComponent<WeaponAttribute>().Fire();
		}else if(isShooting){
			rangeWeaponObject.GetComponent<WeaponAttribute>().Fire();
		}else{
			Debug.Log("isShooting false");
		}
	}
	
	public void SetDifficulty(int difficulty)
	{
		// Life grows by half per difficulty level, truncated, e.g. 10 at difficulty 1 becomes 15;
		// both weapons receive the level too.
		life += (int)(life*difficulty*0.5f);
		meleeWeaponObject.GetComponent<WeaponAttribute>().SetDifficulty(difficulty);
		rangeWeaponObject.GetComponent<WeaponAttribute>().SetDifficulty(difficulty);
	}
}
