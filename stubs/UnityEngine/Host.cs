// A plain stand-in for the Unity engine, so that the scripts in src/ run without it: the host side
// (frame loop, input, a simple 2D physics step, level loading) and the static classes src/ calls.
// No renderer, audio, animation playback, joints or rotation physics.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
	/// <summary>
	/// What the engine does around the scripts. The start and the tests drive it.
	/// </summary>
	public static class Host {
		/// <summary>
		/// The objects of the loaded level, in the order they were made.
		/// </summary>
		public static List<GameObject> objects = new List<GameObject>();
		/// <summary>
		/// Builds the level of the name it is given, as its scene would.
		/// </summary>
		public static Action<string> builder;
		public static bool quit;
		internal static string pending;
		internal static HashSet<KeyCode> held = new HashSet<KeyCode>();
		internal static HashSet<KeyCode> last = new HashSet<KeyCode>();
		internal static List<Object> doomed = new List<Object>();
		static HashSet<Component> started = new HashSet<Component>();
		static HashSet<(BoxCollider2D, BoxCollider2D)> touching = new HashSet<(BoxCollider2D, BoxCollider2D)>();

		/// <summary>
		/// One frame of Time.deltaTime with these keys held: Start, Update, the physics step, the
		/// destroys with their OnDestroy, then a pending LoadLevel.
		/// </summary>
		public static void Frame( params KeyCode[] keys ) {
			last = held;
			held = new HashSet<KeyCode>( keys );
			List<MonoBehaviour> behaviours = Active().SelectMany( o => o.components.OfType<MonoBehaviour>() ).ToList();
			foreach( MonoBehaviour b in behaviours ) {
				if( started.Add( b ) ) {
					b.Call( "Start" );
				}
			}
			foreach( MonoBehaviour b in behaviours ) {
				if( b.gameObject.activeSelf ) {
					b.Call( "Update" );
				}
			}
			Step();
			for( int i = 0; i < doomed.Count; i++ ) {
				if( doomed[i] is GameObject g && !g.destroyed ) {
					foreach( MonoBehaviour b in g.components.OfType<MonoBehaviour>() ) {
						b.Call( "OnDestroy" );
					}
				}
				doomed[i].destroyed = true;
				objects.Remove( doomed[i] as GameObject );
			}
			doomed.Clear();
			if( pending != null ) {
				Load( pending );
			}
		}

		public static void Load( string name ) {
			foreach( GameObject o in objects ) {
				o.destroyed = true;
			}
			objects.Clear();
			doomed.Clear();
			started.Clear();
			touching.Clear();
			pending = null;
			Application.loadedLevelName = name;
			builder( name );
		}

		static IEnumerable<GameObject> Active() {
			return objects.Where( o => o.activeSelf ).ToList();
		}

		internal static List<BoxCollider2D> Boxes() {
			return Active().SelectMany( o => o.components.OfType<BoxCollider2D>() ).ToList();
		}

		internal static Vector2 Centre( BoxCollider2D box ) {
			return box.transform.position + box.offset;
		}

		/// <summary>
		/// How far the two boxes overlap on each axis; negative where they are apart.
		/// </summary>
		static Vector2 Overlap( BoxCollider2D a, BoxCollider2D b ) {
			Vector2 ca = Centre( a ), cb = Centre( b );
			return new Vector2( ( a.size.x + b.size.x ) / 2 - Math.Abs( ca.x - cb.x ), ( a.size.y + b.size.y ) / 2 - Math.Abs( ca.y - cb.y ) );
		}

		/// <summary>
		/// Gravity and motion for each body; a body is pushed out of the solid boxes that have none,
		/// along the shallower axis. Then each pair of boxes that begins to touch is told of it.
		/// </summary>
		static void Step() {
			float dt = Time.deltaTime;
			List<BoxCollider2D> boxes = Boxes();
			foreach( Rigidbody2D body in Active().Select( o => o.rigidbody2D ).Where( b => !( b is null ) ) ) {
				Transform t = body.transform;
				body.velocity.y -= 9.81f * body.gravityScale * dt;
				t.position.x += body.velocity.x * dt;
				t.position.y += body.velocity.y * dt;
				BoxCollider2D own = body.GetComponent<BoxCollider2D>();
				if( own is null || own.isTrigger ) {
					continue;
				}
				foreach( BoxCollider2D wall in boxes ) {
					if( wall.isTrigger || !( wall.rigidbody2D is null ) ) {
						continue;
					}
					Vector2 depth = Overlap( own, wall );
					if( depth.x <= 0 || depth.y <= 0 ) {
						continue;
					}
					if( depth.y <= depth.x ) {
						t.position.y += Centre( own ).y < Centre( wall ).y ? -depth.y : depth.y;
						body.velocity.y = 0;
					}
					else {
						t.position.x += Centre( own ).x < Centre( wall ).x ? -depth.x : depth.x;
						body.velocity.x = 0;
					}
				}
			}
			HashSet<(BoxCollider2D, BoxCollider2D)> now = new HashSet<(BoxCollider2D, BoxCollider2D)>();
			for( int i = 0; i < boxes.Count; i++ ) {
				for( int j = i + 1; j < boxes.Count; j++ ) {
					BoxCollider2D a = boxes[i], b = boxes[j];
					Vector2 depth = Overlap( a, b );
					if( a.rigidbody2D is null && b.rigidbody2D is null || depth.x < -0.001f || depth.y < -0.001f ) {
						continue;
					}
					now.Add( (a, b) );
					if( touching.Contains( (a, b) ) ) {
						continue;
					}
					if( a.isTrigger || b.isTrigger ) {
						a.SendMessage( "OnTriggerEnter2D", b );
						b.SendMessage( "OnTriggerEnter2D", a );
					}
					else {
						a.SendMessage( "OnCollisionEnter2D", new Collision2D { gameObject = b.gameObject } );
						b.SendMessage( "OnCollisionEnter2D", new Collision2D { gameObject = a.gameObject } );
					}
				}
			}
			touching = now;
		}
	}

	public static class Physics2D {
		/// <summary>
		/// The nearest box along the ray, of an active object whose layer is in the mask. A ray that
		/// starts inside or on the edge of a box hits it at its origin.
		/// </summary>
		public static RaycastHit2D Raycast( Vector2 origin, Vector2 direction, float distance, int layerMask ) {
			RaycastHit2D hit = new RaycastHit2D();
			float nearest = distance;
			foreach( BoxCollider2D box in Host.Boxes() ) {
				Vector2 c = Host.Centre( box );
				float enter = 0, exit = nearest;
				if( ( layerMask & 1 << box.gameObject.layer ) != 0
					&& Slab( origin.x, direction.x, c.x, box.size.x / 2, ref enter, ref exit )
					&& Slab( origin.y, direction.y, c.y, box.size.y / 2, ref enter, ref exit ) ) {
					nearest = enter;
					hit = new RaycastHit2D { collider = box, point = new Vector2( origin.x + direction.x * enter, origin.y + direction.y * enter ) };
				}
			}
			return hit;
		}

		/// <summary>
		/// Narrows [enter, exit], the stretch of the ray inside the box, by one axis.
		/// </summary>
		static bool Slab( float origin, float direction, float centre, float half, ref float enter, ref float exit ) {
			if( direction == 0 ) {
				return Math.Abs( origin - centre ) <= half;
			}
			float t1 = ( centre - half - origin ) / direction, t2 = ( centre + half - origin ) / direction;
			enter = Math.Max( enter, Math.Min( t1, t2 ) );
			exit = Math.Min( exit, Math.Max( t1, t2 ) );
			return enter <= exit;
		}
	}

	public enum KeyCode {
		A, D, W, Space, UpArrow, DownArrow, LeftArrow, RightArrow
	}

	public static class Input {
		public static bool GetKey( KeyCode key ) => Host.held.Contains( key );
		public static bool GetKeyDown( KeyCode key ) => Host.held.Contains( key ) && !Host.last.Contains( key );
		public static bool GetKeyUp( KeyCode key ) => !Host.held.Contains( key ) && Host.last.Contains( key );
	}

	public static class Time {
		public static float deltaTime => 0.02f;
	}

	public static class Application {
		public static string loadedLevelName { get; internal set; }

		/// <summary>
		/// Takes effect at the end of the frame, as in the engine.
		/// </summary>
		public static void LoadLevel( string name ) {
			Host.pending = name;
		}

		public static void Quit() {
			Host.quit = true;
		}
	}

	public static class Debug {
		public static void Log( object message ) {
			Console.WriteLine( message );
		}

		/// <summary>
		/// Draws nothing: there is no renderer.
		/// </summary>
		public static void DrawLine( Vector3 start, Vector3 end ) {
		}
	}
}
