/*
 * Runs the game's scripts as a text game. Main loads the menu through Load, which gives Build to
 * Host as the level builder. It then feeds each line of standard input to Run and prints either
 * Run's refusal or Status. Run turns a command into keys held for some frames, or into mouse
 * messages to a screen button. Each accepted command plays at least one Host frame, except a key
 * command whose count is zero or less. The button under the mouse is kept between commands in
 * mouseOn.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The example: builds the menu and the level as their scenes would, on the engine stand-in, and
/// plays them from commands typed on standard input.
/// </summary>
public static class Program {
	/// <summary>
	/// Build checks a name only against this one, so "Happy 1", "Happy 2" and any other name build
	/// the same level.
	/// </summary>
	public const string menuName = "Menu";
	/// <summary>
	/// These go into the jump and attack masks as the bit 1 &lt;&lt; layer, which is what
	/// Physics2D.Raycast tests.
	/// </summary>
	const int groundLayer = 8;
	const int enemyLayer = 9;
	/// <summary>
	/// This can outlive its level; Shown then reports it gone, because a destroyed object converts
	/// to false.
	/// </summary>
	static GameObject mouseOn;

	/// <summary>
	/// A command joins these names with + to hold several keys at once, as in "A+D".
	/// </summary>
	static readonly Dictionary<string, KeyCode> keys = new Dictionary<string, KeyCode> {
		{ "A", KeyCode.A }, { "D", KeyCode.D }, { "W", KeyCode.W }, { "Space", KeyCode.Space },
		{ "Up", KeyCode.UpArrow }, { "Down", KeyCode.DownArrow }, { "Left", KeyCode.LeftArrow }, { "Right", KeyCode.RightArrow }
	};

	static void Main() {
		Load( menuName );
		Console.WriteLine( Status() );
		string line;
		// The quit check comes before the read, so once a script has called Application.Quit the
		// program ends without waiting for another line.
		while( !Host.quit && ( line = Console.ReadLine() ) != null ) {
			Console.WriteLine( Run( line ) ?? Status() );
		}
	}

	/// <summary>
	/// Host.Load calls the builder at once, so the builder must be set first.
	/// </summary>
	public static void Load( string name ) {
		Host.builder = Build;
		Host.Load( name );
	}

	/// <summary>
	/// Plays one command: held keys for some frames, or the mouse. Returns why it was refused, or null
	/// once its frames have run.
	/// </summary>
	public static string Run( string command ) {
		// Runs of spaces count as one, and any word after the second is ignored.
		string[] words = command.Split( ' ', StringSplitOptions.RemoveEmptyEntries );
		if( words.Length == 0 ) {
			return "type KEYS [N], mouse [NAME] or click";
		}
		if( words[0] == "mouse" ) {
			// Only a shown object with this exact name and a screenButton qualifies; with no name,
			// button stays null and the mouse leaves every button.
			GameObject button = words.Length > 1 ? Host.objects.FirstOrDefault( o => o.name == words[1] && Shown( o ) && o.GetComponent<screenButton>() ) : null;
			if( words.Length > 1 && !button ) {
				return "no button " + words[1] + " is shown";
			}
			// Exit goes to the old button before Enter goes to the new one; putting the mouse on
			// the same button twice sends it both.
			if( Shown( mouseOn ) ) {
				mouseOn.SendMessage( "OnMouseExit" );
			}
			mouseOn = button;
			if( button ) {
				button.SendMessage( "OnMouseEnter" );
			}
		}
		else if( words[0] == "click" ) {
			if( !Shown( mouseOn ) ) {
				return "the mouse is on no button";
			}
			mouseOn.SendMessage( "OnMouseDown" );
		}
		else {
			// A lone - holds nothing, which also lets GetKeyUp see the keys of the previous frame
			// released.
			string[] names = words[0] == "-" ? new string[0] : words[0].Split( '+' );
			string unknown = names.FirstOrDefault( k => !keys.ContainsKey( k ) );
			// An unknown key is reported before a bad count; a count of 0 or less skips the loop,
			// so no frame runs.
			int frames = 1;
			if( unknown != null ) {
				return "no key " + unknown + "; the keys are " + string.Join( ", ", keys.Keys ) + ", or - for none";
			}
			if( words.Length > 1 && !int.TryParse( words[1], out frames ) ) {
				return "not a count of frames: " + words[1];
			}
			// The same keys are held in every frame, so GetKeyDown sees a key only in the first
			// one: "W 3" presses W once and holds it for two more frames, unless the previous
			// frame also held W.
			KeyCode[] held = names.Select( k => keys[k] ).ToArray();
			for( int i = 0; i < frames; i++ ) {
				Host.Frame( held );
			}
			return null;
		}
		// Mouse and click play one frame after their message; a level that a script asks for loads
		// at that frame's end, because Application.LoadLevel only sets Host.pending.
		Host.Frame();
		return null;
	}

	static bool Shown( GameObject o ) {
		// Null, destroyed and hidden objects all count as not shown.
		return o && o.activeSelf;
	}

	static string At( GameObject o ) {
		return "(" + o.transform.position.x.ToString( "0.00" ) + ", " + o.transform.position.y.ToString( "0.00" ) + ")";
	}

	/// <summary>
	/// What a player would see of the loaded level after a command.
	/// </summary>
	public static string Status() {
		List<string> lines = new List<string> { "level " + Application.loadedLevelName };
		// Objects are listed in the order they were made; an object with several of the checked
		// components gets one line for each.
		foreach( GameObject o in Host.objects.Where( Shown ) ) {
			Character c = o.GetComponent<Character>();
			MonsterAI monster = o.GetComponent<MonsterAI>();
			GUI hud = o.GetComponent<GUI>();
			if( c ) {
				// The beam's length is its object's x scale divided back by scaleMultiplier; the
				// mood is blank while currentAttack is null.
				lines.Add( "player at " + At( o ) + ", clip " + o.GetComponent<Animator>().clip + ", mood " + c.currentAttack?.emotion + ", lives " + c.Lives + ", ammo " + c.Ammo.ToString( "0.00" ) + ( c.isFiring ? ", firing a " + c.atkMat.renderer.material.name + " " + ( c.atkObj.transform.localScale.x / c.scaleMultiplier ).ToString( "0.00" ) + " long" : "" ) );
			}
			if( monster ) {
				lines.Add( o.name + " at " + At( o ) + ", health " + monster.health );
			}
			// Any name ending in (Clone) is listed, so copies made by Object.Instantiate show here
			// whatever they hold.
			if( o.GetComponent<PowerUp>() || o.GetComponent<Projectile>() || o.name.EndsWith( "(Clone)" ) ) {
				lines.Add( o.name + " at " + At( o ) );
			}
			if( o.GetComponent<screenButton>() ) {
				lines.Add( "button " + o.name + " shows " + o.guiTexture.texture.name );
			}
			if( hud ) {
				// The face drawn 48 px wide counts as the current one; if no face is, the line
				// says no face.
				GUITexture big = new[] { hud.SadFace, hud.AngFace, hud.CalFace, hud.HapFace }.FirstOrDefault( f => f.pixelInset.width == 48 );
				lines.Add( "hud: " + hud.Hearts.Count( h => h.activeSelf ) + " hearts, " + ( big ? big.name : "no face" ) + " at 48 px, bar " + hud.AmmoBar.texture?.name + " " + hud.AmmoBar.pixelInset.width.ToString( "0" ) + " px wide" );
			}
			if( o.GetComponent<FollowObj>() ) {
				lines.Add( "camera at " + At( o ) );
			}
		}
		// The menu has no GameHandler, so only a level can report the player gone.
		if( Host.objects.Any( o => o.GetComponent<GameHandler>() ) && !GameObject.FindWithTag( "Player" ) ) {
			lines.Add( "the player is gone" );
		}
		return string.Join( Environment.NewLine, lines );
	}

	/// <summary>
	/// The level builder: the menu under menuName, any other name the one level, with the fields set
	/// as the scene's inspector would.
	/// </summary>
	public static void Build( string name ) {
		if( name == menuName ) {
			GameObject menu = new GameObject( "menu" );
			menu.AddComponent<MainMenu>();
			Button( "begin", "Begin", menu, true );
			Button( "quit", "Quit", menu, true );
			return;
		}
		// Centre -0.5 and height 1 put the ground's top at y 0; its 14 width spans x from -1 to
		// 13.
		Box( Make( "ground", 6, -0.5f, groundLayer ), 14, 1, 0 );

		GameObject player = Make( "player", 0, 0, 0 );
		player.tag = "Player";
		player.AddComponent<Rigidbody2D>();
		// The box runs from y 0 to 0.8, so the player starts resting on the ground's top; Step
		// pushes a body out only on a positive overlap, and exact contact still counts as
		// touching.
		Box( player, 0.4f, 0.8f, 0.4f );
		player.AddComponent<Animator>();
		Character c = player.AddComponent<Character>();
		c.hitSound = player.AddComponent<AudioSource>();
		c.laserSound = player.AddComponent<AudioSource>();
		// Jumping tests only the ground layer.
		c.controller = new Character.c_Controller { moveSpeed = 20, jumpForce = 25, mask = 1 << groundLayer, jumpSound = player.AddComponent<AudioSource>() };
		// The order happy, sad, angry, calm gives each mood its index. Each new GameObject joins
		// the level's objects at once.
		c.attacks = new[] { e_emotion.happy, e_emotion.sad, e_emotion.angry, e_emotion.calm }.Select( e => new Character.c_Attacks { emotion = e, mat = new Material { name = e + " beam" }, particle = new GameObject( e + " particle" ) } ).ToArray();
		// Both ground and enemies stop the beam.
		c.AtkMask = 1 << groundLayer | 1 << enemyLayer;
		c.atkOffset = new Vector3( 0.2f, 0.4f, 0 );
		c.AttackDist = 2;
		c.atkObj = new GameObject( "beam" );
		c.atkObj.SetActive( false );
		c.atkMat = new GameObject( "beam material" );
		c.atkMat.AddComponent<Renderer>();

		Monster( "happy monster", 4, e_emotion.happy );
		Monster( "sad monster", 8, e_emotion.sad );
		Pickup( "ammo pickup", 1.5f, PowerUp.e_powerType.Ammo );
		Pickup( "life pickup", 5.5f, PowerUp.e_powerType.Life );

		// With a gravity scale of 0 the projectile stays at its height; its velocity starts at
		// zero.
		GameObject shot = Make( "projectile", 7, 0.4f, 0 );
		shot.AddComponent<Rigidbody2D>().gravityScale = 0;
		Box( shot, 0.1f, 0.1f, 0 );
		shot.AddComponent<Projectile>().emotion = e_emotion.sad;

		// The goal has no rigidbody and is not a trigger, so Step treats it as a wall and pushes
		// the player out of it. The first contact sends OnCollisionEnter2D to both objects.
		GameObject goal = Make( "goal", 11, 0.5f, 0 );
		Box( goal, 0.5f, 1, 0 );
		goal.AddComponent<NextLevel>().nextLevelName = "Happy 2";

		GameObject handler = Make( "game handler", 0, 0, 0 );
		GameHandler game = handler.AddComponent<GameHandler>();
		game.menuName = menuName;
		// Both buttons start hidden, and the handler object is their gameHandler; mouse commands
		// find them by these names.
		game.restartButton = Button( "restart", "Restart", handler, false );
		game.quitButton = Button( "quit", "Quit", handler, false );

		GUI hud = Make( "hud", 0, 0, 0 ).AddComponent<GUI>();
		hud.Hearts = Enumerable.Range( 1, 3 ).Select( i => new GameObject( "heart " + i ) ).ToArray();
		hud.SadFace = Texture( "sad face" );
		hud.AngFace = Texture( "angry face" );
		hud.CalFace = Texture( "calm face" );
		hud.HapFace = Texture( "happy face" );
		hud.AmmoBar = Texture( "ammo bar" );
		hud.SadBar = new Texture2D { name = "sad bar" };
		hud.AngBar = new Texture2D { name = "angry bar" };
		hud.CalBar = new Texture2D { name = "calm bar" };
		hud.HapBar = new Texture2D { name = "happy bar" };

		// The offset of (0, 1, -10) keeps the camera one unit above the player and back along z.
		FollowObj camera = Make( "camera", 0, 1, 0 ).AddComponent<FollowObj>();
		camera.tgtObj = player;
		camera.offset = new Vector3( 0, 1, -10 );
	}

	static GameObject Make( string name, float x, float y, int layer ) {
		GameObject o = new GameObject( name ) { layer = layer };
		o.transform.position = new Vector3( x, y, 0 );
		return o;
	}

	/// <summary>
	/// Only a vertical offset is set; x of the offset stays 0.
	/// </summary>
	static BoxCollider2D Box( GameObject o, float width, float height, float offsetY ) {
		BoxCollider2D box = o.AddComponent<BoxCollider2D>();
		box.size = new Vector2( width, height );
		box.offset = new Vector2( 0, offsetY );
		return box;
	}

	/// <summary>
	/// The Enemy layer puts the monster in the beam's mask, and hitBy is given the same mood as
	/// emotion.
	/// </summary>
	static void Monster( string name, float x, e_emotion mood ) {
		GameObject o = Make( name, x, 0, enemyLayer );
		o.tag = "Enemy";
		o.AddComponent<Rigidbody2D>();
		Box( o, 0.4f, 0.8f, 0.4f );
		o.AddComponent<Animator>();
		MonsterAI monster = o.AddComponent<MonsterAI>();
		monster.emotion = mood;
		monster.hitBy = mood;
		monster.health = 10;
		monster.SightRadius = 1.5f;
	}

	/// <summary>
	/// Pickups are triggers without a rigidbody, so Step never pushes anything out of them;
	/// touching the player sends OnTriggerEnter2D to both objects.
	/// </summary>
	static void Pickup( string name, float x, PowerUp.e_powerType type ) {
		GameObject o = Make( name, x, 0.3f, 0 );
		Box( o, 0.3f, 0.3f, 0 ).isTrigger = true;
		o.AddComponent<PowerUp>().type = type;
	}

	/// <summary>
	/// A GUITexture with a blank placeholder texture of the same name.
	/// </summary>
	static GUITexture Texture( string name ) {
		GUITexture g = new GameObject( name ).AddComponent<GUITexture>();
		g.texture = new Texture2D { name = name };
		return g;
	}

	/// <summary>
	/// The texture is named before the object is renamed: Status shows "button begin shows begin
	/// normal", while mouse commands find the object as begin.
	/// </summary>
	static GUITexture Button( string name, string method, GameObject handler, bool shown ) {
		GUITexture g = Texture( name + " normal" );
		screenButton b = g.gameObject.AddComponent<screenButton>();
		g.gameObject.name = name;
		b.callMethod = method;
		b.gameHandler = handler;
		b.normal = g.texture;
		b.hover = new Texture2D { name = name + " hover" };
		g.gameObject.SetActive( shown );
		return g;
	}
}
