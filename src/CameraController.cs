/*
 * Makes the camera follow the player horizontally, aiming at a look-ahead point on the side the
 * player faces and moving at most 0.035 units per step. FixedUpdate raises a flag so LateUpdate
 * works out the step once per physics tick. It then moves the camera and, at reduced rates, two
 * optional parallax layers. The event methods tween position and orthographic size through iTween
 * and pause following until the tween's completion callback turns it back on.
 */
using UnityEngine;

public class CameraController : MonoBehaviour {

	bool isEnabledCameraMove = true;
	bool isFixedFrame;
    GameObject player;
	float addingValue;
    float constAheadPositionAtIdle = 0.08f;
    float constAheadPositionAtMove = 0.08f;
	float constAddingValueMax = 0.035f;
	public float leftLimitPosition;
	public float rightLimitPosition;
	Transform scrollLayer_1;
	Transform scrollLayer_2;

	void Start () {
        // The scene needs an object named Player with a PlayerController, because LateUpdate reads
        // both.
        player = GameObject.Find( "Player" );
	}

	void FixedUpdate() {
		isFixedFrame = true;
	}

	void LateUpdate () {
		if(!isEnabledCameraMove){
			return;
		}
		
		if(isFixedFrame){
			float cameraPositionX = gameObject.transform.position.x; 
			float cameraTargetPositionX = player.transform.position.x;

			float aheadMovingPositionX = player.transform.position.x;
            // A positive x scale puts the look-ahead point right of the player, otherwise left;
            // the offset grows with zoom, e.g. size 5 gives 0.08 * 5 = 0.4 units.
            if (player.transform.localScale.x > 0) {
                if (player.GetComponent<PlayerController>().IsMoving())
                {
                    aheadMovingPositionX = player.transform.position.x + constAheadPositionAtMove * gameObject.camera.orthographicSize;
                }
                else {
                    aheadMovingPositionX = player.transform.position.x + constAheadPositionAtIdle * gameObject.camera.orthographicSize;
                }
            }
            else
            {
                if (player.GetComponent<PlayerController>().IsMoving())
                {
                    aheadMovingPositionX = player.transform.position.x - constAheadPositionAtMove * gameObject.camera.orthographicSize;
                }
                else
                {
                    aheadMovingPositionX = player.transform.position.x - constAheadPositionAtIdle * gameObject.camera.orthographicSize;
                }
            }

			float playerAheadPositionX = aheadMovingPositionX - cameraPositionX;

			if(aheadMovingPositionX < cameraTargetPositionX) {		// 왼쪽
				// The look-ahead point is left of the camera, so step toward it, capped at -0.035:
				// a gap of -0.1 gives -0.035, a gap of -0.02 gives -0.02.
				if(aheadMovingPositionX < cameraPositionX){
					if(playerAheadPositionX > -constAddingValueMax){
						addingValue = playerAheadPositionX;
					}else{
						addingValue = -constAddingValueMax;
					}
				} else if(aheadMovingPositionX > cameraPositionX){
					// The camera lags left of the point by more than 2 units, so it takes a full
					// step right; smaller gaps leave addingValue as it was.
					if(playerAheadPositionX > 2f){
						addingValue = constAddingValueMax;
					}
				}
			} else if(aheadMovingPositionX > cameraTargetPositionX) {	// 오른쪽
				if(aheadMovingPositionX > cameraPositionX){
					if(playerAheadPositionX < constAddingValueMax){
						addingValue = playerAheadPositionX;
					}else{
						addingValue = constAddingValueMax;
					}
				} else if(aheadMovingPositionX < cameraPositionX){
					if(playerAheadPositionX < -2f){
						addingValue = -constAddingValueMax;
					}
				}
			}
			// Cleared so the step is computed only once per physics tick.
			isFixedFrame = false;
		}

		if(addingValue != 0){
			Vector3 pos = gameObject.transform.position;
			pos.x += addingValue;

            // A step that would pass either limit is skipped whole, not clamped.
            if (pos.x < leftLimitPosition ||
                pos.x > rightLimitPosition)
            {
                return;
            }
            else {
                gameObject.transform.position = pos;

                // 스크롤 레이어도 배치
                if (scrollLayer_1 != null)
                {
                    // Layer 1 moves 0.75 and layer 2 moves 0.25 of the camera step, e.g. 0.035
                    // gives 0.02625 and 0.00875.
                    pos = scrollLayer_1.position;
                    pos.x += addingValue * 0.75f;
                    scrollLayer_1.position = pos;
                }
                if (scrollLayer_2 != null)
                {
                    pos = scrollLayer_2.position;
                    pos.x += addingValue * 0.25f;
                    scrollLayer_2.position = pos;
                }
            }
            addingValue = 0;
		}
	}

	public void SetScrollLayer1(Transform layerTransform){
		scrollLayer_1 = layerTransform;
	}
	public void SetScrollLayer2(Transform layerTransform){
		scrollLayer_2 = layerTransform;
	}

	public void SetEventCameraSize(float moveToX,float moveToY,float size,float time,bool moveFix){
		// The infinities mean the current move limits stay as they are.
		SetEventCameraSize(moveToX,moveToY,size,time,moveFix,float.NegativeInfinity,float.PositiveInfinity);
	}

	public void SetEventCameraSize(float moveToX,float moveToY,float size,float time,bool moveFix,float leftMoveLimit,float rightMoveLimit){ 
		
		// Following is switched off so LateUpdate does not fight the tween.
		isEnabledCameraMove = false;
		// moveFix reaches OnEventCameraSizeEnd; when it is true, the camera stays locked after the
		// move.
		iTween.MoveTo(gameObject, iTween.Hash("x",moveToX,"y",moveToY,"easetype","linear","time",time,"oncomplete","OnEventCameraSizeEnd","oncompleteparams",moveFix));
		iTween.ValueTo(gameObject, iTween.Hash("from",gameObject.camera.orthographicSize,"to",size,"onupdate","SetCameraOrthographicSize","time",time));
	
		if(leftMoveLimit != float.NegativeInfinity){
			leftLimitPosition = leftMoveLimit;
		}
		if(rightMoveLimit != float.PositiveInfinity){
			rightLimitPosition = rightMoveLimit;
		}
	}
	public void OnEventCameraSizeEnd(bool moveFix){ 
		if(!moveFix){
			isEnabledCameraMove = true;
		}
	}

	public void SetCameraOrthographicSize(float val) {
		gameObject.camera.orthographicSize = val;
		// The transform is scaled to match the view size, so child objects grow and shrink with
		// the zoom.
		gameObject.transform.localScale = new Vector3 (val,val,1);
	}
}
