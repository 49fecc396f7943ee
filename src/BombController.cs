/*
 * Flies a bomb on an arc and explodes it on landing. Active sets gravity and an upward start speed
 * from the distance to the player; each fixed frame Update, while the damage type is curved
 * bullet, shifts it sideways, drops it by the fall speed and adds gravity. A downward raycast on
 * the field layer detects landing and calls Boom.
 */
using UnityEngine;

public class BombController : CurvedBulletBaseController
{
	private FixedFrameManager FFM;
	
	private DamageAttribute damageAttributeScript;
	
	private float fallDownVelocity;
	private float constGravityAcc = 0.002f;
	
	private bool isMoveEnabled = true;
	
	// Use this for initialization
	void Start ()
	{
		FFM = GameObject.Find("FixedFrameObject").GetComponent<FixedFrameManager>();
		
		damageAttributeScript = this.gameObject.GetComponent<DamageAttribute>();
	}
	
	// Update is called once per frame
	void Update ()
	{
		// fixed frame
		if(FFM.IsFixedFrame() && damageAttributeScript.damageType==DamageAttribute.DAMAGE_TYPE._BULLET_CURVED && isMoveEnabled)
		{
			// horizontal move
			if(damageAttributeScript.bulletMoveDirection){
				this.gameObject.transform.position += Vector3.right * damageAttributeScript.constBulletMoveForce;
			}else{
				this.gameObject.transform.position -= Vector3.right * damageAttributeScript.constBulletMoveForce;
			}
			
			Vector3 temp = this.gameObject.transform.position;
			
			RaycastHit hit;
			if(Physics.Raycast(new Ray(temp, -Vector3.up), out hit, 10f, 1<<LayerMask.NameToLayer("field")))
			{
				// Landing is when the ground is closer than this frame's drop; the drop is clamped
				// to the hit distance so the last step ends on the surface.
				if(hit.distance < fallDownVelocity)
				{
					fallDownVelocity = hit.distance;
					isMoveEnabled = false;
					Boom();
				}
			}
			
			// vertical move
			temp.y -= fallDownVelocity;
			this.gameObject.transform.position = temp;
			fallDownVelocity += constGravityAcc;
		}
	}
	
	public override void Active(bool dir, Vector3 playerPos)
	{
		float distance = Mathf.Abs(playerPos.x - this.gameObject.transform.position.x);
		if(distance < 0.5f)
		{
			distance = 0.5f;
			
		}else if(distance > 3f)
		{	
			distance = 3f;
		}
		
		// Distance is clamped to 0.5..3, so gravity runs from 0.005 at 0.5 units down to 0 at 3
		// units; the start speed -g*t with t = steps/2 reaches zero after t frames, so the arc
		// peaks about halfway through the horizontal steps.
		constGravityAcc = 0.005f - 0.002f * (distance - 0.5f);
		
		if(damageAttributeScript==null){
			damageAttributeScript = this.gameObject.GetComponent<DamageAttribute>();
		}
		int steps = (int)(distance / damageAttributeScript.constBulletMoveForce) + 1;
		float t = steps * 0.5f;
		fallDownVelocity = -constGravityAcc * t;
	}
	
	void Boom()
	{
		iTween.Stop(this.gameObject);
		this.gameObject.transform.rotation = Quaternion.identity;
		
		GameObject.Find("FXManager").GetComponent<FXManager>().SpawnParticle(FX_NAME._EXPLOSION_SMALL, this.gameObject.transform.position);
		
		float distance = this.gameObject.transform.position.x - GameObject.Find("Player").transform.position.x;
		GameObject.Find("Player").GetComponent<PlayerController>().Exploded("small", distance);
		
		Destroy(this.gameObject);
	}
}
