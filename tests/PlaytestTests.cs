/*
 * Runs the level editor's playtest inside the test process and checks the player's movement,
 * character states, animations and traps. Each check reads live scene objects after scripted input
 * frames. Start can place a toolbox item on row 0, then presses Play. The properties look up the
 * Level, Player and its Animation on every access, so they follow respawns and restarts. Several
 * tests set the player's position directly instead of steering it with keys.
 */
using UnityEngine;
using Xunit;

/// <summary>The editor's playtest: the player, its animation states and the traps.</summary>
public class PlaytestTests {
	readonly Play play = new Play("LevelEditor");
	Level level { get { return GameObject.Find("Level").GetComponent<Level>(); } }
	Player player { get { return (Player)Object.FindObjectsOfType(typeof(Player))[0]; } }
	Animation body { get { return player.GetComponentInChildren<Animation>(); } }

	/// <summary>Places a type at a tile with the toolbox, then presses Play.</summary>
	PlaytestTests Start(string icon, int x) {
		play.Run("frames 2");
		// The tile's screen x is 564 plus 72 per column, so column 3 is clicked at 780.
		if (icon != null) { play.Run(icon, "click " + (564 + 72 * x) + " 972"); }
		play.Run("click 1583 65", "frames 2");
		return this;
	}

	[Fact]
	public void ThePlayerRunsJumpsAndLands() {
		Start(null, 0);
		string ran = play.Run("hold RightArrow 60");
		// After 60 frames of running right, x must lie between -5.5 and -4.5, and y must stay at
		// ground height 0.2 to three decimals.
		Assert.InRange(player.transform.position.x, -5.5f, -4.5f);
		Assert.Equal(0.2f, player.transform.position.y, 3);
		Assert.Equal(CharacterState.Run, player.characterState);
		Assert.Contains("sound footstep", ran);
		Assert.True(body.IsPlaying("Run"));
		// Play is stopped and started again, and the next 60-frame run must print as many
		// footsteps as the first, so footstep sounds do not pile up across restarts.
		play.Run("click 1583 65", "frames 2", "click 1583 65", "frames 2");
		// Split gives one more piece than there are matches, so equal lengths mean equal footstep
		// counts.
		Assert.Equal(ran.Split("sound footstep").Length, play.Run("hold RightArrow 60").Split("sound footstep").Length);

		play.Run("key Space", "frames 10");
		// Ten frames after Space the player must be above 1.2, and 60 more frames bring it back to
		// y 0.2, grounded and Idle.
		Assert.True(player.transform.position.y > 1.2f);
		Assert.Equal(CharacterState.Jump, player.characterState);
		play.Run("frames 60");
		Assert.Equal(0.2f, player.transform.position.y, 3);
		Assert.True(player.GetComponent<CharacterController>().isGrounded);
		Assert.Equal(CharacterState.Idle, player.characterState);
	}

	[Fact]
	public void ATrapKillsThePlayerWhoComesBackAtTheStart() {
		// The trap goes on column 3, the same tile that levelObjectTiles[3, 0] reads below.
		Start("click 1670 390", 3);
		string run = play.Run("hold RightArrow 90");
		Assert.Equal(CharacterState.Dead, player.characterState);
		Assert.Contains("sound Spiked_crusher_impact", run);
		// The death sound must come before the yell in the printed log.
		Assert.Matches("sound death_(crunch|splat)\\s+sound yell_", run);
		Assert.True(player.bloodParticles.isPlaying);
		Assert.True(level.levelObjectTiles[3, 0].GetComponent<SpikesFloorCeilingEffect>().sparksLeft.isPlaying);
		play.Run("frames 80");
		// The cutoff rises while the dead body fades, and the respawn at the start area resets it
		// to 0.
		Assert.True(player.playerMeshRenderer.material.GetFloat("_Cutoff") > 0.3f);
		play.Run("frames 60");
		Assert.Equal(level.startArea.spawnLocation.position, player.transform.position);
		Assert.Equal(CharacterState.Idle, player.characterState);
		Assert.Equal(0, player.playerMeshRenderer.material.GetFloat("_Cutoff"));
	}

	[Fact]
	public void TheBoulderFiresOnceAndRearmsAfterItsWaitAndFade() {
		Start("click 1850 300", 3);
		BoulderTrap trap = (BoulderTrap)level.levelObjectTiles[3, 0];
		AnimationState clip = trap.animationTarget[trap.animationClip.name];
		// Moving to x -6 sets the boulder off. Leaving to -14 and coming back must not fire it
		// again during the next 150 frames.
		player.transform.position = new Vector3(-6, 0.2f, 0);
		Assert.Contains("sound Crushing_boulder_impact", play.Run("frames 60"));
		player.transform.position = new Vector3(-14, 0.2f, 0);
		play.Run("frames 2");
		player.transform.position = new Vector3(-6, 0.2f, 0);
		Assert.DoesNotContain("impact", play.Run("frames 150"));
		Assert.True(trap.boulder.material.color.a < 1);
		play.Run("frames 40");
		// After the fade the boulder is opaque again, back at its spawn, and its clip runs
		// backwards at speed -1. A further leave and return plays the clip forwards from near its
		// start.
		Assert.Equal(1, trap.boulder.material.color.a);
		Assert.Equal(trap.boulderSpawn.position, trap.boulder.transform.position);
		Assert.Equal(-1, clip.speed);
		player.transform.position = new Vector3(-14, 0.2f, 0);
		play.Run("frames 2");
		player.transform.position = new Vector3(-6, 0.2f, 0);
		play.Run("frames 2");
		Assert.Equal(1, clip.speed);
		Assert.True(clip.time < 0.1f);
	}

	[Fact]
	public void ALongRunEndsInTheTiredIdle() {
		Start(null, 0);
		play.Run("hold RightArrow 200", "frames 10");
		Assert.Equal(CharacterState.Idle, player.characterState);
		// A 200-frame run ends in Idle4, and 160 frames later Idle1 plays. A following 30-frame
		// run still ends in Idle1, not Idle4.
		Assert.True(body.IsPlaying("Idle4"));
		play.Run("frames 160");
		Assert.True(body.IsPlaying("Idle1"));
		play.Run("hold RightArrow 30", "frames 10");
		Assert.True(body.IsPlaying("Idle1"));
	}

	[Fact]
	public void TauntAndVictoryGoBackToIdle() {
		Start(null, 0);
		play.Run("hold LeftControl 5");
		Assert.Equal(CharacterState.Taunt, player.characterState);
		Assert.True(body.IsPlaying("Taunt"));
		play.Run("frames 100");
		// Taunt lasts under 100 frames and Victory under 130, and both return to Idle.
		Assert.Equal(CharacterState.Idle, player.characterState);
		play.Run("hold LeftAlt 5");
		Assert.Equal(CharacterState.Victory, player.characterState);
		Assert.True(body.IsPlaying("Victory"));
		play.Run("frames 130");
		Assert.Equal(CharacterState.Idle, player.characterState);
		Assert.True(body.IsPlaying("Idle1"));
	}

	[Fact]
	public void TheDroppingCeilingCarriesTheLivingPlayerAndDropsTheDead() {
		Start("click 1850 390", 3);
		Trap ceiling = (Trap)level.levelObjectTiles[3, 0];
		player.transform.position = new Vector3(-5, 0.2f, 0);
		play.Run("frames 2");
		// At x -5 the ceiling takes the player as a child at half scale. At -6 the player dies and
		// is detached from it.
		Assert.Same(ceiling.transform, player.transform.parent);
		Assert.Equal(new Vector3(0.5f, 0.5f, 0.5f), player.transform.localScale);
		player.transform.position = new Vector3(-6, 0.2f, 0);
		play.Run("frames 3");
		Assert.Equal(CharacterState.Dead, player.characterState);
		Assert.Null(player.transform.parent);
	}
}
