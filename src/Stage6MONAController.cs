/*
 * Drives a monster enemy that waits behind a locked door, then chases and claws the player. After
 * it lands, Update moves it through the wait, chase and attack states on fixed frames, with its
 * collider off while waiting. Run makes it play a surprise clip and then keep moving left, and
 * IsInstance makes it skip the wait and chase at once.
 */
using UnityEngine;

public class Stage6MONAController : EnemyBaseController {
	public AnimationClip walkAnimationClip;
	public AnimationClip clawAnimationClip;
	public GameObject damageArea;
	public GameObject lockDoor;

	enum MONA_AI_STATE {
		_HOLD,
		_WAIT,
		_CHASE,
		_ATTACK,
		_RUN,
	};
	MONA_AI_STATE currentAIState;

	float curAIStateTime;
	bool isInstance = false;

	int damage = 1;

	public override void Start () {
		base.Start();

		if ( characterRoot.GetComponent<Animation>() == null ) {
			Animation anim = characterRoot.AddComponent<Animation>();
			anim.AddClip(walkAnimationClip, walkAnimationClip.name);
			anim.AddClip(clawAnimationClip, clawAnimationClip.name);
			anim.AddClip(dieAnimationClip, dieAnimationClip.name);
			anim.AddClip(laughAnimationClip, laughAnimationClip.name);
		}

		moveForce = Random.Range(0.023f, 0.027f);

		int tmpStageDifficulty = GameObject.Find("Stage").GetComponent<StageManager>().GetDifficulty();

		// Difficulty scaling example: with life 10 and difficulty 3, life grows by (int)15 to 25,
		// speed rises by 0.0003, and damage becomes 1 + (int)1.5 = 2.
		life += (int)(life * tmpStageDifficulty * 0.5f);
		moveForce += (0.0001f * tmpStageDifficulty);
		damage += damage * (int)(tmpStageDifficulty * 0.5f);
	}
	
	public override void OnTriggerEnter(Collider other) {
		base.OnTriggerEnter(other);
	}

	public override void OnTriggerExit(Collider other) {
		base.OnTriggerExit(other);
	}

	public override void Update() {
		base.Update();
		
		// IsInstance must be called before it lands for the flag to choose _CHASE over _WAIT.
		if(!isInstance) {
			if(currentAIState == MONA_AI_STATE._HOLD && !isFalling) {
				ChangeAIState(MONA_AI_STATE._WAIT);
			}
		} else {
			if(currentAIState == MONA_AI_STATE._HOLD && !isFalling) {
				ChangeAIState(MONA_AI_STATE._CHASE);
			}
	    }
		
		if(isKnockback) return;
		
		if(shockState == 1) return;
		
		if(isBurning) return;

		if(isDead) return;

		curAIStateTime += Time.deltaTime;

		float distanceX = player.transform.position.x - gameObject.transform.position.x;

		switch(currentAIState) {
		case MONA_AI_STATE._WAIT: {
			// It leaves waiting only when the door's lock controller has been disabled and the
			// player is within 2 units horizontally.
			if(lockDoor.GetComponent<Stage06LockDoorController>().enabled == false && Mathf.Abs(distanceX) < 2) {
				ChangeAIState(MONA_AI_STATE._CHASE);
			}
		} break;
		case MONA_AI_STATE._CHASE: {
			if (FFM.IsFixedFrame())
			{
				if(distanceX > 0) {
					Move(true);
				} else {
					Move(false);
				}
				// The reach check runs only on fixed frames; within 0.2 units it starts clawing.
				if(Mathf.Abs(distanceX) < 0.2f) {
					// attack
					ChangeAIState(MONA_AI_STATE._ATTACK);
				}
			}
		} break;
		case MONA_AI_STATE._ATTACK: {
			// Entry to and exit from the attack share the same 0.2 threshold.
			if(Mathf.Abs(distanceX) > 0.2f) {
				ChangeAIState(MONA_AI_STATE._CHASE);
			} else {
				if(characterRoot.GetComponent<Animation>().IsPlaying(clawAnimationClip.name) == false) {
					characterRoot.GetComponent<Animation>().Play(clawAnimationClip.name);
				}
				if (FFM.IsFixedFrame()) {
					// The player takes damage on every fixed frame while in reach.
					player.GetComponent<PlayerController>().SetDamage(damage, gameObject.transform.position.x);
				}
			}
		} break;
		case MONA_AI_STATE._RUN: {
			// Once the surprise clip stops, it moves left on every frame, not only on fixed
			// frames.
			if(characterRoot.GetComponent<Animation>().IsPlaying("surprise") == false) {
				Move(false);
			}
		} break;
		}
	}

	void ChangeAIState(MONA_AI_STATE state) {
		currentAIState = state;
		curAIStateTime = 0;

		if(currentAIState == MONA_AI_STATE._WAIT) {
			// The collider is off while waiting, so it receives no trigger collisions; entering
			// the chase turns it back on.
			gameObject.GetComponent<BoxCollider>().enabled = false;
		} else if(currentAIState == MONA_AI_STATE._CHASE) {
			gameObject.GetComponent<BoxCollider>().enabled = true;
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
			gameObject.transform.position += Vector3.right*moveForce;
		} else {
			Vector3 tmpVec = gameObject.transform.localScale;
			tmpVec.x = -Mathf.Abs(tmpVec.x);
			gameObject.transform.localScale = tmpVec;
			gameObject.transform.position -= Vector3.right*moveForce;
		}
	}

	public void Run() {
		ChangeAIState(MONA_AI_STATE._RUN);

		// Loads the surprise clip from Resources and adds it to the Animation. The _RUN case
		// checks for the name "surprise" to decide when to start moving.
		AnimationClip tmpClip = (AnimationClip)Resources.Load ("Animations/surprise", typeof(AnimationClip));
		characterRoot.GetComponent<Animation>().AddClip(tmpClip, tmpClip.name);
		characterRoot.GetComponent<Animation>().Play(tmpClip.name);
	}

	public void IsInstance() {
		isInstance = true;
	}
}
