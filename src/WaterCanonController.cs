/*
 * Runs a water cannon built from child objects: Start hides every child, Active restarts a
 * sequence that shows them one at a time, and while active, each fixed frame pushes every visible
 * child right along an arc. A trigger hit from a "molotov"-tagged object on another layer makes
 * that cocktail drop.
 */
using UnityEngine;


public class WaterCanonController : MonoBehaviour {

	FixedFrameManager FFM;
	bool isActive = false;
	/// <summary>
	/// Seconds since the last Active call.
	/// </summary>
	float activeTime = 0;
	/// <summary>
	/// Number of reveal steps done so far; steps run at more than 0, 0.3, 0.6, 0.9, 1.2 and 1.5 s,
	/// so at most six children appear.
	/// </summary>
	float activeCount = 0;

	// Use this for initialization
	void Start () {
		FFM = GameObject.Find("FixedFrameObject").GetComponent<FixedFrameManager>();
		foreach( Transform child in this.gameObject.transform )
		{
			child.gameObject.SetActive(false);
		}
	}

	void OnTriggerEnter(Collider other)
	{
		if( gameObject.activeSelf && other.gameObject.tag == "molotov" && gameObject.layer != other.gameObject.layer)
		{
			other.gameObject.GetComponent<CocktailController>().Drop();
		}
	}

	void Update () 
	{
		if( isActive )
		{
			activeTime += Time.deltaTime;
			if( activeCount == 0 && activeTime > 0.0 ) 
			{
				ActiveCollider();
			}
			else if( activeCount == 1 && activeTime > 0.3f ) 
			{
				ActiveCollider();
			}
			else if( activeCount == 2 && activeTime > 0.6f ) 
			{
				ActiveCollider();
			}
			else if( activeCount == 3 && activeTime > 0.9f ) 
			{
				ActiveCollider();
			}
			else if( activeCount == 4 && activeTime > 1.2f ) 
			{
				ActiveCollider();
			}
			else if( activeCount == 5 && activeTime > 1.5f ) 
			{
				ActiveCollider();
			}
			if( FFM.IsFixedFrame() )
			{
				foreach( Transform child in gameObject.transform )
				{
					if( child.gameObject.activeInHierarchy )
					{
						Vector3 pos = child.gameObject.transform.localPosition;
						// The step depends on local x: below 0.5 a child moves +0.047 x and
						// +0.0035 y, while at 1.9 it moves +0.067 x and -0.045 y, so it rises
						// first and then falls.
						if( pos.x < 0.5f )
						{
							pos.x += 0.047f;
							pos.y += 0.0035f;
						}
						else if( pos.x < 0.8f ) 
						{
							pos.x += 0.042f;
							pos.y += 0.0018f;
						}
						else if( pos.x < 1.2f ) 
						{
							pos.x += 0.045f;
							pos.y -= 0.0044f;
						}
						else if( pos.x < 1.5f ) 
						{
							pos.x += 0.053f;
							pos.y -= 0.0089f;
						}
						else if( pos.x < 1.8f ) 
						{
							pos.x += 0.059f;
							pos.y -= 0.03f;
						}
						else 
						{
							pos.x += 0.067f;
							pos.y -= 0.045f;
						}
						child.gameObject.transform.localPosition = pos;
					}
				}
			}
		}
	}
	public void Active( bool dir )
	{
		isActive = true;
		activeTime = 0;
		activeCount = 0;
	}

	/// <summary>
	/// Shows the first hidden child; activeCount rises even when none is left to show.
	/// </summary>
	void ActiveCollider()
	{
		foreach( Transform child in this.gameObject.transform )
		{
			if( !child.gameObject.activeInHierarchy )
			{
				child.gameObject.SetActive(true);
				break;
			}
		}
		activeCount++;
	}
}
