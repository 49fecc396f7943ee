/*
 * Runs an enemy that throws projectiles at the player through its weapon object. Start prepares
 * the idle, walk and throw animations and an AnimationEventListener on the character root. Update
 * picks the throw direction from the player's position. In the default _MANUAL state it throws
 * once for each SetThrow call. Throw faces the player, passes the direction and player position to
 * the weapon, and plays the throw clip; Fire, reached through the clip's event, launches the
 * projectile.
 */
using UnityEngine;

public class Stage1MolotovController : EnemyBaseController
{
    private enum MOLOTOV_AI_STATE { _MANUAL, _HOLD, _MOVE, _ATTACK };

    private bool isThrowing = false;

    public string idle_ClipName;
    

    //간이 AI
    private MOLOTOV_AI_STATE currentAIState = MOLOTOV_AI_STATE._MANUAL;
    private bool readyToFire;


    //무기파츠
    public GameObject weaponObject;


    //애니매이션
    public string animationClipName_Walk;
    public string animationClipName_Throw;
    

    public override void Start()
    {
        base.Start();

        if (characterRoot.GetComponent<Animation>() == null)
        {
            Animation anim = characterRoot.AddComponent<Animation>();

            // The idle clip loads from the Animations folder, the walk and throw clips from its
            // NPC subfolder.
            anim.AddClip((AnimationClip)Resources.Load("Animations/" + idle_ClipName), idle_ClipName);
            anim.AddClip((AnimationClip)Resources.Load("Animations/NPC/" + animationClipName_Walk), animationClipName_Walk);
            anim.AddClip((AnimationClip)Resources.Load("Animations/NPC/" + animationClipName_Throw), animationClipName_Throw);
        }

        if (characterRoot.GetComponent<AnimationEventListener>() == null)
        {
            characterRoot.AddComponent<AnimationEventListener>();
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

    /// <summary>
    /// Unlike the trigger overrides, this one doesn't call the base method.
    /// </summary>
    public override void Update()
    {


        if (isKnockback == true)
        {
            return;
        }

        // Cleared before the switch, so a new throw can begin on the same frame the previous clip
        // finishes.
        if(isThrowing == true)
        {
            if (!characterRoot.animation.IsPlaying(animationClipName_Throw))
            {
                isThrowing = false;
            }
        }

        switch (currentAIState)
        {
            case MOLOTOV_AI_STATE._MANUAL:
                // readyToFire is consumed here, so each SetThrow call produces at most one throw.
                if (readyToFire == true && isThrowing == false)
                {
                    if (player.transform.position.x - this.gameObject.transform.position.x > 0)
                    {
                        Throw(true);
                    }
                    else
                    {
                        Throw(false);
                    }

                    readyToFire = false;
                }
                break;
            case MOLOTOV_AI_STATE._HOLD:
                break;
            case MOLOTOV_AI_STATE._MOVE:

                if (FFM.IsFixedFrame() == true)
                {
                    if (player.transform.position.x - this.gameObject.transform.position.x > 0)
                    {
                        Move(true);
                    }
                    else
                    {
                        Move(false);
                    }
                }

                break;
            case MOLOTOV_AI_STATE._ATTACK:

                // In _ATTACK, a new throw starts as soon as the previous clip ends.
                if (isThrowing == false)
                {
                    if (player.transform.position.x - this.gameObject.transform.position.x > 0)
                    {
                        Throw(true);
                    }
                    else
                    {
                        Throw(false);
                    }
                }

                break;
 
        }
    }

    
  
    private void Move(bool dir)
    {
    }

    private void Throw(bool dir)
    {
        if (dir == true)
        {
            Vector3 curScale = this.gameObject.transform.localScale;
            curScale.x = Mathf.Abs(curScale.x);
            this.gameObject.transform.localScale = curScale;
        }
        else
        {
            Vector3 curScale = this.gameObject.transform.localScale;
            curScale.x = -Mathf.Abs(curScale.x);
            this.gameObject.transform.localScale = curScale;
        }

        // The weapon gets the player's position at the moment of the throw, not when Fire later
        // runs.
        weaponObject.GetComponent<WeaponAttribute>().SetFireDirection(dir);
        weaponObject.GetComponent<WeaponAttribute>().SetPlayerPosition(player.transform.position);

        characterRoot.animation.CrossFade(animationClipName_Throw);
        isThrowing = true;
    }

    /// <summary>
    /// Called by name from the character root's AnimationEventListener, on the throw clip's
    /// event.
    /// </summary>
    private void Fire()
    {
        weaponObject.GetComponent<WeaponAttribute>().Fire();
        AudioController.Play("throw");        
    }
    
     public void SetThrow()
    {
        readyToFire = true;
    }
}
