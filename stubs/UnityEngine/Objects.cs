// A plain stand-in for the Unity engine, so that the scripts in src/ run without it: the objects,
// components and the members of them that src/ calls.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
	public class Object {
		public string name;
		internal bool destroyed;

		/// <summary>
		/// False for null and, from the end of the frame that destroyed it, for a destroyed object or
		/// a component of one.
		/// </summary>
		public static implicit operator bool( Object o ) {
			Object self = o is Component ? ( (Component)o ).gameObject : o;
			return !( self is null ) && !self.destroyed;
		}

		public static void Destroy( Object o ) {
			Host.doomed.Add( o );
		}

		public static Object Instantiate( Object original ) {
			GameObject source = (GameObject)original;
			GameObject copy = new GameObject( source.name + "(Clone)" ) { tag = source.tag, layer = source.layer };
			copy.components.Clear();
			foreach( Component c in source.components ) {
				Component clone = (Component)c.MemberwiseClone();
				clone.gameObject = copy;
				copy.components.Add( clone );
			}
			copy.SetActive( source.activeSelf );
			return copy;
		}
	}

	public class GameObject : Object {
		public string tag = "Untagged";
		public int layer;
		public bool activeSelf { get; private set; } = true;
		internal List<Component> components = new List<Component>();

		public GameObject( string name ) {
			this.name = name;
			AddComponent<Transform>();
			Host.objects.Add( this );
		}

		public Transform transform => (Transform)components[0];
		public Rigidbody2D rigidbody2D => GetComponent<Rigidbody2D>();
		public Renderer renderer => GetComponent<Renderer>();
		public GUITexture guiTexture => GetComponent<GUITexture>();

		public void SetActive( bool value ) {
			activeSelf = value;
		}

		public T GetComponent<T>() where T : Component {
			return components.OfType<T>().FirstOrDefault();
		}

		public T AddComponent<T>() where T : Component, new() {
			T c = new T { gameObject = this };
			components.Add( c );
			return c;
		}

		/// <summary>
		/// Calls the method of that name, private or public, on each component that has it.
		/// </summary>
		public void SendMessage( string methodName, object value = null ) {
			foreach( Component c in components.ToArray() ) {
				c.Call( methodName, value );
			}
		}

		public static GameObject FindWithTag( string tag ) {
			return Host.objects.FirstOrDefault( o => o.activeSelf && o.tag == tag );
		}
	}

	public class Component : Object {
		public GameObject gameObject { get; internal set; }
		public Transform transform => gameObject.transform;
		public string tag => gameObject.tag;
		public new string name => gameObject.name;
		public Rigidbody2D rigidbody2D => gameObject.rigidbody2D;
		public Renderer renderer => gameObject.renderer;
		public GUITexture guiTexture => gameObject.guiTexture;

		public T GetComponent<T>() where T : Component {
			return gameObject.GetComponent<T>();
		}

		public void SendMessage( string methodName, object value = null ) {
			gameObject.SendMessage( methodName, value );
		}

		internal void Call( string methodName, object value = null ) {
			MethodInfo m = GetType().GetMethod( methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic );
			if( m != null ) {
				m.Invoke( this, m.GetParameters().Length == 0 ? null : new[] { value } );
			}
		}
	}

	public class MonoBehaviour : Component {
	}

	public class HideInInspector : System.Attribute {
	}

	public class Transform : Component {
		public Vector3 position;
		public Quaternion rotation;
		public Vector3 localScale = new Vector3( 1, 1, 1 );

		/// <summary>
		/// Follows the rotation about y alone, the only one src/ turns.
		/// </summary>
		public Vector3 right {
			get {
				double y = rotation.eulerAngles.y * System.Math.PI / 180;
				return new Vector3( (float)System.Math.Cos( y ), 0, -(float)System.Math.Sin( y ) );
			}
		}
	}

	public class Rigidbody2D : Component {
		public Vector2 velocity;
		public float mass = 1;
		public float gravityScale = 1;

		public void AddForce( Vector2 force ) {
			velocity.x += force.x / mass * Time.deltaTime;
			velocity.y += force.y / mass * Time.deltaTime;
		}
	}

	public class Collider2D : Component {
		public bool isTrigger;
	}

	public class BoxCollider2D : Collider2D {
		public Vector2 size = new Vector2( 1, 1 );
		public Vector2 offset;
	}

	public class Collision2D {
		public GameObject gameObject;
	}

	public struct RaycastHit2D {
		public Collider2D collider;
		public Vector2 point;
	}

	/// <summary>
	/// Plays nothing: it remembers the name of the last clip asked for.
	/// </summary>
	public class Animator : Component {
		public string clip;

		public void Play( string stateName ) {
			clip = stateName;
		}
	}

	/// <summary>
	/// Sounds nothing: it only keeps whether it was started.
	/// </summary>
	public class AudioSource : Component {
		public bool loop;
		public bool isPlaying { get; private set; }

		public void Play() {
			isPlaying = true;
		}

		public void Stop() {
			isPlaying = false;
		}
	}

	public class Renderer : Component {
		public Material material;
	}

	public class Material : Object {
		public Vector2 mainTextureOffset;
	}

	public class Texture2D : Object {
	}

	public class GUITexture : Component {
		public Texture2D texture;
		public Rect pixelInset;
	}
}
