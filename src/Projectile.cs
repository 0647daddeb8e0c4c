/*
 * A fired shot, pushed once along its facing and removed after ttl seconds. On a collision it
 * damages a MonsterAI on an Enemy-tagged object whose hitBy matches its mood. It then destroys
 * itself, unless it hit the player.
 */
using UnityEngine;

public class Projectile : MonoBehaviour {
    public e_emotion emotion;
    public int damage = 1;
	public float speed = 30;
	public float ttl = 4;
	
	void Start () {
		// This is a single force, so the resulting speed also depends on the rigidbody's mass.
		rigidbody2D.AddForce( transform.right * speed );	
	}
	
	void Update () {
		ttl -= Time.deltaTime;
		if( ttl <= 0 ) {
			Destroy( this.gameObject );
		}
	}

	void OnCollisionEnter2D(Collision2D col) {
        Debug.Log("WTF did I hit? oh I hit " + col.gameObject.name );
        if( col.gameObject.tag == "Enemy" ) {
            MonsterAI mon = col.gameObject.GetComponent<MonsterAI>();
            if( mon ) {
                mon.ApplyDamage( damage, emotion );
            }
        }
		if( col.gameObject.tag != "Player"){
			Destroy(this.gameObject);
		}
	}
}
