using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;
using static SpeedControl;

public class GameTests {
	readonly StringWriter log = new();
	/// <summary>
	/// Holds the score from just before the frame that ended the round, so the end bonus can be
	/// checked: time up adds Bit, a crash halves the score first, and a success doubles it first.
	/// </summary>
	float lastScore;

	public GameTests () {
		File.Delete("PlayerPrefs.txt");
		// Program.Print and the stub's Debug.Log both write to the console, so the tests search
		// this captured text.
		Console.SetOut(log);
	}

	static GameController Game { get { return Program.camera.GetComponent<GameController>(); } }
	static Transform Camera { get { return Program.camera.transform; } }
	static float Score { get { return (float)Field("score"); } }
	static float Bit { get { return (float)Field("scoreMultiplier"); } }

	static object Field (string name) {
		// GetField returns null for a missing or public field, so renaming one fails the test with
		// a NullReferenceException.
		return typeof(GameController).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Game);
	}

	static GameObject[] Named (string name) { return Engine.objects.Where(g => g.name == name).ToArray(); }

	/// <summary>
	/// With frames at 0 nothing runs, and the GUI text of the last frame is returned again.
	/// </summary>
	static string Run (string line, int frames = 1) {
		for (var i = 0; i < frames; i++) Engine.Frame(line);
		return string.Join(" ", Engine.shown);
	}

	static GameObject Collect () {
		var pickup = Named("Pickup(Clone)")[0];
		// At the same spot, the camera's collider overlaps the pickup's trigger, so the next
		// frame's check sends OnTriggerEnter.
		Camera.position = pickup.transform.position;
		Run("");
		return pickup;
	}

	string End () {
		do {
			lastScore = Score;
			Run("");
		} while (!Engine.shown.Contains("<Restart (space)>") && Engine.frame < 4000);
		return Run("", 0);
	}

	[Fact]
	public void StartBuildsTheFieldOnePieceAFrame () {
		Program.Play(PickupsAccelerate);
		Assert.Single(Named("Pickup(Clone)"));
		Assert.Equal("[Pickups got: 0 | Speed: 0 | Score: 0] <Begin! (space)> [High score: 0]", Run(""));
		Assert.Equal(2, Named("Field Piece(Clone)").Length);
		Run("", 70);
		Assert.Equal(64, Named("Field Piece(Clone)").Length);
	}

	[Fact]
	public void BeginStartsTheRound () {
		Program.Play(PickupsAccelerate);
		Run("", 10);
		Assert.Equal(0, Game.speed);
		Run("click");
		Assert.Contains("Begin!", log.ToString());
		Run("", 5);
		Assert.Equal(0.01, Game.speed, 4);
		Run("", 200);
		Assert.Equal(0.15f, Game.speed);
	}

	[Fact]
	public void TheMouseTurnsTheCameraUntilCancelled () {
		Program.Play(PlayerControlled);
		Run("x=100");
		Run("", 9);
		Run("x=-100 y=100");
		Run("", 9);
		Assert.Equal(10, Camera.eulerAngles.y, 3);
		// eulerAngles wraps to 0–360, so 350 is a pitch of -10, a forward vector tilted 10 degrees
		// up.
		Assert.Equal(350, Camera.eulerAngles.x, 3);
		Assert.True(Score > 0);
	}

	[Fact]
	public void TheTrailGetsAChunkEveryUnitFlown () {
		Program.Play(PlayerControlled);
		Assert.Contains("TailLen: 7]", Run("", 50));
		var chunks = Named("Tail Piece(Clone)");
		// Named keeps creation order, so these are the first two chunks, 1.05 apart along z.
		Assert.Equal(1.05, chunks[1].transform.position.z - chunks[0].transform.position.z, 3);
		Assert.Same(Game.firstTailMat, chunks[0].renderer.material);
		Assert.Contains("made ftc: ", log.ToString());
	}

	[Fact]
	public void TimeUpEndsTheRoundAndKeepsTheScore () {
		Program.Play(PlayerControlled);
		Game.speed = 0;
		Assert.Contains("[Time: 59.98 |", Run(""));
		Run("x=10");
		Assert.Matches(@"\[Time: 0 \|.*\[TimeUp\]", End());
		Assert.Equal(lastScore + Bit, Score);
	}

	[Fact]
	public void ReleasingSpaceAfterOneSecondGivesUp () {
		Program.Play(PlayerControlled);
		Run("");
		Assert.DoesNotContain("[GiveUp]", Run("x=1 -Space"));
		Run("", 50);
		// Releasing Space on the second frame does nothing; after 50 more frames, one second at
		// 0.02 each, it gives up.
		Assert.Contains("[GiveUp]", Run("-Space"));
		Assert.Equal(Bit, Score);
	}

	[Fact]
	public void TheScoreGrowsWhileATurnIsHeld () {
		Program.Play(PlayerControlled);
		Run("", 20);
		Assert.Equal(0, Score);
		Run("x=100");
		Assert.Contains("Score: 0.09]", Run("", 30));
		Run("x=1");
		Assert.Equal(0, Bit);
	}

	[Fact]
	public void EscapeEndsTheRun () {
		Console.SetIn(new StringReader(new string('\n', 60) + "+Escape\n\n"));
		Program.Main(new[] { "PlayerControlled" });
		// Frame 61 reads +Escape and returns false, so the last blank line is never read, and the
		// closing Print shows t = 61 × 0.02 = 1.22.
		Assert.Matches(@"t=1\.22 .*\[Crashed\]\s*$", log.ToString());
	}

	[Fact]
	public void DecimalChopKeepsTheDecimalsAsked () {
		Assert.Equal("3.141", Utils.DecimalChop("3.14159", 3));
		Assert.Equal("3", Utils.DecimalChop("3.14159", 0));
		Assert.Equal("3.1", Utils.DecimalChop("3.1"));
	}

	[Fact]
	public void FlyingIntoAFieldPieceCrashes () {
		Program.Play(PlayerControlled);
		Run("");
		Run("x=1");
		Assert.Contains("[Crashed]", End());
		Assert.Equal(10, ((RaycastHit)Field("hit")).collider.transform.position.z);
		Assert.Equal(lastScore * 0.5f + Bit, Score);
	}

	[Fact]
	public void FlyingALoopIntoTheFirstChunkSucceeds () {
		Program.Play(PlayerControlled);
		Run("", 35);
		Run("x=200");
		Run("", 134);
		Run("x=-200");
		Assert.Contains("[Success]", End());
		Assert.Equal(lastScore * 2 + Bit, Score);
	}

	[Fact]
	public void PastTheTrailSizeTheOldestChunksGo () {
		Program.Play(PlayerControlled);
		Camera.position = new Vector3(5, 5, 0);
		Run("", 400);
		Run("x=180");
		Run("", 99);
		Run("x=-180");
		Run("", 380);
		Camera.position = new Vector3(5, 5, -1);
		Camera.rotation = Quaternion.identity;
		Assert.Contains("[Success]", End());
		Assert.Equal(101, Named("Tail Piece(Clone)").Length);
	}

	[Fact]
	public void FlyingIntoAPickupCollectsIt () {
		Program.Play(PickupsAccelerate);
		Camera.rotation = Quaternion.Euler(0, 180, 0);
		Run("click");
		Run("", 200);
		var pickup = Collect();
		Assert.Matches(@"^\[Pickups got: 1 \|.*\[High score: 1\]", Run("", 0));
		Assert.False(pickup.active);
		Assert.Equal(0.4f, pickup.renderer.material.color.a);
		Assert.Equal(2, Named("Pickup(Clone)").Length);
		Assert.Equal(125, ((FixedSizeQueue<Transform>)Field("trailQueue")).Limit);
		var flash = Game.flashPlane.renderer.material;
		Run("", 9);
		Assert.Equal(0.5, flash.color.a, 3);
		Run("", 50);
		Assert.Equal(0, flash.color.a);
		Assert.Equal(0.2, Game.speed, 4);
	}

	[Fact]
	public void APickupOnHurtStuffWarns () {
		Program.Play(PickupsAccelerate);
		Assert.DoesNotContain("Warning", log.ToString());
		GameObject.Instantiate(Game.pickupPrefab, new Vector3(0, 0, 0), Quaternion.identity);
		Assert.Contains("Warning: Appeared on some other stuff", log.ToString());
	}

	[Fact]
	public void TheEndScreenFreezesTheRound () {
		Program.Play(PlayerControlled);
		var pickup = Collect();
		Camera.position = new Vector3(0, 0, 5);
		var hud = End();
		Assert.Contains("<Restart (space)> [Crashed]", hud);
		// The HUD is the same after ten more frames, so nothing on the end screen moves on.
		Assert.Equal(hud, Run("", 10));
		Assert.Same(Game.lastTailMat, Named("Tail Piece(Clone)").Last().renderer.material);
		Assert.False(Game.reticle.active || Game.flashPlane.gameObject.active);
		Assert.True(pickup.active);
	}

	[Fact]
	public void RestartLoadsTheSceneAgain () {
		Program.Play(PickupsAccelerate);
		Run("click");
		Collect();
		Run("", 60);
		Run("-Space");
		Run("+Space");
		Assert.EndsWith("Restart" + Environment.NewLine, log.ToString());
		Assert.Single(Named("Field Piece(Clone)"));
		Assert.Equal("[Pickups got: 0 | Speed: 0 | Score: 0] <Begin! (space)> [High score: 1]", Run(""));
	}

	[Fact]
	public void TheHighScoreIsSavedForTheNextRun () {
		Program.Play(PlayerControlled);
		Collect();
		Run("", 60);
		Assert.Contains("[High score: 1]", Run("-Space"));
		Assert.Equal("HighScore=1", File.ReadAllText("PlayerPrefs.txt").Trim());
		// Play clears the stub's cached prefs, so this run reads HighScore back from the file.
		Program.Play(PlayerControlled);
		Assert.Contains("[High score: 1]", Run(""));
		File.Delete("PlayerPrefs.txt");
	}

	[Fact]
	public void AfterTheRoundTheCameraOrbitsTheCentre () {
		var centre = new Vector3(25, 25, 25);
		Program.Play(PlayerControlled);
		Run("w=1", 10);
		Assert.Equal(1.5, Camera.position.magnitude, 4);
		End();
		Run("x=1");
		Assert.Equal(12, Camera.eulerAngles.y, 3);
		Assert.Equal(5, (Camera.position - centre).magnitude, 4);
		Run("y=100");
		Assert.Equal(340, Camera.eulerAngles.x, 3);
		Run("w=1");
		Assert.Equal(0.5, (Camera.position - centre).magnitude, 4);
		Run("w=-2");
		Assert.Equal(15, (Camera.position - centre).magnitude, 4);
	}
}
