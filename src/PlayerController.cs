/*
 * Drives a side-scrolling player character. It reads on-screen button flags and keyboard keys,
 * moves the character along x with acceleration and friction, runs jumps and gravity against the
 * "field" layer by raycast, and reacts to trigger contacts with walls, enemy attacks, manholes,
 * items and cars. Start must run first: it picks the saved side data, builds the character prefab
 * and its animations, equips weapons and caches HUD objects that later methods write to. Update
 * then runs the per-frame state machine, stepping motion only on frames where FFM.IsFixedFrame()
 * is true. Manhole hiding is a chain of iTween callbacks that takes away control and the collider,
 * then gives them back.
 */
using UnityEngine;

public class PlayerController : MonoBehaviour {
	// public variable
	public bool isControlEnable;
	/// <summary>
	/// Set when a field_object trigger is entered on this side. It blocks Move toward that side.
	/// OnTriggerExit or ResetMoveLimitLeft clear it, and Update also clears it if the stored object
	/// has become null.
	/// </summary>
	public bool isLimitedLeftMove;
	public GameObject objLimitedLeftMove;
	public bool isLimitedRightMove;
	public GameObject objLimitedRightMove;

	public AnimationClip idleAnimationClip;
	/// <summary>
	/// Move and ForceMove index this array by weapon type: 0 for melee and one-hand gun, 1 for long
	/// arm, 2 for full arm, 3 for tank. Start plays index 0.
	/// </summary>
	public AnimationClip[] walkAnimationClips;
	public AnimationClip jumpAnimationClip;
	public AnimationClip swingAnimationClip;
	/// <summary>
	/// Indexed like walkAnimationClips. Index 0 also serves the _BULLET weapon type in
	/// CheckWeaponTypeAndAction.
	/// </summary>
	public AnimationClip[] shootAnimationClips;
	public AnimationClip dieAnimationClip;
	public AnimationClip cryAnimationClip;
	public AnimationClip laughAnimationClip;

	/// <summary>
	/// Spawn points for blood particles. SetBloodFX chooses between them using the hit side and the
	/// sign of the facing scale.
	/// </summary>
	public GameObject FXPoint_Left;
	public GameObject FXPoint_Right;

	public int money;

	/// <summary>
	/// Public flags for on-screen move buttons, treated like A/D and the arrow keys. Update resets
	/// each one after it is consumed on a fixed frame.
	/// </summary>
	public bool buttonMoveLeftPressed = false;
	public bool buttonMoveRightPressed = false;

	/// <summary>
	/// When true, CalcDamage ignores all damage, including burning ticks and hits from
	/// DamageAttribute.
	/// </summary>
	public bool isInvincible = false;

	// private variable
	private FixedFrameManager FFM;
	private GameObject stage;
	private GameObject weapons;
	/// <summary>
	/// Taken from GameplayDataManager in Start when selectedPlaySide is "A" or "B". It is
	/// dereferenced straight away for the character prefab name.
	/// </summary>
	private SIDEDATA data;

	/// <summary>
	/// Starts true so the first frames run the airborne branch, which falls until the ground ray
	/// hit is closer than one step.
	/// </summary>
	private bool isFalling = true;
	private bool isJumpUp;
	/// <summary>
	/// Units moved down per fixed frame; a negative value means rising. Jump sets -0.07 and each
	/// fixed frame adds 0.0098, so the value turns positive after 8 fixed frames (-0.07 + 8*0.0098
	/// = 0.0084). That clears isJumpUp.
	/// </summary>
	private float fallDownVelocity;
	private bool isMoving;
	/// <summary>
	/// Units moved along x per fixed frame, held within ±0.03 by Move. From 0 it reaches 0.03 in 15
	/// fixed frames (15*0.002). Stop brings it back to 0 in 10 fixed frames (0.003 each).
	/// </summary>
	private float movingVelocity;

	/// <summary>
	/// The last hole trigger entered. The hole-in and hole-out animations and tweens all act on it.
	/// </summary>
	private GameObject manholeObject;
	private bool isHoleIn = false;
	/// <summary>
	/// Seconds gathered toward the next heal while hidden. It is reset to 0 on entry and after each
	/// heal.
	/// </summary>
	private float lifeChargeTime = -1;

	/// <summary>
	/// While isKnockback is set, Update pushes the player 0.085 units per fixed frame toward
	/// knockbackDir (true is +x) until the player lands.
	/// </summary>
	private bool isKnockback = false;
	private bool knockbackDir = true;
	private float constknockbaceForce = 0.085f;

	/// <summary>
	/// Burning lasts 0.5 seconds. It swaps the character for the "burning" child, zeroes velocity
	/// and blocks attacks.
	/// </summary>
	private bool isBurning = false;
	private float burningTime;

	private GameObject characterRoot;
	private GameObject burning;

	/// <summary>
	/// firstWeapon is the melee weapon and secondWeapon is the ranged weapon at
	/// currentSecondWeaponIndex (0..7). currentWeapon is the one attached to the character, or null
	/// after SetCurrentWeapon(null), and Update returns at once while it is null.
	/// </summary>
	private GameObject firstWeapon;
	private GameObject secondWeapon;
	private int currentSecondWeaponIndex;
	private GameObject currentWeapon;
	/// <summary>
	/// Time of the last attack start. Both the pre-delay/after-delay timing and the fire-rate
	/// cooldown measure from it.
	/// </summary>
	private float lastFireTime = -1f;
	private bool isCoolTime;
	private bool isAfterDelay;
	private bool isPreDelay;

	/// <summary>
	/// These values are per fixed frame, not per second, because they are applied only when
	/// FFM.IsFixedFrame() is true.
	/// </summary>
	private float constGravityAcc = 0.0098f;
	private float constJumpForce = 0.07f;
	private float constFriction = 0.003f;
	private float constMoveAccForce = 0.002f;
	private float constMoveVelocityMax = 0.03f;

	// controller value
	private bool buttonJumpDown;
	/// <summary>
	/// For auto-fire weapons a Down flag is re-armed after each attack until the matching Up flag
	/// is set, so holding the button keeps firing.
	/// </summary>
	private bool buttonFirstDown;
	private bool buttonFirstUp;
	private bool buttonSecondDown;
	private bool buttonSecondUp;
	private bool buttonHoleInDown = false;
	private bool buttonHoleOutDown = false;

	// lifebar
	private int curLife = DefineClass.playerMaxLife;
	private GameObject HUDLifeBar;

	// money
	private GameObject HUDMoney;

	// rangeWeapon
	private GameObject HUDRangeWeapon;
	private GameObject HUDBulletCount;

	// holein action
	private GameObject HUDHoleIn;
	private GameObject HUDHoleOut;

	// layser weapon
	private bool laserOn = false;
	private float laserTime = 0f;

	// blood
	private bool onLeftBlood = false;
	private bool onRightBlood = false;
	private float leftBloodCooltime = 0f;
	private float rightBloodCooltime = 0f;

	// face state
	private FACE_STATE currentFaceState;
	/// <summary>
	/// Time of the last face change. Update uses it to switch the hit face back to normal after
	/// 0.33 s.
	/// </summary>
	private float currentFaceChangedTime;

	void Start () {
		// These objects are looked up by name and must exist in the scene before Start runs.
		FFM = GameObject.Find("FixedFrameObject").GetComponent<FixedFrameManager>();
		stage = GameObject.Find("Stage");
		weapons = GameObject.Find("Weapons");

		// The box is centred at half its height, so its bottom sits at the transform origin, at
		// the feet. With height 0.4565 the centre y is 0.22825.
		if(gameObject.GetComponent<BoxCollider>() == null) {
			BoxCollider playerBoxCollider = gameObject.AddComponent<BoxCollider>();
			playerBoxCollider.isTrigger = true;
			playerBoxCollider.size = new Vector3(0.13f, 0.4565f, 10.0f);
			playerBoxCollider.center = new Vector3(0f, playerBoxCollider.size.y * 0.5f, 0f);
		}

		// A kinematic Rigidbody lets Unity deliver trigger messages while the transform is still
		// moved directly by this script and iTween.
		if(gameObject.GetComponent<Rigidbody>() == null) {
			Rigidbody playerRigidbody = gameObject.AddComponent<Rigidbody>();
			playerRigidbody.useGravity = false;
			playerRigidbody.isKinematic = true;
		}

		if(GameplayDataManager.selectedPlaySide == "A") {
			data = GameplayDataManager.sideAData;
		} else if(GameplayDataManager.selectedPlaySide == "B") {
			data = GameplayDataManager.sideBData;
		}

		// "(Clone)" is stripped because sprite names such as "<name>_head" and "<name>_arm_f" are
		// built from characterRoot.name.
		characterRoot = (GameObject)Instantiate(Resources.Load("Prefabs/NamedCharacters/" + data.recentCharacter, typeof(GameObject)));
		characterRoot.name = characterRoot.name.Replace("(Clone)", string.Empty);
		characterRoot.transform.parent = this.gameObject.transform;
		characterRoot.transform.localPosition = Vector3.zero;

		// Every clip is registered here because PlayAnimation only plays clips that GetClip can
		// find.
		Animation currentAnimation = characterRoot.GetComponent<Animation>();
		if(currentAnimation == null) {
			currentAnimation = characterRoot.AddComponent<Animation>();
		}
		currentAnimation.AddClip(idleAnimationClip, idleAnimationClip.name);
		foreach(AnimationClip walkAnimationClip in walkAnimationClips) {
			currentAnimation.AddClip(walkAnimationClip, walkAnimationClip.name);
		}
		currentAnimation.AddClip(jumpAnimationClip, jumpAnimationClip.name);
		currentAnimation.AddClip(swingAnimationClip, swingAnimationClip.name);
		foreach(AnimationClip shootAnimationClip in shootAnimationClips) {
			currentAnimation.AddClip(shootAnimationClip, shootAnimationClip.name);
		}
		currentAnimation.AddClip(dieAnimationClip, dieAnimationClip.name);
		currentAnimation.AddClip(cryAnimationClip, cryAnimationClip.name);
		currentAnimation.AddClip(laughAnimationClip, laughAnimationClip.name);
		currentAnimation.Play(walkAnimationClips[0].name);

		// The "burning" child must exist; fire contacts and Laugh toggle it against characterRoot.
		burning = this.gameObject.transform.FindChild("burning").gameObject;

		// weapon
		firstWeapon = weapons.GetComponent<WeaponList>().meleeWeapons[data.meleeWeaponGrade];
		SetCurrentWeapon(firstWeapon);
		
		// Checks eight range slots. Locked slots are deactivated, which is how ChangePressed knows
		// to skip them. Unlocked slots get their saved bullet count and the limits from
		// DefineClass.
		for(int i = 0; i < 8; i++) {
			if(data.rangeWeaponOpen[i] == false) {
				weapons.GetComponent<WeaponList>().rangeWeapons[i].SetActive(false);
			} else {
				weapons.GetComponent<WeaponList>().rangeWeapons[i].SetActive(true);
				weapons.GetComponent<WeaponList>().rangeWeapons[i].GetComponent<WeaponAttribute>().currentBulletCount = data.rangeWeaponBulletCount[i];
				weapons.GetComponent<WeaponList>().rangeWeapons[i].GetComponent<WeaponAttribute>().maxBulletCount = DefineClass.bulletMaxCount[i];
				weapons.GetComponent<WeaponList>().rangeWeapons[i].GetComponent<WeaponAttribute>().baseBulletCount = DefineClass.bulletBaseCount[i];
			}
		}
		currentSecondWeaponIndex = data.lastUsedRangeWeaponIndex;
		secondWeapon = weapons.GetComponent<WeaponList>().rangeWeapons[currentSecondWeaponIndex];

		// money
		money = data.money;

		// life
		curLife = data.playerLife;

		// rangeWeapon
		HUDRangeWeapon = GameObject.Find("HUD/Base/Left/RangeWeapon");
		HUDBulletCount = GameObject.Find("HUD/Base/Left/BulletCount");
		// Must come after secondWeapon and the HUD fields are set, because it reads both.
		UpdateRangeWeaponInfo();

		// holein
		HUDHoleIn = GameObject.Find("HUD/Base/Left").transform.FindChild("HoleIn").gameObject;
		HUDHoleIn.SetActive(false);
		HUDHoleOut = GameObject.Find("HUD/Base/Left").transform.FindChild("HoleOut").gameObject;
		HUDHoleOut.SetActive(false);

		// lifebar
		HUDLifeBar = GameObject.Find("HUD/Base/Left/Player_life");
		UpdateLifeBar();

		// money
		HUDMoney = GameObject.Find("HUD/Base/Left/Money");
		UpdateMoney();

		// go
		GameObject.Find("HUD/Base/Left").transform.FindChild("Go").gameObject.SetActive(false);
		GameObject.Find("HUD/Base/Right").transform.FindChild("Go").gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Handles contacts by layer. Walls set move limits, enemy attacks apply effects and damage,
	/// holes offer the HoleIn button, items are handed to stage events, and cars cause knockback.
	/// </summary>
	void OnTriggerEnter(Collider other) {
		if(other.gameObject.layer == LayerMask.NameToLayer("field_object")) {
			// The wall's side is judged by x position. Only velocity heading into the wall is
			// zeroed, so moving away from it keeps its speed.
			if(other.gameObject.transform.position.x - this.gameObject.transform.position.x > 0) {
				objLimitedRightMove = other.gameObject;
				isLimitedRightMove = true;
				if(movingVelocity > 0) {
					movingVelocity = 0f;
				}
			} else {
				objLimitedLeftMove = other.gameObject;
				isLimitedLeftMove = true;
				if(movingVelocity < 0) {
					movingVelocity = 0f;
				}
			}
		} else if(other.gameObject.layer == LayerMask.NameToLayer("enemy_attack")) {
			// Cocktails start burning, unless already burning. Bombs spawn an explosion and may
			// knock back. Other hits except water mark blood on the attacker's side, set the hit
			// face, and stop the player dead if tagged melee.
			if(other.gameObject.activeInHierarchy) {
				if(other.gameObject.name.Contains("cocktail")) {
					if(!isBurning) {
						isBurning = true;
						burningTime = 0.5f;
						burning.SetActive(true);
						characterRoot.SetActive(false);
					}
				} else if(other.gameObject.name.Contains("bomb")) {
					GameObject.Find("FXManager").GetComponent<FXManager>().SpawnParticle(FX_NAME._EXPLOSION_SMALL, other.gameObject.transform.position);
					float distance = other.gameObject.transform.position.x - this.gameObject.transform.position.x;
					Exploded("small", distance);
				} else {
					if(other.gameObject.tag != "water") {
						if(other.gameObject.transform.position.x > this.gameObject.transform.position.x) {
							onRightBlood = true;
						} else {
							onLeftBlood = true;
						}
						if(other.gameObject.tag == "melee" ) {
							movingVelocity = 0;
						}
						SetFaceState(FACE_STATE._HITTED);
					}
				}

				// Damage applies to any active enemy attack that has a DamageAttribute, cocktails
				// and bombs included, and the attack object is then told to destroy itself.
				if(other.GetComponent<DamageAttribute>() != null) {
					CalcDamage(other.GetComponent<DamageAttribute>().GetDamage());
					other.GetComponent<DamageAttribute>().BulletDestroy();
				}
			}
		} else if(other.gameObject.layer == LayerMask.NameToLayer("hole")) {
			HUDHoleIn.SetActive(true);
			manholeObject = other.gameObject;
		} else if(other.gameObject.layer == LayerMask.NameToLayer("item")) {
			// Items are told apart by their parent's name. The matching stage event component is
			// called, and the item plays its pickup animation.
			if(other.gameObject.transform.parent.gameObject.name == "package") {
				stage.GetComponent<Stage2SideBEvent>().GetPackage();
				other.gameObject.animation.Play("Take");
			} else if(other.gameObject.transform.parent.gameObject.name == "watertank") {
				if(stage.GetComponent<Stage4SideAEvent>() != null) {
					stage.GetComponent<Stage4SideAEvent>().GetWatertank();
				} else if(stage.GetComponent<Stage4SideBEvent>() != null) {
					stage.GetComponent<Stage4SideBEvent>().GetWatertank();
				}
				other.gameObject.animation.Play("Take");
			} else if(other.gameObject.transform.parent.gameObject.name == "fireax") {
				SetMeleeWeaponWithFireax();
				other.gameObject.animation.Play("Take2");
			} else {
				Debug.Log("Not Define");
			}
		} else if(other.gameObject.layer == LayerMask.NameToLayer("car")) {
			// Only a car coming from the left hurts the player. The knockback sends the player
			// toward +x, and on side B the car is also told to brake.
			if(other.gameObject.transform.position.x < this.gameObject.transform.position.x) {
				Knockback(true);
				if(GameplayDataManager.selectedPlaySide == "B") {
					other.gameObject.GetComponent<Stage1CarController>().Breaking();
				}
				AudioController.Play("hit");
			}
		}
	}

	/// <summary>
	/// Runs only on fixed frames. A lingering cocktail relights once burning has ended. Water
	/// pushes the player 0.053 units per fixed frame away from its source.
	/// </summary>
	void OnTriggerStay(Collider other) {
		if(FFM.IsFixedFrame()) {
			if(other.gameObject.layer == LayerMask.NameToLayer("enemy_attack")) {
				if(other.gameObject.activeInHierarchy) {
					if(other.gameObject.name.Contains("cocktail")) {
						if(!isBurning) {
							isBurning = true;
							burningTime = 0.5f;
							burning.SetActive(true);
							characterRoot.SetActive(false);
						}
					} else if(other.gameObject.tag == "water") {
						Vector3 position = this.gameObject.transform.position;
						if(other.gameObject.transform.position.x < this.gameObject.transform.position.x) {
							position.x += 0.053f;
						} else {
							position.x -= 0.053f;
						}
						this.gameObject.transform.position = position;
					}
				}
			}
		}
	}

	void OnTriggerExit(Collider other) {
		// 벽 관련 처리
		if(other.gameObject.layer == LayerMask.NameToLayer("field_object")) {
			// The side is judged again by the object's current x relative to the player.
			if(other.gameObject.transform.position.x - this.gameObject.transform.position.x > 0) {
				objLimitedRightMove = null;
				isLimitedRightMove = false;
			} else {
				objLimitedLeftMove = null;
				isLimitedLeftMove = false;
			}
		} else if(other.gameObject.layer == LayerMask.NameToLayer("hole")) {
			HUDHoleIn.SetActive(false);
		}
	}

	void Update () {
		if(currentWeapon == null) {
			return;
		}

		// 공격의 쿨타임 설정
		if(currentWeapon.GetComponent<WeaponAttribute>().preDelay > 0f) {
			if(isPreDelay == true) {
				if(currentWeapon.GetComponent<WeaponAttribute>().preDelay < Time.time - lastFireTime) {
					isPreDelay = false;
					isAfterDelay = true;
					Fire();
				}
			}
			if(isAfterDelay == true) {
				if(currentWeapon.GetComponent<WeaponAttribute>().afterDelay < Time.time - (lastFireTime + currentWeapon.GetComponent<WeaponAttribute>().preDelay)) {
					isAfterDelay = false;
				}
			}
		} else {
			// Without preDelay the fire-rate cooldown applies. A first-button press is cleared
			// each cooling frame. A second-button press survives only for auto-fire weapons, so
			// holding fires again once fireRate has passed.
			if(isCoolTime) {
				buttonFirstDown = false;
				if(currentWeapon.GetComponent<WeaponAttribute>().autoFireEnalbe == false) {
					buttonSecondDown = false;
				}
				if(currentWeapon.GetComponent<WeaponAttribute>().fireRate < Time.time - lastFireTime) {
					isCoolTime = false;
				}
			}

			if(laserOn) {
				laserTime -= Time.deltaTime;
				if(laserTime <= 0) {
					laserOn = false;
				}
			}
		}

		// holein action
		if(buttonHoleInDown == true) {
			manholeObject.transform.FindChild("Cap").animation.Play("Open");
			float offsetXPos = manholeObject.transform.position.x - gameObject.transform.position.x;
			iTween.MoveAdd(this.gameObject, iTween.Hash("x",  offsetXPos * 0.5f, "y", 0.12f, "time", 0.3f, "oncomplete", "HoleInActionTail"));
			buttonHoleInDown = false;
			HUDHoleIn.SetActive(false);
			this.gameObject.GetComponent<BoxCollider>().enabled = false;
			isHoleIn = true;
			// Hiding takes control away; Update then reads no input but a move key, the cue to
			// climb out once the HoleOut button shows.
			lifeChargeTime = 0.0f;
			isControlEnable = false;
			return;
		} else if(buttonHoleOutDown == true) {
			// Rises 0.24 after a 0.3 s delay. HoleOutActionStart shows the character again and
			// HoleOutActionEnd gives back the collider and control.
			manholeObject.transform.FindChild("Cap").animation.Play("Open");
			HUDHoleOut.SetActive(false);
			iTween.MoveAdd(this.gameObject, iTween.Hash("y", 0.24f, "z", 0.0f, "delay", 0.3f, "time", 0.3f, "onstart", "HoleOutActionStart", "oncomplete", "HoleOutActionEnd"));
			buttonHoleOutDown = false;
		}

		// holein charge life
		if(isHoleIn) {
			lifeChargeTime += Time.deltaTime;
			if(lifeChargeTime >= 1.0f) {
				curLife += 3;
				if(curLife > DefineClass.playerMaxLife) {
					curLife = DefineClass.playerMaxLife;
				}
				UpdateLifeBar();
				lifeChargeTime = 0.0f;
			}
		}

		// force move등의 상황	
		if(isControlEnable == false) {
			// Only a hidden player whose HoleOut button is showing can queue an exit. Every other
			// flag is cleared so no press is carried over to when control returns.
			buttonHoleOutDown = isHoleIn && HUDHoleOut.activeSelf && (buttonMoveLeftPressed || Input.GetKey(KeyCode.A) || Input.GetKey(KeyCode.LeftArrow) || buttonMoveRightPressed || Input.GetKey(KeyCode.D) || Input.GetKey(KeyCode.RightArrow));
			buttonMoveLeftPressed = false;
			buttonMoveRightPressed = false;
			buttonJumpDown = false;
			buttonFirstDown = false;
			buttonSecondDown = false;
			buttonHoleInDown = false;
			return;
		}

		// knock back
		if(isKnockback) {
			// The push skips a blocked side but still zeroes walking velocity every frame until
			// landing.
			if(FFM.IsFixedFrame()) {
				if(knockbackDir) {
					if(isLimitedRightMove == false) {
						Vector3 position = this.gameObject.transform.position;
						position.x += constknockbaceForce;
						this.gameObject.transform.position = position;
					}
				} else {
					if(isLimitedLeftMove == false) {
						Vector3 position = this.gameObject.transform.position;
						position.x -= constknockbaceForce;
						this.gameObject.transform.position = position;
					}
				}
			}
			movingVelocity = 0.0f;
		} else {
			// The hit face reverts on its own only outside knockback. Landing clears the knockback
			// face.
			if(currentFaceState == FACE_STATE._HITTED) {
				if(Time.time - currentFaceChangedTime > 0.33f) {
					SetFaceState(FACE_STATE._NORMAL);
				}
			}
		}
		
		// burning
		if(isBurning) {
			burningTime -= Time.deltaTime;
			// Burning costs 1 life per fixed frame until its 0.5 s runs out, then the normal
			// character is shown again.
			if(FFM.IsFixedFrame()) {
				CalcDamage(1);
			}
			if(burningTime <= 0) {
				isBurning = false;
				burning.SetActive(false);
				characterRoot.SetActive(true);
			}
			movingVelocity = 0.0f;
			buttonFirstDown = false;
			buttonSecondDown = false;
		}

		// 변화율 계산
		if(FFM.IsFixedFrame()) {
			if(!isKnockback && !isBurning) {
				// During attack delays or the laser the player slides to a stop. A hidden player's
				// move input requests a hole exit and returns at once, skipping gravity, attacks
				// and blood for that frame.
				if(isPreDelay || isAfterDelay || laserOn) {
					Stop();
				} else {
					if(isHoleIn == true) {
						if(buttonMoveLeftPressed || Input.GetKey(KeyCode.A) || Input.GetKey(KeyCode.LeftArrow) || buttonMoveRightPressed || Input.GetKey(KeyCode.D) || Input.GetKey(KeyCode.RightArrow)) {
							buttonHoleOutDown = true;
							return;
						}
					} else {
						// horizontal move
						if(buttonMoveLeftPressed || Input.GetKey(KeyCode.A) || Input.GetKey(KeyCode.LeftArrow)) {
							if(isLimitedLeftMove == false) {
								Move(false);
							} else {
								// Pushing into a wall only turns the character to face it. If the
								// wall object has been destroyed, the stale limit is dropped so
								// the next step can move.
								if(objLimitedLeftMove == null) {
									isLimitedLeftMove = false;
								}

								// look direction
								Vector3 localScale = this.gameObject.transform.localScale;
								localScale.x = -Mathf.Abs(localScale.x);
								this.gameObject.transform.localScale = localScale;
							}
						
							buttonMoveLeftPressed = false;
						} else if(buttonMoveRightPressed || Input.GetKey(KeyCode.D) || Input.GetKey(KeyCode.RightArrow)) {
							if(isLimitedRightMove == false) {
								Move(true);
							} else {
								if(objLimitedRightMove == null) {
									isLimitedRightMove = false;
								}

								// look direction
								Vector3 localScale = this.gameObject.transform.localScale;
								localScale.x = Mathf.Abs(localScale.x);
								this.gameObject.transform.localScale = localScale;
							}

							buttonMoveRightPressed = false;
						} else {
							Stop();
						}
					}
				}

				// The x position advances by the current velocity once per fixed frame.
				this.gameObject.transform.position += new Vector3(1f, 0f, 0f) * movingVelocity;
			}
		}

		// 상태 설정
		if(isKnockback) {
			isMoving = true;
		} else if(movingVelocity != 0) {
			isMoving = true;
		} else {
			// Idle plays only when standing still outside attack timing, so it does not cut off
			// attack animations.
			if(isPreDelay == false && isAfterDelay == false && laserOn == false) {
				isMoving = false;
				PlayAnimation(idleAnimationClip.name, true, true);
			} else {
				isMoving = false;
			}
		}

		// 중력에 의한 낙하 처리
		if(isJumpUp == false && isFalling == false) {
			// The ray is cast down from y=5 over 10 units on the field layer, and the player snaps
			// to the hit point, so walking follows the ground surface. If nothing is hit, the
			// position stays unchanged.
			Vector3 position = this.gameObject.transform.position;
			position.y = 5f;

			RaycastHit hitInfo;
			if(Physics.Raycast(new Ray(position, -Vector3.up), out hitInfo, 10f, 1 << LayerMask.NameToLayer("field"))) {
				this.gameObject.transform.position = hitInfo.point;
			}

			// cancel knockback pose
			if(isKnockback) {
				isKnockback = false;
				SetFaceState(FACE_STATE._NORMAL);
			}
		} else {
			// 위치 계산
			if(FFM.IsFixedFrame()) {
				// Moves by the current fall speed, then adds gravity. The ray from the new
				// position lands the player when the ground is nearer than the next step. If no
				// ground is found, the player is treated as landed as well.
				Vector3 position = this.gameObject.transform.position;
				position.y -= fallDownVelocity;
				this.gameObject.transform.position = position;
				
				// 속도 계산
				fallDownVelocity += constGravityAcc;
				if(fallDownVelocity > 0.0f) {
					isJumpUp = false;
					isFalling = true;
				}
				
				RaycastHit hitInfo;
				if(Physics.Raycast(new Ray(position, -Vector3.up), out hitInfo, 10f, 1 << LayerMask.NameToLayer("field"))) {
					if(hitInfo.distance < fallDownVelocity) {
						fallDownVelocity = 0.0f;
						isFalling = false;
					}
				} else {
					fallDownVelocity = 0.0f;
					isFalling = false;
				}
			}
		}

		// 공격
		if(isPreDelay == false && isAfterDelay == false && isCoolTime == false && isBurning == false && laserOn == false) {
			// 오른손 공격
			if(buttonFirstDown == true) {
				SetFirstWeapon();
				buttonFirstDown = false;
				
				if(currentWeapon.GetComponent<WeaponAttribute>().autoFireEnalbe == true) {
					if(buttonFirstUp == false) {
						buttonFirstDown = true;
					}
				}
			}
			
			// 왼손 공격
			else if(buttonSecondDown == true) {
				SetSecondWeapon();
				buttonSecondDown = false;
				
				if(currentWeapon.GetComponent<WeaponAttribute>().autoFireEnalbe == true) {
					if(buttonSecondUp == false) {
						buttonSecondDown = true;
					}
				}
				
				UpdateRangeWeaponInfo();
			}
		}

		// 공격 모션에서는 무기 잠금
		if(isPreDelay == true || isAfterDelay == true || laserOn == true) {
			buttonFirstDown = false;
			buttonSecondDown = false;
		}

		// 점프 대기 - 웅크리고 있는 상태가 끝나면 바로 점프이므로 별도의 대기 시간 필요없음
		if(isJumpUp == false && isFalling == false && isKnockback == false && isBurning == false && isPreDelay == false && isAfterDelay == false && laserOn == false) {
			// Space triggers on key-down only, while holding UpArrow jumps again as soon as the
			// player lands. A press made when jumping is not allowed is dropped, because the flag
			// is cleared every frame.
			if(buttonJumpDown || Input.GetKeyDown(KeyCode.Space) || Input.GetKey(KeyCode.UpArrow)) {
				Jump();
			}
		}
		buttonJumpDown = false;

		SetBloodFX();
	}

	// control setting
	public void SetControlEnable(bool enable) {
		isControlEnable = enable;
	}

	public void StopAnimation() {
		characterRoot.animation.Stop();
	}

	// ControllerR Button
	public bool IsMoving() {
		return isMoving;
	}

	/// <summary>
	/// Lets other code release a left-side block when the wall disappears without a trigger exit.
	/// </summary>
	public void ResetMoveLimitLeft() {
		isLimitedLeftMove = false;
		objLimitedLeftMove = null;
	}

	public void ResetMoveLimitRight() {
		isLimitedRightMove = false;
		objLimitedRightMove = null;
	}

	public void JumpDown() {
		buttonJumpDown = true;
	}

	/// <summary>
	/// Clears the Up flag so an auto-fire weapon keeps firing until FirstUp.
	/// </summary>
	public void FirstDown() {
		buttonFirstDown = true;
		buttonFirstUp = false;
	}

	public void FirstUp() {
		buttonFirstUp = true;
	}
	
	public void SecondDown() {
		buttonSecondDown = true;
		buttonSecondUp = false;
	}

	/// <summary>
	/// Ignored during attack timing. Walks forward from the current slot, wrapping at 8, and skips
	/// locked (inactive) and empty slots. For example, from slot 3, with 4 and 5 locked, 6 at 0
	/// bullets and 7 loaded, it picks 7. If it comes back to the start, nothing changes and nothing
	/// is saved.
	/// </summary>
	public void ChangePressed() {
		if(isPreDelay || isAfterDelay || isCoolTime) {
			return;
		}

		int nextIndex = currentSecondWeaponIndex;
		while(true) {
			nextIndex++;
			if(nextIndex == 8) {
				nextIndex = 0;
			}
			if(nextIndex == currentSecondWeaponIndex) {
				break;
			}

			if(weapons.GetComponent<WeaponList>().rangeWeapons[nextIndex].activeInHierarchy == false) {
				continue;
			}

			if(weapons.GetComponent<WeaponList>().rangeWeapons[nextIndex].GetComponent<WeaponAttribute>().currentBulletCount == 0) {
				continue;
			}

			currentSecondWeaponIndex = nextIndex;
			// If the ranged weapon is in hand it is swapped on the character at once; otherwise
			// only the reference changes.
			if(currentWeapon == secondWeapon) {
				secondWeapon = weapons.GetComponent<WeaponList>().rangeWeapons[currentSecondWeaponIndex];
				SetCurrentWeapon(secondWeapon);
			} else {
				secondWeapon = weapons.GetComponent<WeaponList>().rangeWeapons[currentSecondWeaponIndex];
			}
			
			UpdateRangeWeaponInfo();
			data.lastUsedRangeWeaponIndex = currentSecondWeaponIndex;
			GameplayDataManager.SaveData();
	
			AudioController.Play("click_02");
			break;
		}
	}

	public void SecondUp() {
		buttonSecondUp = true;
	}

	public void HoleInDown() {
		buttonHoleInDown = true;
	}

	public void HoleOutDown() {
		buttonHoleOutDown = true;
	}
	
	// action
	void Move(bool dir) {
		if(dir) {
			Vector3 localScale = this.gameObject.transform.localScale;
			localScale.x = Mathf.Abs(localScale.x);
			this.gameObject.transform.localScale = localScale;
			
			movingVelocity += constMoveAccForce;
			if(movingVelocity > constMoveVelocityMax) {
				movingVelocity = constMoveVelocityMax;
			}
		} else {
			Vector3 localScale = this.gameObject.transform.localScale;
			localScale.x = -Mathf.Abs(localScale.x);
			this.gameObject.transform.localScale = localScale;
			
			movingVelocity -= constMoveAccForce;
			if(movingVelocity < -constMoveVelocityMax) {
				movingVelocity = -constMoveVelocityMax;
			}
		}

		// move
		if(isJumpUp == false && isPreDelay == false && isAfterDelay == false) {
			if(currentWeapon.GetComponent<WeaponAttribute>().weaponType == WeaponAttribute.WEAPON_TYPE._MELEE) {
				PlayAnimation(walkAnimationClips[0].name, true, true);
			} else if(currentWeapon.GetComponent<WeaponAttribute>().weaponType == WeaponAttribute.WEAPON_TYPE._ONEHANDGUN) {
				PlayAnimation(walkAnimationClips[0].name, true, true);
			} else if(currentWeapon.GetComponent<WeaponAttribute>().weaponType == WeaponAttribute.WEAPON_TYPE._LONGARM) {
				PlayAnimation(walkAnimationClips[1].name, true, true);
			} else if(currentWeapon.GetComponent<WeaponAttribute>().weaponType == WeaponAttribute.WEAPON_TYPE._FULLARM) {
				if(characterRoot.animation.IsPlaying(shootAnimationClips[2].name)) {
					characterRoot.animation.Blend(walkAnimationClips[2].name, 0.3f, 0.1f);
				} else {
					PlayAnimation(walkAnimationClips[2].name, true, true);
				}
			} else if(currentWeapon.GetComponent<WeaponAttribute>().weaponType == WeaponAttribute.WEAPON_TYPE._TANK) {
				PlayAnimation(walkAnimationClips[3].name, true, true);
			}
		}
	}

	/// <summary>
	/// Friction moves velocity toward zero by 0.003 without crossing it. For example, 0.005 becomes
	/// 0.002, then 0.
	/// </summary>
	void Stop() {
		if(movingVelocity > 0.0f) {
			movingVelocity -= constFriction;
			if(movingVelocity < 0.0f) {
				movingVelocity = 0.0f;
			}
		} else {
			movingVelocity += constFriction;
			if(movingVelocity > 0.0f) {
				movingVelocity = 0.0f;
			}
		}
	}
	
	/// <summary>
	/// A negative fall speed makes Update's airborne branch carry the player up until gravity turns
	/// it around.
	/// </summary>
	void Jump() {
		PlayAnimation(jumpAnimationClip.name, true, true);
		fallDownVelocity = -constJumpForce;
		isJumpUp = true;
	}
	
	/// <summary>
	/// Launches with 1.3 times jump force (-0.091) and sets isJumpUp so the airborne branch runs.
	/// Knockback ends on landing.
	/// </summary>
	void Knockback(bool dir) {
		isKnockback = true;
		isJumpUp = true;

		knockbackDir = dir;
		fallDownVelocity = -(constJumpForce * 1.3f);
		SetFaceState(FACE_STATE._HITTED);
	}
	
	/// <summary>
	/// Only a "small" blast within 0.2 units on x knocks back. A bomb to the right (positive
	/// distance) pushes the player left.
	/// </summary>
	public void Exploded(string size, float distance) {
		if(size == "small" && Mathf.Abs(distance) < 0.2f) {
			if(distance > 0f) {
				Knockback(false);
			} else {
				Knockback(true);
			}
		}
	}
	
	public string GetCurrentWeaponName() {
		if(currentWeapon != null) {
			return currentWeapon.name;
		} else {
			Debug.LogError("No WEAPON!!");
			return null;
		}
	}
	
	/// <summary>
	/// The old weapon, its damage object and any tank go back under "Weapons" with reset
	/// transforms. The new weapon attaches to the character child whose name contains
	/// jointParentName, with a tank on "Body". Arm sprites are chosen by type; for example, long
	/// arm uses "&lt;name&gt;_arm_f_longarms" and hides Arm_B. Null leaves the default arms.
	/// </summary>
	public void SetCurrentWeapon(GameObject weapon) {
		if(currentWeapon != null) {
			currentWeapon.GetComponent<WeaponAttribute>().damageObject.transform.parent = currentWeapon.transform;
			if(currentWeapon.GetComponent<WeaponAttribute>().weaponType == WeaponAttribute.WEAPON_TYPE._TANK) {
				currentWeapon.GetComponent<WeaponAttribute>().tank.transform.parent = currentWeapon.transform;
			}
			// A weapon hidden during hole-in is reactivated when it is unequipped, and a new one
			// equipped while hidden is deactivated.
			if(isHoleIn == true) {
				currentWeapon.SetActive(true);
			}
			currentWeapon.transform.parent = GameObject.Find("Weapons").transform;
			currentWeapon.transform.localPosition = Vector3.zero;
			currentWeapon.transform.localRotation = Quaternion.identity;
			currentWeapon.transform.localScale = Vector3.one;
			currentWeapon = null;
		}
		
		if(weapon != null) {
			currentWeapon = weapon;
			WeaponAttribute currentWeaponAttribute = currentWeapon.GetComponent<WeaponAttribute>();
			if(isHoleIn == true) {
				currentWeapon.SetActive(false);
			}
			foreach(Transform child in characterRoot.transform) {
				if(child.name.Contains(currentWeaponAttribute.jointParentName)) {
					currentWeapon.transform.parent = child;
					currentWeapon.transform.localPosition = currentWeaponAttribute.jointLocalPosition;
					currentWeapon.transform.localRotation = Quaternion.identity;
					currentWeapon.transform.localScale = Vector3.one;
				} else if(child.name == "Body" && currentWeaponAttribute.weaponType == WeaponAttribute.WEAPON_TYPE._TANK) {
					currentWeapon.GetComponent<WeaponAttribute>().tank.transform.parent = child;
					currentWeapon.GetComponent<WeaponAttribute>().tank.transform.localPosition = new Vector3(-0.03974707f, 0.002180979f, 0.01f);
					currentWeapon.GetComponent<WeaponAttribute>().tank.transform.localRotation = Quaternion.identity;
					currentWeapon.GetComponent<WeaponAttribute>().tank.transform.localScale = Vector3.one;
				}
			}
			
			if(currentWeaponAttribute.weaponType == WeaponAttribute.WEAPON_TYPE._MELEE) {
				characterRoot.transform.FindChild("Arm_F").GetComponent<tk2dSprite>().spriteId = characterRoot.transform.FindChild("Arm_F").GetComponent<tk2dSprite>().GetSpriteIdByName(characterRoot.name + "_arm_f");
				characterRoot.transform.FindChild("Arm_F").GetComponent<MeshRenderer>().enabled = true;
				characterRoot.transform.FindChild("Arm_B").GetComponent<MeshRenderer>().enabled = true;
			} else if(currentWeaponAttribute.weaponType == WeaponAttribute.WEAPON_TYPE._ONEHANDGUN) {
				characterRoot.transform.FindChild("Arm_F").GetComponent<tk2dSprite>().spriteId = characterRoot.transform.FindChild("Arm_F").GetComponent<tk2dSprite>().GetSpriteIdByName(characterRoot.name + "_arm_f");
				characterRoot.transform.FindChild("Arm_F").GetComponent<MeshRenderer>().enabled = true;
				characterRoot.transform.FindChild("Arm_B").GetComponent<MeshRenderer>().enabled = true;
			} else if(currentWeaponAttribute.weaponType == WeaponAttribute.WEAPON_TYPE._LONGARM) {
				characterRoot.transform.FindChild("Arm_F").GetComponent<tk2dSprite>().spriteId = characterRoot.transform.FindChild("Arm_F").GetComponent<tk2dSprite>().GetSpriteIdByName(characterRoot.name + "_arm_f_longarms");
				characterRoot.transform.FindChild("Arm_F").GetComponent<MeshRenderer>().enabled = true;
				characterRoot.transform.FindChild("Arm_B").GetComponent<MeshRenderer>().enabled = false;
			} else if(currentWeaponAttribute.weaponType == WeaponAttribute.WEAPON_TYPE._FULLARM) {
				characterRoot.transform.FindChild("Arm_F").GetComponent<MeshRenderer>().enabled = false;
				characterRoot.transform.FindChild("Arm_B").GetComponent<MeshRenderer>().enabled = true;
			} else if(currentWeaponAttribute.weaponType == WeaponAttribute.WEAPON_TYPE._TANK) {
				characterRoot.transform.FindChild("Arm_F").GetComponent<tk2dSprite>().spriteId = characterRoot.transform.FindChild("Arm_F").GetComponent<tk2dSprite>().GetSpriteIdByName(characterRoot.name + "_arm_f_longarms");
				characterRoot.transform.FindChild("Arm_F").GetComponent<MeshRenderer>().enabled = true;
				characterRoot.transform.FindChild("Arm_B").GetComponent<MeshRenderer>().enabled = false;
			} else {
				Debug.LogWarning("wrong weapon type");
				characterRoot.transform.FindChild("Arm_F").GetComponent<tk2dSprite>().spriteId = characterRoot.transform.FindChild("Arm_F").GetComponent<tk2dSprite>().GetSpriteIdByName(characterRoot.name + "_arm_f");
				characterRoot.transform.FindChild("Arm_F").GetComponent<MeshRenderer>().enabled = true;
				characterRoot.transform.FindChild("Arm_B").GetComponent<MeshRenderer>().enabled = true;
			}
			
			// Set Damage Object Parent
			if(currentWeapon.name.Contains("IonLaser") == false && currentWeapon.name.Contains("FlameThrower") == false) {
				GameObject damageObject = currentWeapon.GetComponent<WeaponAttribute>().damageObject;
				damageObject.transform.parent = this.gameObject.transform;
				damageObject.transform.localPosition = new Vector3(damageObject.GetComponent<DamageAttribute>().basePositionX, damageObject.GetComponent<DamageAttribute>().basePositionY, damageObject.GetComponent<DamageAttribute>().basePositionZ);
				damageObject.transform.localRotation = Quaternion.identity;
			}
		} else {
			characterRoot.transform.FindChild("Arm_F").GetComponent<tk2dSprite>().spriteId = characterRoot.transform.FindChild("Arm_F").GetComponent<tk2dSprite>().GetSpriteIdByName(characterRoot.name + "_arm_f");
			characterRoot.transform.FindChild("Arm_F").GetComponent<MeshRenderer>().enabled = true;
			characterRoot.transform.FindChild("Arm_B").GetComponent<MeshRenderer>().enabled = true;
		}
	}

	public void Fire() {
		// The fire direction follows facing: a positive scale x fires right.
		if(this.gameObject.transform.localScale.x > 0f) {
			currentWeapon.GetComponent<WeaponAttribute>().SetFireDirection(true);
		} else {
			currentWeapon.GetComponent<WeaponAttribute>().SetFireDirection(false);
		}
		currentWeapon.GetComponent<WeaponAttribute>().Fire();
	}
	
	/// <summary>
	/// Life is clamped at 0, and Die disables this component, so Update stops running.
	/// </summary>
	void CalcDamage(int damage) {
		if(isInvincible == false) {
			curLife -= damage;
			if(curLife <= 0) {
				curLife = 0;
				Die();
			}
		
			UpdateLifeBar();
		}
	}

	/// <summary>
	/// For external damage. Zeroing velocity and the attacker's x pick the blood side, as trigger
	/// hits do.
	/// </summary>
	public void SetDamage(int damage, float targetXPos) {
		CalcDamage(damage);

		movingVelocity = 0.0f;
		if(targetXPos > this.gameObject.transform.position.x) {
			onRightBlood = true;
		} else {
			onLeftBlood = true;
		}
	}

	/// <summary>
	/// Each side has a 0.2 s cooldown. Which point is used for a hit side swaps with the sign of
	/// the facing scale. Points above y=-0.3 spawn blood without a puddle, and lower ones with a
	/// puddle.
	/// </summary>
	void SetBloodFX() {
		rightBloodCooltime -= Time.deltaTime;
		leftBloodCooltime -= Time.deltaTime;
		
		if(onRightBlood) {
			if(rightBloodCooltime <= 0) {
				if(this.gameObject.transform.localScale.x > 0) {
					if(FXPoint_Right.transform.position.y > -0.3f) {
						GameObject.Find("FXManager").GetComponent<FXManager>().SpawnParticle(FX_NAME._BLOOD_NO_PUDDLE, FXPoint_Right.transform.position);
					} else {
						GameObject.Find("FXManager").GetComponent<FXManager>().SpawnParticle(FX_NAME._BLOOD, FXPoint_Right.transform.position);
					}
				} else {
					if(FXPoint_Left.transform.position.y > -0.3f) {
						GameObject.Find("FXManager").GetComponent<FXManager>().SpawnParticle(FX_NAME._BLOOD_NO_PUDDLE, FXPoint_Left.transform.position);
					} else {
						GameObject.Find("FXManager").GetComponent<FXManager>().SpawnParticle(FX_NAME._BLOOD, FXPoint_Left.transform.position);
					}
				}
				onRightBlood = false;
				rightBloodCooltime = 0.2f;
			} else {
				onRightBlood = false;
			}
		}
		if(onLeftBlood) {
			if(leftBloodCooltime <= 0) {
				if(this.gameObject.transform.localScale.x > 0) {
					if(FXPoint_Left.transform.position.y > -0.3f) {
						GameObject.Find("FXManager").GetComponent<FXManager>().SpawnParticle(FX_NAME._BLOOD_NO_PUDDLE, FXPoint_Left.transform.position);
					} else {
						GameObject.Find("FXManager").GetComponent<FXManager>().SpawnParticle(FX_NAME._BLOOD, FXPoint_Left.transform.position);
					}
				} else {
					if(FXPoint_Right.transform.position.y > -0.3f) {
						GameObject.Find("FXManager").GetComponent<FXManager>().SpawnParticle(FX_NAME._BLOOD_NO_PUDDLE, FXPoint_Right.transform.position);
					} else {
						GameObject.Find("FXManager").GetComponent<FXManager>().SpawnParticle(FX_NAME._BLOOD, FXPoint_Right.transform.position);
					}
				}
				onLeftBlood = false;
				leftBloodCooltime = 0.2f;
			} else {
				onLeftBlood = false;
			}
		}
	}

	private enum FACE_STATE {
		_NORMAL,
		_HITTED,
		_SMILE,
	}
	
	// face state
	void SetFaceState(FACE_STATE state) {
		if(currentFaceState != state) {
			string textureName = string.Empty;
			switch(state) {
			case FACE_STATE._NORMAL:
				textureName = characterRoot.name + "_head";
				break;
			case FACE_STATE._HITTED:
				textureName = characterRoot.name + "_head_hit";
				break;
			case FACE_STATE._SMILE:
				textureName = characterRoot.name + "_head_smile";
				break;
			}
			characterRoot.transform.FindChild("Head").gameObject.GetComponent<tk2dSprite>().spriteId = characterRoot.transform.FindChild("Head").gameObject.GetComponent<tk2dSprite>().GetSpriteIdByName(textureName);
			currentFaceState = state;
			currentFaceChangedTime = Time.time;
		}
	}

	/// <summary>
	/// Unlike Kill, this also notifies the StageManager on the stage object.
	/// </summary>
	void Die() {
		SetFaceState(FACE_STATE._HITTED);
		PlayAnimation(dieAnimationClip.name, true, true);
		this.enabled = false;
		GetComponent<BoxCollider>().enabled = false;
		stage.GetComponent<StageManager>().OnPlayerDie();
	}

	/// <summary>
	/// Ends any burning first so the visible character shows the smile and laugh.
	/// </summary>
	public void Laugh() {
		isBurning = false;
		burning.SetActive(false);
		characterRoot.SetActive(true);

		SetFaceState(FACE_STATE._SMILE);
		PlayAnimation(laughAnimationClip.name, false, true);
		this.enabled = false;
		GetComponent<BoxCollider>().enabled = false;
	}	
	
	/// <summary>
	/// Unequipping leaves currentWeapon null, and the component is disabled as well.
	/// </summary>
	public void Cry() {
		SetCurrentWeapon(null);
		PlayAnimation(cryAnimationClip.name, false, true);
		this.enabled = false;
		GetComponent<BoxCollider>().enabled = false;
	}	

	public bool IsHoleIn() {
		return isHoleIn;
	}

	/// <summary>
	/// With checkPlaying, a clip already playing is not restarted, so looping clips can be
	/// requested every frame. A clip that was never registered logs an error.
	/// </summary>
	void PlayAnimation(string clipName, bool checkPlaying, bool crossFade) {
		if(characterRoot.animation.GetClip(clipName) != null) {
			if(checkPlaying) {
				if(characterRoot.animation.IsPlaying(clipName) == false) {
					if(crossFade) {
						characterRoot.animation.CrossFade(clipName);
					} else {
						characterRoot.animation.Play(clipName);
					}
				}
			} else {
				if(crossFade) {
					characterRoot.animation.CrossFade(clipName);
				} else {
					characterRoot.animation.Play(clipName);
				}
			}
		} else {
			Debug.LogError("ERROR : ANIMATION CLIP NOT EXIST");
		}
	}

	// etc
	public void ForceMove(string type, float x, float y, float time) {
		if(isControlEnable) {
			isControlEnable = false;
		}
		if(type == "to") {
			iTween.MoveTo(this.gameObject, iTween.Hash("x", x, "y", y, "easetype", "linear", "time", time, "oncomplete", "ForceMoveEnd", "oncompletetarget", gameObject));
		} else if(type == "add") {
			iTween.MoveAdd(this.gameObject, iTween.Hash("x", x, "y", y, "easetype", "linear", "time", time, "oncomplete", "ForceMoveEnd", "oncompletetarget", gameObject));
		} else {
			Debug.LogError("type wrong.");
		}

		if(currentWeapon.GetComponent<WeaponAttribute>().weaponType == WeaponAttribute.WEAPON_TYPE._MELEE) {
			PlayAnimation(walkAnimationClips[0].name, true, true);
		} else if(currentWeapon.GetComponent<WeaponAttribute>().weaponType == WeaponAttribute.WEAPON_TYPE._ONEHANDGUN) {
			PlayAnimation(walkAnimationClips[0].name, true, true);
		} else if(currentWeapon.GetComponent<WeaponAttribute>().weaponType == WeaponAttribute.WEAPON_TYPE._LONGARM) {
			PlayAnimation(walkAnimationClips[1].name, true, true);
		} else if(currentWeapon.GetComponent<WeaponAttribute>().weaponType == WeaponAttribute.WEAPON_TYPE._FULLARM) {
			PlayAnimation(walkAnimationClips[2].name, true, true);
		} else if(currentWeapon.GetComponent<WeaponAttribute>().weaponType == WeaponAttribute.WEAPON_TYPE._TANK) {
			PlayAnimation(walkAnimationClips[3].name, true, true);
		}
	}

	public void ForceMoveEnd() {
		PlayAnimation(idleAnimationClip.name, true, true);
	}

	/// <summary>
	/// Rises 0.1 plus any positive addYPos over 0.5 s, then ForceJupmDown drops 0.1 minus the
	/// passed offset. For example, 0.2 gives up 0.3 and down 0.1, net +0.2. -0.2 gives up 0.1 and
	/// down 0.3, net -0.2.
	/// </summary>
	public void ForceJump(float addXPos, float addYPos) {
		if(isControlEnable) {
			isControlEnable = false;
		}
		if(addYPos > 0.0f) {
			iTween.MoveAdd(this.gameObject, iTween.Hash("x", addXPos, "y", 0.1f + addYPos, "easetype", "easeOutSine", "time", 0.5f, "oncomplete", "ForceJupmDown", "oncompletetarget", gameObject, "oncompleteparams", 0f));
		} else if(addYPos < 0.0f) {
			iTween.MoveAdd(this.gameObject, iTween.Hash("x", addXPos, "y", 0.1f, "easetype", "easeOutSine", "time", 0.5f, "oncomplete", "ForceJupmDown", "oncompletetarget", gameObject, "oncompleteparams", addYPos));
		} else {
			iTween.MoveAdd(this.gameObject, iTween.Hash("x", addXPos, "y", 0.1f, "easetype", "easeOutSine", "time", 0.5f, "oncomplete", "ForceJupmDown", "oncompletetarget", gameObject, "oncompleteparams", 0f));
		}
		PlayAnimation(jumpAnimationClip.name, true, true);
	}
	
	/// <summary>
	/// isFalling only matters once control returns, because Update exits before gravity while
	/// control is disabled.
	/// </summary>
	public void ForceJupmDown(float addY) {
		iTween.MoveAdd(this.gameObject, iTween.Hash("y", -0.1f + addY, "easetype", "easeInSine", "time", 0.5f));
		isFalling = true;
	}

	public void SetFirstWeapon() {
		if(isPreDelay == false && isAfterDelay == false && isCoolTime == false) {
			if(currentWeapon != firstWeapon) {
				SetCurrentWeapon(firstWeapon);
				AudioController.Play("select_melee");
			}
			CheckWeaponTypeAndAction();
		}
	}

	/// <summary>
	/// Switching and attacking take separate presses, which is why Update triggers a fire on the
	/// second press.
	/// </summary>
	public void SetSecondWeapon() {
		if(isPreDelay == false && isAfterDelay == false && isCoolTime == false) {
			if(currentWeapon != secondWeapon) {
				SetCurrentWeapon(secondWeapon);
				AudioController.Play("select_range");
			} else {
				CheckWeaponTypeAndAction();
			}
		}
	}
	
	public void SetSecondWeaponWaterCanon() {
		// Spawned 10 units up, then reparented onto the character by SetCurrentWeapon.
		secondWeapon = (GameObject)Instantiate(Resources.Load("Prefabs/Weapons/WaterCanon", typeof(GameObject)), Vector3.up * 10, Quaternion.identity);
		SetCurrentWeapon(secondWeapon);
	}
	
	public void SetMeleeWeaponWithFireax() {
		firstWeapon = (GameObject)Instantiate(Resources.Load("Prefabs/Weapons/FireAx", typeof(GameObject)), Vector3.up * 10, Quaternion.identity);
		firstWeapon.name = firstWeapon.name.Replace("(Clone)",string.Empty);
		SetCurrentWeapon(firstWeapon);
	}

	private void CheckWeaponTypeAndAction() {
		// Acts only with infinite or remaining bullets. It plays the type's clip, then starts
		// either the pre-delay wait or the fire-rate cooldown with an immediate Fire.
		if(currentWeapon.GetComponent<WeaponAttribute>().infinityBulletCount || currentWeapon.GetComponent<WeaponAttribute>().currentBulletCount > 0) {
			if(currentWeapon.GetComponent<WeaponAttribute>().weaponType == WeaponAttribute.WEAPON_TYPE._MELEE) {
				PlayAnimation(swingAnimationClip.name, false, true);
			} else if(currentWeapon.GetComponent<WeaponAttribute>().weaponType == WeaponAttribute.WEAPON_TYPE._ONEHANDGUN) {
				characterRoot.animation.Blend(shootAnimationClips[0].name, 1f, 0f);
			} else if(currentWeapon.GetComponent<WeaponAttribute>().weaponType == WeaponAttribute.WEAPON_TYPE._LONGARM) {
				characterRoot.animation.Blend(shootAnimationClips[1].name, 1f, 0f);
			} else if(currentWeapon.GetComponent<WeaponAttribute>().weaponType == WeaponAttribute.WEAPON_TYPE._FULLARM) {
				characterRoot.animation.Blend(shootAnimationClips[2].name, 1f, 0f);
			} else if(currentWeapon.GetComponent<WeaponAttribute>().weaponType == WeaponAttribute.WEAPON_TYPE._TANK) {
				characterRoot.animation.Blend(shootAnimationClips[3].name, 1f, 0f);
			} else if(currentWeapon.GetComponent<WeaponAttribute>().weaponType == WeaponAttribute.WEAPON_TYPE._DAMAGE_AREA) {
				PlayAnimation(swingAnimationClip.name, false, true);
			} else if(currentWeapon.GetComponent<WeaponAttribute>().weaponType == WeaponAttribute.WEAPON_TYPE._BULLET) {
				PlayAnimation(shootAnimationClips[0].name, false, false);
			}
			
			// 무기 쿨타임 설정
			if(currentWeapon.GetComponent<WeaponAttribute>().preDelay > 0f) {
				isPreDelay = true;
				lastFireTime = Time.time;
			} else {
				isCoolTime = true;
				lastFireTime = Time.time;
				Fire();
			}
		}
	}
	
	// money
	public void AddMoney(int earnings) {
		money += earnings;
		UpdateMoney();
	}

	private void UpdateLifeBar() {
		// The life bar width is the life fraction. For example, 30 of 100 gives x scale 0.3.
		HUDLifeBar.transform.localScale = new Vector3((float)curLife / (float)DefineClass.playerMaxLife, 1, 1);
	}

	private void UpdateMoney() {
		HUDMoney.GetComponent<tk2dTextMesh>().text = "$ " + money.ToString();
		HUDMoney.GetComponent<tk2dTextMesh>().Commit();
	}

	/// <summary>
	/// The HUD icon clip and tilt follow the slot index. The count shown is the ranged weapon's,
	/// even while the melee weapon is held.
	/// </summary>
	private void UpdateRangeWeaponInfo() {
		string weaponName = string.Empty;
		switch(currentSecondWeaponIndex) {
		case 0:
			weaponName = "pistol_nohand";
			HUDRangeWeapon.transform.localRotation = Quaternion.identity;
			break;
		case 1:
			weaponName = "rubbergun_nohand";
			HUDRangeWeapon.transform.localRotation = Quaternion.Euler(new Vector3(0f, 0f, -20f));
			break;
		case 2:
			weaponName = "Taser_nohand";
			HUDRangeWeapon.transform.localRotation = Quaternion.identity;
			break;
		case 3:
			weaponName = "shotgun_nohand";
			HUDRangeWeapon.transform.localRotation = Quaternion.Euler(new Vector3(0f, 0f, -20f));
			break;
		case 4:
			weaponName = "m16_nohand";
			HUDRangeWeapon.transform.localRotation = Quaternion.Euler(new Vector3(0f, 0f, -20f));
			break;
		case 5:
			weaponName = "rpg_nohand";
			HUDRangeWeapon.transform.localRotation = Quaternion.Euler(new Vector3(0f, 0f, -20f));
			break;
		case 6:
			weaponName = "flamethrower_nohand";
			HUDRangeWeapon.transform.localRotation = Quaternion.identity;
			break;
		case 7:
			weaponName = "IonLaser";
			HUDRangeWeapon.transform.localRotation = Quaternion.identity;
			break;
		}
		HUDRangeWeapon.GetComponent<tk2dAnimatedSprite>().clipId = HUDRangeWeapon.GetComponent<tk2dAnimatedSprite>().GetClipIdByName(weaponName);
		HUDRangeWeapon.GetComponent<tk2dAnimatedSprite>().Play();
		HUDBulletCount.GetComponent<tk2dTextMesh>().text = secondWeapon.GetComponent<WeaponAttribute>().currentBulletCount.ToString();
		HUDBulletCount.GetComponent<tk2dTextMesh>().Commit();
	}

	public void HoleInActionTail() {
		// Second stage of the dive: the player sinks to the manhole's x at y=-0.7, then
		// HoleInActionEnd closes the cap.
		iTween.MoveTo(gameObject, iTween.Hash("x", manholeObject.transform.position.x, "y", -0.7f, "z", -0.1f, "easetype", "easeInExpo", "time", 0.3f, "oncomplete", "HoleInActionEnd"));
	}

	public void HoleInActionEnd() {
		manholeObject.transform.FindChild("Cap").animation.Play("Close");
		// Showing HoleOut is what lets Update turn move input into a hole exit.
		HUDHoleOut.SetActive(true);
		characterRoot.SetActive(false);
	}

	public void HoleOutActionTail() {
	}

	public void HoleOutActionStart() {
		characterRoot.SetActive(true);
	}

	public void HoleOutActionEnd() {
		manholeObject.transform.FindChild("Cap").animation.Play("Close");
		GetComponent<BoxCollider>().enabled = true;
		isHoleIn = false;
		isFalling = true;
		// Ends the hiding state. isFalling lets the airborne branch settle the player back onto
		// the ground.
		isControlEnable = true;
	}

	// save
	public void PushPlayData() {
		if(GameplayDataManager.selectedPlaySide == "A") {
			GameplayDataManager.sideAData.money = money;
			GameplayDataManager.sideAData.playerLife = curLife;
		} else if(GameplayDataManager.selectedPlaySide == "B") {
			GameplayDataManager.sideBData.money = money;
			GameplayDataManager.sideBData.playerLife = curLife;
		}
	}

	public void Kill() {
		SetFaceState(FACE_STATE._HITTED);
		PlayAnimation(dieAnimationClip.name, true, true);
		this.enabled = false;
		GetComponent<BoxCollider>().enabled = false;
	}

	/// <summary>
	/// Drops the weapon, attaches the shell to the back arm and plays a shell-throw clip loaded at
	/// runtime. Disabling the component stops Update.
	/// </summary>
	public void ThrowSmoke(GameObject shell) {
		SetCurrentWeapon(null);
		this.enabled = false;

		SetFaceState(FACE_STATE._SMILE);

		shell.transform.parent = characterRoot.transform.FindChild("Arm_B");
		shell.transform.localPosition = new Vector3(0.09075082f, -0.005228571f, -0.01f);

		// shell throw animation
		AnimationClip shellThrowClip = (AnimationClip)Resources.Load("Animations/shellthrow", typeof(AnimationClip));
		characterRoot.animation.AddClip(shellThrowClip, shellThrowClip.name);
		characterRoot.animation.Play(shellThrowClip.name);
	}
	
	// 레이저 무기
	public void FireLaser() {
		// Starts the 0.54 s laser lock that Update counts down.
		laserOn = true;
		laserTime = 0.54f;
	}
}
