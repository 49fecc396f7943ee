/*
 * Routes EasyTouch events on named HUD buttons to the player's PlayerController and the stage's
 * StageManager. Awake caches the Player and Stage objects. Handlers are added in OnEnable and
 * removed in both OnDisable and OnDestroy; removing one that is not attached is harmless.
 */
using UnityEngine;

public class HUDControlEvent : MonoBehaviour {
	
	//player object
	private GameObject player;
	//my basic stage object
	private GameObject stage;

	// Use this for initialization
	void Awake () {
		player = GameObject.Find("Player");
		stage = GameObject.Find("Stage");
	}

	void OnEnable() {
		EasyTouch.On_TouchDown += On_TouchDown;
		EasyTouch.On_TouchUp += On_TouchUp;
		EasyTouch.On_TouchStart += On_TouchStart;
	}
	
	void OnDisable() {
		UnsubscribeEvent();
	}
	
	void OnDestroy() {
		UnsubscribeEvent();
	}

	void UnsubscribeEvent() {
		EasyTouch.On_TouchDown -= On_TouchDown;
		EasyTouch.On_TouchUp -= On_TouchUp;
		EasyTouch.On_TouchStart -= On_TouchStart;
	}

	void On_TouchDown(Gesture gesture) {
		// The move buttons look up the object under this finger at the moment of the event, and
		// only ever set their pressed flag to true here.
		GameObject gestureItem = EasyTouch.GetCurrentPickedObject(gesture.fingerIndex);
		if(gestureItem != null) {
			if(gestureItem.name == "Move_Right") {
				player.GetComponent<PlayerController>().buttonMoveRightPressed = true;
			}
			else if(gestureItem.name == "Move_Left") {
				player.GetComponent<PlayerController>().buttonMoveLeftPressed = true;
			}
		}
	}

	void On_TouchUp(Gesture gesture) {
		if(gesture.pickObject != null) {
			if(gesture.pickObject.name == "First") {
				player.GetComponent<PlayerController>().FirstUp();
			}
			else if(gesture.pickObject.name == "Second") {
				player.GetComponent<PlayerController>().SecondUp();
			}
		}
	}

	/// <summary>
	/// These buttons act once, when the touch starts; First and Second also get a matching release
	/// in On_TouchUp.
	/// </summary>
	void On_TouchStart(Gesture gesture) {
		if(gesture.pickObject != null) {
			if(gesture.pickObject.name == "First") {
				player.GetComponent<PlayerController>().FirstDown();
			}
			else if(gesture.pickObject.name == "Second") {
				player.GetComponent<PlayerController>().SecondDown();
			}
			else if(gesture.pickObject.name == "Jump") {
				player.GetComponent<PlayerController>().JumpDown();
			}
			else if(gesture.pickObject.name == "Change") {
				player.GetComponent<PlayerController>().ChangePressed();
			}
			else if(gesture.pickObject.name == "HoleIn") {
				player.GetComponent<PlayerController>().HoleInDown();
			}
			else if(gesture.pickObject.name == "HoleOut") {
				player.GetComponent<PlayerController>().HoleOutDown();
			}
			else if(gesture.pickObject.name == "Pause") {
				// Pause is the only button that goes to the stage rather than to the player.
				stage.GetComponent<StageManager>().PausePressed();
			}
		}
	}
}
