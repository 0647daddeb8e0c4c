/*
 * Plays the example's menu and level through Program.Run commands, as a player would, and checks
 * positions, clips, health, lives, ammo, HUD textures and level loads. Play runs commands and
 * fails on any refusal, and Until repeats one command until a named object is gone. Find, Player,
 * Clip and Monster read objects straight from Host.objects. The frame counts below rest on the
 * stub's fixed frame of 0.02 seconds.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// One test for each thing the game does, then the rules it rests on, each played on the example's
/// level with its commands, as a player would.
/// </summary>
public class JobTests {
	/// <summary>
	/// xUnit makes a new instance for each test, and Host's state is static, so only this reload
	/// keeps tests apart. The one empty frame runs every script's Start before any test input.
	/// </summary>
	public JobTests() {
		Program.Load( "Happy 1" );
		Play( "-" );
	}

	/// <summary>
	/// A command that Run refuses fails the test at that command, instead of being skipped.
	/// </summary>
	static void Play( params string[] commands ) {
		foreach( string command in commands ) {
			Assert.Null( Program.Run( command ) );
		}
	}

	/// <summary>
	/// Plays the command frame by frame while the object is there, at most 300 times; returns the
	/// value read just before the frame it went.
	/// </summary>
	static float Until( string gone, string command, Func<float> read ) {
		float before = read();
		// The cap of 300 frames ends the loop on an object that never goes, and the Assert below
		// then fails. Each read happens before its frame, so the value returned is the one from
		// just before the object went.
		for( int i = 0; i < 300 && Find( gone ); i++ ) {
			before = read();
			Play( command );
		}
		Assert.Null( Find( gone ) );
		return before;
	}

	/// <summary>
	/// Find matches by name alone and sees hidden objects. Player goes through FindWithTag, which
	/// skips hidden objects, and is null once Host.Frame has removed the player.
	/// </summary>
	static GameObject Find( string name ) => Host.objects.FirstOrDefault( o => o.name == name );
	static Character Player => GameObject.FindWithTag( "Player" )?.GetComponent<Character>();
	static string Clip => Player.GetComponent<Animator>().clip;
	static MonsterAI Monster( string mood ) => Find( mood + " monster" )?.GetComponent<MonsterAI>();

	[Fact]
	public void MenuBeginLoadsTheFirstLevelAndQuitEndsTheProgram() {
		Program.Load( Program.menuName );
		// The click's one frame ends with the pending load, so the new level name is already set
		// when the click command returns.
		Play( "mouse begin", "click" );
		Assert.Equal( "Happy 1", Application.loadedLevelName );
		Assert.False( Host.quit );
		Program.Load( Program.menuName );
		Play( "mouse quit", "click" );
		Assert.True( Host.quit );
	}

	[Fact]
	public void RunMovesAndTurnsTheBodyUpToMaxSpeedAndStopsOnRelease() {
		Play( "D 10" );
		Assert.Equal( 0, Player.transform.rotation.eulerAngles.y );
		Assert.Equal( "Happy_Run", Clip );
		float speed = Player.rigidbody2D.velocity.x;
		// InRange checks that the speed lies between the controller's maxHorizontalVel and 2; one
		// more frame with D held must leave it unchanged.
		Assert.InRange( speed, Player.controller.maxHorizontalVel, 2 );
		Play( "D" );
		Assert.Equal( speed, Player.rigidbody2D.velocity.x );
		float x = Player.transform.position.x;
		// With A and D both held, the player is expected to turn to 180 and move left.
		Play( "A+D 5" );
		Assert.Equal( 180, Player.transform.rotation.eulerAngles.y );
		Assert.True( Player.transform.position.x < x );
		Play( "-" );
		Assert.Equal( 0, Player.rigidbody2D.velocity.x );
		Assert.Equal( "Happy_Idle", Clip );
	}

	[Fact]
	public void JumpRisesWhileWIsHeldForAtMostJumpTimeThenLands() {
		Play( "W" );
		Assert.Equal( "Happy_Jump", Clip );
		Play( "W 40" );
		Assert.Equal( "Happy_Fall", Clip );
		Assert.True( Player.transform.position.y > 1 );
		Play( "- 60" );
		Assert.Equal( 0, Player.transform.position.y, 2 );
		Assert.Equal( "Happy_Idle", Clip );
		// Three frames of W then two of none is a short jump, expected between 0.01 and 0.2 above
		// the ground.
		Play( "W 3", "- 2" );
		Assert.InRange( Player.transform.position.y, 0.01f, 0.2f );
	}

	[Fact]
	public void ArrowsChooseTheMoodThatTheClipsBeamAndHudFollow() {
		string[] arrows = { "Up", "Down", "Right", "Left" }, moods = { "Happy", "Sad", "Angry", "Calm" };
		GUI hud = Find( "hud" ).GetComponent<GUI>();
		GUITexture[] faces = { hud.HapFace, hud.SadFace, hud.AngFace, hud.CalFace };
		// Going from calm down to happy makes each arrow a change of mood, and the first one
		// changes from happy, the mood the HUD test shows at the start.
		for( int i = 3; i >= 0; i-- ) {
			Play( arrows[i], "Space" );
			Assert.Same( Player.attacks[i], Player.currentAttack );
			Assert.Equal( moods[i] + "_Idle", Clip );
			Assert.Same( Player.attacks[i].mat, Player.atkMat.renderer.material );
			Assert.Equal( 48, faces[i].pixelInset.width );
			Play( "-" );
		}
	}

	[Fact]
	public void BeamReachesTheMonsterAndHurtsItOnlyInItsMood() {
		MonsterAI monster = Monster( "happy" );
		// Down picks the sad beam, which must leave the happy monster at 10; Up then picks the
		// happy beam, which takes 1 health in a single frame.
		Play( "D 65", "-", "Down", "Space 5" );
		Assert.Equal( 10, monster.health );
		Play( "-", "Up", "Space" );
		Assert.Equal( 9, monster.health );
		// reach is the left face of the monster's 0.4-wide box; with the monster at 4 that is 3.8,
		// where the beam and its second particle must end.
		float muzzle = Player.transform.position.x + Player.atkOffset.x, reach = monster.transform.position.x - 0.2f;
		Assert.Equal( ( reach - muzzle ) * Player.scaleMultiplier, Player.atkObj.transform.localScale.x, 3 );
		GameObject[] particles = Host.objects.Where( o => o.name.EndsWith( "(Clone)" ) ).ToArray();
		Assert.Equal( new[] { muzzle, reach }, particles.Select( p => p.transform.position.x ) );
		// Nine more frames take health from 9 to 0; after that the beam runs its full AttackDist.
		Play( "Space 9" );
		Assert.False( monster );
		Play( "Space" );
		Assert.Equal( Player.AttackDist * Player.scaleMultiplier, Player.atkObj.transform.localScale.x, 3 );
		float ammo = Player.Ammo;
		Play( "-" );
		Assert.False( Player.atkObj.activeSelf );
		Assert.DoesNotContain( Host.objects, o => o.name.EndsWith( "(Clone)" ) );
		// One frame without firing is expected to add 0.01 ammo, which is 0.5 a second.
		Assert.Equal( ammo + 0.01f, Player.Ammo, 4 );
	}

	[Fact]
	public void BeamRunsDryAtZeroAndStartsOnlyAboveSixTenths() {
		Play( "Space 33" );
		Assert.True( Player.isFiring );
		Play( "Space" );
		Assert.True( Player.Ammo <= 0 );
		Play( "Space" );
		Assert.False( Player.isFiring );
		Play( "- 50", "Space" );
		Assert.False( Player.isFiring );
		// At 0.01 a frame, 50 frames give about 0.5, too little to fire, and 65 give about 0.65,
		// enough. After 300 frames ammo sits at its cap of 2.
		Play( "- 15", "Space" );
		Assert.True( Player.isFiring );
		Play( "- 300" );
		Assert.Equal( 2, Player.Ammo );
	}

	[Fact]
	public void MonsterWaitsThenChasesForGoodAndHurtsOncePerContact() {
		MonsterAI monster = Monster( "happy" );
		// After 75 frames the happy monster must still be at its start, x 4.
		Play( "D 75" );
		Assert.Equal( 4, monster.transform.position.x );
		// The player walks away, and the monster must keep chasing at speed -1 even beyond
		// SightRadius.
		Play( "D 10", "A 100" );
		Assert.True( Vector3.Distance( monster.transform.position, Player.transform.position ) > monster.SightRadius );
		Assert.Equal( -1, monster.rigidbody2D.velocity.x );
		Assert.Equal( 180, monster.transform.rotation.eulerAngles.y );
		Play( "- 110" );
		Assert.Equal( 2, Player.Lives );
		Play( "- 30" );
		Assert.Equal( 2, Player.Lives );
		Play( "D 40", "- 40" );
		Assert.Equal( 1, Player.Lives );
		Play( "A 40", "- 40" );
		Assert.Null( Player );
	}

	[Fact]
	public void FallingBelowKillYShowsTheButtonsThatRestartThisLevelOrQuitToTheMenu() {
		Program.Load( "Happy 2" );
		// The ground ends at x -1, so walking left for 90 frames takes the player off the edge and
		// below the level.
		Play( "A 90" );
		Assert.Null( Player );
		// One more frame lets the handler show its buttons.
		Play( "-" );
		Assert.True( Find( "restart" ).activeSelf );
		Play( "mouse restart", "click" );
		Assert.Equal( "Happy 2", Application.loadedLevelName );
		Assert.NotNull( Player );
		Play( "A 90", "-", "mouse quit", "click" );
		Assert.Equal( Program.menuName, Application.loadedLevelName );
	}

	[Fact]
	public void PickupsAddAmmoOrALifeAndStayWhileFull() {
		Play( "D 65", "-" );
		Assert.NotNull( Find( "ammo pickup" ) );
		// Firing 25 frames in all uses ammo, so the pickup, which stayed while ammo was full, can
		// be taken on the way back.
		Play( "Space 10", "A", "Space 15" );
		// Taking the pickup is expected to add 1 ammo, plus 0.01 from that frame's recharge.
		Assert.Equal( Until( "ammo pickup", "A", () => Player.Ammo ) + 1.01f, Player.Ammo, 4 );
		Play( "D 135" );
		Assert.NotNull( Find( "life pickup" ) );
		// The monster is expected to take one life here, so the life pickup can be taken on the
		// way back.
		Play( "D 40", "- 20" );
		Assert.Equal( 2, Player.Lives );
		Assert.Equal( 3, Until( "life pickup", "A", () => Player.Lives ) + 1 );
		Assert.Equal( 3, Player.Lives );
	}

	[Fact]
	public void ProjectileFliesAlongItsFacingHitsTheMonsterOfItsMoodOrExpires() {
		GameObject shot = Find( "projectile" );
		Assert.True( shot.rigidbody2D.velocity.x > 0 );
		Play( "- 80" );
		Assert.False( shot );
		Assert.Equal( 9, Monster( "sad" ).health );
		Program.Load( "Happy 1" );
		// A ttl of 0.5 seconds is 25 frames, so after 26 frames the projectile must be gone before
		// it reaches the sad monster at x 8.
		Find( "projectile" ).GetComponent<Projectile>().ttl = 0.5f;
		Play( "- 26" );
		Assert.Null( Find( "projectile" ) );
		Assert.Equal( 10, Monster( "sad" ).health );
	}

	[Fact]
	public void TouchingTheGoalLoadsTheNextLevel() {
		// The goal stands at x 11; 340 frames of D reach it.
		Play( "D 340" );
		Assert.Equal( "Happy 2", Application.loadedLevelName );
	}

	[Fact]
	public void HudShowsAHeartALifeTheMoodFaceAndTheAmmoBar() {
		GUI hud = Find( "hud" ).GetComponent<GUI>();
		Assert.Equal( 48, hud.HapFace.pixelInset.width );
		Play( "Right", "Space 10" );
		Assert.Equal( 32, hud.HapFace.pixelInset.width );
		Assert.Equal( 48, hud.AngFace.pixelInset.width );
		Assert.Same( hud.AngBar, hud.AmmoBar.texture );
		// A full 2 ammo gives a bar 114 px wide, and the width scales with ammo.
		Assert.Equal( 114 * Player.Ammo / 2, hud.AmmoBar.pixelInset.width, 3 );
		Assert.Equal( 3, hud.Hearts.Count( h => h.activeSelf ) );
		Play( "D 85", "- 60" );
		Assert.Equal( 2, hud.Hearts.Count( h => h.activeSelf ) );
	}

	[Fact]
	public void ScreenButtonShowsHoverUnderTheMouseAndNormalAfter() {
		Program.Load( Program.menuName );
		screenButton begin = Find( "begin" ).GetComponent<screenButton>(), quit = Find( "quit" ).GetComponent<screenButton>();
		Play( "mouse begin" );
		Assert.Same( begin.hover, begin.guiTexture.texture );
		Play( "mouse quit" );
		Assert.Same( begin.normal, begin.guiTexture.texture );
		Assert.Same( quit.hover, quit.guiTexture.texture );
		// A bare mouse command moves the mouse off every button.
		Play( "mouse" );
		Assert.Same( quit.normal, quit.guiTexture.texture );
	}

	[Fact]
	public void CameraKeepsThePlayersPositionPlusOffsetAndStaysOnceItIsGone() {
		FollowObj camera = Find( "camera" ).GetComponent<FollowObj>();
		Play( "D 20", "-" );
		Assert.Equal( Player.transform.position.x, camera.transform.position.x, 3 );
		Assert.Equal( Player.transform.position.y + camera.offset.y, camera.transform.position.y, 3 );
		// Walking left 120 frames drops the player off the ground's edge at x -1.
		Play( "A 120" );
		Assert.Null( Player );
		Vector3 kept = camera.transform.position;
		Play( "- 5" );
		Assert.Equal( kept, camera.transform.position );
	}
}
