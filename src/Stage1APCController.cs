/*
 * Moves an armoured vehicle slowly to the right, carrying the player along while they stand on it,
 * and reacts to hits with a blue spark and a shake. The engine loop starts in Start, and SetBroken
 * switches to the broken animation and stops that loop.
 */
using UnityEngine;

public class Stage1APCController : MonoBehaviour 
{
    private FixedFrameManager FFM;

    private float velocity = 0.0014f;

    private GameObject player;

    public GameObject fxPoint;

	// Use this for initialization
	void Start () 
    {
        FFM = GameObject.Find("FixedFrameObject").GetComponent<FixedFrameManager>();
        AudioController.Play("car_engine_loop_02");
	}

    void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.layer == LayerMask.NameToLayer("player_attack"))
        {
            GameObject.Find("FXManager").GetComponent<FXManager>().SpawnParticle(FX_NAME._HIT_BLUE, fxPoint.transform.position);
            iTween.ShakePosition(this.gameObject, iTween.Hash("x", 0.005f, "y", 0.01f, "easetype", "linear", "time", 0.2f));
        }
    }

    public void OnRayBulletHitted(GameObject bullet)
    {
        GameObject.Find("FXManager").GetComponent<FXManager>().SpawnParticle(FX_NAME._HIT_BLUE, fxPoint.transform.position);
        iTween.ShakePosition(this.gameObject, iTween.Hash("x", 0.005f, "y", 0.01f, "easetype", "linear", "time", 0.2f));
    }

    void OnTriggerStay(Collider other)
    {
        // The player is recorded only on fixed frames, matching the frames on which Update moves
        // the vehicle.
        if (FFM.IsFixedFrame() == true)
        {
            if (other.gameObject.layer == LayerMask.NameToLayer("player"))
            {
                player = other.gameObject;
            }
        }
    }

	// Update is called once per frame
	void Update () 
    {
        if (FFM.IsFixedFrame() == true)
        {
            // An attached iTween component means a hit shake is running, so driving pauses until
            // it ends.
            if(this.gameObject.GetComponent<iTween>() == null)
            {
                Vector3 curPos = this.gameObject.transform.position;

                // The vehicle stops once x passes 20.2. At 0.0014 per fixed frame, covering one
                // unit takes about 715 fixed frames.
                if (curPos.x <= 20.2f)
                {
                    curPos.x += velocity;
                    this.gameObject.transform.position = curPos;

                    if (player != null)
                    {
                        // The player standing on the vehicle is shifted by the same step, then
                        // forgotten, so the next shift needs a fresh OnTriggerStay.
                        curPos = player.transform.position;
                        curPos.x += velocity;
                        player.transform.position = curPos;
                        player = null;
                    }
                }
            }
        }
	}

    public void SetBroken()
    {
        this.gameObject.GetComponent<tk2dAnimatedSprite>().clipId = this.gameObject.GetComponent<tk2dAnimatedSprite>().GetClipIdByName("APC_broken");
        this.gameObject.GetComponent<tk2dAnimatedSprite>().Play();
        AudioController.Stop("car_engine_loop_02");
    }
}
