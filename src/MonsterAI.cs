/*
 * Drives an enemy. Once the Player-tagged object comes within SightRadius, the enemy chases it,
 * walking toward it along x and turning to face it, and plays mood-specific clips for its state.
 * Only attacks whose mood equals hitBy hurt it, whether from Character's beam or a Projectile.
 * Touching the player sends ApplyDamage by name. The player is looked up once in Start, and when
 * it is destroyed the check in AI ends the chase.
 */
using UnityEngine;

public class MonsterAI : MonoBehaviour {
    public int health = 1;
    public float moveSpeed = 1;
    public float jumpForce = 1;
    public float SightRadius = 1;
    public float maxHorizontalVel = 1.5f;
    public int damage = 1;

    public e_emotion emotion;
    /// <summary>
    /// The only mood that hurts this enemy; hits in any other mood are ignored.
    /// </summary>
    public e_emotion hitBy;

    private GameObject player;
    private bool chasing = false;
    /// <summary>
    /// This enemy's own movement state, set by AI and read by Animate.
    /// </summary>
    public e_state playerState;
    Animator animator;

    /// <summary>
    /// The falling state always plays the generic "Falling" clip whatever the mood, and AI itself
    /// only ever sets idle or moving.
    /// </summary>
    public void Animate( e_emotion e ) {
        string sMoving;
        string sjumping;
        string sidle;
        switch( e ) {
            case e_emotion.sad:
                sMoving = "Sad_Run";
                sjumping = "Sad_Jump";
                sidle = "Sad_Idle";
                break;
            case e_emotion.angry:
                sMoving = "Angry_Run";
                sjumping = "Angry_Jump";
                sidle = "Angry_Idle";
                break;
            case e_emotion.calm:
                sMoving = "Calm_Run";
                sjumping = "Calm_Jump";
                sidle = "Calm_Idle";
                break;
            case e_emotion.happy:
                sMoving = "Happy_Run";
                sjumping = "Happy_Jump";
                sidle = "Happy_Idle";
                break;
            default:
                sMoving = "Move";
                sjumping = "Jump";
                sidle = "Idle";
                break;
        
        }

        switch( playerState ) {
            case e_state.idle:
                animator.Play( sidle );
                break;
            case e_state.moving:
                animator.Play( sMoving );
                break;
            case e_state.jumping:
                animator.Play( sjumping );
                break;
            case e_state.falling:
                animator.Play( "Falling" );
                break;
        }
    }

    void AI() {
        if( player ) {
            // Chasing latches on: nothing clears it while the player exists, so moving back out of
            // SightRadius does not end the chase.
            if( Vector3.Distance( transform.position, player.transform.position ) < SightRadius ) {
                chasing = true;
            }       
        }
        else {
            chasing = false;
        }

        float hor = 0;

        if( chasing ) {
            // At equal x, hor stays 0 and the enemy stands still under or over the player.
            if( player.transform.position.x < transform.position.x ) {
                hor = -1;
            }
            if( player.transform.position.x > transform.position.x ) {
                hor = 1;
            }
        }

        Vector3 dirVec = new Vector3( hor * moveSpeed, 0, 0 );
        Vector2 newVel = rigidbody2D.velocity;
        // Sets the velocity directly, so moveSpeed 1 gives an x speed of ±1 at once. The update is
        // skipped while x speed is already at or above maxHorizontalVel.
        if( Mathf.Abs( rigidbody2D.velocity.x ) < maxHorizontalVel ) {
           rigidbody2D.velocity = new Vector2( dirVec.x, newVel.y ) ;
        }
        

        if (dirVec != Vector3.zero) {
            playerState = e_state.moving;
            if (dirVec.x < 0) {
                transform.rotation = Quaternion.Euler( new Vector3( transform.rotation.eulerAngles.x, 180, transform.rotation.eulerAngles.z ) );
            }
            else {
                transform.rotation = Quaternion.Euler( new Vector3( transform.rotation.eulerAngles.x, 0, transform.rotation.eulerAngles.z ) );
            }
        }
        else {
            playerState = e_state.idle;
            rigidbody2D.velocity = new Vector2( 0, newVel.y );
        }

    }
	void Start () {
        player = GameObject.FindWithTag("Player");
        animator = this.GetComponent<Animator>();
	}
	
	void Update () {
        AI();
        Animate( emotion );
	}

    /// <summary>
    /// With health 1 and hitBy angry, an angry hit of 1 leaves 0 and destroys the enemy, while a
    /// sad hit changes nothing.
    /// </summary>
    public void ApplyDamage( int damage, e_emotion projEmo ) {
        if( projEmo == hitBy ) {
            health -= damage;
            if (health <= 0) {
                Destroy(this.gameObject);
            }
        }
    }

    void OnCollisionEnter2D(Collision2D col) {
        if( col.gameObject.tag == "Player" ) {
            // SendMessage reaches Character's private ApplyDamage, and each new contact costs one
            // hit.
            col.gameObject.SendMessage( "ApplyDamage", damage );
        }
    }
}
