/*
 * A destructible heap whose life grows with the stage difficulty. Hits from player_attack triggers
 * or ray bullets spawn smoke on the struck side, subtract the bullet's damage and remove the
 * bullet. Each surviving hit shakes the heap and hides child pieces as life falls. When life
 * reaches zero, the next Update releases the player's move limit on the side the player stands, if
 * the player was inside the trigger, and then destroys the heap. OnTriggerStay records the player,
 * and Update clears that record every frame.
 */
using UnityEngine;

public class Stage4TrashHeapController : MonoBehaviour
{
	public GameObject FXPoint_Left;
	public GameObject FXPoint_Right;
	public int maxLife;
	public int curLife;
	/// <summary>
	/// Set by a killing hit; destruction waits for Update so the player's move limit is released
	/// first.
	/// </summary>
	private bool willDestroy = false;
	private bool isStayPlayer = false;
	private GameObject player = null;
	
	void Start()
	{
		// The bonus is half of maxLife times the difficulty, truncated: with maxLife 5 and
		// difficulty 1, 5 + (int)2.5 gives 7.
		maxLife = maxLife + (int)((maxLife * GameObject.Find("Stage").GetComponent<StageManager> ().GetDifficulty()) * 0.5f);
		curLife = maxLife;
	}
	
	public virtual void OnTriggerEnter(Collider other)
	{
		if(other.gameObject.layer == LayerMask.NameToLayer("player_attack"))
		{
			//	SMOKE EFFECT
			if(other.gameObject.transform.position.x > this.gameObject.transform.position.x)
			{
				GameObject.Find ("FXManager").GetComponent<FXManager> ().SpawnParticle (FX_NAME._SMOKE_PUFFS, FXPoint_Right.transform.position);
			}
			else
			{
				GameObject.Find ("FXManager").GetComponent<FXManager> ().SpawnParticle (FX_NAME._SMOKE_PUFFS, FXPoint_Left.transform.position);
			}
			
			//	DMAGE HANDLING
			if(other.GetComponent<DamageAttribute>() != null)
			{
				// A collider without a DamageAttribute still causes smoke and a shake, but no
				// damage.
				curLife -= other.gameObject.GetComponent<DamageAttribute>().GetDamage();
				other.GetComponent<DamageAttribute>().BulletDestroy();
			}
			if(curLife <= 0)
			{
				willDestroy = true;
			}
			else
			{
				Shake ();
				// The float casts keep the ratio from rounding to zero. With maxLife 20, life 11
				// (0.55) hides pieces 2 and 3, and life 5 (0.25) also hides piece 4.
				if((float)curLife / (float)maxLife < 0.6f)
				{
					this.gameObject.transform.FindChild("2").gameObject.SetActive(false);
					this.gameObject.transform.FindChild("3").gameObject.SetActive(false);
				}
				if((float)curLife / (float)maxLife < 0.3f)
				{
					this.gameObject.transform.FindChild("4").gameObject.SetActive(false);
				}
			}
		}
	}
	
	/// <summary>
	/// Does the same as a player_attack trigger hit, for bullets that report their hit directly.
	/// </summary>
	public void OnRayBulletHitted(GameObject bullet)
	{
		//	SMOKE EFFECT
		if(bullet.transform.position.x > this.gameObject.transform.position.x)
		{
			GameObject.Find ("FXManager").GetComponent<FXManager> ().SpawnParticle (FX_NAME._SMOKE_PUFFS, FXPoint_Right.transform.position);
		}
		else
		{
			GameObject.Find ("FXManager").GetComponent<FXManager> ().SpawnParticle (FX_NAME._SMOKE_PUFFS, FXPoint_Left.transform.position);
		}
		
		//	DMAGE HANDLING
		if(bullet.GetComponent<DamageAttribute>() != null)
		{
			curLife -= bullet.gameObject.GetComponent<DamageAttribute>().GetDamage();
			bullet.GetComponent<DamageAttribute>().BulletDestroy();
		}
		if(curLife <= 0)
		{
			willDestroy = true;
		}
		else
		{
			Shake ();
			if((float)curLife / (float)maxLife < 0.6f)
			{
				this.gameObject.transform.FindChild("2").gameObject.SetActive(false);
				this.gameObject.transform.FindChild("3").gameObject.SetActive(false);
			}
			if((float)curLife / (float)maxLife < 0.3f)
			{
				this.gameObject.transform.FindChild("4").gameObject.SetActive(false);
			}
		}
	}
	
	void OnTriggerStay(Collider other)
	{
		// Update clears both values after each use, so the player counts as present only if this
		// ran since the last Update.
		if(other.gameObject.layer == LayerMask.NameToLayer("player"))
		{
			isStayPlayer = true;
			player = other.gameObject;
		}
	}
	
	void Update()
	{
		if(willDestroy == true)
		{
			if(isStayPlayer == true)
			{
				// With the player right of the heap the left limit is reset, otherwise the right
				// limit.
				if(player.transform.position.x > this.gameObject.transform.position.x)
				{
					player.GetComponent<PlayerController>().ResetMoveLimitLeft();
				}
				else
				{
					player.GetComponent<PlayerController>().ResetMoveLimitRight();
				}
			}
			Destroy ();
		}
		
		isStayPlayer = false;
		player = null;
	}
	
	public void Destroy()
	{
		// The call with an argument resolves to UnityEngine.Object.Destroy, not this parameterless
		// method.
		Destroy (this.gameObject);
	}
	
	void Shake()
	{
		// Shakes by 0.03 in x and 0.05 in y for 0.2 seconds.
		iTween.ShakePosition(gameObject, new Vector3(0.03f,0.05f,0), 0.2f);
	}
}
