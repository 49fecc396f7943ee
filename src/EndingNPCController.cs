/*
 * Drives a non-hostile NPC that wanders left and right, flees from whatever hurt it, and dies when
 * its life runs out. Hits arrive through OnTriggerEnter or OnRayBulletHitted. These subtract
 * damage, spawn blood, switch to the shocked or burning display, and point the NPC away from the
 * hit before entering the run state. Update waits in _HOLD until the character stops falling, then
 * alternates walking and running. It pauses the AI during knockback, shock, death or burning.
 * ChangeAIState sets the move speed and walk animation speed that Move uses on each fixed frame.
 */
using UnityEngine;

public class EndingNPCController : EnemyBaseController
{
    public AnimationClip idleAnimationClip;
    public AnimationClip walkAnimationClip;

    private enum NPC_AI_STATE { _HOLD, _IDLE, _WALK, _RUN };
    private NPC_AI_STATE currentAIState;
    private float currentAIStateTime;
    private bool currentMoveDirection;
    private float currentMoveDirTime;
    

    public override void Start()
    {
        base.Start();

        // The Animation component and its three clips are built only when the character root
        // doesn't already have one.
        if (characterRoot.GetComponent<Animation>() == null)
        {
            Animation anim = characterRoot.AddComponent<Animation>();

            anim.AddClip(idleAnimationClip, idleAnimationClip.name);
            anim.AddClip(walkAnimationClip, walkAnimationClip.name);
            anim.AddClip(dieAnimationClip, dieAnimationClip.name);
        }
        

        // Half the NPCs start walking right; the rest keep the default false and walk left.
        if (Random.Range(0, 2) == 0)
        {
            currentMoveDirection = true;
        }
    }

    public override void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.layer == LayerMask.NameToLayer("player_attack"))
        {
            // Water pushes the NPC back without damage, reading the knockback value from the
            // parent object's DamageAttribute.
            if (other.gameObject.tag == "water")
            {
                Knockback(other.gameObject.transform.parent.gameObject.GetComponent<DamageAttribute>().knockbackValue);
            }
            else if (other.gameObject.name.Contains("bullet_taiser"))
            {
                if (other.GetComponent<DamageAttribute>() != null)
                {
                    life -= other.gameObject.GetComponent<DamageAttribute>().GetDamage();

                    // The first taser hit swaps the visible model for the shocked one; further
                    // hits while still shocked only spawn blood.
                    if(shockState == 0)
                    {
                        shockState = 1;
                        shockedTime = 0f;

                        characterRoot.SetActive(false);
                        shocked.SetActive(true);
                    }
                    else
                    {
                        if (FXPoint.transform.position.y > -0.3f)
                        {
                            GameObject.Find("FXManager").GetComponent<FXManager>().SpawnParticle(FX_NAME._BLOOD_NO_PUDDLE, FXPoint.transform.position);
                        }
                        else
                        {
                            GameObject.Find("FXManager").GetComponent<FXManager>().SpawnParticle(FX_NAME._BLOOD, FXPoint.transform.position);
                        }
                    }

                    if (life <= 0)
                    {
                        Die(true);
                    }
                    else
                    {

                        // Flee away from the hit: a bullet to the right sends the NPC left,
                        // otherwise right.
                        if (other.gameObject.transform.position.x - this.gameObject.transform.position.x > 0)
                        {
                            currentMoveDirection = false;
                        }
                        else
                        {
                            currentMoveDirection = true;
                        }

                        ChangeAIState(NPC_AI_STATE._RUN);
                    }
                }

                other.GetComponent<DamageAttribute>().BulletDestroy();
            }
            else if (other.gameObject.name.Contains("bullet_Flame"))
            {
                if (other.GetComponent<DamageAttribute>() != null)
                {
                    // Flame damage and the burning display apply only while the NPC still has life
                    // left.
                    if (life > 0)
                    {
                        life -= other.gameObject.GetComponent<DamageAttribute>().GetDamage();
                        isBurning = true;
                        burningTime = 0f;
                        characterRoot.SetActive(false);
                        burning.SetActive(true);
                    }

                    if (life <= 0)
                    {
                        // The hit that takes life to zero has just reset burningTime to 0. So Die
                        // is reached here only on a later flame contact, once burningTime has
                        // passed 0.5.
                        if (burningTime > 0.5f)
                        {
                            Die(true);
                        }
                    }
                    else
                    {

                        if (other.gameObject.transform.position.x - this.gameObject.transform.position.x > 0)
                        {
                            currentMoveDirection = false;
                        }
                        else
                        {
                            currentMoveDirection = true;
                        }

                        ChangeAIState(NPC_AI_STATE._RUN);

                    }
                }
            } 
            else
            {
                // Blood leaves a puddle only when the effect point is at or below y -0.3; higher
                // up, the puddle-free effect is used.
                if (FXPoint.transform.position.y > -0.3f)
                {
                    GameObject.Find("FXManager").GetComponent<FXManager>().SpawnParticle(FX_NAME._BLOOD_NO_PUDDLE, FXPoint.transform.position);
                }
                else
                {
                    GameObject.Find("FXManager").GetComponent<FXManager>().SpawnParticle(FX_NAME._BLOOD, FXPoint.transform.position);
                }

                if (other.GetComponent<DamageAttribute>() != null)
                {
                    life -= other.gameObject.GetComponent<DamageAttribute>().GetDamage();

                    if (life <= 0)
                    {
                        Die(true);
                    }
                    else
                    {

                        if (other.gameObject.transform.position.x - this.gameObject.transform.position.x > 0)
                        {
                            currentMoveDirection = false;
                        }
                        else
                        {
                            currentMoveDirection = true;
                        }

                        ChangeAIState(NPC_AI_STATE._RUN);

                    }
                }

                // Every other attack also knocks the NPC back and consumes the bullet, after the
                // damage and flee handling above.
                Knockback(other.gameObject.GetComponent<DamageAttribute>().knockbackValue);
                other.GetComponent<DamageAttribute>().BulletDestroy();
            }
        }
        else if (other.gameObject.layer == LayerMask.NameToLayer("field_object"))
        {
            // Limit walls turn the NPC back inward and restart its direction timer, so it doesn't
            // flip straight back out.
            if (other.gameObject.name == "LimitWall_Left")
            {
                currentMoveDirection = true;
                currentMoveDirTime = 0f;
            }
            else if (other.gameObject.name == "LimitWall_Right")
            {
                currentMoveDirection = false;
                currentMoveDirTime = 0f;
            }
        }
    }

    /// <summary>
    /// Ray bullets follow the same blood, damage, flee and knockback path as ordinary attacks,
    /// except that the bullet is not destroyed here.
    /// </summary>
    public void OnRayBulletHitted(GameObject bullet)
    {
        if (FXPoint.transform.position.y > -0.3f)
        {
            GameObject.Find("FXManager").GetComponent<FXManager>().SpawnParticle(FX_NAME._BLOOD_NO_PUDDLE, FXPoint.transform.position);
        }
        else
        {
            GameObject.Find("FXManager").GetComponent<FXManager>().SpawnParticle(FX_NAME._BLOOD, FXPoint.transform.position);
        }
        
        if (bullet.GetComponent<DamageAttribute>() != null)
        {
            life -= bullet.GetComponent<DamageAttribute>().GetDamage();

            if (life <= 0)
            {
                Die(true);
            }
            else
            {

                if (bullet.gameObject.transform.position.x - this.gameObject.transform.position.x > 0)
                {
                    currentMoveDirection = false;
                }
                else
                {
                    currentMoveDirection = true;
                }

                ChangeAIState(NPC_AI_STATE._RUN);

            }
        }

        Knockback(bullet.GetComponent<DamageAttribute>().knockbackValue);
    }

    public override void OnTriggerStay(Collider other)
    {
        base.OnTriggerStay(other);
    }

    public override void OnTriggerExit(Collider other)
    {
        base.OnTriggerExit(other);
    }

    public override void Update()
    {
        base.Update();

        // Leaves _HOLD, the default state, once the NPC stops falling. This runs before the pause
        // checks below, so even a shocked or knocked-back NPC is switched to walking.
        if (currentAIState == NPC_AI_STATE._HOLD && !isFalling)
        {
            ChangeAIState(NPC_AI_STATE._WALK);
        }

        // While the NPC is knocked back, shocked, dead or burning, its AI is frozen and the state
        // timer doesn't advance.
        if (isKnockback == true)
        {
            return;
        }

        if (shockState == 1)
        {
            return;
        }

        if (isDead)
        {
            return;
        }

        if (isBurning == true)
        {
            return;
        }

        currentAIStateTime += Time.deltaTime;

        switch (currentAIState)
        {
            case NPC_AI_STATE._HOLD:
                break;
            case NPC_AI_STATE._IDLE:
                break;
            case NPC_AI_STATE._WALK:

                // Position changes only on fixed frames, while the timers below advance with real
                // time.
                if (FFM.IsFixedFrame() == true)
                {
                    Move(currentMoveDirection);
                }

                currentMoveDirTime += Time.deltaTime;

                // The threshold is redrawn every frame, so the turn comes at a varying moment
                // between 3.5 and 7 seconds.
                if (currentMoveDirTime > Random.Range(3.5f, 7f))
                {
                    currentMoveDirection = !currentMoveDirection;
                    currentMoveDirTime = 0f;
                }

                break;
            case NPC_AI_STATE._RUN:

                if (FFM.IsFixedFrame() == true)
                {
                    Move(currentMoveDirection);
                }

                // A flight lasts three seconds of unpaused time before the NPC calms down to
                // walking.
                if (currentAIStateTime >= 3f)
                {
                    ChangeAIState(NPC_AI_STATE._WALK);
                }


                break;
        }
    }

    /// <summary>
    /// Also resets the state timer. Only _WALK and _RUN change speed; other states keep the last
    /// moveForce.
    /// </summary>
    private void ChangeAIState(NPC_AI_STATE state)
    {
        currentAIState = state;
        currentAIStateTime = 0f;

        if (currentAIState == NPC_AI_STATE._WALK)
        {
            // Each walk picks its own pace of 0.003 to 0.010 units per fixed frame, with the walk
            // clip at 0.6 speed.
            moveForce = Random.Range(0.003f, 0.010f);
            characterRoot.animation[walkAnimationClip.name].speed = 0.6f;
        }
        else if (currentAIState == NPC_AI_STATE._RUN)
        {
            moveForce = 0.022f;
            characterRoot.animation[walkAnimationClip.name].speed = 1f;
        }

    }

    private void Move(bool dir)
    {
        if (!characterRoot.animation.IsPlaying(walkAnimationClip.name))
        {
            characterRoot.animation.CrossFade(walkAnimationClip.name);
        }

        // Facing follows the sign of the x scale: positive for right, negative for left.
        if (dir == true)
        {
            Vector3 curScale = this.gameObject.transform.localScale;
            curScale.x = Mathf.Abs(curScale.x);
            this.gameObject.transform.localScale = curScale;
            
            this.gameObject.transform.position += Vector3.right * moveForce;
        }
        else
        {
            Vector3 curScale = this.gameObject.transform.localScale;
            curScale.x = -Mathf.Abs(curScale.x);
            this.gameObject.transform.localScale = curScale;

            this.gameObject.transform.position -= Vector3.right * moveForce;
        }
    }
}
