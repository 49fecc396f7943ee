/*
 * Drives a melee enemy that walks to the player along x and swings when close. Start sets a random
 * speed, applies the special boost, and builds the Animation component from the clips if none
 * exists. Update, after the base class, skips its own logic while dead, in shock state 1, knocked
 * back or burning; otherwise it toggles between _MOVE and _ATTACK on a 0.2 unit gap, while the
 * player's trigger sets _ATTACK on entry (recording the player) and _MOVE on exit.
 */
using UnityEngine;

public class EnemyMeleeController : EnemyBaseController
{
	private bool isSpecial = false;
	
	public float constMoveForceMin;
	public float constMoveForceMax;
	
	private bool isSwinging = false;
	
	enum MELEE_AI_STATE{
		_MOVE,_ATTACK
	}
	private MELEE_AI_STATE currentAIState = MELEE_AI_STATE._MOVE;
	
	public GameObject weaponObject;
	
	public AnimationClip walkAnimationClip;
	public AnimationClip swingAnimationClip;
	
	// Use this for initialization
	public override void Start ()
	{
		base.Start ();
		moveForce = Random.Range(constMoveForceMin, constMoveForceMax);
		// SetSpecial only has an effect if called before Start runs: speed goes up 2.5 times and
		// life doubles.
		if(isSpecial){
			moveForce *= 2.5f;
			life *= 2;
		}
		if(characterRoot.GetComponent<Animation>() == null){
			Animation animation = characterRoot.AddComponent<Animation>();
			animation.AddClip(walkAnimationClip, walkAnimationClip.name);
			animation.AddClip(swingAnimationClip, swingAnimationClip.name);
			animation.AddClip(dieAnimationClip, dieAnimationClip.name);
			animation.AddClip(laughAnimationClip, laughAnimationClip.name);
		}
		if(characterRoot.GetComponent<AnimationEventListener>() == null){
			characterRoot.AddComponent<AnimationEventListener>();
		}
	}
	
	public override void OnTriggerEnter(Collider other)
	{
		base.OnTriggerEnter (other);
		if(other.gameObject.layer==LayerMask.NameToLayer("player")){
			player = other.gameObject;
			currentAIState = MELEE_AI_STATE._ATTACK;
		}
	}
	public override void OnTriggerExit(Collider other)
	{
		base.OnTriggerExit (other);
		if(other.gameObject.layer==LayerMask.NameToLayer("player")){
			currentAIState = MELEE_AI_STATE._MOVE;
		}
	}
	
	// Update is called once per frame
	public override void Update ()
	{
		base.Update ();
		
		if(isDead)
			return;
		
		if(shockState == 1)
			return;
		
		if(isKnockback)
			return;
		
		if(isBurning)
			return;
		
		// isSwinging stays true until the swing clip stops playing, which blocks new swings and
		// state changes in _ATTACK.
		if(isSwinging && !characterRoot.animation.IsPlaying(swingAnimationClip.name)){
			isSwinging = false;
		}
		
		if(player.GetComponent<PlayerController>()!=null){
			// While the player's IsHoleIn is true the enemy ignores them and keeps walking the way
			// it faces, read from the sign of localScale.x.
			if(player.GetComponent<PlayerController>().IsHoleIn()){
				if(FFM.IsFixedFrame()){
					if(gameObject.transform.localScale.x > 0){
						Move(true);
					}else{
						Move(false);
					}
				}
			}else{
				switch(currentAIState){
				case MELEE_AI_STATE._MOVE:
					// Movement and the switch to _ATTACK happen only on fixed frames, so moveForce
					// is a step per fixed frame, not per Update.
					if(FFM.IsFixedFrame()){if(Mathf.Abs(player.transform.position.x-gameObject.transform.position.x) < 0.2f){
						currentAIState=MELEE_AI_STATE._ATTACK;
					}else if(player.transform.position.x-gameObject.transform.position.x>0){
						Move(true);
					}else{
						Move(false);
					}}
					break;
				case MELEE_AI_STATE._ATTACK:
					if(!isSwinging){if(Mathf.Abs(player.transform.position.x-gameObject.transform.position.x) > 0.2f){
						currentAIState=MELEE_AI_STATE._MOVE;
					}else{
						Swing();
					}}
					break;
				}
			}
		}else{
			// Without a PlayerController on player the same state logic runs without the IsHoleIn
			// check.
			switch(currentAIState){
				case MELEE_AI_STATE._MOVE:
					if(FFM.IsFixedFrame()){if(Mathf.Abs(player.transform.position.x-gameObject.transform.position.x) < 0.2f){
						currentAIState=MELEE_AI_STATE._ATTACK;
					}else if(player.transform.position.x-gameObject.transform.position.x>0){
						Move(true);
					}else{
						Move(false);
					}}
					break;
				case MELEE_AI_STATE._ATTACK:
					if(!isSwinging){if(Mathf.Abs(player.transform.position.x-gameObject.transform.position.x) > 0.2f){
						currentAIState=MELEE_AI_STATE._MOVE;
					}else{
						Swing();
					}}
					break;
			}
		}
	}
	
	private void Move(bool dir)
	{
		if(!characterRoot.animation.IsPlaying(walkAnimationClip.name)){
			characterRoot.animation.CrossFade(walkAnimationClip.name);
		}
		// The sign of localScale.x sets facing, so the sprite is mirrored before the step of
		// moveForce.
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
	}
	
	private void Swing()
	{
		characterRoot.animation.CrossFade(swingAnimationClip.name);
		isSwinging = true;
	}
	
	private void Fire()
	{
		weaponObject.GetComponent<WeaponAttribute>().Fire();
	}
	
	public void SetDifficulty(int difficulty)
	{
		// Life grows by half per difficulty level, truncated: life 10 with difficulty 2 adds 10,
		// giving 20.
		life += (int)(life*difficulty*0.5f);
		weaponObject.GetComponent<WeaponAttribute>().SetDifficulty(difficulty);
	}
	
	public void SetSpecial()
	{
		isSpecial = true;
	}
}
