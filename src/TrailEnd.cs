/*
 * Component holding two TrailRenderer references; its Start and Update are empty.
 */
using UnityEngine;

public class TrailEnd : MonoBehaviour {

	public TrailRenderer Trail1;
	public TrailRenderer Trail2;

	void Start () {
	
	}
	
	void Update () {
	
	}
}
