/*
 * An enemy that walks right after landing until its x reaches 21.4, then switches to a crawl and
 * calls eventScript.DisArming on every fixed frame while inching toward 21.74. If it is pushed
 * back below 21.4, it walks again. Knockback clamps its x to at most 21.7. SetEventScript must be
 * called before it reaches 21.4, and SetBig has effect only if called before Start runs.
 */
using UnityEngine;

public class Stage3EODController : EnemyBaseController 
{
#region AIController
	enum EOD_AI_STATE
	{
		_HOLD,

		_RUSH, 
		
		_DISARMING,
	};

#endregion
	#region Constant
	public float constMoveForceMin;
	public float constMoveForceMax;
	
	public AnimationClip walkAnimationClip;
	public AnimationClip crawAnimationClip;
	#endregion
	
	/// <summary>
	/// Assigned through SetEventScript and called on every fixed frame in _DISARMING.
	/// </summary>
	Stage3SideBEvent eventScript;
	
	bool isBig = false;
	EOD_AI_STATE currentAIState;
	
	public override void Start ()
	{
		base.Start ();
		moveForce = Random.Range(constMoveForceMin, constMoveForceMax);
		
		if(characterRoot.GetComponent<Animation>() == null)
		{
			var anim = characterRoot.AddComponent<Animation>();
			anim.AddClip(walkAnimationClip,walkAnimationClip.name);
			anim.AddClip(crawAnimationClip,crawAnimationClip.name);
			anim.AddClip(dieAnimationClip,dieAnimationClip.name);
			anim.AddClip(laughAnimationClip,laughAnimationClip.name);
		}
		
		// Life grows by half the difficulty and is truncated to an int. Life 10 at difficulty 1
		// becomes 15; at difficulty 0.1 the bonus of 0.5 truncates to 0.
		life += (int)((float)life * GameObject.Find("Stage").GetComponent<StageManager>().GetDifficulty() * 0.5f);
		
		// The big variant gets a 1.5 root scale, one fifth of the speed, and ten times the life
		// after difficulty scaling.
		if(isBig)
		{
			characterRoot.transform.localScale = new Vector3(1.5f,1.5f,1.5f);
			
			moveForce *= 0.2f;
			life *= 10;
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

	
	// Update is called once per frame
	public override void Update () 
	{
		base.Update(); // MUST CALL
		
		if(currentAIState == EOD_AI_STATE._HOLD)
		{
			// hold
			if(!isFalling)
			{
				currentAIState = EOD_AI_STATE._RUSH;
			}
		}
		
		// Clamping here keeps knockback from carrying the enemy beyond x 21.7.
		if(isKnockback)
		{
			Vector3 pos = gameObject.transform.position;
			if(pos.x > 21.7f)
			{
				pos.x = 21.7f;
			}
			gameObject.transform.position = pos;

			return;
		}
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
		
		switch(currentAIState)
		{
		case EOD_AI_STATE._RUSH: // push
			{
				if(FFM.IsFixedFrame())
				{
					Move(true);
					// This shares the 21.4 threshold with the escape check below, so the enemy
					// switches between walking and disarming around that x.
					if(gameObject.transform.position.x >= 21.4f)
					{
						currentAIState = EOD_AI_STATE._DISARMING;
					}


					
				}
			}
			
			break;
		case EOD_AI_STATE._DISARMING: // move
			{

				if(FFM.IsFixedFrame())
				{
					if(characterRoot.animation.IsPlaying(crawAnimationClip.name) == false)
					{
						characterRoot.animation.CrossFade(crawAnimationClip.name);
					}
					// have pole 
					eventScript.DisArming();
					
					Vector3 pos = gameObject.transform.position;
					// Creeps 0.0003 per fixed frame and stops at 21.74.
					if(pos.x < 21.74f)
					{
						pos.x += 0.0003f;
					}
					gameObject.transform.position = pos;
					
					// check for escape player
					if(gameObject.transform.position.x < 21.4f)
					{
						currentAIState = EOD_AI_STATE._RUSH;
					}
					
				}
				
			}
			break;
		}
	}
	
	void Move(bool dir)
	{
		if(characterRoot.animation.IsPlaying(walkAnimationClip.name) == false)
		{
			characterRoot.animation.CrossFade(walkAnimationClip.name);	
		}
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
	
	public void SetEventScript(Stage3SideBEvent script)
	{
		eventScript = script;
	}
	
	public void SetBig()
	{
		isBig = true;
	}
}
