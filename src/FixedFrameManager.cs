/*
 * Reports whether a physics step ran this frame: FixedUpdate raises the flag and LateUpdate clears
 * it.
 */
using UnityEngine;

public class FixedFrameManager : MonoBehaviour
{
	private bool isFixedFrame;

	private void FixedUpdate() {
		isFixedFrame = true;
	}

	private void LateUpdate() {
		isFixedFrame = false;
	}

	public bool IsFixedFrame() {
		return isFixedFrame;
	}
}
