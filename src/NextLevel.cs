/*
 * Loads the named scene as soon as a Player-tagged object collides with this one.
 */
using UnityEngine;

public class NextLevel : MonoBehaviour {
	public string nextLevelName;
	
	void OnCollisionEnter2D(Collision2D col) {
		if( col.gameObject.tag == "Player" ) {
			Application.LoadLevel( nextLevelName );
		}
	}
}
