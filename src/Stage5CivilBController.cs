/*
 * Drives a civilian enemy that wanders, flees when hit, and may turn hostile. A per-frame state
 * machine in Update moves it on fixed frames. OnTriggerEnter handles wall bounces and player hits,
 * and a hit can send it into fleeing or transforming. Taser and flame hits swap the visible body
 * for shocked or burning objects and pause the AI until those effects end. ChangeAIState sets
 * speed and direction for each state, and ChangeFace runs a timed head-flashing sequence before
 * the civilian starts chasing and striking the player. Killing it before it transforms triggers a
 * stage penalty.
 */
using UnityEngine;

public class Stage5CivilBController : EnemyBaseController {

	GameObject stage;

	public AnimationClip idleAnimationClip;
	public AnimationClip walkAnimationClip;
	public AnimationClip swingAnimationClip;

	/// <summary>
	/// _HOLD lasts until the body lands. _HOLD, _NORMAL and _RUN count as still harmless for the
	/// kill penalty; the later three cover the transformation, the chase and the melee attack.
	/// </summary>
	enum CIVIL_AI_STATE {
		_HOLD,
		_NORMAL,
		_RUN,
		_CHANGING,
		_CHANGED_MOVE,
		_CHANGED_ATTACK,
	};

	CIVIL_AI_STATE currentAIState;
	float currentAIStateTime;
	/// <summary>
	/// Step index into ChangeFace's timeline. It is never reset, and _CHANGING is only entered from
	/// _NORMAL, which is never re-entered after the change.
	/// </summary>
	int changeEventCount;
	/// <summary>
	/// True walks right (positive x) and false walks left, as Move reads it.
	/// </summary>
	bool moveDirection;
	/// <summary>
	/// Seconds walked in the current direction; in _NORMAL, reaching 5 flips the direction.
	/// </summary>
	float curWalkDirTime;

	int damage = 1;


	public override void Start () {
		base.Start();

		stage = GameObject.Find("Stage");

		// Range(0, 2) yields 0 or 1, so about half of civilians start walking right and the rest
		// keep the default false and walk left.
		if(Random.Range(0, 2) == 0) {
			moveDirection = true;
		}

		// Clips are registered under their own names so later Play and CrossFade calls can find
		// them by clip name; an existing Animation component is left as it is.
		if ( characterRoot.GetComponent<Animation>() == null ) {
			Animation anim = characterRoot.AddComponent<Animation>();
			anim.AddClip(idleAnimationClip, idleAnimationClip.name);
			anim.AddClip(walkAnimationClip, walkAnimationClip.name);
			anim.AddClip(swingAnimationClip, swingAnimationClip.name);
			anim.AddClip(dieAnimationClip, dieAnimationClip.name);
			anim.AddClip(laughAnimationClip, laughAnimationClip.name);
		}
		// Integer scaling by stage difficulty: difficulty 3 gives (int)1.5 = 1, so damage becomes
		// 1 + 1 = 2; difficulty 1 gives (int)0.5 = 0 and leaves it at 1.
		damage += damage * (int)(GameObject.Find ("Stage").GetComponent<StageManager> ().GetDifficulty () * 0.5f);
	}
	
	public override void OnTriggerEnter(Collider other) {
		// check the collision.
		if(other.gameObject.layer == LayerMask.NameToLayer("field_object")) {
			// collision with field_object
			if(other.gameObject.name == "LimitWall_Left") {
				// A limit wall turns it back inward and restarts the 5-second flip timer, so the
				// timer cannot flip it straight back into the wall.
				moveDirection = true;
				curWalkDirTime = 0;
			} else if(other.gameObject.name == "LimitWall_Right") {
				moveDirection = false;
				curWalkDirTime = 0;
			}
		} else if(other.gameObject.layer == LayerMask.NameToLayer("player_attack")) {
			// collision with player_attack
			if(other.gameObject.name.Contains("bullet_taiser")) {
				if(other.GetComponent<DamageAttribute>() != null) {
					life -= other.gameObject.GetComponent<DamageAttribute>().GetDamage();
					// The first taser hit only starts the shock and swaps the body for the shocked
					// object; Update skips all AI while shockState is 1.
					if(shockState == 0) {
						shockState = 1;
						shockedTime = 0;
						characterRoot.SetActive(false);
						shocked.SetActive(true);
					} else {
						// fx
						if (FXPoint.transform.position.y > -0.3f) {
							GameObject.Find("FXManager").GetComponent<FXManager>().SpawnParticle(FX_NAME._BLOOD_NO_PUDDLE, FXPoint.transform.position);
						} else {
							GameObject.Find("FXManager").GetComponent<FXManager>().SpawnParticle(FX_NAME._BLOOD, FXPoint.transform.position);
						}
					}

					if(life <= 0) {
						// die
						Die(true);

						// Killing it while still harmless (not yet transforming) costs the player
						// a stage penalty, and once it has started changing the kill is free;
						// every kill path below repeats this check.
						if ( currentAIState == CIVIL_AI_STATE._HOLD || currentAIState == CIVIL_AI_STATE._NORMAL 
							|| currentAIState == CIVIL_AI_STATE._RUN )
						{
							stage.GetComponent<Stage5SideBEvent>().ActivePenalty();
						}
					}
				}
				other.GetComponent<DamageAttribute>().BulletDestroy();
			} else if( other.gameObject.name.Contains("bullet_Flame") ) {
				if(other.GetComponent<DamageAttribute>() != null) {
					// Flame damage applies only while alive, and each hit restarts the burn timer
					// and shows the burning object.
					if(life > 0) {
						life -= other.gameObject.GetComponent<DamageAttribute>().GetDamage();
						// burning
						isBurning = true;
						burningTime = 0;
						characterRoot.SetActive(false);
						burning.SetActive(true);
					}
					
					// Because burningTime was just reset to 0, a flame hit that drops life to zero
					// does not kill here; the death comes from the burn tick in Update once more
					// than 0.5 s have passed.
					if(life <= 0 && burningTime > 0.5f) {
						// die
						Die(true);

						if ( currentAIState == CIVIL_AI_STATE._HOLD || currentAIState == CIVIL_AI_STATE._NORMAL 
							|| currentAIState == CIVIL_AI_STATE._RUN )
						{
							stage.GetComponent<Stage5SideBEvent>().ActivePenalty();
						}
					}
				}
			} else {
				// blood fx
				GameObject.Find("FXManager").GetComponent<FXManager>().SpawnParticle(FX_NAME._BLOOD, FXPoint.transform.position);

				if(other.GetComponent<DamageAttribute>() != null) {
					life -= other.gameObject.GetComponent<DamageAttribute>().GetDamage();

					if(life <= 0) {
						// die
						Die(true);

						if ( currentAIState == CIVIL_AI_STATE._HOLD || currentAIState == CIVIL_AI_STATE._NORMAL 
							|| currentAIState == CIVIL_AI_STATE._RUN )
						{
							stage.GetComponent<Stage5SideBEvent>().ActivePenalty();
						}
					}
				}

				// Ordinary bullets push it back by the bullet's knockback value and are destroyed
				// after their damage is applied.
				Knockback(other.gameObject.GetComponent<DamageAttribute>().knockbackValue);
				other.GetComponent<DamageAttribute>().BulletDestroy();
			}

			// A hit while wandering gives a 1-in-4 chance of starting the transformation, and
			// otherwise it flees. The direction set here is overwritten by ChangeAIState(_RUN),
			// which picks the side away from the player rather than away from the bullet.
			if(currentAIState == CIVIL_AI_STATE._NORMAL) {
				if(Random.Range(0, 4) == 0) {
					ChangeAIState(CIVIL_AI_STATE._CHANGING);
				} else {
					if(other.gameObject.transform.position.x > gameObject.transform.position.x) {
						moveDirection = false;
						curWalkDirTime = 0;
					} else {
						moveDirection = true;
						curWalkDirTime = 0;
					}

					ChangeAIState(CIVIL_AI_STATE._RUN);
				}
			}
		}
	}

	public override void OnTriggerExit(Collider other) {
		base.OnTriggerExit(other);
	}

	public override void Update() {
		base.Update();
		if(isDead) return;

		if(shockState == 1) return;

		// While burning, life drops by 1 on each fixed frame, and death needs life at or below 0
		// plus more than 0.5 s of burning. If it is still alive (or holds -9999, which also skips
		// the drain) after 2 s, burning ends and the normal body returns. The AI state and its
		// timer stay frozen throughout.
		if(isBurning) {
			burningTime += Time.deltaTime;
			if (FFM.IsFixedFrame() && life != -9999)
			{
				life--;
				if (life <= 0f && burningTime > 0.5f)
				{
					Die(true);
					if ( currentAIState == CIVIL_AI_STATE._HOLD || currentAIState == CIVIL_AI_STATE._NORMAL 
						|| currentAIState == CIVIL_AI_STATE._RUN )
					{
						stage.GetComponent<Stage5SideBEvent>().ActivePenalty();
					}
				}
			}

			if(life > 0 || life == -9999) {
				if(burningTime > 2) {
					isBurning = false;
					burningTime = 0;
					burning.SetActive(false);
					characterRoot.SetActive(true);
				}
			}
			return;
		}

		// _HOLD ends as soon as the body is no longer falling.
		if(currentAIState == CIVIL_AI_STATE._HOLD && !isFalling) {
			ChangeAIState(CIVIL_AI_STATE._NORMAL);
		}

		currentAIStateTime += Time.deltaTime;

		switch(currentAIState) {
		case CIVIL_AI_STATE._NORMAL: {
			curWalkDirTime += Time.deltaTime;
			// Movement happens only on fixed frames, so speed is moveForce per fixed frame, for
			// example 0.004 units.
			if (FFM.IsFixedFrame())
			{
				Move(moveDirection);
			}

			if(curWalkDirTime >= 5) {
				moveDirection = !moveDirection;
				curWalkDirTime = 0;
			}

			// Range(0, 1000) excludes 1000, so each frame carries a 1-in-1000 chance of starting
			// the transformation unprovoked.
			if((Random.Range(0, 1000) == 0)) {
				ChangeAIState(CIVIL_AI_STATE._CHANGING);
			}
		} break;
		case CIVIL_AI_STATE._RUN: {
			if (FFM.IsFixedFrame())
			{
				Move(moveDirection);
			}

			// Fleeing lasts until it is more than 3 units from the player horizontally.
			if(Mathf.Abs(gameObject.transform.position.x - player.transform.position.x) > 3) {
				ChangeAIState(CIVIL_AI_STATE._NORMAL);
			}
		}break;
		// It does not move while changing; ChangeFace advances the head animation and ends the
		// state itself.
		case CIVIL_AI_STATE._CHANGING: {
			ChangeFace();
		}break;
		case CIVIL_AI_STATE._CHANGED_MOVE: {
			if (FFM.IsFixedFrame())
			{
				if(player.transform.position.x > gameObject.transform.position.x) {
					Move(true);
				} else {
					Move(false);
				}
			}

			// It enters the attack within 0.18 units but leaves only beyond 0.25, and this gap
			// stops it from toggling every frame at the boundary.
			if(Mathf.Abs(player.transform.position.x - gameObject.transform.position.x) < 0.18f) {
				ChangeAIState(CIVIL_AI_STATE._CHANGED_ATTACK);
			}
		}break;
		case CIVIL_AI_STATE._CHANGED_ATTACK: {
			if(Mathf.Abs(player.transform.position.x - gameObject.transform.position.x) > 0.25f) {
				ChangeAIState(CIVIL_AI_STATE._CHANGED_MOVE);
			} else {
				if(characterRoot.GetComponent<Animation>().IsPlaying(swingAnimationClip.name) == false) {
					characterRoot.GetComponent<Animation>().Play(swingAnimationClip.name);
				}

				if (FFM.IsFixedFrame())
				{
					// The player takes damage on every fixed frame in range, and the attacker's x
					// is passed along with it.
					player.GetComponent<PlayerController>().SetDamage(damage, gameObject.transform.position.x);
				}
			}
		}break;
		}
	}

	/// <summary>
	/// Faces the movement direction by setting the sign of localScale.x, then steps by moveForce.
	/// Each call is one step, and every caller here calls it only on fixed frames.
	/// </summary>
	void Move(bool dir) {
		if(characterRoot.GetComponent<Animation>().IsPlaying(walkAnimationClip.name) == false) {
			characterRoot.GetComponent<Animation>().CrossFade(walkAnimationClip.name);
		}

		if(dir) {
			Vector3 tmpVec = gameObject.transform.localScale;
			tmpVec.x = Mathf.Abs(tmpVec.x);
			gameObject.transform.localScale = tmpVec;
			gameObject.transform.position += Vector3.right * moveForce;
		} else {
			Vector3 tmpVec = gameObject.transform.localScale;
			tmpVec.x = -Mathf.Abs(tmpVec.x);
			gameObject.transform.localScale = tmpVec;
			gameObject.transform.position -= Vector3.right * moveForce;
		}
	}

	void ChangeAIState(CIVIL_AI_STATE state) {
		currentAIState = state;
		currentAIStateTime = 0;

		if(state == CIVIL_AI_STATE._NORMAL) {
			// Step sizes per state: wandering 0.003 to 0.005, fleeing 0.010 to 0.015, and chasing
			// after the change 0.008 to 0.013 units. Entering _NORMAL also restarts the direction
			// timer.
			moveForce = Random.Range(0.003f, 0.005f);
			curWalkDirTime = 0f;
		} else if(state == CIVIL_AI_STATE._RUN) {
			moveForce = Random.Range(0.010f, 0.015f);
			// It flees away from the player: with the player at x = 2 and the civilian at x = 1,
			// moveDirection becomes false and it walks left.
			if(player.transform.position.x > gameObject.transform.position.x) {
				moveDirection = false;
			} else {
				moveDirection = true;
			}
		} else if(state == CIVIL_AI_STATE._CHANGING) {
			// Changing grants 100 extra life, so from here on it takes far more damage to kill.
			life += 100;

			characterRoot.GetComponent<Animation>().Play(idleAnimationClip.name);
		} else if(state == CIVIL_AI_STATE._CHANGED_MOVE) {
			moveForce = Random.Range(0.008f, 0.013f);
		}
	}

	/// <summary>
	/// Called every frame during _CHANGING, and each call takes at most one step. Steps alternate
	/// between the angry and normal head sprites at thresholds on currentAIStateTime that close in
	/// from 1 s apart to 0.1 to 0.2 s, so the flicker speeds up. Sprite names are built from
	/// characterRoot's name.
	/// </summary>
	void ChangeFace() {
		GameObject Head = characterRoot.transform.FindChild("Head").gameObject;
		tk2dSprite resKeepSprite = Head.GetComponent<tk2dSprite>(); 
		string resName = characterRoot.name;

		if(changeEventCount == 0) {
			Debug.Log(resName + "_head_anger");
			Head.GetComponent<tk2dSprite>().spriteId = Head.GetComponent<tk2dSprite>().GetSpriteIdByName(resName + "_head_anger");
			changeEventCount++;
		} else if(changeEventCount == 1 && currentAIStateTime > 1) {
			Head.GetComponent<tk2dSprite>().spriteId = Head.GetComponent<tk2dSprite>().GetSpriteIdByName(resName + "_head");
			changeEventCount++;
		} else if(changeEventCount == 2 && currentAIStateTime > 1.8f) {
			Head.GetComponent<tk2dSprite>().spriteId = Head.GetComponent<tk2dSprite>().GetSpriteIdByName(resName + "_head_anger");
			changeEventCount++;
		} else if(changeEventCount == 3 && currentAIStateTime > 2.4f) {
			Head.GetComponent<tk2dSprite>().spriteId = Head.GetComponent<tk2dSprite>().GetSpriteIdByName(resName + "_head");
			changeEventCount++;
		} else if(changeEventCount == 4 && currentAIStateTime > 3) {
			Head.GetComponent<tk2dSprite>().spriteId = Head.GetComponent<tk2dSprite>().GetSpriteIdByName(resName + "_head_anger");
			changeEventCount++;
		} else if(changeEventCount == 5 && currentAIStateTime > 3.4f) {
			Head.GetComponent<tk2dSprite>().spriteId = Head.GetComponent<tk2dSprite>().GetSpriteIdByName(resName + "_head");
			changeEventCount++;
		} else if(changeEventCount == 6 && currentAIStateTime > 3.8f) {
			Head.GetComponent<tk2dSprite>().spriteId = Head.GetComponent<tk2dSprite>().GetSpriteIdByName(resName + "_head_anger");
			changeEventCount++;
		} else if(changeEventCount == 7 && currentAIStateTime > 4.2f) {
			Head.GetComponent<tk2dSprite>().spriteId = Head.GetComponent<tk2dSprite>().GetSpriteIdByName(resName + "_head");
			changeEventCount++;
		} else if(changeEventCount == 8 && currentAIStateTime > 4.5f) {
			Head.GetComponent<tk2dSprite>().spriteId = Head.GetComponent<tk2dSprite>().GetSpriteIdByName(resName + "_head_anger");
			changeEventCount++;
		} else if(changeEventCount == 9 && currentAIStateTime > 4.8f) {
			Head.GetComponent<tk2dSprite>().spriteId = Head.GetComponent<tk2dSprite>().GetSpriteIdByName(resName + "_head");
			changeEventCount++;
		} else if(changeEventCount == 10 && currentAIStateTime > 5) {
			Head.GetComponent<tk2dSprite>().spriteId = Head.GetComponent<tk2dSprite>().GetSpriteIdByName(resName + "_head_anger");
			changeEventCount++;
		} else if(changeEventCount == 11 && currentAIStateTime > 5.2f) {
			Head.GetComponent<tk2dSprite>().spriteId = Head.GetComponent<tk2dSprite>().GetSpriteIdByName(resName + "_head");
			changeEventCount++;
		} else if(changeEventCount == 12 && currentAIStateTime > 5.4f) {
			Head.GetComponent<tk2dSprite>().spriteId = Head.GetComponent<tk2dSprite>().GetSpriteIdByName(resName + "_head_anger");
			changeEventCount++;
		} else if(changeEventCount == 13 && currentAIStateTime > 5.6f) {
			Head.GetComponent<tk2dSprite>().spriteId = Head.GetComponent<tk2dSprite>().GetSpriteIdByName(resName + "_head");
			changeEventCount++;
		} else if(changeEventCount == 14 && currentAIStateTime > 5.8f) {
			Head.GetComponent<tk2dSprite>().spriteId = Head.GetComponent<tk2dSprite>().GetSpriteIdByName(resName + "_head_anger");
			changeEventCount++;
		} else if(changeEventCount == 15 && currentAIStateTime > 6) {
			Head.GetComponent<tk2dSprite>().spriteId = Head.GetComponent<tk2dSprite>().GetSpriteIdByName(resName + "_head");
			changeEventCount++;
		} else if(changeEventCount == 16 && currentAIStateTime > 6.1f) {
			Head.GetComponent<tk2dSprite>().spriteId = Head.GetComponent<tk2dSprite>().GetSpriteIdByName(resName + "_head_anger");
			GameObject Arm_B = characterRoot.transform.FindChild("Arm_B").gameObject;
			GameObject Arm_F = characterRoot.transform.FindChild("Arm_F").gameObject;
			Arm_B.GetComponent<tk2dSprite>().spriteId = resKeepSprite.GetSpriteIdByName(resName + "_arm_b_anger");
			Arm_F.GetComponent<tk2dSprite>().spriteId = resKeepSprite.GetSpriteIdByName(resName + "_arm_f_anger");
			changeEventCount++;
			ChangeAIState(CIVIL_AI_STATE._CHANGED_MOVE);
		}
	}
}
