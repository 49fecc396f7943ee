/*
 * Lets the user drag a row of character faces sideways and tap one to select it. prevPosition
 * carries the last touch point from drag start through each drag frame to drag end. On release, a
 * flick continues the motion and CheckEndLine then eases the row back inside x = ±0.25; a release
 * with no final movement snaps back straight away.
 */
using UnityEngine;

public class FacesControll : MonoBehaviour
{
	/// <summary>
	/// Last touch point in world space, updated on every drag frame.
	/// </summary>
	private Vector3 prevPosition = new Vector3();

	void OnEnable(){
	    EasyTouch.On_SimpleTap += On_SimpleTap;
	    EasyTouch.On_DragStart += On_DragStart;
	    EasyTouch.On_Drag += On_Drag;
	    EasyTouch.On_DragEnd += On_DragEnd;
	}
	
	void OnDisable(){
	    UnsubscribeEvent();
	}
	
	void OnDestroy(){
	    UnsubscribeEvent();
	}
	
	void UnsubscribeEvent(){
	    EasyTouch.On_SimpleTap -= On_SimpleTap;
	    EasyTouch.On_DragStart -= On_DragStart;
	    EasyTouch.On_Drag -= On_Drag;
	    EasyTouch.On_DragEnd -= On_DragEnd;
	}

	void On_SimpleTap(Gesture gesture) {
		foreach (Transform child in gameObject.transform) {
			if (gesture.pickObject == child.gameObject)
			{
				// The selection goes to StageSelectSceneScript, which sits three parents above
				// this object. The tapped face's object name identifies the character.
				gameObject.transform.parent.parent.parent.gameObject.GetComponent<StageSelectSceneScript>().SelectCharacter(child.gameObject.name, true);
			}
		}
	}

	void On_DragStart (Gesture gesture) {
		if ((gesture.pickObject == gameObject)||(gesture.pickObject.transform.IsChildOf(gameObject.transform))) {
			// Touch positions are projected at depth 5, and the same depth is used in every
			// handler so the deltas match.
			prevPosition = gesture.GetTouchToWordlPoint(5);
		}
	}
	
	void On_Drag (Gesture gesture) {
		if ((gesture.pickObject == gameObject)||(gesture.pickObject.transform.IsChildOf(gameObject.transform))) {
			Vector3 newPosition = gesture.GetTouchToWordlPoint(5);
			// This is the finger's leftward movement since the last frame. Subtracting it from the
			// row's x keeps the row under the finger.
			var newX = prevPosition.x - newPosition.x;
			Vector3 newEntityPosition = gameObject.transform.position;
			newEntityPosition.x -= newX;
			gameObject.transform.position = newEntityPosition;
			prevPosition = newPosition;
		}
	}
	
	void On_DragEnd (Gesture gesture) {
		if ((gesture.pickObject == gameObject)||(gesture.pickObject.transform.IsChildOf(gameObject.transform))) {
			Vector3 newPosition = gesture.GetTouchToWordlPoint(5);
			float newX = prevPosition.x - newPosition.x;
			
			// A zero delta means the finger did not move in the last frame. For example, a row at
			// x = -1.25 gives newX = -1.0, so it moves to -0.25 over 0.2 seconds.
			if (newX == 0.0f) {
				if (gameObject.transform.position.x < -0.25f)
				{	
					newX = gameObject.transform.position.x + 0.25f;
					iTween.MoveTo(gameObject, iTween.Hash("x",-0.25f,"easetype", "easeOutQuad", "time", -(newX * 0.2f)));
				}
				else if (gameObject.transform.position.x > 0.25f)
				{
					newX = gameObject.transform.position.x - 0.25f;
					iTween.MoveTo(gameObject, iTween.Hash("x",0.25f,"easetype", "easeOutQuad", "time", (newX * 0.2f)));
				}
			}
			else
			{
				// A flick carries the row on by the last frame's delta, taking |delta| seconds. A
				// finger moving right by 0.3 adds +0.3 over 0.3 seconds, and CheckEndLine then
				// runs.
				iTween.MoveAdd(gameObject, iTween.Hash("x",-newX, "easetype", "easeOutQuad", "time", Mathf.Abs(newX), "oncomplete", "CheckEndLine", "oncompletetarget", gameObject));
			}
		}
	}
	
	/// <summary>
	/// Eases the row back to the nearest limit when it has gone past ±0.25. Each unit of overshoot
	/// takes 0.2 seconds, and a row already inside the limits is not moved.
	/// </summary>
	public void CheckEndLine () {
		
		if (gameObject.transform.position.x < -0.25f)
		{	
			float newX = gameObject.transform.position.x + 0.25f;
			iTween.MoveTo(gameObject, iTween.Hash("x",-0.25f,"easetype", "easeOutQuad", "time", -(newX * 0.2f)));
		}
		else if (gameObject.transform.position.x > 0.25f)
		{
			float newX = gameObject.transform.position.x - 0.25f;
			iTween.MoveTo(gameObject, iTween.Hash("x",0.25f,"easetype", "easeOutQuad", "time", (newX * 0.2f)));
		}
		
	}

}
