/*
 * Breakable box that releases a fire axe pickup when struck by a melee attack. OnTriggerEnter only
 * flags the break and Update carries it out. If the player was touching the box, Update first
 * releases the player's movement limit on the box's side. It then calls Destroy, which swaps the
 * sprite, spawns the item and disables this component.
 */
using UnityEngine;

public class Stage06AxBoxController : MonoBehaviour {

    private bool willDestroy;

    private bool isStayPlayer;
    private GameObject player;

    public virtual void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.layer == LayerMask.NameToLayer("player_attack"))
        {
            if (other.gameObject.tag == "melee")
            {
                willDestroy = true;
            }
        }
    }

    /// <summary>
    /// Ray bullets leave the box untouched.
    /// </summary>
    public void OnRayBulletHitted(GameObject bullet)
    {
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

            if (isStayPlayer)
            {
                // A player to the right of the box gets the left limit reset; otherwise the right
                // one.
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

        // Cleared every frame, so the next frame sees the player only if OnTriggerStay reports
        // contact again.
        isStayPlayer = false;
        player = null;
    }

    public void Destroy()
    {
        this.gameObject.GetComponent<tk2dSprite>().spriteId = this.gameObject.GetComponent<tk2dSprite>().GetSpriteIdByName("axbox-broken");
        GameObject fireax = (GameObject)Instantiate(Resources.Load("Prefabs/Item/fireax", typeof(GameObject)), this.gameObject.transform.position, Quaternion.identity);
        fireax.name = "fireax";
        this.enabled = false;
    }
}
