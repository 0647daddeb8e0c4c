/*
 * Redraws the player's HUD each frame. It hides every heart and shrinks all four mood faces to 32
 * px, then shows one heart per life, enlarges the current mood's face to 48 px, and swaps and
 * stretches the ammo bar. Because everything is reset first, only the current state shows, and
 * once the player is destroyed the hearts stay hidden.
 */
using UnityEngine;

public class GUI : MonoBehaviour {
	public GameObject[] Hearts;
	public Character player;

	public GUITexture SadFace;
	public GUITexture AngFace;
	public GUITexture CalFace;
	public GUITexture HapFace;

	public GUITexture AmmoBar;
	public Texture2D SadBar;
	public Texture2D AngBar;
	public Texture2D CalBar;
	public Texture2D HapBar;

	void Start () {
		player = GameObject.FindWithTag("Player").GetComponent<Character>();
	}
	
	void Update () {
		foreach( GameObject heart in Hearts ) {
			heart.SetActive( false );
		}

		SadFace.pixelInset = new Rect( -16, -16, 32, 32 );
		HapFace.pixelInset = new Rect( -16, -16, 32, 32 );
		CalFace.pixelInset = new Rect( -16, -16, 32, 32 );
		AngFace.pixelInset = new Rect( -16, -16, 32, 32 );

		if( player ) {

			// A fractional Lives value rounds up: 2.5 shows three hearts, so Hearts needs at least
			// as many entries.
			for( int i = 0; i < player.Lives; ++i ) {
				Hearts[i].SetActive( true );
			}
			switch( player.currentAttack.emotion ) {
				case e_emotion.calm:
					CalFace.pixelInset = new Rect( -24, -24, 48, 48 );
					AmmoBar.texture = CalBar;
					break;
				case e_emotion.sad:
					SadFace.pixelInset = new Rect( -24, -24, 48, 48 );
					AmmoBar.texture = SadBar;
					break;
				case e_emotion.happy:
					HapFace.pixelInset = new Rect( -24, -24, 48, 48 );
					AmmoBar.texture = HapBar;
					break;
				case e_emotion.angry:
					AngFace.pixelInset = new Rect( -24, -24, 48, 48 );
					AmmoBar.texture = AngBar;
					break;
			}

			// The bar is 114 px wide at Ammo 2, so Ammo 1 gives 57 px.
			AmmoBar.pixelInset = new Rect( -12, -12, 114 * (player.Ammo / 2), 24 );
		}
		

	}
}
