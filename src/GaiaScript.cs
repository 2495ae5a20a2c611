/*
 * Runs the game's flow as a single state number, gameSequence: 0 fades in the title image, 1 holds
 * it, 2 plays while the title fades out, 3 shows the score, and 4 adds extra text and takes a
 * screenshot on click, then quits. Update moves between states on clicks, number keys and a timer,
 * and OnGUI draws each state. The second click calls GameStart, which starts the player, the
 * camera and a field of lives. The lives write livesTouched, memories and soulmatefound back here,
 * and PlayerScript sets gameSequence to 3 and twittertime when its 180 s run ends.
 */
using UnityEngine;

public class GaiaScript : MonoBehaviour {

	public GameObject LifePrefab;
	public GameObject RainLifePrefab;
	public Camera CameraReference;
	public bool Rain;

	public GameObject PlayerReference;

	public int gameSequence;
	public float startTime;

	public int livesTouched;
	public int memories;
	public GUIStyle guiSTYLEZ;
	
	public GUIStyle guiSTYLEZ_blue;
	public GUIStyle guiSTYLEZ_secret;
	
	public float twittertime;
	
	public bool soulmatefound;

	/// <summary>
	/// Set by the click in state 4; the next Update sees it and quits.
	/// </summary>
	bool screenshotTaken;

	public Texture2D titlescreen;
	
	// Use this for initialization
	void Start () {
		Rain = false;
		gameSequence = 0;
		memories = 0;
		livesTouched = 0;
		soulmatefound = false;
	}
	
	// Update is called once per frame
	void Update () {
		// The quit waits a frame, so that the screenshot is written at the end of the click's frame.
		if (screenshotTaken) {
			Application.Quit();
		}

		// Rain only tracks whether R is held this frame, so it matters only in the frame of the
		// click that calls GameStart.
		if (Input.GetKey(KeyCode.R)) {
			Rain = true;
		} else {
			Rain = false;
		}

		if (Input.GetMouseButtonDown(0)){
			switch (gameSequence){
			case 0: //title screen, basically an idle main menu
				gameSequence = 1;
				break;
			case 1: //Last transition towards game start
				// GameStart runs before the state becomes 2, so the fade in OnGUI's case 2 reads
				// the startTime set at GameStart's end.
				GameStart();
				gameSequence = 2;
				break;
			case 2: //In-game
				break;
			case 3: //Intermediate screenshot moment
				break;
			case 4: //Last lil bit, take a screenie
				Application.CaptureScreenshot("IWillBeRemembered.png");
				screenshotTaken = true;
				break;
			}
		}
		
		// These keys jump straight to states 0 to 3 at any time, without calling GameStart. State
		// 4 is reached only through the timer below.
		if (Input.GetKeyDown(KeyCode.Alpha1)){
			gameSequence = 0;
		}
		if (Input.GetKeyDown(KeyCode.Alpha2)){
			gameSequence = 1;
		}
		if (Input.GetKeyDown(KeyCode.Alpha3)){
			gameSequence = 2;
		}
		if (Input.GetKeyDown(KeyCode.Alpha4)){
			gameSequence = 3;
		}
		
		//Taking Screenshots
		if (gameSequence == 3 && Time.time-twittertime >= 16){
			// twittertime is set by PlayerScript when play ends. For example, if it is 200 s,
			// state 4 and its extra labels begin at 216 s.
			gameSequence = 4;
		}
	}
	
	void OnGUI(){
		Color mycolor;
		switch (gameSequence){
		case 0:
			mycolor = Color.white;
			// Alpha is half the time since the application started, for example 0.5 at 1 s. After
			// 2 s the title is opaque and the state moves to 1 without a click.
			mycolor.a = Time.time/2.0f;
			GUI.color = mycolor;
			GUI.DrawTexture(new Rect(0,0,Screen.width,Screen.height), titlescreen, ScaleMode.StretchToFill);
			if (Time.time > 2.0f){
				gameSequence = 1;
			}
			break;
		case 1:
			mycolor = Color.white;
			mycolor.a = 1.0f;
			GUI.color = mycolor;
			GUI.DrawTexture(new Rect(0,0,Screen.width,Screen.height), titlescreen, ScaleMode.StretchToFill);
			break;
			
		case 2: //Wait for a moment
			mycolor = Color.white;
			// The division binds to startTime alone, so alpha is 1 minus the seconds since
			// GameStart: 1 at the start, 0.5 after half a second, and at or below 0 from one
			// second on.
			mycolor.a = 1.0f-(Time.time-startTime/1.0f);
			GUI.color = mycolor;
			GUI.DrawTexture(new Rect(0,0,Screen.width,Screen.height), titlescreen, ScaleMode.StretchToFill);
			break;
			
		case 3:
			mycolor = Color.white;
			GUI.color = mycolor;
			// The second figure adds lives the player touched to lives reached through other
			// lives. For example, 12 and 30 give 42.
			GUI.Label(new Rect(Screen.width*0.65f,Screen.height*0.85f,Screen.width*0.3f,Screen.height*0.1f), "You touched "+livesTouched+" lives.\n"
				+(livesTouched+memories)+" people will remember you.", guiSTYLEZ);
			
			break;
			
		case 4:
			mycolor = Color.white;
			GUI.color = mycolor;
			GUI.Label(new Rect(Screen.width*0.65f,Screen.height*0.85f,Screen.width*0.3f,Screen.height*0.1f), "You touched "+livesTouched+" lives.\n"
				+(livesTouched+memories)+" people will remember you.", guiSTYLEZ);
			
			// soulmatefound is set by LifeScript when the player touches the life flagged as
			// soulmate.
			if (soulmatefound){
				GUI.Label(new Rect(Screen.width*0.05f,Screen.height*0.05f,Screen.width*0.3f,Screen.height*0.1f), "You found your soul mate, who tells you about the R key.", guiSTYLEZ_secret);
			}
			GUI.Label(new Rect(Screen.width*0.05f,Screen.height*0.85f,Screen.width*0.3f,Screen.height*0.1f), "@gamemaker_example #IWillBeRemembered", guiSTYLEZ_blue);
			
			
			break;
		}
	}
	
	/// <summary>
	/// Order matters here: the player and the camera's sky timer start first, the lives then take
	/// the current time as their start, and the camera's follow and audio begin last.
	/// </summary>
	public void GameStart(){
		PlayerScript psref = (PlayerScript)(PlayerReference.GetComponent ("PlayerScript"));
		psref.GameStart ();
		GameObject tempobj;
		LifeScript templscr;
		CamTrollyScript camsref = (CamTrollyScript)(CameraReference.GetComponent ("CamTrollyScript"));
		camsref.SetStartTime(Time.time);

		// Spawns 1024 lives at y 0, spread evenly over a 500 by 500 square centred on the origin.
		// They come from LifePrefab, or from RainLifePrefab if R is held.
		for (int i=0;i<1024;i++){
			if (!Rain){
				tempobj = (GameObject)Object.Instantiate(LifePrefab, new Vector3((Random.value-0.5f)*500.0f,
				                                                                 0.0f,
				                                                                 (Random.value-0.5f)*500.0f),
				                                         LifePrefab.transform.rotation);
				// A life within 5 units of the origin is moved by (10, 0, 10), which puts it
				// outside that radius.
				if (tempobj.transform.position.magnitude <= 5.0f){
					tempobj.transform.position += new Vector3(10.0f,0.0f,10.0f);
				}
				templscr = (LifeScript)(tempobj.GetComponent ("LifeScript"));
				templscr.SetStartTime (Time.time);
				templscr.GaiaRef = this;
			} else {
				tempobj = (GameObject)Object.Instantiate(RainLifePrefab, new Vector3((Random.value-0.5f)*500.0f,
				                                                                 0.0f,
				                                                                 (Random.value-0.5f)*500.0f),
				                                         RainLifePrefab.transform.rotation);
				if (tempobj.transform.position.magnitude <= 5.0f){
					tempobj.transform.position += new Vector3(10.0f,0.0f,10.0f);
				}
				templscr = (LifeScript)(tempobj.GetComponent ("LifeScript"));
				templscr.SetStartTime (Time.time);
				templscr.GaiaRef = this;
			}
				
		}
		// Exactly one extra life, making 1025, comes from the prefab the crowd doesn't use and is
		// flagged as the soulmate.
		if (!Rain) {
			tempobj = (GameObject)Object.Instantiate(RainLifePrefab, new Vector3((Random.value-0.5f)*500.0f,
			                                                                 0.0f,
			                                                                 (Random.value-0.5f)*500.0f),
			                                         LifePrefab.transform.rotation);
			templscr = (LifeScript)(tempobj.GetComponent ("LifeScript"));
			templscr.SetStartTime (Time.time);
			templscr.GaiaRef = this;
			templscr.soulmate = true;
		}
		if (Rain){
			tempobj = (GameObject)Object.Instantiate(LifePrefab, new Vector3((Random.value-0.5f)*500.0f,
			                                                                 0.0f,
			                                                                 (Random.value-0.5f)*500.0f),
			                                         LifePrefab.transform.rotation);
			templscr = (LifeScript)(tempobj.GetComponent ("LifeScript"));
			templscr.SetStartTime (Time.time);
			templscr.GaiaRef = this;
			templscr.soulmate = true;
		}


		camsref.StartGame ();
		startTime = Time.time;
	}
}
