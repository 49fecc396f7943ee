/*
 * Runs a bomb timer on a rock that the player can disarm by standing in its trigger. OnTriggerStay
 * raises isDisarming and Update consumes and clears it, so the disarm timer only runs on frames
 * after a stay event; when it reaches zero iTween fades the sprites out through SetSpriteAlpha,
 * then OnDisappear destroys the object. The detonation timer falls every frame and moves the state
 * from _NORMAL to _COUNTDOWN to _TIMEOVER, which other code reads through Timeover and Disarmed.
 */
using UnityEngine;

public class BombSettedRockAttribute : MonoBehaviour {
	public enum BOMB_STATE{
		_NORMAL, _COUNTDOWN, _TIMEOVER, _DISARMED
	}
	public BOMB_STATE currentState = BOMB_STATE._NORMAL;
	public float currentStateTime = 0f;
	
	public GameObject bomb;
	public float detonateTimeLimit = 20f;
	public float disarmTime = 3f;
	bool isDisarming = false;
	
	// Use this for initialization
	void Start () {
	    
	}
	
	void OnTriggerStay(Collider other)
	{
		if(other.gameObject.layer==LayerMask.NameToLayer("player")){
			isDisarming = true;
		}
	}
	
	// Update is called once per frame
	void Update () {
		// Only _DISARMED stops this, so disarming can still complete after _TIMEOVER.
		if(isDisarming && currentState!=BOMB_STATE._DISARMED ){
			disarmTime -= Time.fixedDeltaTime;
			if(disarmTime <= 0){
				iTween.ValueTo(this.gameObject,iTween.Hash("from", 1f, "to", 0f,
					"onupdate","SetSpriteAlpha","oncomplete","OnDisappear","time",2f));
				ChangeState(BOMB_STATE._DISARMED);
			}
		}
		detonateTimeLimit -= Time.deltaTime;
		isDisarming = false;
		
		currentStateTime += Time.deltaTime;
		switch(currentState){
		case BOMB_STATE._NORMAL:
			// With under 5 seconds left the child Bomb shakes for 7 seconds.
			if(detonateTimeLimit < 5f){
				iTween.ShakePosition(this.gameObject.transform.FindChild("Bomb").gameObject,new Vector3(0.05f,0.05f,0),7f);
				ChangeState(BOMB_STATE._COUNTDOWN);
			}
			break;
		case BOMB_STATE._COUNTDOWN:
			if(detonateTimeLimit <= 0){
				ChangeState(BOMB_STATE._TIMEOVER);
			}
			break;
		case BOMB_STATE._TIMEOVER:
			// After 0.6 s in _TIMEOVER the bomb child hides and the rock swaps to its other
			// sprite; this repeats on every later frame.
			if(currentStateTime > 0.6f){
				bomb.SetActive(false);
				this.gameObject.GetComponent<tk2dSprite>().spriteId = this.gameObject.GetComponent<tk2dSprite>().GetSpriteIdByName("bombrock-1");
			}
			break;
		case BOMB_STATE._DISARMED:
			break;
		}
	}
	
	public void SetSpriteAlpha(float alpha){
		this.gameObject.GetComponent<tk2dSprite>().color = new Color(1f,1f,1f,alpha);
		this.gameObject.transform.FindChild("Bomb").gameObject.GetComponent<tk2dAnimatedSprite>().color = new Color(1f,1f,1f,alpha);
	}
	
	public void OnDisappear(){
		Destroy(this.gameObject);
	}
	
	private void ChangeState(BOMB_STATE state){
		currentState = state;
		currentStateTime = 0f;
	}
	
	public bool Timeover(){
		if(currentState == BOMB_STATE._TIMEOVER){
			return true;
		}
		return false;
	}
	public bool Disarmed(){
		if(currentState == BOMB_STATE._DISARMED){
			return true;
		}
		return false;
	}
}
