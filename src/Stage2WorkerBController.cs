/*
 * Drives an EnemyBaseController enemy that, once grounded, paces back and forth, turning every two
 * seconds. When the player is within 0.6 on x, it plays a throw clip, and the weapon is fired
 * separately through Fire. Gravity and knockback run on fixed frames against the "bar" layer. Once
 * isDead is set, only gravity and the floor snap keep running.
 */
using UnityEngine;

public class Stage2WorkerBController : EnemyBaseController {

	private	float						mfallDownVelocity = 0.0f;				// 落下速度
	
	public	GameObject					weaponObject;							// 武器まとめオブジェクト
	
	public	AnimationClip				idleAnimationClip;
	public	AnimationClip				walkAnimationClip;
	public	AnimationClip				throwAnimationClip;
	
	/// <summary>
	/// Set by Throw and cleared once the throw clip stops playing, so a new throw waits for the
	/// previous one to end.
	/// </summary>
	private bool						isThrowing = false;

	public enum	WORKERB_AI_STATE
	{
		_HOLD,
		_MOVE,
		_THROW,
	}
	public	WORKERB_AI_STATE			currentAIState;

	/// <summary>
	/// true walks right. Start sets it from the initial facing, and a left-facing worker keeps the
	/// default false.
	/// </summary>
	private	bool						moveDirection;
	private	float						currentMoveDirectionTime;
	
	// 定数
	private float						mconstKnockbackForce = 0.05f;			// ノックバック量
	private float						mconstGravityAcc = 0.005f;			    // 重力加速度

	// Use this for initialization
	public override void Start () {
		base.Start ();

		// アニメーション要コンポーネント追加
		if(characterRoot.GetComponent<Animation> () == null)
		{
			Animation animation = characterRoot.AddComponent<Animation>();
			animation.AddClip(idleAnimationClip, idleAnimationClip.name);
			animation.AddClip(walkAnimationClip, walkAnimationClip.name);
			animation.AddClip(throwAnimationClip, throwAnimationClip.name);
			animation.AddClip(dieAnimationClip, dieAnimationClip.name);
		}
		
		// アニメーションイベントリスナーコンポーネント追加
		if(characterRoot.GetComponent<AnimationEventListener>() == null)
		{
			characterRoot.AddComponent<AnimationEventListener>();
		}

		if(this.gameObject.transform.localScale.x > 0.0f)
			moveDirection = true;
	}
	
	// トリガー判定
	public override void OnTriggerEnter(Collider other)
	{
		base.OnTriggerEnter (other);
	}
	
	// トリガー判定
	public override void OnTriggerExit(Collider other)
	{
		base.OnTriggerExit (other);
	}
	
	// 更新処理(Unity毎フレーム)
	void Update() {

		//　重力処理
		if(isFalling == false)
		{
			// 雷の干渉を避けがちょっと上の位置から判定をとる
			Vector3 position = this.gameObject.transform.position;
			position.y = 5.0f;
			
			// 地面にrayを当ててまじめに床判定
			RaycastHit	hit;
			// Floors are found on the "bar" layer, between y = 5 and y = -5.
			if(Physics.Raycast(new Ray(position, -Vector3.up), out hit, 10.0f, 1<<LayerMask.NameToLayer("bar")))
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
				position.y -= mfallDownVelocity;
				
				// ノックバック中はX座標処理
				if(isKnockback)
				{
					// While airborne, the worker is pushed 0.05 per fixed frame away from the
					// player's side. Landing, or finding no floor, clears isKnockback.
					if(player.transform.position.x > position.x)
					{
						position.x -= mconstKnockbackForce;
					}
					else
					{
						position.x += mconstKnockbackForce;
					}
				}

				this.gameObject.transform.position = position;
				
				// 速度を更新
				mfallDownVelocity += mconstGravityAcc;
				
				// 上に飛ぶ間は一旦空中判定
				if(mfallDownVelocity > 0.0f)
				{
					isFalling = true;
				}
				
				// 地面にrayを当ててまじめに床判定
				RaycastHit hit;
				if(Physics.Raycast(new Ray(position, -Vector3.up), out hit, 10.0f, 1<<LayerMask.NameToLayer("bar")))
				{
					if(hit.distance < mfallDownVelocity)
					{
						// 地面ついたから重力リセット
						mfallDownVelocity = 0.0f;
						isFalling = false;
						isKnockback = false;
					}
				}
				// 下に床がないからとりあえずリセット
				else
				{
					mfallDownVelocity = 0.0f;
					isFalling = false;
					isKnockback = false;
				}
			}
		}

		// 死んでたら以下の処理しない
		if(isDead == true)
		{
			return;
		}

		// 思考状態
		if(currentAIState == WORKERB_AI_STATE._HOLD && isFalling == false)
		{
			currentAIState = WORKERB_AI_STATE._MOVE;
		}
		
		// 投げモーション終了チェック
		if(isThrowing == true)
		{
			if(characterRoot.animation.IsPlaying(throwAnimationClip.name) == false)
			{
				isThrowing = false;
			}
		}
		
		// 自分とプレイヤーの距離
		float distance = player.transform.position.x - this.gameObject.transform.position.x;
		
		// 状態ごとの処理
		switch(currentAIState)
		{
		case WORKERB_AI_STATE._MOVE:
			if(FFM.IsFixedFrame())
			{
				// Time accumulates only on fixed frames. After 2.0 s of it the direction flips, so
				// the worker walks right for two seconds, then left.
				currentMoveDirectionTime += Time.fixedDeltaTime;
				Move (moveDirection);

				if(currentMoveDirectionTime >= 2.0f)
				{
					moveDirection = !moveDirection;
					currentMoveDirectionTime = 0.0f;
				}
			}

			// プレイヤーに攻撃
			if(Mathf.Abs(distance) < 0.6f)
			{
				currentAIState = WORKERB_AI_STATE._THROW;
			}
			break;
		case WORKERB_AI_STATE._THROW:
			// 正面に投げる
			if(isThrowing == false)
			{
				// distance is player x minus worker x, so a positive value means the player is to
				// the right.
				if(distance > 0.0f)
				{
					Throw(true);
				}
				else
				{
					Throw(false);
				}
			}
			
			// 離れたら歩きに戻る
			if(Mathf.Abs(distance) > 0.6f)
			{
				currentAIState = WORKERB_AI_STATE._MOVE;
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
		
		if(dir)
		{
			Vector3 scale = this.gameObject.transform.localScale;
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

	// モーションイベントで投げ
	void Throw(bool dir)
	{
		// Only starts the clip and marks the throw; the weapon itself fires in Fire.
		characterRoot.animation.CrossFade(throwAnimationClip.name);
		
		isThrowing = true;
	}
	
	// Animationイベントで発射
	// アニメーションイベントリスナーから呼ばれる。
	void Fire()
	{
		weaponObject.GetComponent<WeaponAttribute>().Fire();
	}
}
