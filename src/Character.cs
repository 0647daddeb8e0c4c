/*
 * Drives the player character. Each frame Update runs the nested controller for movement, jumping
 * and ground checks, then plays the clip for the current mood and state, then reads the arrow keys
 * to pick one of four attacks. After that it runs a beam attack fed by a regenerating ammo meter.
 * The controller is a plain serialized object, so its parent must be assigned and its Start called
 * before Movement runs; the component's Start does this. Damage, ammo and life arrive through
 * private methods that MonsterAI and PowerUp call by name with SendMessage.
 */
using UnityEngine;

public class Character : MonoBehaviour {
	[System.Serializable]
	public class c_Attacks {
		public e_emotion emotion;
		public Material mat;
		public GameObject particle;
	}

	/// <summary>
	/// ApplyDamage lowers this and destroys the player at 0 or less; AddLife caps it at 3, and GUI
	/// shows one heart per life.
	/// </summary>
	public float Lives = 3;
	/// <summary>
	/// Falling below this world Y destroys the player, the same as running out of lives.
	/// </summary>
	public float KillY = -3;

	[HideInInspector] public c_Attacks currentAttack;
	public LayerMask AtkMask;

	public GameObject atkObj;
	public GameObject atkMat;
	public Vector3 atkOffset;
	/// <summary>
	/// Kept between 0 and 2. It drains 3 per second while firing and refills 0.5 per second
	/// otherwise, so a full meter gives about 0.67 s of beam and an empty one takes 4 s to refill.
	/// </summary>
	public float Ammo = 2;
	public float AttackDist = 1;
	public int damage = 1;
	public bool isFiring = false;
	/// <summary>
	/// Turns beam length into atkObj's x scale: a 1.5 unit beam gives a scale of 36.
	/// </summary>
	public float scaleMultiplier = 24;
	private GameObject startParticle;
	private GameObject endParticle;

	/// <summary>
	/// Advances by 40 times the frame time each time the beam is switched on, so successive beams
	/// start the texture at different offsets.
	/// </summary>
	float matOffset = 0;
	// The attack whose material and particles the beam shows.
	c_Attacks beamAttack;

	public AudioSource hitSound;
	public AudioSource laserSound;

	[System.Serializable]
	public class c_Controller {
		public e_state playerState;
		/// <summary>
		/// Multiplied by the input sign (-1, 0 or 1) to give the horizontal force, and the sign of
		/// that force also decides which way the body turns.
		/// </summary>
		public float moveSpeed = -0.1f;
		public float jumpForce = 1;
		public float maxHorizontalVel = 1.5f;
		public bool Jumping = false;
		/// <summary>
		/// How long W can be held to keep adding upward force; it is refilled whenever the body is
		/// grounded and not jumping.
		/// </summary>
		public float jumpTime = 0.25f;
		public float rayDist = 0.1f;
		public float damping = 0.8f;
		[HideInInspector] public float cJumpTime;
		public bool Grounded = false;
		public LayerMask mask;
		Animator animator;
		public GameObject parent;
		/// <summary>
		/// Last horizontal input sign, 1 or -1. It is kept when no key is held and mirrors the beam
		/// offsets.
		/// </summary>
		[HideInInspector] public int dir;
		public AudioSource jumpSound;

		/// <summary>
		/// Picks the clip names for the mood, then plays the one for playerState; a mood with no
		/// case falls back to the generic names, which must exist in the Animator.
		/// </summary>
		public void Animate( e_emotion e ) {
			string sMoving;
			string sjumping;
			string sidle;
			string sfalling;
			switch (e) {
				case e_emotion.sad:
					sMoving = "Sad_Run";
					sjumping = "Sad_Jump";
					sidle = "Sad_Idle";
					sfalling = "Sad_Fall";
					break;
				case e_emotion.angry:
					sMoving = "Angry_Run";
					sjumping = "Angry_Jump";
					sidle = "Angry_Idle";
					sfalling = "Angry_Fall";
					break;
				case e_emotion.calm:
					sMoving = "Calm_Run";
					sjumping = "Calm_Jump";
					sidle = "Calm_Idle";
					sfalling = "Calm_Fall";
					break;
				case e_emotion.happy:
					sMoving = "Happy_Run";
					sjumping = "Happy_Jump";
					sidle = "Happy_Idle";
					sfalling = "Happy_Fall";
					break;				
				default:
					sMoving = "Move";
					sjumping = "Jump";
					sidle = "Idle";
					sfalling = "Falling";
					break;
			}

			switch (playerState) {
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
					animator.Play( sfalling );
					break;
			}
		}

		public void Start() {
			animator = parent.GetComponent<Animator>();
			// The body starts facing right (rotation y 0), and so does the beam.
			dir = 1;
		}

		/// <summary>
		/// Casts three rays of rayDist straight down, from the pivot and 0.18 to each side. A hit
		/// on mask from any of them counts as grounded, so standing with one edge over a ledge
		/// still counts.
		/// </summary>
		public bool CheckGround() {
			RaycastHit2D hitMiddle = Physics2D.Raycast( parent.transform.position, -Vector2.up, rayDist, mask );
			RaycastHit2D hitRight = Physics2D.Raycast( parent.transform.position + new Vector3( 0.18f, 0, 0 ), -Vector2.up, rayDist, mask );
			RaycastHit2D hitLeft = Physics2D.Raycast( parent.transform.position + new Vector3( -0.18f, 0, 0 ), -Vector2.up, rayDist, mask );

			if (hitLeft.collider || hitMiddle.collider || hitRight.collider ) {
				return true;
			}
			return false;
		}

		public void Movement() {
		int hor = 0;
			int lastDir = dir;
			if ( Input.GetKey( KeyCode.D ) ) {
				dir = 1;
				hor = 1;
			}
			// A is checked after D, so it wins when both keys are held.
			if ( Input.GetKey( KeyCode.A ) ) {
				dir = -1;
				hor = -1;
			}
			Vector3 dirVec = new Vector3( hor * moveSpeed, 0, 0 );
			Vector2 newVel = parent.rigidbody2D.velocity;

			// Reversing direction (hor -1 after dir 1) drops x speed to 0 so the turn is instant.
			// With no key held, hor is 0 and also differs from lastDir, so x speed is cleared then
			// too.
			if ( hor != lastDir ) {
				parent.rigidbody2D.velocity = new Vector2( 0, newVel.y );
			}

			// Speed is capped by withholding force at or above maxHorizontalVel, not by clamping
			// the velocity.
			if (Mathf.Abs(parent.rigidbody2D.velocity.x) < maxHorizontalVel) {
				parent.rigidbody2D.AddForce( dirVec );
			}
			if (dirVec != Vector3.zero) {
				playerState = e_state.moving;
				if (dirVec.x < 0) {
					parent.transform.rotation = Quaternion.Euler( new Vector3( parent.transform.rotation.eulerAngles.x, 180, parent.transform.rotation.eulerAngles.z ) );
				}
				else {
					parent.transform.rotation = Quaternion.Euler( new Vector3( parent.transform.rotation.eulerAngles.x, 0, parent.transform.rotation.eulerAngles.z ) );
				}
			}
			else {
				playerState = e_state.idle;
				parent.rigidbody2D.velocity = new Vector2( 0, newVel.y );
			}
			Grounded = CheckGround();
			// A jump can begin only on the frame W is first pressed while grounded.
			if ( Grounded ) {
				if (!Jumping) {
					cJumpTime = jumpTime;
					if(Input.GetKeyDown(KeyCode.W) ) {
						Jumping = true;
					}
				}
			}
			// Holding W spends the window and adds jumpForce every frame; releasing W or using up
			// the window ends the jump. With jumpTime 0.25 at 60 fps, that is about 15 frames of
			// force.
			if ( Input.GetKey( KeyCode.W ) ) {
				if (cJumpTime > 0) {
					cJumpTime -= Time.deltaTime;
				}
				else {
					Jumping = false;
				}
			}
			else {
				Jumping = false;
			}

			if( Jumping ) {
				if( jumpSound && !jumpSound.isPlaying ) {
					jumpSound.Play();
				}
				parent.rigidbody2D.AddForce( new Vector3( 0, jumpForce, 0 ) );
				
				playerState = e_state.jumping;
			}
			// Being airborne without jump force overrides the moving or idle state with falling.
			if(!Jumping && !Grounded) {
				playerState = e_state.falling;
			}
		}
	}
	public c_Controller controller;

	/// <summary>
	/// Must hold at least four entries, since Start takes [0] and the arrow keys pick [0] to [3].
	/// </summary>
	[HideInInspector] public c_Attacks[] attacks;
	
	/// <summary>
	/// The parent must be assigned before controller.Start, which reads its Animator.
	/// </summary>
	void Start() {
		currentAttack = attacks[0];
		controller.parent = this.gameObject;
		controller.Start();
		
	}

	/// <summary>
	/// If several arrows are pressed in the same frame, the last check wins (Left gives
	/// attacks[3]).
	/// </summary>
	void ChangeAttack() {
		if( Input.GetKeyDown( KeyCode.UpArrow ) ) {
			currentAttack = attacks[0];
		}
		if( Input.GetKeyDown( KeyCode.DownArrow ) ) {
			currentAttack = attacks[1];
		}
		if( Input.GetKeyDown( KeyCode.RightArrow ) ) {
			currentAttack = attacks[2];
		}
		if( Input.GetKeyDown( KeyCode.LeftArrow ) ) {
			currentAttack = attacks[3];
		}
	}

	/// <summary>
	/// The hit sound still plays on the killing blow, because Destroy only takes effect at the end
	/// of the frame.
	/// </summary>
	private void ApplyDamage(int damage) {
		Lives -= damage;
		
		if( Lives <= 0 ) {
			Destroy(this.gameObject);
		}

		if( hitSound ) {
			hitSound.Play();
		}
	}

	/// <summary>
	/// The beam's particles are objects of their own, so they go with the player.
	/// </summary>
	void OnDestroy() {
		if( startParticle ) {
			Destroy( startParticle );
		}
		if( endParticle ) {
			Destroy( endParticle );
		}
	}

	/// <summary>
	/// PowerUp sends this only while Ammo is below 2; 1.5 becomes 2 after the cap.
	/// </summary>
	private void AddAmmo() {
		Ammo ++;
		if( Ammo > 2 ) {
			Ammo = 2;
		}
	}

	private void AddLife() {
		Lives ++;
		if( Lives > 3 ) {
			Lives = 3;
		}
	}

	/// <summary>
	/// Movement runs before Animate so the clip matches this frame's state; a mood switch shows
	/// from the next frame.
	/// </summary>
	void Update() {
		controller.Movement();
		controller.Animate( currentAttack.emotion );
		ChangeAttack();

		if(Input.GetKeyDown(KeyCode.Space)) {
			// A beam can start only above 0.6 ammo. Once started, it runs until Space is released
			// or the meter reaches 0.
			if( Ammo > 0.6f ) {
				isFiring = true;
			}
		}
		if(Input.GetKeyUp(KeyCode.Space)) {
			isFiring = false;
		}
		if(Ammo <= 0) {
			isFiring = false;
		}
		if( isFiring ) {
			if( laserSound && !laserSound.isPlaying ) {
				laserSound.loop = true;
				laserSound.Play();
			}
			// Switching mood while firing takes the beam down, so that it comes back below in the
			// new mood's material and particles.
			if( atkObj.activeSelf && beamAttack != currentAttack ) {
				atkObj.SetActive( false );
				Destroy( startParticle );
				Destroy( endParticle );
				startParticle = null;
				endParticle = null;
			}
			if( !atkObj.activeSelf ) {
				atkObj.SetActive( true );
				atkMat.renderer.material = currentAttack.mat;
				beamAttack = currentAttack;
				matOffset += Time.deltaTime * 40;
				atkMat.renderer.material.mainTextureOffset = new Vector2( matOffset, 0 );
			}
			// A missing end particle is cloned again from the current attack's prefab.
			if( !startParticle ) {
				startParticle = Instantiate( currentAttack.particle ) as GameObject;
			}
			if( !endParticle ) {
				endParticle = Instantiate( currentAttack.particle ) as GameObject;
			}
			

			Ammo -= Time.deltaTime * 3;
			Vector3 beamOffset = new Vector3( atkOffset.x * controller.dir, atkOffset.y, atkOffset.z );
			// The ray uses transform.right, which follows the 180° Y flip, while the offsets use
			// controller.dir. dir starts at 1, the body's first facing.
			RaycastHit2D hit = Physics2D.Raycast( transform.position + beamOffset, transform.right, AttackDist, AtkMask );
			// With no hit, the end is AttackDist ahead at origin height: player x 0, atkOffset.x
			// 0.5 and dir -1 give -0.5 - 1 = -1.5.
			Vector2 hitPoint = new Vector2( transform.position.x + beamOffset.x + (controller.dir * AttackDist), transform.position.y + atkOffset.y );
			if( hit.collider ) {
				hitPoint = hit.point;
				Debug.Log("LASER: " + hit.collider.name );
				// Damage is applied on every frame the beam touches an enemy, and MonsterAI
				// ignores moods other than its hitBy.
				if( hit.collider.tag == "Enemy" ) {
					MonsterAI mon = hit.collider.GetComponent<MonsterAI>();
					if( mon ) {
						mon.ApplyDamage(damage, currentAttack.emotion);
					}
				}
			}
			Debug.DrawLine( transform.position, new Vector3( hitPoint.x, hitPoint.y, 0) );
		
			if( atkObj ) {
				// Centres the beam halfway between origin and end and stretches it. For example,
				// origin x 0.5 and end x 1.5 give a length of 1, a centre at x 1.0 and an x scale
				// of 24.
				float beamDist = Vector2.Distance( transform.position + beamOffset, hitPoint );
				atkObj.transform.position = new Vector2( transform.position.x + beamOffset.x + (controller.dir * beamDist / 2 ), transform.position.y + atkOffset.y);
				atkObj.transform.localScale = new Vector3( beamDist * scaleMultiplier, 0.25f, 1 );
			}


			startParticle.transform.position = new Vector3( transform.position.x + beamOffset.x, transform.position.y + atkOffset.y, -0.1f );
			endParticle.transform.position = new Vector3( hitPoint.x, hitPoint.y, -0.1f);
		}
		else {
			if( laserSound ) {
				laserSound.Stop();
			}
			if( startParticle ) {
				Destroy( startParticle );
			}
			if( endParticle ) {
				Destroy( endParticle );
			}
			// Refills at 0.5 per second, capped at 2.
			Ammo += Time.deltaTime / 2;
			if( Ammo > 2 ) {
				Ammo = 2;
			}
			if( atkObj.activeSelf ) {
				atkObj.SetActive( false );
			}
		}
		if( transform.position.y < KillY ) {
			Destroy( this.gameObject );
		}
	}

}
