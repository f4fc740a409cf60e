/*
 * Each physics step, pushes a cloth sail with a random force and sets a plank's height from the
 * ground below, limited by Topplank; pauses also toggle the cloth.
 */
using UnityEngine;
using System;

public class SailController : MonoBehaviour {
	internal Vector3 orig;
	public GameObject Topplank;
	public GameObject plank;
	public InteractiveCloth Sails;
	private bool paused = false;
	private float delayer;
	// Use this for initialization
	void Start () {
		orig = plank.transform.position;
	}
	void FixedUpdate () {
		// delayer allows a new sail push at most once per 0.1 seconds of game time, and none while
		// paused.
		if(Time.time > delayer && Simulation.instance.pause == false) {
			if(IslandGenerator.instance.index == 0 && Simulation.instance.SAILING > 0 && STATE.instance.FaderTweener.enabled == false) {
				Sails.enabled = false;
				Sails.enabled = true;
				delayer = Time.time + 0.1f;
				// Integer arguments make Random.Range return 500 to 999, pushing against the
				// sail's up direction.
				Sails.externalAcceleration = -Sails.transform.up * UnityEngine.Random.Range(500, 1000);
			} else {
				Sails.enabled = false;
				Sails.enabled = true;
				delayer = Time.time + 0.1f;
				Sails.externalAcceleration = -Sails.transform.up * UnityEngine.Random.Range(5, 10);
			}
		}
		// The flag makes the first unpaused step toggle the cloth once more.
		if(Simulation.instance.pause == false && paused == true) {
			paused = false;
			Sails.enabled = false;
			Sails.enabled = true;
		}
		if(Simulation.instance.pause == true) {
			paused = true;
			Sails.enabled = false;
			Sails.enabled = true;
		}
		RaycastHit hit;
		// The ray starts 60 above the plank at z 0, reaches 100 down and hits only block layers.
		if(Physics.Raycast(new Vector3(plank.transform.position.x, plank.transform.position.y+60, 0), -Vector3.up, out hit, 100, (int)Engine.instance.blocklayermask)) {
			for(int k = 0; k < 1; k++) {
				// With Topplank at y 10 and ground at 3, |10-(3+1)| is 6, over 4, so the plank sits
				// at 6.
				if(Mathf.Abs(Topplank.transform.position.y - (hit.point.y+1))>4) {
					plank.transform.position = new Vector3(plank.transform.position.x, Topplank.transform.position.y-4, plank.transform.position.z);
				} else {
					plank.transform.position = new Vector3(plank.transform.position.x, hit.point.y+1, plank.transform.position.z);
				}
			}
		}

	}
}
