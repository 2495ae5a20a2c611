// Plays the host's part: builds what the scene would hold, then feeds input lines to the stand-in engine.
using System;
using System.Globalization;
using UnityEngine;

// Invariant culture makes float.Parse read "1.5" with a dot and makes the status line print dots
// whatever the machine's locale.
CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
GaiaScript gaia = Game.Build();
// Looked up once; only the timescale command uses it.
PlayerScript player = (PlayerScript)gaia.PlayerReference.GetComponent("PlayerScript");
string line;
// The loop ends when the game sets Engine.quit or when ReadLine returns null at the end of input.
while (!Engine.quit && (line = Console.ReadLine()) != null) {
	string[] word = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
	// A blank line yields "", which matches no case, so blank lines and unknown words are ignored.
	switch (word.Length > 0 ? word[0] : "") {
	case "mouse": Input.mousePosition = new Vector3(float.Parse(word[1]), float.Parse(word[2]), 0.0f); break;
	// held is a set, so a repeated down adds nothing, and one up releases the button however many
	// downs came before.
	case "down": Input.held.Add(KeyCode.Mouse0); break;
	case "up": Input.held.Remove(KeyCode.Mouse0); break;
	// Takes a KeyCode name such as R or Alpha1; Enum.Parse is case sensitive and throws on a name
	// it does not know.
	case "hold": Input.held.Add(Enum.Parse<KeyCode>(word[1])); break;
	case "release": Input.held.Remove(Enum.Parse<KeyCode>(word[1])); break;
	// The cheat tests show this value being copied into Time.timeScale on every frame.
	case "timescale": player.CheatSetTimeScale = float.Parse(word[1]); break;
	case "wait":
		// Advances the engine by that many seconds, then prints one status line. For example,
		// "wait 2.5" runs past the title's two seconds.
		Engine.Run(float.Parse(word[1]));
		Vector3 p = gaia.PlayerReference.transform.position;
		Color sky = gaia.CameraReference.backgroundColor;
		Console.WriteLine($"time {Time.time:0.00}, stage {gaia.gameSequence}, player ({p.x:0.0}, {p.y:0.0}, {p.z:0.0}), camera height {gaia.CameraReference.transform.position.y:0.0}, sky ({sky.r:0.00}, {sky.g:0.00}, {sky.b:0.00}), touched {gaia.livesTouched}, memories {gaia.memories}, soulmate {gaia.soulmatefound}");
		break;
	}
}
Console.WriteLine(Engine.quit ? "The game quit." : "End of input.");

public static class Game {
	// The scene: Gaia, the player, the camera and the two being prefabs, wired as the scripts read them.
	public static GaiaScript Build () {
		// Reset comes before any object is made; the tests call Build again in the middle of a
		// test and expect a new game.
		Engine.Reset();
		// With 800 by 600, the screen centre is (400, 300). The steering tests place the mouse
		// relative to that point.
		Screen.width = 800;
		Screen.height = 600;
		GaiaScript gaia = new GameObject("Gaia").AddComponent<GaiaScript>();
		GameObject player = new GameObject("Player");
		player.AddComponent<PlayerScript>().GaiaRef = gaia;
		player.AddComponent<Rigidbody>();
		player.AddComponent<ParticleSystem>();
		player.AddComponent<Collider>();
		GameObject camera = new GameObject("Main Camera");
		gaia.CameraReference = camera.AddComponent<Camera>();
		camera.AddComponent<AudioSource>();
		camera.AddComponent<CamTrollyScript>().Follow = player;
		gaia.PlayerReference = player;
		gaia.LifePrefab = Being("Life");
		gaia.RainLifePrefab = Being("RainLife");
		// GUI.DrawTexture records a texture by its name, so the title shows on Engine.screen as
		// "title screen [alpha …]".
		gaia.titlescreen = new Texture2D { name = "title screen" };
		gaia.guiSTYLEZ = new GUIStyle();
		gaia.guiSTYLEZ_blue = new GUIStyle();
		gaia.guiSTYLEZ_secret = new GUIStyle();
		return gaia;
	}

	static GameObject Being (string name) {
		// Clones of these two prefabs are named "Life(Clone)" and "RainLife(Clone)", the names the
		// tests count by.
		GameObject being = new GameObject(name, true);
		being.AddComponent<LifeScript>();
		being.AddComponent<MeshRenderer>();
		being.AddComponent<Rigidbody>();
		being.AddComponent<TrailRenderer>();
		being.AddComponent<ParticleSystem>();
		being.AddComponent<Collider>();
		return being;
	}
}
