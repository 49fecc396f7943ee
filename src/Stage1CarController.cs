/*
 * Scripts a car that rolls into view, idles, accelerates toward the player, then either stops and
 * explodes or crashes into the stage. mode runs one way from 0 to 5. Several steps wait for the
 * current tween to finish by checking whether an iTween component is still attached. Every step
 * advances only on fixed frames. Breaking lets other code cut the run short and jump to the
 * explosion step.
 */
using UnityEngine;

public class Stage1CarController : MonoBehaviour 
{
    private FixedFrameManager FFM;

    private float constAcceleration = 0.002f;

    private float constBreak = -0.005f;

    private float curVelocity = 0f;

    private int mode = 0; 

    private GameObject player;

	// Use this for initialization
	void Start () 
    {
        FFM = GameObject.Find("FixedFrameObject").GetComponent<FixedFrameManager>();

        player = GameObject.Find("Player");

        // This one-unit slide over two seconds is the tween that mode 0 waits for.
        iTween.MoveAdd(this.gameObject, iTween.Hash("x", 1f, "easetype", "linear", "time", 2f));
	}
	
	// Update is called once per frame
	void Update () 
    {
        if (FFM.IsFixedFrame() == true)
        {
            switch (mode)
            {
                case 0: //이동중
                    if (this.gameObject.GetComponent<iTween>() == null)
                    {
                        iTween.ShakePosition(this.gameObject, new Vector3(0f, 0.01f, 0f), 0.5f);
                        mode = 1;
                        AudioController.Play("car_engine");
                    }
                    break;
                case 1:
                    if (this.gameObject.GetComponent<iTween>() == null)
                    {
                        mode = 2;
                        AudioController.Play("accel");
                    }
                    break;
                case 2:

                    // Speed grows by 0.002 each fixed frame, so after 10 frames the car moves 0.02
                    // per frame.
                    curVelocity += constAcceleration;

                    Vector3 curPos = this.gameObject.transform.position;

                    curPos.x += curVelocity;

                    this.gameObject.transform.position = curPos;

                    // Braking starts once the car reaches the player's x position.
                    if (curPos.x >= player.transform.position.x)
                    {
                        mode = 3;
                        AudioController.Play("Tire Screech");
                    }

                    break;
                case 3:
                    // Braking removes 0.005 per frame. The clamp makes the speed exactly zero, so
                    // the equality check below can end the run.
                    curVelocity += constBreak;

                    if (curVelocity < 0f)
                    {
                        curVelocity = 0f;
                    }

                    curPos = this.gameObject.transform.position;

                    curPos.x += curVelocity;

                    this.gameObject.transform.position = curPos;

                    if (curVelocity == 0f)
                    {
                        iTween.ShakePosition(this.gameObject, new Vector3(0.04f, 0.04f, 0f), 1f);
                        mode = 4;
                       
                    }
                    else
                    {
                        // Reaching x 21.2 while still moving counts as a crash. The impact value
                        // is speed times 2000, truncated, so a speed of 0.03 gives 60.
                        if (curPos.x >= 21.2f)
                        {
                            GameObject stage = GameObject.Find("Stage");

                            if (stage.GetComponent<Stage1SideAEvent>() != null)
                            {
                                stage.GetComponent<Stage1SideAEvent>().Crash((int)(curVelocity * 2000f));
                            }
                            else if (stage.GetComponent<Stage1SideBEvent>() != null)
                            {
                                stage.GetComponent<Stage1SideBEvent>().Crash((int)(curVelocity * 2000f));
                            }

                            iTween.ShakePosition(this.gameObject, new Vector3(0.04f, 0.04f, 0f), 1f);
                           
                           
                            mode = 4;
                            AudioController.Play("break");
                        }
                    }

                    break;
                case 4:

                    // Both paths into mode 4 start a shake, so an iTween component is expected
                    // here; the explosion comes half a second into it.
                    if (this.gameObject.GetComponent<iTween>().runningTime > 0.5f)
                    {
                        GameObject.Find("FXManager").GetComponent<FXManager>().SpawnParticle(FX_NAME._GROUNDEXPLOSION, this.gameObject.transform.FindChild("Explosion").position);
                        Destroy(this.gameObject);
                        mode = 5;
                        
                    }

                    break;
                case 5:
                    break;
            }
        }
	}

    public void Breaking()
    {
        // Only side B reacts to an early stop past 20.9, with a smaller impact of speed times 800,
        // so 0.05 gives 40.
        if (this.gameObject.transform.position.x >= 20.9f)
        {
            GameObject stage = GameObject.Find("Stage");

            if (stage.GetComponent<Stage1SideBEvent>() != null)
            {
                stage.GetComponent<Stage1SideBEvent>().Crash((int)(curVelocity * 800f));
            }
        }

        iTween.ShakePosition(this.gameObject, new Vector3(0.04f, 0.04f, 0f), 1f);
        mode = 4;
        AudioController.Play("Tire Screech");
    }
}
