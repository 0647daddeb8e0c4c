/*
 * Each frame, moves this object to the target's position plus a fixed offset, and does nothing
 * when there is no target.
 */
using UnityEngine;

public class FollowObj : MonoBehaviour {
	public GameObject tgtObj = null;
	public Vector3 offset = new Vector3();
	
	void Start () {
		
	}
	
	void Update () {
		if( tgtObj ) {
			transform.position = tgtObj.transform.position + offset;
		}
	}
}
