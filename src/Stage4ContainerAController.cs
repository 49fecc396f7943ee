/*
 * A container that slides right and slightly down on every fixed frame; passing x 21.6 fails the
 * stage. Each molotov on the player_attack layer that hits it is destroyed with a small explosion
 * and shakes it. On the tenth hit it stops sliding and disables its collider, and a long shake
 * runs whose oncomplete calls DropContainer, which drops the container and lifts the hook. Once it
 * falls below y 1, the stage is cleared. Both outcomes disable the component so they fire only
 * once.
 */
using UnityEngine;

public class Stage4ContainerAController : MonoBehaviour {

	private FixedFrameManager FFM;
	private float containerMoveForce = 0.0005f;

	private GameObject stage;
	/// <summary>
	/// Set from outside; it must be assigned before DropContainer runs.
	/// </summary>
	[HideInInspector]
	public GameObject hook;
	private int hittedCount;
	private bool isDropped;

	// Use this for initialization
	void Start () {
		FFM = GameObject.Find("FixedFrameObject").GetComponent<FixedFrameManager>();
		stage = GameObject.Find("Stage");
	}
	
	void OnTriggerEnter(Collider other)
	{
		if(other.gameObject.layer == LayerMask.NameToLayer("player_attack"))
		{
			if(other.gameObject.tag == "molotov")
			{
				GameObject.Find("FXManager").GetComponent<FXManager>().SpawnParticle(FX_NAME._EXPLOSION_SMALL, other.gameObject.transform.position);
				Destroy(other.gameObject);

				iTween.ShakePosition(this.gameObject, new Vector3(0.1f,0.1f,0),0.1f);
				
				hittedCount++;
				
				
				if(hittedCount >= 10)
				{
					isDropped = true;
					// Turning off the collider keeps later molotovs from counting.
					this.gameObject.GetComponent<BoxCollider>().enabled = false;
					
					iTween.ShakePosition(this.gameObject, iTween.Hash("x",0.5f,"y",0.6f,"time",1.8f,"oncomplete","DropContainer"));
				}
			}
		}
	}
	
	// Update is called once per frame
	void Update () {
		if(!isDropped)
		{
			if(FFM.IsFixedFrame())
			{
				Vector3 pos = this.gameObject.transform.position;
				
				pos.x += containerMoveForce;
				pos.y -= 0.0002f;
				
				this.gameObject.transform.position = pos;
				
				if(pos.x > 21.6f)
				{
					stage.GetComponent<StageManager>().OnFail();
					this.enabled = false;				
				}
				
			}
			
			
		}
		else
		{
			if(this.gameObject.transform.position.y < 1)
			{
				stage.GetComponent<StageManager>().OnClear();
				this.enabled = false;
			}
		}
	}
	
	public void DropContainer()
	{
		iTween.MoveAdd(this.gameObject, iTween.Hash("y",-3,"easetype","easeInExpo","time",2.0f));
		iTween.MoveAdd(hook, iTween.Hash("y",6,"easetype","easeOutExpo","time",2.0f));
	}
}
