/*
 * A civilian that falls to the ground, then walks and flees in reaction to cops and to other
 * crouching civilians. Start adds a trigger collider and a kinematic Rigidbody if they are
 * missing, finds the child tagged character_root, registers the clips, picks a random direction
 * and finds the Player. Each Update either snaps the civilian onto the ground or, on fixed frames,
 * applies gravity and knockback until it lands. Then it runs the AI. Hold becomes walk after
 * landing. Walk flees from a nearby crouching civilian. Run goes back to walking 3 seconds after
 * it started once no cop is set. Crouch plays its clip until the cop is gone or moves away. Other
 * objects drive it through SetDetected, SetCaught, SetFree, SetDamage, Crouch and Laugh.
 */
using UnityEngine;

public class Stage5CivilAController : MonoBehaviour
{
	enum CIVIL_AI_STATE
	{
		_HOLD,
		_WALK,
		_RUN,
		_CROUCH,
		_FORCE_CROUCH
	};
	
	//	INTERNAL RESOURCE
	private FixedFrameManager FFM;
	private GameObject characterRoot;
	/// <summary>
	/// Downward step per fixed frame; a negative value, as set by Knockback, means rising.
	/// </summary>
	private float fallDownVelocity = 0;
	private bool isKnockback = false;
	/// <summary>
	/// Starts true, so a new civilian falls to the ground first and its AI stays in hold until it
	/// lands.
	/// </summary>
	private bool isFalling = true;
	public float moveForce;
	private GameObject player = null;
	public GameObject FXPoint;
	public int life;
	private bool isDead = false;
	/// <summary>
	/// All three constants are distances applied once per fixed frame.
	/// </summary>
	private float constKnockbackForce = 0.05f;
	private float constGravityAcc = 0.005f;
	private float constKnockbackUpForce = 0.025f;
	public AnimationClip walkAnimationClip;
	public AnimationClip runAnimationClip;
	public AnimationClip crouchAnimationClip;
	public AnimationClip dieAnimationClip;
	public AnimationClip laughAnimationClip;
	
	//	AI STATE
	private CIVIL_AI_STATE currentAIState = CIVIL_AI_STATE._HOLD;
	/// <summary>
	/// Seconds since the last ChangeAIState; RUN reads it to decide when to calm down.
	/// </summary>
	private float currentAITime = 0;
	private bool moveDirection = false;
	/// <summary>
	/// The cop this civilian reacts to; set by SetDetected and SetCaught, and read by CROUCH, RUN
	/// and SetFree.
	/// </summary>
	private GameObject targetCop = null;

	public virtual void Start()
	{
		FFM = GameObject.Find ("FixedFrameObject").GetComponent<FixedFrameManager>();
		
		//	HANDLING COMPONENTS
		if(this.gameObject.GetComponent<BoxCollider>() == null)
		{
			var collider = this.gameObject.AddComponent<BoxCollider>();
			collider.isTrigger = true;
			// Centring at half the height puts the box's bottom at the pivot: height 0.437 gives
			// centre 0.219.
			collider.size = new Vector3(0.205044f, 0.4374509f, 1);
			collider.center = new Vector3(0,collider.size.y * 0.5f,0);
		}
		if(this.gameObject.GetComponent<Rigidbody>() == null)
		{
			var rigidbody = this.gameObject.AddComponent<Rigidbody>();
			rigidbody.useGravity = false;
			// Kinematic with no gravity, so only this script moves the object, while the Rigidbody
			// still lets trigger events reach it.
			rigidbody.isKinematic = true;
		}
		foreach (Transform child in this.gameObject.transform) 
		{
			// If several children carry the tag the last one wins; if none does, characterRoot
			// stays null and the next access throws.
			if(child.tag == "character_root")
			{
				characterRoot = child.gameObject;
			}
		}
		if (characterRoot.GetComponent<Animation>() == null)
		{
			var anim = characterRoot.AddComponent<Animation>();
			anim.AddClip(this.walkAnimationClip, this.walkAnimationClip.name);
			anim.AddClip(this.runAnimationClip, this.runAnimationClip.name);
			anim.AddClip(this.crouchAnimationClip, this.crouchAnimationClip.name);
			anim.AddClip(this.dieAnimationClip, this.dieAnimationClip.name);
			anim.AddClip(this.laughAnimationClip, this.laughAnimationClip.name);
		}
		
		// The integer Range excludes its upper bound, so this yields 0 or 1 and a start to the
		// right half the time.
		if(Random.Range(0,2) == 0)
		{
			moveDirection = true;
		}
		
		player = GameObject.Find ("Player");
	}
	
	public virtual void OnTriggerEnter(Collider other)
	{
		if(other.gameObject.layer == LayerMask.NameToLayer("field_object"))
		{
			// The walls are told apart by name and always turn the civilian back toward the
			// inside.
			if(other.gameObject.name == "LimitWall_Left")
			{
				moveDirection = true;
			}
			else if(other.gameObject.name == "LimitWall_Right")
			{
				moveDirection = false;
			}
		}
	}
	
	public virtual void Update()
	{
		if(isDead)
		{
			return;
		}
		
		if(isFalling == false)
		{
			var point = this.gameObject.transform.position;
			// The ray starts at height 5 and reaches 10 units down, so only ground between 5 and
			// -5 is found.
			point.y = 5;
			RaycastHit hitted;
			if(Physics.Raycast(new Ray(point, -Vector3.up), out hitted,10, 1 << LayerMask.NameToLayer ("field")))
			{
				this.gameObject.transform.position = hitted.point;
			}
		}
		else if(FFM.IsFixedFrame())
		{
			var point = this.gameObject.transform.position;
			// The fall speed grows after the step: from 0 the drops are 0, then 0.005, then 0.010
			// and so on.
			point.y -= fallDownVelocity;
			
			//	KNOCKBACK HANLDING
			if(isKnockback)
			{
				// Knockback pushes away from the player by 0.05 per fixed frame.
				if(player.transform.position.x > point.x)
				{
					point.x -= constKnockbackForce;
				}
				else
				{
					point.x += constKnockbackForce;
				}
			}
			
			this.gameObject.transform.position = point;
			fallDownVelocity += constGravityAcc;
			
			if(fallDownVelocity > 0)
			{
				isFalling = true;
			}
			
			RaycastHit hitted;
			if(Physics.Raycast(new Ray(point, -Vector3.up), out hitted,10, 1 << LayerMask.NameToLayer ("field")))
			{
				// Landing happens when the ground is nearer than the current fall step, for
				// example 0.015 below at speed 0.02. Finding no ground at all counts as landing
				// too.
				if(hitted.distance < fallDownVelocity)
				{
					fallDownVelocity = 0;
					isFalling = false;
					isKnockback = false;
				}
			}
			else
			{
				fallDownVelocity = 0;
				isFalling = false;
				isKnockback = false;
			}
		}
		
		//	WAKL AI START
		if(currentAIState == CIVIL_AI_STATE._HOLD)
		{
			// The AI starts only after the first landing.
			if(!isFalling)
			{
				ChangeAIState(CIVIL_AI_STATE._WALK);
			}
		}
		
		currentAITime += Time.deltaTime;
		
		//	WALK AI HANLDING
		switch(currentAIState)
		{
			case CIVIL_AI_STATE._WALK:
				if(FFM.IsFixedFrame())
				{
					Move(moveDirection);
				}
				// Runs every frame while walking, so a crouching neighbour is noticed at once.
				CheckAround();
				break;
			case CIVIL_AI_STATE._RUN:
				if(FFM.IsFixedFrame())
				{
					Move(moveDirection);
					// Checked only on fixed frames; while a cop is set the civilian keeps running.
					if(targetCop == null && currentAITime > 3)
					{
						ChangeAIState(CIVIL_AI_STATE._WALK);
					}
				}
				
				break;
			case CIVIL_AI_STATE._CROUCH:
				if(!characterRoot.animation.IsPlaying (crouchAnimationClip.name))
				{
					characterRoot.animation.CrossFade(crouchAnimationClip.name);
				}
				
				// A cop that was destroyed also compares equal to null here, which sends the
				// civilian back to walking.
				if(targetCop == null)
				{
					ChangeAIState(CIVIL_AI_STATE._WALK);
				}
				else
				{
					// With the cop at x 1.0 and the civilian at 0.7 the gap is 0.3, more than 0.2;
					// the cop is to the right, so the civilian runs left.
					if(Mathf.Abs (targetCop.transform.position.x - this.gameObject.transform.position.x) > 0.2f)
					{
						if(targetCop.transform.position.x - this.gameObject.transform.position.x > 0)
						{
							moveDirection = false;
						}
						else
						{
							moveDirection = true;
						}
						ChangeAIState(CIVIL_AI_STATE._RUN);
					}
				}
				break;
			// Nothing in Update leaves this state; only a later SetDetected, SetCaught or SetFree
			// call does.
			case CIVIL_AI_STATE._FORCE_CROUCH:
				if(!characterRoot.animation.IsPlaying (crouchAnimationClip.name))
				{
					characterRoot.animation.CrossFade(crouchAnimationClip.name);
				}
				
				break;
		}
	}
	
	private void Knockback(float amount)
	{
		// With amount 2 the speed starts at -0.05, so the civilian rises and slows by 0.005 each
		// fixed frame. After 10 fixed frames it falls, and the landing check cannot pass while
		// rising.
		fallDownVelocity = -(constKnockbackUpForce * amount);
		isFalling = true;
		isKnockback = true;
	}
	
	public bool IsDead()
	{
		return isDead;
	}
	
	private void Die()
	{
		isDead = true;
		// Disabling the collider ends further triggers; Update already returns once isDead is set.
		this.gameObject.GetComponent<BoxCollider>().enabled = false;
		characterRoot.animation.Play (dieAnimationClip.name);
		// A move of 0 in x serves as a 2.5 second timer whose oncomplete names DieAnimaionEnd,
		// which destroys the object.
		iTween.MoveAdd(this.gameObject, iTween.Hash("x", 0,
			"time", 2.5f, "oncomplete", "DieAnimaionEnd"));
	}
	
	public void DieAnimaionEnd()
	{
		Destroy (this.gameObject);
	}
	
	//	MOVE CONTROL
	private void Move(bool dir)
	{
		// The clip follows the state: walk or run, and no change in any other state.
		if(currentAIState == CIVIL_AI_STATE._WALK)
		{
			if(!characterRoot.animation.IsPlaying(this.walkAnimationClip.name))
			{
				characterRoot.animation.CrossFade(this.walkAnimationClip.name);
			}
		}
		else if(currentAIState == CIVIL_AI_STATE._RUN)
		{
			if(!characterRoot.animation.IsPlaying(this.runAnimationClip.name))
			{
				characterRoot.animation.CrossFade(this.runAnimationClip.name);
			}
		}
		
		
		if(dir)
		{
			var charScale = this.gameObject.transform.localScale;
			charScale.x = Mathf.Abs (charScale.x);
			this.gameObject.transform.localScale = charScale;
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
	
	private void CheckAround()
	{
		// Looks at every sibling, including itself, and each must have this component. The caller
		// is always walking, so it never matches itself as crouching.
		foreach (Transform child in this.gameObject.transform.parent) 
		{
			float distance = child.position.x - this.gameObject.transform.position.x;
			if(Mathf.Abs (distance) < 1.5f)
			{
				if(child.gameObject.GetComponent<Stage5CivilAController>().GetCurrentState() == (int)CIVIL_AI_STATE._CROUCH)
				{
					// With a crouching neighbour at x 2.0 and this civilian at 1.0 the distance is
					// 1.0, under 1.5 and positive, so it runs left. With several matches the last
					// one sets the direction.
					if(distance > 0)
					{
						moveDirection = false;
					}
					else
					{
						moveDirection = true;
					}
					ChangeAIState(CIVIL_AI_STATE._RUN);
				}
			}
		}
	}
	
	//	CHANGE AI STATE
	private void ChangeAIState(CIVIL_AI_STATE state)
	{
		currentAIState = state;
		currentAITime = 0;
		if(currentAIState == CIVIL_AI_STATE._WALK)
		{
			// The speed is re-rolled on every entry into walk or run; other states keep the
			// previous moveForce.
			moveForce = Random.Range (0.001f, 0.002f);
		}
		else if(currentAIState == CIVIL_AI_STATE._RUN)
		{
			moveForce = Random.Range (0.006f, 0.009f);
		}
	}
	
	//	RETURNING CURRENT_AI_STATE
	public int GetCurrentState()
	{
		return (int)currentAIState;
	}
	
	//	PUBLIC METHOD
	public void SetDetected(GameObject cop)
	{
		// Ignored while crouching; a repeated detection restarts the run timer and re-rolls the
		// speed.
		if(currentAIState != CIVIL_AI_STATE._CROUCH)
		{
			targetCop = cop;
			if(targetCop.transform.position.x - this.gameObject.transform.position.x > 0)
			{
				moveDirection = false;
			}
			else
			{
				moveDirection = true;
			}
			ChangeAIState(CIVIL_AI_STATE._RUN);
		}
	}
	
	public void SetCaught(GameObject cop)
	{
		targetCop = cop;
		ChangeAIState(CIVIL_AI_STATE._CROUCH);
	}
	
	public void SetFree(GameObject cop)
	{
		// Uses the stored targetCop, not the argument, so a cop must have been set earlier.
		if(targetCop.transform.position.x - this.gameObject.transform.position.x > 0)
		{
			moveDirection = false;
		}
		else
		{
			moveDirection = true;
		}
		ChangeAIState(CIVIL_AI_STATE._RUN);
	}
	
	public void SetDamage(int damage)
	{
		life -= damage;
		// Any hit that brings life to 0 or below calls Die.
		if(life <= 0)
		{
			Die ();
		}
	}
	
	public GameObject GetTargetCop()
	{
		return targetCop;
	}
	
	public void Crouch()
	{
		ChangeAIState(CIVIL_AI_STATE._FORCE_CROUCH);
	}
	
	public void Laugh()
	{
		if(isDead)
			return;
		// Disabling the component stops Update, so the civilian freezes in the laugh clip.
		this.enabled = false;
		this.gameObject.collider.enabled = false;
		characterRoot.animation.Play (laughAnimationClip.name);
	}
}
