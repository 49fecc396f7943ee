/*
 * A container that, each fixed frame while not dropped, pushes both itself and the player right by
 * the same step and moves itself slightly down. Reaching x 21.6 clears the stage. Each molotov on
 * the enemy_attack layer that hits it is destroyed with a small explosion; after ten hits it
 * disables its collider, shakes, and then DropContainer drops it and lifts the hook. A dropped
 * container that falls below y 1 fails the stage. Either outcome disables the component.
 */
using UnityEngine;

public class Stage4ContainerBController : MonoBehaviour {

	private FixedFrameManager FFM;
	private float containerMoveForce = 0.0005f;

	private GameObject stage;
	private GameObject player;
	[HideInInspector]
	public GameObject hook;
	private int hittedCount;
	private bool isDropped;

	// Use this for initialization
	void Start () {
		FFM = GameObject.Find("FixedFrameObject").GetComponent<FixedFrameManager>();
		stage = GameObject.Find("Stage");
		player = GameObject.Find("Player");
	}
	
	void OnTriggerEnter(Collider other)
	{
		if(other.gameObject.layer == LayerMask.NameToLayer("enemy_attack"))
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
				// The player is carried by the same step as the container, and its z is pinned to
				// 0.
				Vector3 playerPos = player.transform.position;
				
				playerPos.x += containerMoveForce;
				playerPos.z = 0;
				
				player.transform.position = playerPos;
				
				
				
				Vector3 pos = this.gameObject.transform.position;
				
				pos.x += containerMoveForce;
				pos.y -= 0.0002f;
				
				this.gameObject.transform.position = pos;
				
				if(pos.x > 21.6f)
				{
					stage.GetComponent<StageManager>().OnClear();
					this.enabled = false;
				}
				
			}
		}
		else
		{
			// Falling is the losing outcome here; the container going below y 1 triggers OnFail.
			if(this.gameObject.transform.position.y < 1)
			{
				stage.GetComponent<StageManager>().OnFail();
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
