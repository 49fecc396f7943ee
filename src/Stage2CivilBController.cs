/*
 * Runs a civilian that walks right on fixed frames until a player melee hit turns it around. It
 * then runs left and drops a package prefab where it stood. Gravity and floor raycasts against the
 * "field" layer keep it grounded. Walking past x 22, or the package being destroyed, makes it call
 * ResetCivil on the Stage object's Stage2SideBEvent, and it repeats that call every frame while
 * the condition holds.
 */
using UnityEngine;

public class Stage2CivilBController : MonoBehaviour {

	private FixedFrameManager		FFM;

	private GameObject				characterRoot;					    // キャラクター全体
	
	private bool					isFalling = true;					    // 落下状態か
	private float					fallDownVelocity = 0.0f;				// 落下速度
	
	// 定数
	private float					constGravityAcc = 0.005f;			    // 重力加速度
	
	/// <summary>
	/// Used as-is for both directions, since nothing in this class changes it.
	/// </summary>
	public	float					moveForce		= 0.0f;					// 歩き速度
	
	public	AnimationClip			walkAnimationClip;
	private GameObject				package;
	/// <summary>
	/// Seconds since the package spawned, counted with Time.deltaTime only while the package still
	/// exists.
	/// </summary>
	private float					packageExistTime;
	public	GameObject				spriteArm_B;
	public	GameObject				spriteArm_F;
	public	GameObject				spriteBody;
	public	GameObject				FXPoint_L;
	public	GameObject				FXPoint_R;
	
	// AI状態
	private enum CIVIL_BEHAVIOR
	{
		_RUSH,
		_RUN,
	};
	/// <summary>
	/// Defaults to _RUSH, the first enum value, so the civilian starts walking right.
	/// </summary>
	private CIVIL_BEHAVIOR				behaviorState;
	
	// Use this for initialization
	public virtual void Start () {
		// FixedFrameManager取得。
		FFM = GameObject.Find("FixedFrameObject").GetComponent<FixedFrameManager>();
		
		// ボックスコライダがなければ追加。
		if(this.gameObject.GetComponent<BoxCollider>() == null)
		{
			BoxCollider collider = this.gameObject.AddComponent<BoxCollider>();
			
			// 攻撃判定のサイズとオフセットをキャラクターに合わせて設定。
			collider.isTrigger = true;
			collider.size = new Vector3(1.6f*0.1281525f, 0.4374509f, 1f);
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
		}
		
		// アニメーションイベントリスナーコンポーネント追加
		if(characterRoot.GetComponent<AnimationEventListener>() == null)
		{
			characterRoot.AddComponent<AnimationEventListener>();
		}
	}
	
	// トリガー判定
	public virtual void OnTriggerEnter(Collider other)
	{
		// プレイヤーの近接攻撃に当たったら処理。
		if(other.gameObject.layer == LayerMask.NameToLayer("player_attack")
		   && other.gameObject.tag == "melee")
		{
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

			// Turning off the trigger keeps later melee hits from spawning further packages.
			this.gameObject.GetComponent<BoxCollider>().enabled = false;
			behaviorState = CIVIL_BEHAVIOR._RUN;
			spriteArm_B.GetComponent<tk2dSprite>().spriteId = spriteArm_B.GetComponent<tk2dSprite>().GetSpriteIdByName("raincoat_arm_b_crying");
			spriteArm_F.GetComponent<tk2dSprite>().spriteId = spriteArm_F.GetComponent<tk2dSprite>().GetSpriteIdByName("raincoat_arm_f_crying");
			spriteBody.GetComponent<tk2dSprite>().spriteId = spriteBody.GetComponent<tk2dSprite>().GetSpriteIdByName("raincoat_body_crying");

			Vector3 package_pos = this.gameObject.transform.position;
			// The package spawns at the civilian's position with z reduced by 0.1.
			package_pos.z -= 0.1f;
			package = (GameObject)Instantiate (Resources.Load ("Prefabs/Item/package", typeof(GameObject)), package_pos, Quaternion.identity);
			package.name = "package";
		}
	}
	
	// トリガー判定
	public virtual void OnTriggerStay(Collider other)
	{
		
	}
	
	// トリガー判定
	public virtual void OnTriggerExit(Collider other)
	{
		
	}
	
	// 更新処理(Unity毎フレーム)
	public virtual void Update() {
		
		// 落下中は重力処理
		if(isFalling == false)
		{
			// 雷の干渉を避けがちょっと上の位置から判定をとる
			Vector3 position = this.gameObject.transform.position;
			// Casts from y = 5 down 10 units; the hit point keeps the civilian's x and z.
			position.y = 5.0f;
			
			// 地面にrayを当ててまじめに床判定
			RaycastHit	hit;
			if(Physics.Raycast(new Ray(position, -Vector3.up), out hit, 10.0f, 1<<LayerMask.NameToLayer("field")))
			{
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
					// Lands when the floor is closer than the next fall step.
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
					fallDownVelocity = 0.0f;
					isFalling = false;
				}
			}
		}
		
		switch(behaviorState)
		{
		case CIVIL_BEHAVIOR._RUSH:
			if(FFM.IsFixedFrame())
			{
				Move(true);
			}

			// This check runs every frame, so ResetCivil is called again on each frame the
			// civilian stays past 22.
			if(this.gameObject.transform.position.x > 22.0f)
			{
				GameObject.Find("Stage").GetComponent<Stage2SideBEvent>().ResetCivil();
			}
			break;
		case CIVIL_BEHAVIOR._RUN:
			if(FFM.IsFixedFrame())
			{
				Move(false);
			}

			// Unity's overloaded null check treats a destroyed package as null, so the package's
			// removal is what ends the run through ResetCivil.
			if(package != null)
			{
				packageExistTime += Time.deltaTime;

				if(packageExistTime >= 5.0f)
				{
					// After five seconds the package's sprite child plays Disappear. The check for
					// Disappear and Take keeps either clip from being restarted mid-play.
					if(package.transform.FindChild("sprite").gameObject.animation.IsPlaying("Disappear") == false && package.transform.FindChild("sprite").gameObject.animation.IsPlaying("Take") == false)
					{
						package.transform.FindChild("sprite").gameObject.animation.Play("Disappear");
					}
				}
			}
			else
				GameObject.Find("Stage").GetComponent<Stage2SideBEvent>().ResetCivil();
			break;
		}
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
			// Positive localScale.x faces right; the sign flips with direction while the magnitude
			// is kept.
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
}
