/*
 * Xunit tests that play the game through the engine in UnityEngine's namespace. xUnit creates a
 * new instance for every test, so each test starts from its own Game.Build. Time moves forward
 * through Engine.Run or single Engine.Frame calls, and input goes in through the static Input
 * sets. The helpers build on one another: Play gets past the title, Steer holds the mouse at a
 * screen point, RunTo advances relative to gaia.startTime, and Put forces meetings. Assertions
 * read Gaia's counters and stage, component state, and Engine.screen, the text the GUI records.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The stand-in engine's state is static, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GameTests {
	GaiaScript gaia = Game.Build();
	PlayerScript player => (PlayerScript)gaia.PlayerReference.GetComponent("PlayerScript");
	/// <summary>
	/// The number-key test expects this to be empty before the game starts, so the two prefabs are
	/// not counted.
	/// </summary>
	LifeScript[] beings => Engine.scene.Select(o => (LifeScript)o.GetComponent("LifeScript")).Where(l => l != null).ToArray();
	Vector3 playerVelocity => gaia.PlayerReference.GetComponent<Rigidbody>().velocity;

	/// <summary>
	/// The release frame lets a later Press of the same key count as a new press.
	/// </summary>
	static void Press (KeyCode key) {
		Input.held.Add(key);
		Engine.Frame();
		Input.held.Remove(key);
		Engine.Frame();
	}

	// The title, then the click that starts the game.
	void Play () {
		// 2.5 seconds covers the two-second title hold. The first test shows stage 1 reached by
		// 2.1 seconds.
		Engine.Run(2.5f);
		Press(KeyCode.Mouse0);
	}

	/// <summary>
	/// Mouse0 stays held after this returns, so steering continues until something clears held.
	/// </summary>
	static void Steer (float x, float y) {
		Input.mousePosition = new Vector3(x, y, 0.0f);
		Input.held.Add(KeyCode.Mouse0);
		Engine.Frame();
	}

	// Runs to that many seconds after the start, fast with the game's own cheat but for the last second.
	void RunTo (float seconds) {
		// At a scale of 10, each frame adds 0.2 seconds. The last second runs at the base 0.02
		// seconds per frame, so the overshoot past the target stays at most 0.02.
		player.CheatSetTimeScale = 10.0f;
		while (Time.time - gaia.startTime < seconds - 1.0f) Engine.Frame();
		player.CheatSetTimeScale = 1.0f;
		while (Time.time - gaia.startTime < seconds) Engine.Frame();
	}

	// Puts each at spot x, far beyond the field, so that only what shares a spot meets, and runs a frame.
	static void Put (float x, params Component[] objects) {
		// The fill test keeps beings within 360 units of the origin, so z 1000 is clear of the
		// whole field.
		foreach (Component o in objects) o.transform.position = new Vector3(x, 0.0f, 1000.0f);
		Engine.Frame();
	}

	static void AssertColor (float r, float g, float b, Color c) {
		Assert.Equal(r, c.r, 0.01f);
		Assert.Equal(g, c.g, 0.01f);
		Assert.Equal(b, c.b, 0.01f);
	}

	[Fact]
	public void TitleFadesInAndHoldsAfterTwoSecondsOrAClick () {
		Engine.Run(1.0f);
		Assert.Equal("title screen [alpha 0.5]", Engine.screen);
		Engine.Run(1.1f);
		Assert.Equal(1, gaia.gameSequence);
		Engine.Run(5.0f);
		Assert.Equal((1, "title screen [alpha 1.0]"), (gaia.gameSequence, Engine.screen));
		// A rebuilt game checks the other way out of the title: a click at 0.5 seconds also gives
		// stage 1.
		gaia = Game.Build();
		Engine.Run(0.5f);
		Press(KeyCode.Mouse0);
		Assert.Equal(1, gaia.gameSequence);
	}

	[Fact]
	public void ClickAfterTheTitleStartsTheGameAndFillsTheField () {
		Play();
		Assert.Equal(2, gaia.gameSequence);
		Assert.Equal(1024, beings.Count(l => l.gameObject.name == "Life(Clone)" && !l.soulmate));
		Assert.All(beings.Where(l => !l.soulmate), l => Assert.InRange(l.transform.position.magnitude, 5.0f, 360.0f));
		Assert.Equal("RainLife(Clone)", beings.Single(l => l.soulmate).gameObject.name);
		Assert.All(beings, l => Assert.Equal((gaia, gaia.startTime), (l.GaiaRef, l.StartTime)));
		Assert.Equal(gaia.startTime, player.StartTime);
		Assert.True(((AudioSource)gaia.CameraReference.GetComponent("AudioSource")).isPlaying);
		// After the click the title fades out: alpha 0.5 at 0.5 seconds, then 0.0 by 1.1 seconds.
		Engine.Run(0.5f);
		Assert.Equal("title screen [alpha 0.5]", Engine.screen);
		Engine.Run(0.6f);
		Assert.Equal("title screen [alpha 0.0]", Engine.screen);
		gaia = Game.Build();
		Engine.Run(2.5f);
		// The shared source is swapped after the title, so every draw made by the spawn at the
		// click is 0.5.
		Random.source = new Centre();
		Press(KeyCode.Mouse0);
		Assert.All(beings.Where(l => !l.soulmate), l => Assert.Equal(10.0f, l.transform.position.x, 0.1f));
	}

	// Every being falls at the centre of the field.
	class Centre : System.Random {
		public override double NextDouble () => 0.5;
	}

	[Fact]
	public void RainHeldDuringTheClickFillsTheFieldWithRain () {
		Input.held.Add(KeyCode.R);
		Play();
		Assert.Equal(1024, beings.Count(l => l.gameObject.name == "RainLife(Clone)" && !l.soulmate));
		Assert.Equal("Life(Clone)", beings.Single(l => l.soulmate).gameObject.name);
	}

	[Fact]
	public void PlayerSteersTowardTheMouseUntil180Seconds () {
		Play();
		// (400, 500) lies straight above the centre, and the expected velocity is (0, 0, 7.5), so
		// up on screen maps to +z. About one second at 7.5 puts the player near z 7.5.
		Steer(400.0f, 500.0f);
		Engine.Run(0.98f);
		Assert.Equal((0.0f, 0.0f, 7.5f), (playerVelocity.x, playerVelocity.y, playerVelocity.z));
		Assert.Equal(7.5f, gaia.PlayerReference.transform.position.z, 0.2f);
		RunTo(179.9f);
		Assert.Equal((2, 7.5f), (gaia.gameSequence, playerVelocity.magnitude));
		RunTo(180.1f);
		Assert.Equal((3, 0.0f), (gaia.gameSequence, playerVelocity.magnitude));
	}

	[Fact]
	public void PlayerSpeedIs7Point5WhileHeldAndFallsByATenthAFrameWhenReleased () {
		Play();
		// Points one pixel from the centre and at the far corner both give 7.5, so speed does not
		// depend on distance.
		Steer(401.0f, 301.0f);
		Assert.Equal(7.5f, playerVelocity.magnitude, 0.001f);
		Steer(0.0f, 0.0f);
		Assert.Equal(7.5f, playerVelocity.magnitude, 0.001f);
		Input.held.Clear();
		// 0.04 seconds is two 0.02-second frames, each scaling speed by 0.9: 7.5 × 0.9 × 0.9 =
		// 6.075.
		Engine.Run(0.04f);
		Assert.Equal(7.5f * 0.81f, playerVelocity.magnitude, 0.001f);
	}

	[Fact]
	public void PlayerLightsABeingAndCountsItOnce () {
		Play();
		LifeScript being = beings.First(l => !l.soulmate);
		Put(1000.0f, player, being);
		Assert.Equal(1, gaia.livesTouched);
		AssertColor(0.4f, 0.84f, 1.0f, being.GetComponent<MeshRenderer>().material.color);
		Assert.Equal(180.0f, being.GetComponent<TrailRenderer>().time);
		Assert.True(being.GetComponent<ParticleSystem>().isPlaying);
		// The player meeting an already lit being must not count it again.
		Put(2000.0f, being);
		Put(2000.0f, player);
		Assert.Equal(1, gaia.livesTouched);
		Assert.False(gaia.soulmatefound);
		// The soulmate counts as a touched life as well as setting soulmatefound.
		Put(3000.0f, player, beings.Single(l => l.soulmate));
		Assert.Equal((2, true), (gaia.livesTouched, gaia.soulmatefound));
	}

	[Fact]
	public void LitBeingLightsAnUnlitLifeBeing () {
		Play();
		LifeScript[] pair = beings.Take(2).ToArray();
		Put(1000.0f, player, pair[0]);
		// Light passed between beings raises memories, not livesTouched.
		Put(2000.0f, pair[0], pair[1]);
		Assert.True(pair[1].touched);
		AssertColor(0.4f, 0.84f, 1.0f, pair[1].GetComponent<MeshRenderer>().material.color);
		Assert.Equal(180.0f, pair[1].GetComponent<TrailRenderer>().time);
		Assert.Equal((1, 1), (gaia.livesTouched, gaia.memories));
	}

	[Fact]
	public void LightSpreadsFromEitherSideOfAPairButNotBetweenRainBeings () {
		Play();
		LifeScript[] life = beings.Where(l => !l.soulmate).Take(4).ToArray();
		// Lighting one of each pair, first in one and second in the other, shows that the order
		// within a pair does not matter.
		life[0].touched = true;
		life[3].touched = true;
		Put(1000.0f, life[0], life[1]);
		Put(2000.0f, life[2], life[3]);
		Assert.True(life[1].touched && life[2].touched);
		Assert.Equal(2, gaia.memories);
		gaia = Game.Build();
		Input.held.Add(KeyCode.R);
		Play();
		LifeScript[] rain = beings.Where(l => !l.soulmate).Take(2).ToArray();
		rain[0].touched = true;
		Put(1000.0f, rain[0], rain[1]);
		Assert.Equal((false, 0), (rain[1].touched, gaia.memories));
	}

	[Fact]
	public void BeingsWanderAndTheirColourBlendsFrom180To185Seconds () {
		Play();
		Engine.Run(1.0f);
		Assert.True(beings.Count(l => l.rigidbody.velocity.magnitude > 0.0f) > 1000);
		RunTo(182.5f);
		// 0.275 lies midway between 0.4 and 0.15, and 0.288 midway between 0.4 and 0.176. This
		// fits a blend halfway from grey 0.4 to the final colour.
		AssertColor(0.275f, 0.275f, 0.288f, beings[0].GetComponent<MeshRenderer>().material.color);
		RunTo(190.0f);
		AssertColor(0.15f, 0.15f, 0.176f, beings[0].GetComponent<MeshRenderer>().material.color);
	}

	[Fact]
	public void BeingsStopAt185Seconds () {
		Play();
		RunTo(184.9f);
		Assert.True(beings[0].rigidbody.velocity.magnitude > 0.0f);
		RunTo(185.0f);
		Vector3 stopped = beings[0].transform.position;
		Engine.Run(1.0f);
		// Vector3 has no Equals of its own, so the tuple compares x, y and z exactly: the being
		// must not move at all.
		Assert.Equal((0.0f, stopped), (beings[0].rigidbody.velocity.magnitude, beings[0].transform.position));
	}

	[Fact]
	public void CameraFollowsFromAboveWhileTheSkyDarkens () {
		Play();
		Steer(700.0f, 300.0f);
		Engine.Run(0.98f);
		Vector3 camera = gaia.CameraReference.transform.position, followed = gaia.PlayerReference.transform.position;
		Assert.Equal((followed.x, followed.z), (camera.x, camera.z));
		Assert.InRange(camera.y, 3.55f, 4.0f);
		AssertColor(0.62f, 0.84f, 0.84f, gaia.CameraReference.backgroundColor);
		RunTo(120.0f);
		// Half of the early sky colour at 120 seconds, and black from 180 seconds on.
		AssertColor(0.31f, 0.42f, 0.42f, gaia.CameraReference.backgroundColor);
		Assert.True(gaia.CameraReference.transform.position.y > camera.y);
		RunTo(180.0f);
		AssertColor(0.0f, 0.0f, 0.0f, gaia.CameraReference.backgroundColor);
		RunTo(190.0f);
		AssertColor(0.0f, 0.0f, 0.0f, gaia.CameraReference.backgroundColor);
	}

	[Fact]
	public void ResultsShowTheCountsThenTheLastScreenAndAClickSavesItAndQuits () {
		Play();
		RunTo(180.5f);
		gaia.livesTouched = 2;
		gaia.memories = 3;
		gaia.soulmatefound = true;
		Engine.Frame();
		// 5 people is livesTouched plus memories: 2 + 3.
		Assert.Equal((3, "You touched 2 lives.\n5 people will remember you. [alpha 1.0]"), (gaia.gameSequence, Engine.screen));
		Engine.Run(16.0f);
		Assert.Equal(4, gaia.gameSequence);
		Assert.Contains("You found your soul mate, who tells you about the R key. [alpha 1.0]", Engine.screen);
		Assert.EndsWith("#IWillBeRemembered [alpha 1.0]", Engine.screen);
		// Deleting the file first means the final read can only see what the click wrote.
		File.Delete("IWillBeRemembered.png");
		Press(KeyCode.Mouse0);
		Assert.True(Engine.quit);
		Assert.Equal(Engine.screen, File.ReadAllText("IWillBeRemembered.png"));
	}

	[Fact]
	public void LastScreenComesOnly16SecondsAfterThePlayerStops () {
		Play();
		RunTo(180.5f);
		gaia.soulmatefound = true;
		// twittertime marks when the results began. 15.95 seconds later stage 3 still holds, and
		// three more 0.02-second frames cross 16 seconds.
		float stopped = gaia.twittertime;
		while (Time.time - stopped < 15.95f) Engine.Frame();
		Assert.Equal(3, gaia.gameSequence);
		Assert.DoesNotContain("soul mate", Engine.screen);
		Assert.DoesNotContain("#IWillBeRemembered", Engine.screen);
		Engine.Run(0.06f);
		Assert.Equal(4, gaia.gameSequence);
	}

	[Fact]
	public void NumberKeysJumpToStagesWithoutStartingTheGame () {
		Engine.Run(0.1f);
		// Each number key n jumps to stage n − 1, in any order.
		foreach ((KeyCode key, int stage) in new[] { (KeyCode.Alpha4, 3), (KeyCode.Alpha1, 0), (KeyCode.Alpha2, 1), (KeyCode.Alpha3, 2) }) {
			Press(key);
			Assert.Equal(stage, gaia.gameSequence);
		}
		Assert.Empty(beings);
	}

	[Fact]
	public void EscapeQuits () {
		Engine.Run(0.1f);
		Press(KeyCode.Escape);
		Assert.True(Engine.quit);
	}

	[Fact]
	public void CheatTimeScaleIsPutIntoTimeEveryFrame () {
		Engine.Frame();
		player.CheatSetTimeScale = 3.0f;
		Time.timeScale = 1.0f;
		Engine.Frame();
		float before = Time.time;
		Engine.Frame();
		// The frame at 428 copies 3 into Time.timeScale, so the next frame advances 3 × 0.02 =
		// 0.06 seconds.
		Assert.Equal(0.06f, Time.time - before, 0.0001f);
	}
}
