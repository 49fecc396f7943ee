/*
 * Breakable locked door that takes heavy damage from the fire axe and little from anything else.
 * Trigger hits and ray bullets both subtract damage from curLife, spawn an effect slightly below
 * the door, and shake it while it survives. At zero life, Update frees the player's movement limit
 * if they are touching the door, then calls Destroy. Destroy disables the collider, swaps the
 * sprite, hides the child block and shows the parent's parts object.
 */
using UnityEngine;

public class Stage06LockDoorController : MonoBehaviour {

    public int maxLife;
    public int curLife;

    private bool willDestroy;

    private bool isStayPlayer;
    private GameObject player;

    private GameObject realPlayer;

    void Start()
    {
        realPlayer = GameObject.Find("Player");
        // curLife is reset from maxLife here, so any inspector value in curLife is overwritten.
        curLife = maxLife;
    } 

    public virtual void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.layer == LayerMask.NameToLayer("player_attack"))
        {
            Vector3 fxPoint = this.gameObject.transform.position;
            fxPoint.y -= 0.23f;

            if (other.GetComponent<DamageAttribute>() != null)
            {
                // The check looks at the player's current weapon, not at the hitting object. With
                // the fire axe each hit counts tenfold. Otherwise half the damage is taken,
                // truncated, so a damage of 3 removes 1 and a damage of 1 removes nothing.
                if (realPlayer.GetComponent<PlayerController>().GetCurrentWeaponName() == "FireAx")
                {
                    curLife -= other.gameObject.GetComponent<DamageAttribute>().GetDamage() * 10;
                    GameObject.Find("FXManager").GetComponent<FXManager>().SpawnParticle(FX_NAME._WOODHIT, fxPoint);
                }
                else
                {
                    curLife -= (int)(other.gameObject.GetComponent<DamageAttribute>().GetDamage() * 0.5f);
                    GameObject.Find("FXManager").GetComponent<FXManager>().SpawnParticle(FX_NAME._SMOKE_PUFFS, fxPoint);
                }

                other.GetComponent<DamageAttribute>().BulletDestroy();
            }

            // Zero or less flags the break for Update; any other hit just shakes the door.
            if (curLife <= 0)
            {
                willDestroy = true;
            }
            else
            {
                Shake();
            }
        }
    }

    public void OnRayBulletHitted(GameObject bullet)
    {
        Vector3 fxPoint = this.gameObject.transform.position;
        fxPoint.y -= 0.23f;

        if (bullet.GetComponent<DamageAttribute>() != null)
        {
            if (realPlayer.GetComponent<PlayerController>().GetCurrentWeaponName() == "FireAx")
            {
                curLife -= bullet.gameObject.GetComponent<DamageAttribute>().GetDamage() * 10;
                GameObject.Find("FXManager").GetComponent<FXManager>().SpawnParticle(FX_NAME._WOODHIT, fxPoint);
            }
            else
            {
                // Ray bullets without the axe deal full damage, unlike trigger hits, which are
                // halved.
                curLife -= bullet.gameObject.GetComponent<DamageAttribute>().GetDamage();
                GameObject.Find("FXManager").GetComponent<FXManager>().SpawnParticle(FX_NAME._HIT_RED, fxPoint);
            }

            bullet.GetComponent<DamageAttribute>().BulletDestroy();
        }

        if (curLife <= 0)
        {
            willDestroy = true;
        }
        else
        {
            Shake();
        }
    }

    void OnTriggerStay(Collider other)
    {
        if (other.gameObject.layer == LayerMask.NameToLayer("player"))
        {
            isStayPlayer = true;
            player = other.gameObject;
        }
    }

    void Update()
    {
        if (willDestroy)
        {

            // If the player was pressed against the door, the limit on the door's side of them is
            // released: a player right of the door gets the left limit reset.
            if (isStayPlayer)
            {
                if (player.transform.position.x > this.gameObject.transform.position.x)
                {
                    player.GetComponent<PlayerController>().ResetMoveLimitLeft();
                }
                else
                {
                    player.GetComponent<PlayerController>().ResetMoveLimitRight();
                }
            }

            Destroy();
        }

        // Contact is remembered for one frame only; OnTriggerStay must report it again.
        isStayPlayer = false;
        player = null;
    }

    public void Destroy()
    {
        if (this.gameObject.GetComponent<BoxCollider>() != null)
        {
            this.gameObject.GetComponent<BoxCollider>().enabled = false;
        }

        this.gameObject.GetComponent<tk2dSprite>().spriteId = this.gameObject.GetComponent<tk2dSprite>().GetSpriteIdByName("lockdoor_broken");
        // Requires a child named block, and a sibling named parts under the same parent.
        this.gameObject.transform.FindChild("block").gameObject.SetActive(false);
        this.gameObject.transform.parent.FindChild("parts").gameObject.SetActive(true);
        this.enabled = false;
    }

    private void Shake()
    {
        iTween.ShakePosition(this.gameObject, new Vector3(0.01f, 0.01f, 0f), 0.2f);
    }
}
