/*
 * Runs a civilian that walks right beside the player, crouches, panics or runs left, stepping its
 * AI only on fixed frames reported by FixedFrameManager. Gravity and floor raycasts against the
 * "field" layer keep it on the ground. Enemy attacks subtract DamageAttribute damage from curLife,
 * refresh the life bar and, at zero, switch it to _DIE. Staying within 0.3 of the player for two
 * seconds while halted, panicking or running returns it to _FOLLOW, and a growing gauge shows the
 * progress. Other code reads IsDead and calls Run or ThrowPackage.
 */
using UnityEngine;

public class Stage2CivilAController : MonoBehaviour {

	private FixedFrameManager		FFM;
	private GameObject				HUDRoot;

	private GameObject				characterRoot;					    // キャラクター全体

	private bool					isFalling = true;					    // 落下状態か
	private float					fallDownVelocity = 0.0f;				// 落下速度
		
	// 定数
	private float					constGravityAcc = 0.005f;			    // 重力加速度

	/// <summary>
	/// Distance moved per fixed frame by Move. ChangeBehavoirState overwrites it (0.003 follow,
	/// 0.012 panic, 0.01 run), so the inspector value applies only until the first state change.
	/// </summary>
	public	float					moveForce		= 0.0f;					// 歩き速度
	
	private	int						maxLife			= 500;
	private	int						curLife			= 500;
	public	AnimationClip			walkAnimationClip;
	public	AnimationClip			crouchAnimationClip;
	private GameObject				player;
	public	GameObject				spriteArm_B;
	public	GameObject				spriteArm_F;
	public	GameObject				spriteBody;
	public	GameObject				FXPoint_L;
	public	GameObject				FXPoint_R;
	public	GameObject				package;
	public	GameObject				HUDCivilLife;
	public	GameObject				HUDMentalRecovery;

	// AI状態
	private enum CIVIL_BEHAVIOR
	{
		_FOLLOW,
		_HALT,
		_PANIC,
		_RUN,
		_DIE,
		_CLEAR,
	};
	/// <summary>
	/// Defaults to _FOLLOW, the first enum value, without going through ChangeBehavoirState.
	/// </summary>
	private CIVIL_BEHAVIOR			behaviorState;
	/// <summary>
	/// Real seconds in the current state. It is accumulated from Time.deltaTime every frame and
	/// zeroed by ChangeBehavoirState.
	/// </summary>
	private float					currentStateTime;
	/// <summary>
	/// Fixed-step seconds spent within 0.3 of the player. Two seconds of it return the civilian to
	/// _FOLLOW.
	/// </summary>
	private float					mentalRecoveryTime;

	// Use this for initialization
	void Start () {
		// FixedFrameManager取得。
		FFM = GameObject.Find("FixedFrameObject").GetComponent<FixedFrameManager>();
		HUDRoot = GameObject.Find("HUD");
		
		// ボックスコライダがなければ追加。
		if(this.gameObject.GetComponent<BoxCollider>() == null)
		{
			BoxCollider collider = this.gameObject.AddComponent<BoxCollider>();
			
			// 攻撃判定のサイズとオフセットをキャラクターに合わせて設定。
			collider.isTrigger = true;
			collider.size = new Vector3(1.6f*0.1281525f, 0.4374509f, 1f);
			// Centring at half the height puts the box's bottom at the object's origin, which the
			// floor snap places on the ground.
			collider.center = new Vector3(0.0f, collider.size.y*0.5f, 0.0f);
		}
		
		// 物理演算のけ不要のため、重力はFALSEとKINEMATICスフラグは常にTRUEで。
		if(this.gameObject.GetComponent<Rigidbody>() == null)
		{
			Rigidbody rigidbody = this.gameObject.AddComponent<Rigidbody>();
			
			rigidbody.useGravity = false;
			rigidbody.isKinematic = true;
		}

		// キャラクターのルートを探す。
		foreach(Transform child in transform)
		{
			// If several children carry the tag, the last one wins. With none, characterRoot stays
			// null and the Animation step below throws.
			if(child.tag == "character_root")
			{
				characterRoot = child.gameObject;
			}
		}
		
		// アニメーション要コンポーネント追加
		if(characterRoot.GetComponent<Animation> () == null)
		{
			Animation animation = characterRoot.AddComponent<Animation>();
			animation.AddClip(walkAnimationClip, walkAnimationClip.name);
			animation.AddClip(crouchAnimationClip, crouchAnimationClip.name);
		}
		
		// アニメーションイベントリスナーコンポーネント追加
		if(characterRoot.GetComponent<AnimationEventListener>() == null)
		{
			characterRoot.AddComponent<AnimationEventListener>();
		}
		
		player = GameObject.Find ("Player");

		HUDCivilLife.SetActive (true);
	}

	/// <summary>
	/// Runs on every enable, so the package stays hidden until ThrowPackage activates it.
	/// </summary>
	void OnEnable()
	{
		package.SetActive (false);
	}

	// トリガー判定
	void OnTriggerEnter(Collider other)
	{
		// 敵の攻撃判定に当たったらダメージ処理。
		if(other.gameObject.layer == LayerMask.NameToLayer("enemy_attack"))
		{
			// The blood point depends on which side the attack lies on. The two FX points are
			// swapped when localScale.x is negative, that is, when the civilian is mirrored.
			if(this.gameObject.transform.position.x >= other.gameObject.transform.position.x)
			{
				if(this.gameObject.transform.localScale.x > 0.0f)
					GameObject.Find("FXManager").GetComponent<FXManager>().SpawnParticle(FX_NAME._BLOOD, FXPoint_L.transform.position);
				else
					GameObject.Find("FXManager").GetComponent<FXManager>().SpawnParticle(FX_NAME._BLOOD, FXPoint_R.transform.position);
			}
			else
			{
				if(this.gameObject.transform.localScale.x > 0.0f)
					GameObject.Find("FXManager").GetComponent<FXManager>().SpawnParticle(FX_NAME._BLOOD, FXPoint_R.transform.position);
				else
					GameObject.Find("FXManager").GetComponent<FXManager>().SpawnParticle(FX_NAME._BLOOD, FXPoint_L.transform.position);
			}
			
			// Damage is not clamped. For example, a 200-point hit at 150 life leaves -50, which
			// still counts as dead.
			curLife -= other.gameObject.GetComponent<DamageAttribute>().GetDamage();

			// LifeBar更新
			UpdateLifeHUD();

			// Dead vs Alive
			if(curLife <= 0)
			{
				// Turning off the trigger keeps later attacks from reaching this method after
				// death.
				this.gameObject.GetComponent<BoxCollider>().enabled = false;
				behaviorState = CIVIL_BEHAVIOR._DIE;
				spriteArm_B.GetComponent<tk2dSprite>().spriteId = spriteArm_B.GetComponent<tk2dSprite>().GetSpriteIdByName("raincoat_arm_b_crying");
				spriteArm_F.GetComponent<tk2dSprite>().spriteId = spriteArm_F.GetComponent<tk2dSprite>().GetSpriteIdByName("raincoat_arm_f_crying");
				spriteBody.GetComponent<tk2dSprite>().spriteId = spriteBody.GetComponent<tk2dSprite>().GetSpriteIdByName("raincoat_body_crying");
			}

			other.GetComponent<DamageAttribute>().BulletDestroy();
		}
	}

	// 更新処理(Unity毎フレーム)
	void Update() {

		// 落下中は重力処理
		if(isFalling == false)
		{
			// 雷の干渉を避けがちょっと上の位置から判定をとる
			Vector3 position = this.gameObject.transform.position;
			// The ray starts at a fixed y of 5 and reaches 10 units down, so it finds floors
			// between y = 5 and y = -5. Because the ray points straight down, only y changes at
			// the snap.
			position.y = 5.0f;
			
			// 地面にrayを当ててまじめに床判定
			RaycastHit	hit;
			if(Physics.Raycast(new Ray(position, -Vector3.up), out hit, 10.0f, 1<<LayerMask.NameToLayer("field")))
			{
				// Runs every frame, not only on fixed frames, so the civilian stays glued to the
				// floor while Move shifts it.
				this.gameObject.transform.position = hit.point;
			}
		}
		else
		{
			// 固定フレームのタイミングのみ重力処理
			if(FFM.IsFixedFrame())
			{
				Vector3		position = this.gameObject.transform.position;

				// Y座標単体での更新。
				position.y -= fallDownVelocity;
				this.gameObject.transform.position = position;
				
				// 速度を更新
				fallDownVelocity += constGravityAcc;
				
				// 上に飛ぶ間は一旦空中判定
				if(fallDownVelocity > 0.0f)
				{
					isFalling = true;
				}
				
				// 地面にrayを当ててまじめに床判定
				RaycastHit hit;
				if(Physics.Raycast(new Ray(position, -Vector3.up), out hit, 10.0f, 1<<LayerMask.NameToLayer("field")))
				{
					// Lands once the floor is closer than the next step. For example, with
					// velocity 0.015 and the floor 0.01 below, the fall ends, and the next frame's
					// snap closes the gap.
					if(hit.distance < fallDownVelocity)
					{
						// 地面ついたから重力リセット
						fallDownVelocity = 0.0f;
						isFalling = false;
					}
				}
				// 下に床がないからとりあえずリセット
				else
				{
					// With no floor within 10 units, the fall simply stops where it is.
					fallDownVelocity = 0.0f;
					isFalling = false;
				}
			}
		}

		currentStateTime += Time.deltaTime;

		// Because AI steps only run on fixed frames, move speeds and the recovery timer are per
		// fixed frame.
		if (FFM.IsFixedFrame ()) {
			switch(behaviorState)
			{
			case CIVIL_BEHAVIOR._FOLLOW:
				Update_Follow();
				break;
			case CIVIL_BEHAVIOR._HALT:
				Update_Halt();
				break;
			case CIVIL_BEHAVIOR._PANIC:
				Update_Panic();
				break;
			case CIVIL_BEHAVIOR._RUN:
				Update_Run();
				break;
			case CIVIL_BEHAVIOR._DIE:
				Update_Die();
				break;
			case CIVIL_BEHAVIOR._CLEAR:
				Update_Clear();
				break;
			}
		}
	}

	void Update_Follow()
	{
		Move (true);

		if(Mathf.Abs(this.gameObject.transform.position.x - player.transform.position.x) >= 0.6f)
		{
			// With ints, Random.Range excludes 2, so this is a 50/50 split between halting and
			// panicking once the civilian drifts 0.6 from the player.
			if(Random.Range(0, 2) == 0)
				ChangeBehavoirState(CIVIL_BEHAVIOR._HALT);
			else
				ChangeBehavoirState(CIVIL_BEHAVIOR._PANIC);
				
		}
	}

	void Update_Halt()
	{
		if(characterRoot.animation.IsPlaying(crouchAnimationClip.name) == false)
		{
			characterRoot.animation.CrossFade(crouchAnimationClip.name);
		}

		// After five seconds crouched, the civilian panics or runs, unless mental recovery sends
		// it back to _FOLLOW first.
		if(currentStateTime > 5.0f)
		{
			if(Random.Range(0, 2) == 0)
				ChangeBehavoirState(CIVIL_BEHAVIOR._PANIC);
			else
				ChangeBehavoirState(CIVIL_BEHAVIOR._RUN);
		}

		CheckMentalRecovery ();
	}

	void Update_Panic()
	{
		// The direction is re-picked every fixed frame, so the civilian jitters in place and flips
		// its facing.
		if(Random.Range (0, 2) == 0)
			Move (false);
		else
			Move (true);

		if(currentStateTime > 7.0f)
		{
			ChangeBehavoirState(CIVIL_BEHAVIOR._RUN);
		}

		CheckMentalRecovery ();
	}

	void Update_Run()
	{
		Move (false);

		// Reaching this x makes IsDead true. This path leaves the collider and sprites as they
		// are.
		if(this.gameObject.transform.position.x <= 14.62511f)
		{
			ChangeBehavoirState(CIVIL_BEHAVIOR._DIE);
		}

		CheckMentalRecovery ();
	}

	void Update_Die()
	{
		// Keeps walking left at the last state's moveForce until x falls below 10.62511, then
		// stands still.
		if(this.gameObject.transform.position.x >= 10.62511f)
		{
			Move (false);
		}
	}

	void Update_Clear()
	{

	}

	void Move(bool dir)
	{
		if(characterRoot.animation.IsPlaying(walkAnimationClip.name) == false)
		{
			characterRoot.animation.CrossFade(walkAnimationClip.name);
		}

		if(dir)
		{
			Vector3 scale = this.gameObject.transform.localScale;
			// The sign of localScale.x encodes facing: positive is right, negative is left. The
			// magnitude is kept.
			scale.x = Mathf.Abs (scale.x);
			this.gameObject.transform.localScale = scale;
			this.gameObject.transform.position += Vector3.right*moveForce;
		}
		else
		{
			Vector3 scale = this.gameObject.transform.localScale;
			scale.x = -Mathf.Abs (scale.x);
			this.gameObject.transform.localScale = scale;
			this.gameObject.transform.position -= Vector3.right*moveForce;
		}
	}
	
	void UpdateLifeHUD()
	{
		// Passes the remaining fraction; for example, 350 of 500 gives 0.7.
		HUDCivilLife.GetComponent<EventLifeBarScript>().SetLifeBar((float)curLife/(float)maxLife);
	}

	void ChangeBehavoirState(CIVIL_BEHAVIOR state)
	{
		behaviorState = state;
		// Zeroing the timer restarts the halt and panic timeouts.
		currentStateTime = 0.0f;

		if(behaviorState == CIVIL_BEHAVIOR._FOLLOW)
		{
			moveForce = 0.003f;
			characterRoot.animation[walkAnimationClip.name].speed = 0.3f;
		}
		else if(behaviorState == CIVIL_BEHAVIOR._HALT)
		{
		}
		else if(behaviorState == CIVIL_BEHAVIOR._PANIC)
		{
			moveForce = 0.012f;
			characterRoot.animation[walkAnimationClip.name].speed = 1.0f;
		}
		else if(behaviorState == CIVIL_BEHAVIOR._RUN)
		{
			moveForce = 0.01f;
			characterRoot.animation[walkAnimationClip.name].speed = 1.0f;
		}
	}

	void CheckMentalRecovery()
	{
		// While the player controller is disabled, the timer and the gauge are left as they were.
		if(player.GetComponent<PlayerController>().enabled == false)
		{
			return;
		}

		if(Mathf.Abs(this.gameObject.transform.position.x - player.transform.position.x) <= 0.3f)
		{
			// Called once per fixed frame. Crossing 2.0 switches to _FOLLOW and zeroes the timer,
			// which also hides the gauge below.
			mentalRecoveryTime += Time.fixedDeltaTime;

			if(mentalRecoveryTime >= 2.0f)
			{
				ChangeBehavoirState(CIVIL_BEHAVIOR._FOLLOW);
				mentalRecoveryTime = 0.0f;
			}
		}
		else
		{
			mentalRecoveryTime = 0.0f;
		}
		
		if(mentalRecoveryTime > 0.0f)
		{
			HUDMentalRecovery.SetActive(true);
			Vector3 pos = this.transform.position;
			pos.x -= 0.173f;
			pos.y += 0.425f;
			HUDRoot.GetComponent<HUDScript>().SetHUDPosition(HUDMentalRecovery, pos);
			// The gauge width follows the timer: 1.0 s gives an x scale of 0.5, reaching 1 at two
			// seconds.
			HUDMentalRecovery.transform.localScale = new Vector3(mentalRecoveryTime/2.0f, 1.0f, 1.0f);
		}
		else
			HUDMentalRecovery.SetActive(false);
	}
	
	public bool IsDead()
	{
		if(behaviorState == CIVIL_BEHAVIOR._DIE)
		{
			return true;
		}

		return false;
	}

	public void ThrowPackage()
	{
		// _CLEAR has an empty update, so the civilian stops moving but still snaps to the floor.
		ChangeBehavoirState(CIVIL_BEHAVIOR._CLEAR);
		characterRoot.animation.Stop();
		spriteArm_F.GetComponent<tk2dSprite>().spriteId = spriteArm_F.GetComponent<tk2dSprite>().GetSpriteIdByName("raincoat_arm_f_crying");

		package.SetActive(true);
		iTween.MoveTo(package, iTween.Hash("position", new Vector3(21.82573f, -0.03314969f, -0.15f), "easetype", "easeInExpo", "time", 2.8f));
		// The scale tween starts at 2.0 s and lasts 1.0 s. The package therefore shrinks during
		// the last 0.8 s of its 2.8 s move and finishes 0.2 s after arriving.
		iTween.ScaleTo(package, iTween.Hash("scale", Vector3.zero, "easetype", "easeInExpo", "delay", 2.0f, "time", 1.0f));
	}

	public void Run()
	{
		ChangeBehavoirState(CIVIL_BEHAVIOR._RUN);
	}
}
