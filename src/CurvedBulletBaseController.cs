/*
 * Base for curved projectiles: Active launches one toward a player position in the given
 * direction.
 */
using UnityEngine;

public abstract class CurvedBulletBaseController : MonoBehaviour 
{
    public abstract void Active(bool dir, Vector3 playerPos);
}
