/*
 * Animation event handlers that forward Fire to the parent, enable this object's BoxCollider, or
 * destroy the parent object.
 */
using UnityEngine;

public class AnimationEventListener : MonoBehaviour {

    public void Fire() {
        transform.parent.gameObject.SendMessage( "Fire" );
    }

    public void Active() {
        gameObject.GetComponent<BoxCollider>().enabled = true;
    }

    public void Destroy() {
        Object.Destroy( transform.parent.gameObject );
    }
}
