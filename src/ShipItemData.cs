/*
 * Per-tile component holding hit point, food, cannon, team and shackle fields that other code
 * reads and writes, plus grow-in and fade-out animations. When a collider enters its trigger and
 * the Engine tile at TILE_INDEX is marked WEB, the fade starts once, and the object shrinks and is
 * destroyed. CREATE grows it from near zero to a randomised size.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ShipItemData : MonoBehaviour
{
	internal float cooldown_cannonfire = 0;
	internal float SLEEP_RECOVER;
	internal Vector3 ORIGINAL_POS;
	public float HP;
	public float MAXHP;
	public float FOOD;
	public float FOODMAX;
	public float FOODSTOCK;
	internal int CANNONS;
	internal int CANNONS_MAX;
	internal int TILE_INDEX;
	internal int team;
	internal int SHACKLED=0;
	internal Pirate shackledpirate;
	internal int MAINTANANCED=100;
	public int INUSEBY=-1;

	internal bool deleting;
	private bool triggered;
	
	private void OnTriggerEnter(Collider other)
	{
		if(triggered)
		{
			return;
		}

		if (Engine.instance.Tiles[TILE_INDEX].WEB)
		{
			triggered=true;

			StartCoroutine(Fade());
		}
	}
	
	private IEnumerator Fade()
	{
		deleting= true;

		// Ten steps of 0.1 s each divide the scale by 1.5, leaving about 1/58 of the size (1.5^10
		// ≈ 57.7) after roughly one second.
		for (var i = 0; i < 10; i++)
		{
			yield return new WaitForSeconds(.1f);
			gameObject.transform.localScale /=1.5f;

		}

		Destroy(gameObject);
	}

	internal IEnumerator CREATE()
	{
		gameObject.transform.eulerAngles+=new Vector3(0,0,UnityEngine.Random.Range(0,360));
		Vector3 orig = gameObject.transform.localScale*UnityEngine.Random.Range(.8f,1.4f);

		gameObject.transform.localScale = new Vector3(0.01f,0.01f,0.01f);
		for (var i = 0; i < 10; i++)
		{
			yield return new WaitForSeconds(.1f);
			// Each step closes 20% of the remaining gap, so about 11% (0.8^10) is left after ten
			// steps, and the line after the loop snaps to the target.
			gameObject.transform.localScale = Vector3.Lerp(gameObject.transform.localScale,orig,0.2f);	
		}
	
		gameObject.transform.localScale=orig;
	}
}
