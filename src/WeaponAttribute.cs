/*
 * Fires a weapon by spawning or activating its damage object, which is kept as a hidden,
 * collider-less template. Fire reads the template's DamageAttribute type and places the result: a
 * copy under the template's parent, a copy in world space under the "BulletRoot" object, or, for
 * enemy area attacks, the template itself. SetFireDirection and SetPlayerPosition store the values
 * that the later Fire calls pass to the spawned DamageAttribute. Update hides the template again
 * once its DamageAttribute reports it is no longer really active.
 */
using UnityEngine;

public class WeaponAttribute : MonoBehaviour {
	public enum WEAPON_TYPE{
		_DAMAGE_AREA,
		_BULLET,
		_MELEE,
		_ONEHANDGUN,
		_LONGARM,
		_FULLARM,
		_TANK,
	}
	public WEAPON_TYPE weaponType;
	public string jointParentName;
	public Vector3 jointLocalPosition;

	public GameObject damageObject;
	public GameObject tank;
	public int maxBulletCount;
	public int baseBulletCount;
	public int currentBulletCount;
	public bool infinityBulletCount = true;

	public float fireRate;
	public float preDelay;
	public float afterDelay;

	public bool autoFireEnalbe;
	/// <summary>
	/// Set only through SetFireDirection; passed to flat, curved, water-cannon and ray bullets when
	/// they are activated.
	/// </summary>
	private bool fireDirection;

	/// <summary>
	/// Stays at the origin until SetPlayerPosition is called; only curved, water-cannon and ray
	/// bullets receive it.
	/// </summary>
	Vector3 playerPosition = Vector3.zero;
	// Use this for initialization
	void Start () {
		// The template starts hidden with its collider off, so it can deal no damage until Fire
		// copies or activates it.
		damageObject.SetActive(false);
		if(damageObject.collider != null){
			damageObject.collider.enabled = false;
		}
	}

	void OnEnable(){
		damageObject.SetActive(false);
		if(damageObject.collider != null){
			damageObject.collider.enabled = false;
		}
	}
	// Update is called once per frame
	void Update () {
		// Enemy area attacks activate the template itself, so it is switched off again here once
		// its DamageAttribute is no longer really active.
		if(damageObject.activeInHierarchy){
			if(!damageObject.GetComponent<DamageAttribute>().isActiveReal){
				damageObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Changing the weapon's visibility always resets the template to hidden with its collider off.
	/// </summary>
	public void SetActive(bool b){
		gameObject.SetActive(b);
		damageObject.SetActive(false);
		if(damageObject.collider != null){
			damageObject.collider.enabled = false;
		}
	}

	public void SetFireDirection(bool dir){
		fireDirection = dir;
	}

	public void SetPlayerPosition(Vector3 pos){
		playerPosition = pos;
	}

	public void Fire(){
		// Each shot lowers the count by one unless infinityBulletCount is set; the decrement
		// happens before any damage object is spawned.
		if(!infinityBulletCount)
			currentBulletCount--;

		DamageAttribute atr = damageObject.GetComponent<DamageAttribute>();
		if(atr.damageType == DamageAttribute.DAMAGE_TYPE._AREA_HIT){
			if(damageObject.layer == LayerMask.NameToLayer("player_attack")){
				GameObject shootobj = null;
				// Laser and flame copies stay under the template's parent with its local
				// transform, so they follow the weapon as it moves.
				if(damageObject.name.Contains("laser")){
					shootobj = Instantiate(damageObject) as GameObject;
					foreach( Transform t in  shootobj.transform){
						// The copy's children are switched off; the flame copy below keeps its
						// children as they are.
						t.gameObject.SetActive(false);
					}
					shootobj.transform.parent = damageObject.transform.parent;
					shootobj.transform.localPosition = damageObject.transform.localPosition;
					shootobj.transform.localRotation = damageObject.transform.localRotation;
					shootobj.transform.localScale = damageObject.transform.localScale;

				}
				else if(damageObject.name.Contains("Flame")){
					shootobj = Instantiate(damageObject) as GameObject;
					shootobj.transform.parent = damageObject.transform.parent;
					shootobj.transform.localPosition = damageObject.transform.localPosition;
					shootobj.transform.localRotation = damageObject.transform.localRotation;
					shootobj.transform.localScale = damageObject.transform.localScale;

					AudioController.Play("burner_01");
				}
				else{
					shootobj = Instantiate(damageObject) as GameObject;
					foreach( Transform t in  shootobj.transform){
						t.gameObject.SetActive(false);
					}
					// Other player area attacks are detached into world space at the template's
					// position, with z set to -0.1 and no rotation.
					shootobj.transform.parent = GameObject.Find("BulletRoot").transform;
					Vector3 pos = damageObject.transform.position;
					pos.z = -0.1f;
					shootobj.transform.position = pos;
					shootobj.transform.rotation = Quaternion.identity;
					Vector3 scale = Vector3.one;
					// A negative world x scale means the weapon is mirrored. For example, a parent
					// scaled -1 on x gives a copy scaled (-1, 1, 1) under BulletRoot.
					if(damageObject.transform.lossyScale.x < 0){
						scale.x = -1;
					}
					shootobj.transform.localScale = scale;

					if(gameObject.name.Contains("ShotGun")){
						AudioController.Play("shotgun");
					}
					else{
						AudioController.Play("whip");
					}

				}

				shootobj.GetComponent<DamageAttribute>().Active();

			}
			else if(damageObject.layer == LayerMask.NameToLayer("enemy_attack")){
				// Enemy area attacks reuse the template instead of a copy, so the template stays
				// at most one live hit at a time.
				damageObject.GetComponent<DamageAttribute>().Active();

				AudioController.Play("whip");
			}

		}
		if(atr.damageType == DamageAttribute.DAMAGE_TYPE._BULLET_FLAT){
			GameObject bullet = Instantiate(damageObject) as GameObject;
			if(bullet.layer == LayerMask.NameToLayer("enemy_attack")){ 
				// The base position is applied as a local position under the template's parent.
				// Moving the bullet to BulletRoot afterward keeps that world position, because
				// setting the parent preserves world placement.
				bullet.transform.parent = damageObject.transform.parent;
				Vector3 pos = new Vector3(damageObject.GetComponent<DamageAttribute>().basePositionX, damageObject.GetComponent<DamageAttribute>().basePositionY,damageObject.GetComponent<DamageAttribute>().basePositionZ);
				pos.z =-2f;
				bullet.transform.localPosition = pos;
				bullet.transform.parent = GameObject.Find("BulletRoot").transform;
			}
			else{
				bullet.transform.parent = GameObject.Find("BulletRoot").transform;
				Vector3 pos = damageObject.transform.position;
				pos.z = -2f;
				bullet.transform.position = pos;
			}
			bullet.transform.rotation = Quaternion.identity;
			Vector3 scale = Vector3.one;
			if(damageObject.transform.lossyScale.x < 0){
				scale.x = -1;
			}
			bullet.transform.localScale = scale;
			bullet.GetComponent<DamageAttribute>().Active(fireDirection);

			if(gameObject.name.Contains("Pistol")){
				AudioController.Play("pistol");
			}
			else if(gameObject.name.Contains("Rubber")){
				AudioController.Play("plasticbullet");
			}
			else if(gameObject.name.Contains("Taiser")){
				AudioController.Play("tama1");
			}
			else if(gameObject.name.Contains("RPG")){
				AudioController.Play("rpg");
			}
			else if(gameObject.name.Contains("Driver")){
				AudioController.Play("whip");
			}

		}
		if(atr.damageType == DamageAttribute.DAMAGE_TYPE._BULLET_FALL){
			GameObject bullet = Instantiate(damageObject) as GameObject;
			bullet.transform.parent = GameObject.Find("BulletRoot").transform;
			Vector3 pos = damageObject.transform.position;
			pos.z = -0.1f;
			bullet.transform.position = pos;
			// Falling bullets always point along a 270 degree z rotation and are never mirrored.
			bullet.transform.rotation = Quaternion.Euler(0,0,270);
			bullet.transform.localScale = Vector3.one;
			bullet.GetComponent<DamageAttribute>().Active();

		}
		if(atr.damageType == DamageAttribute.DAMAGE_TYPE._BULLET_CURVED){
			GameObject bullet = Instantiate(damageObject) as GameObject;
			bullet.transform.parent = GameObject.Find("BulletRoot").transform;
			Vector3 pos = damageObject.transform.position;
			pos.z = -0.1f;
			bullet.transform.position = pos;
			bullet.transform.rotation = Quaternion.identity;
			Vector3 scale = Vector3.one;
			if(damageObject.transform.lossyScale.x < 0){
				scale.x = -1;
			}
			bullet.transform.localScale = scale;
			bullet.GetComponent<DamageAttribute>().Active(fireDirection,playerPosition);

		}
		if(atr.damageType == DamageAttribute.DAMAGE_TYPE._WATERCANON){
			GameObject bullet = Instantiate(damageObject) as GameObject;
			bullet.transform.parent = GameObject.Find("BulletRoot").transform;
			Vector3 pos = damageObject.transform.position;
			pos.z = -0.1f;
			bullet.transform.position = pos;
			bullet.transform.rotation = Quaternion.identity;
			Vector3 scale = Vector3.one;
			if(damageObject.transform.lossyScale.x < 0){
				scale.x = -1;
			}
			bullet.transform.localScale = scale;
			// The water cannon also spawns a left or right particle effect at the template's
			// position, chosen by fireDirection.
			bullet.GetComponent<DamageAttribute>().Active(fireDirection,playerPosition);

			if(fireDirection){
				GameObject.Find("FXManager").GetComponent<FXManager>().SpawnParticle(FX_NAME._WATERCANON_RIGHT,damageObject.transform.position);
			}
			else{
				GameObject.Find("FXManager").GetComponent<FXManager>().SpawnParticle(FX_NAME._WATERCANON_LEFT,damageObject.transform.position);
			}

		}
		if(atr.damageType == DamageAttribute.DAMAGE_TYPE._BULLET_RAY){
			GameObject bullet = Instantiate(damageObject) as GameObject;
			bullet.transform.parent = GameObject.Find("BulletRoot").transform;

			Vector3 pos = damageObject.transform.position;
			pos.z = -0.1f;
			bullet.transform.position = pos;
			bullet.transform.rotation = Quaternion.identity;
			Vector3 scale = Vector3.one;
			if(damageObject.transform.lossyScale.x < 0){
				scale.x = -1;
			}
			bullet.transform.localScale = scale;
			bullet.GetComponent<DamageAttribute>().Active(fireDirection,playerPosition);
			AudioController.Play("m16");

		}
	}
	//--추가 사격.
	public void AddBullet(int cnt) {
		// The total is capped at maxBulletCount. For example, 8 + 5 with a maximum of 10 gives 10.
		// A negative cnt lowers the count with no floor.
		this.currentBulletCount+=cnt;
		if(currentBulletCount > maxBulletCount) {
			currentBulletCount = maxBulletCount;
		}
	}
	public void SetDifficulty(int difficulty){
		// Difficulty goes to the template, so copies made afterward start from the template's
		// state.
		damageObject.GetComponent<DamageAttribute>().SetDifficulty(difficulty);
	}
}
