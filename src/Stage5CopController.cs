/*
 * Drives a cop enemy that hunts civilians rather than the player. Once it lands, it searches
 * CivilRoot's children for the nearest living civilian with no cop assigned, chases it, and holds
 * and damages it on fixed frames while close. It coordinates with the civilian through that
 * controller's SetDetected, SetCaught, SetFree and SetDamage calls, and the civilian's
 * GetTargetCop keeps two cops from claiming the same one. With no target, it walks toward x = 0.
 */
using UnityEngine;

public class Stage5CopController : EnemyBaseController {
	public AnimationClip walkAnimationClip;
	public AnimationClip swingAnimationClip;

	enum COP_AI_STATE {
		_HOLD,
		_WALK,
		_CHASE,
		_ATTACK,
		_ATTACKPLAYER,
	};
	COP_AI_STATE currentAIState;

	GameObject civilRoot;
	GameObject targetCivil;

	public override void Start () {
		base.Start();

		if ( characterRoot.GetComponent<Animation>() == null ) {
			Animation anim = characterRoot.AddComponent<Animation>();
			anim.AddClip(walkAnimationClip, walkAnimationClip.name);
			anim.AddClip(swingAnimationClip, swingAnimationClip.name);
			anim.AddClip(dieAnimationClip, dieAnimationClip.name);
			anim.AddClip(laughAnimationClip, laughAnimationClip.name);
		}
		// The walk clip plays at 1.5 times normal speed.
		characterRoot.GetComponent<Animation>()[walkAnimationClip.name].speed = 1.5f;

		civilRoot = GameObject.Find("CivilRoot");
	}

	public override void OnTriggerEnter(Collider other) {
		base.OnTriggerEnter(other);
	}

	public override void OnTriggerExit(Collider other) {
		base.OnTriggerExit(other);
	}

	public override void Update() {
		base.Update();

		// The first search runs once it lands and always leaves _HOLD, going to either _CHASE or
		// _WALK. It runs before the knockback, shock, burn and death checks.
		if(currentAIState == COP_AI_STATE._HOLD && !isFalling) {
			CheckAround();
		}

		if(isKnockback) return;

		if(shockState == 1) return;

		if(isBurning) return;

		if(isDead) return;

		switch(currentAIState) {
		case COP_AI_STATE._WALK: {
			if (FFM.IsFixedFrame())
			{
				// With a target it heads toward it; without one it searches again on each fixed
				// frame, and if that fails it walks toward x = 0.
				if(targetCivil != null) {
					if(targetCivil.transform.position.x > gameObject.transform.position.x) {
						Move(true);
					} else {
						Move(false);
					}
				} else {
					if(CheckAround()) {
						if(targetCivil.transform.position.x > gameObject.transform.position.x) {
							Move(true);
						} else {
							Move(false);
						}
					} else {
						if(gameObject.transform.position.x < 0f) {
							Move(true);
						} else {
							Move(false);
						}
					}
				}
			}
		} break;
		case COP_AI_STATE._CHASE: {
			if (FFM.IsFixedFrame())
			{
				if(targetCivil != null) {							
					if(targetCivil.transform.position.x > gameObject.transform.position.x) {
						Move(true);
					} else {
						Move(false);
					}
					
					// Within 0.2 units, the civilian is marked as caught by this cop and the
					// attack starts.
					if(Mathf.Abs(targetCivil.transform.position.x - gameObject.transform.position.x) <= 0.2f) {
						// caught
						targetCivil.GetComponent<Stage5CivilAController>().SetCaught(gameObject);
						
						ChangeAIState(COP_AI_STATE._ATTACK);
					}
				} else {
					ChangeAIState(COP_AI_STATE._WALK);
				}
			}
		} break;
		case COP_AI_STATE._ATTACK: {
			if (FFM.IsFixedFrame())
			{
				if(targetCivil == null) {
					ChangeAIState(COP_AI_STATE._WALK);
				} else {
					// A dead target is dropped so the next search can pick a new one.
					if(targetCivil.GetComponent<Stage5CivilAController>().IsDead()) {
						targetCivil = null;
						ChangeAIState(COP_AI_STATE._WALK);
					} else {
						if(characterRoot.GetComponent<Animation>().IsPlaying(swingAnimationClip.name) == false) {
							characterRoot.GetComponent<Animation>().CrossFade(swingAnimationClip.name);
						}
						
						// The civilian takes 1 damage on each fixed frame while in reach.
						targetCivil.GetComponent<Stage5CivilAController>().SetDamage(1);
						
						// If the civilian gets more than 0.2 units away, it is released and chased
						// again; the same 0.2 threshold is used in both directions.
						if(Mathf.Abs(targetCivil.transform.position.x - gameObject.transform.position.x) > 0.2f) {
							targetCivil.GetComponent<Stage5CivilAController>().SetFree(gameObject);
							
							ChangeAIState(COP_AI_STATE._CHASE);
						}
					}
				}
			}
		} break;
		case COP_AI_STATE._ATTACKPLAYER: {
		} break;
		}
	}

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

	/// <summary>
	/// Returns true when a target is held or found. Only living civilians are scanned, and it keeps
	/// the closest one by horizontal distance among those with no cop; on a tie the strict
	/// comparison keeps the earlier child. Finding one switches to _CHASE and marks it detected,
	/// while finding none switches to _WALK.
	/// </summary>
	public bool CheckAround() {
		if(targetCivil != null) {
			return true;
		}		

		float dist = float.PositiveInfinity;
		foreach(Transform civil in civilRoot.transform) {
			if(civil.gameObject.GetComponent<Stage5CivilAController>().IsDead()) {
				continue;
			} else {
				var wDist = civil.position.x - gameObject.transform.position.x;
				if(dist > Mathf.Abs(wDist)) {
					if(civil.gameObject.GetComponent<Stage5CivilAController>().GetTargetCop() == null) {
						targetCivil = civil.gameObject;
						dist = Mathf.Abs(wDist);
					}
				}
			}
		}

		if(targetCivil == null) {
			ChangeAIState(COP_AI_STATE._WALK);
			return false;
		}
		
		ChangeAIState(COP_AI_STATE._CHASE);
		targetCivil.GetComponent<Stage5CivilAController>().SetDetected(gameObject);
		return true;
	}

	void ChangeAIState(COP_AI_STATE state) {
		currentAIState = state;

		if(currentAIState == COP_AI_STATE._WALK) {
			// Walking moves 0.01 and chasing 0.018 units per step; other states keep the last
			// value.
			moveForce = 0.01f;
		} else if(currentAIState == COP_AI_STATE._CHASE) {
			moveForce = 0.018f;
		}
	}
}
