/*
 * A pickup that, when the player's collider enters its trigger, sends AddAmmo or AddLife to it by
 * name and removes itself.
 */
using UnityEngine;

public class PowerUp : MonoBehaviour {
	public enum e_powerType {
		Ammo,
		Life
	}
	public e_powerType type;


	void OnTriggerEnter2D(Collider2D col) {
		if( col.tag == "Player" ) {
			Character c = col.GetComponent<Character>();
			switch( type ) {
				case e_powerType.Ammo:
					// The caps are checked here, so the pickup stays in place while ammo is at 2
					// or lives are at 3.
					if( c.Ammo < 2 ) {
						col.SendMessage( "AddAmmo" );
						Destroy( this.gameObject );
					}
					break;
				case e_powerType.Life:
					if( c.Lives < 3 ) {
						col.SendMessage( "AddLife" );
						Destroy( this.gameObject );
					}
					break;
			}
		}
	}
}
