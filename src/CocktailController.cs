/*
 * Flies a thrown bottle along an arc and turns it into a lingering fire area where it lands.
 * Active must run first to shape the arc from the gap to the player. After that, Update moves the
 * bottle once per fixed frame: sideways by a fixed step, and down by fallDownVelocity, which
 * gravity increases each frame. A downward raycast against the field layer detects landing, and
 * BreakBottle then swaps the sprite, plays the sounds and changes the damage type. Drop instead
 * lets the bottle sink straight down until it is destroyed.
 */
using UnityEngine;

public class CocktailController : CurvedBulletBaseController 
{
    //상수값
    private float constGravityAcc = 0.002f;
    private bool isMoveEnabled = true;
    
    private FixedFrameManager FFM;
    private DamageAttribute damageAttributeScript;
    
    /// <summary>
    /// Vertical step per fixed frame, subtracted from y, so a negative value lifts the bottle.
    /// Active makes it negative at launch and Update adds constGravityAcc every frame.
    /// </summary>
    private float fallDownVelocity;
    
    private bool isDrop;
	// Use this for initialization
	void Start () {
        FFM = GameObject.Find("FixedFrameObject").GetComponent<FixedFrameManager>();
        damageAttributeScript = this.gameObject.GetComponent<DamageAttribute>();
	}
	
	// Update is called once per frame
	void Update () {

        if (FFM.IsFixedFrame() == true)
        {
            // After BreakBottle switches the type to _AREA_CONTINUOUS, the bottle no longer moves,
            // since that branch does nothing.
            if (damageAttributeScript.damageType == DamageAttribute.DAMAGE_TYPE._BULLET_CURVED)
            {
                if (isMoveEnabled == true)
                {
                    if (isDrop == false)
                    {
                        if (damageAttributeScript.bulletMoveDirection == true)
                        {
                            this.gameObject.transform.position += Vector3.right * damageAttributeScript.constBulletMoveForce;
                        }
                        else
                        {
                            this.gameObject.transform.position -= Vector3.right * damageAttributeScript.constBulletMoveForce;
                        }

                        Vector3 curPos = this.gameObject.transform.position;

                        RaycastHit hit;

                        // Looks up to 10 units below the bottle for the field layer. If the ground
                        // is closer than this frame's drop, the drop is cut to exactly that
                        // distance, so the bottle lands on the surface instead of passing through
                        // it and its flight ends.
                        if (Physics.Raycast(new Ray(curPos, Vector3.down * 1f), out hit, 10f, 1 << LayerMask.NameToLayer("field")))
                        {
                            if (hit.distance < fallDownVelocity)
                            {
                                fallDownVelocity = hit.distance;

                                isMoveEnabled = false;
                                BreakBottle();
                            }
                        }

                        curPos.y -= fallDownVelocity;

                        this.gameObject.transform.position = curPos;

                        fallDownVelocity += constGravityAcc;
                    }
                    else
                    {
                        // A dropped bottle ignores the arc and sinks 0.05 per frame until it is
                        // below y -2, then destroys itself.
                        Vector3 curPos = this.gameObject.transform.position;
                        curPos.y -= 0.05f;
                        this.gameObject.transform.position = curPos;

                        if(curPos.y < -2f)
                        {
                            Destroy(this.gameObject);
                        }
                    }
                }
            }
            else if (damageAttributeScript.damageType == DamageAttribute.DAMAGE_TYPE._AREA_CONTINUOUS)
            {

            }
        }
	}

    public override void Active(bool dir, Vector3 playerPos)
    {
        // The horizontal gap is clamped to 0.5..2.5, then shortened by a random share of how far
        // the bottle sits above the player.
        float distance = Mathf.Abs(playerPos.x - this.gameObject.transform.position.x);

        if (distance < 0.5f) distance = 0.5f;
        else if (distance > 2.5f) distance = 2.5f;

        float yDistance = this.gameObject.transform.position.y - playerPos.y + 0.16f;

        distance -= yDistance * Random.Range(0.38f, 0.6f);
        
        // Gravity shrinks as the throw lengthens. Example: a gap of 1.5 with the bottle level with
        // the player gives yDistance 0.16; with a factor of 0.5, distance becomes 1.42 and gravity
        // 0.005 - 0.003 * 0.92 = 0.00224. Past about 2.17 the result turns negative, and the next
        // line flips it back.
        constGravityAcc  = 0.005f - 0.003f * (distance - 0.5f);

        if (constGravityAcc < 0f) constGravityAcc *= -1f;

        // Start may not have run yet when Active is called, so the component is fetched here if it
        // is still unset.
        if (damageAttributeScript == null) damageAttributeScript = this.gameObject.GetComponent<DamageAttribute>();
        
        // Starting the fall speed at minus gravity times half the step count makes the bottle rise
        // until halfway, then fall. Example: distance 1.42 with a move force of 0.05 gives 29
        // steps, movingTime 14.5 and a starting speed of -0.03248.
        int steps = (int)(distance / damageAttributeScript.constBulletMoveForce) + 1;

        float movingTime = steps * 0.5f;

        fallDownVelocity = -(constGravityAcc * movingTime);

        iTween.RotateAdd(this.gameObject, iTween.Hash("z", 1080f, "easetype", "linear", "looptype", "loop", "time", 1f));
    }

    public void BreakBottle()
    {
        iTween.Stop(this.gameObject);
        this.gameObject.transform.rotation = Quaternion.identity;
        this.gameObject.GetComponent<tk2dAnimatedSprite>().clipId = this.gameObject.GetComponent<tk2dAnimatedSprite>().GetClipIdByName("cocktail_broken");
        this.gameObject.GetComponent<tk2dAnimatedSprite>().Play();
        damageAttributeScript.ChangeDamageType(DamageAttribute.DAMAGE_TYPE._AREA_CONTINUOUS, 1, 2, 2f, 0f, 0f);

        AudioController.Play("bottle_break");
        AudioController.Play("burner_03");
    }

    public void Drop()
    {
        isDrop = true;
        this.gameObject.GetComponent<BoxCollider>().enabled = false;
    }
}
