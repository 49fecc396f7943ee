/*
 * Fits the HUD to the screen by pushing the side panels outward on wide screens, and places queued
 * objects over world points. SetHUDPosition fills a queue during the frame, and LateUpdate drains
 * and clears it. A caller must therefore queue an object again each frame for it to keep following
 * its point.
 */
using UnityEngine;
using System.Collections.Generic;

public class HUDScript : MonoBehaviour {
	
	private GameObject mainCamera;
	private GameObject HUDCamera;
	
	private int width;
	private int height;
	
	struct HUDResetPosition {
		public GameObject HUDObject;
		public Vector3 worldPosition;
	}
	private List<HUDResetPosition> setHUDList;

	// Use this for initialization
	void Start () {
		mainCamera = GameObject.Find("Main Camera");
		HUDCamera = gameObject.transform.FindChild("Base/Camera").gameObject;

		width = Screen.width;
		height = Screen.height;
		//16:9 ratio - 4:3 ratio
		float offset = (float)width / height - 1.34f;
		Vector3 pos = gameObject.transform.FindChild("Base/Left").position;
		pos.x -= offset;
		gameObject.transform.FindChild("Base/Left").position = pos;
		pos = gameObject.transform.FindChild("Base/Right").position;
		pos.x += offset;
		gameObject.transform.FindChild("Base/Right").position = pos;

		setHUDList = new List<HUDResetPosition>();
	}
	
	// Update is called once per frame
	void Update () {
		if(width != Screen.width || height != Screen.height) {
			// Only the change of ratio moves the panels, so they keep their scene placement
			// and repeated resizes don't accumulate.
			float offset = (float)Screen.width / Screen.height - (float)width / height;
			width = Screen.width;
			height = Screen.height;
			Vector3 pos = gameObject.transform.FindChild("Base/Left").position;
			pos.x -= offset;
			gameObject.transform.FindChild("Base/Left").position = pos;
			pos = gameObject.transform.FindChild("Base/Right").position;
			pos.x += offset;
			gameObject.transform.FindChild("Base/Right").position = pos;
		}
	}

	void LateUpdate() {
		foreach(HUDResetPosition hrp in setHUDList) {
			// The world point goes through the main camera to screen pixels, then back through the
			// HUD camera into HUD space, and z is then set to 0.
			Vector3 newPos = HUDCamera.camera.ScreenToWorldPoint(mainCamera.camera.WorldToScreenPoint(hrp.worldPosition));
			newPos.z = 0.0f;
			hrp.HUDObject.transform.position = newPos;
		}
		setHUDList.Clear();
	}

	public void SetHUDPosition(GameObject HUDObj, Vector3 worldPos) {
		HUDResetPosition hrp;
		hrp.HUDObject = HUDObj;
		hrp.worldPosition = worldPos;
		setHUDList.Add(hrp);
	}
}
