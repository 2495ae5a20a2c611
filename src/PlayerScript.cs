/*
 * Moves the player's rigidbody toward the mouse for 180 s after GameStart, then stops it and moves
 * GaiaScript to state 3 with twittertime set. Time.timeScale is forced to CheatSetTimeScale every
 * frame.
 */
using UnityEngine;

public class PlayerScript : MonoBehaviour {
	
	float mouseX;
	float mouseY;

	public float CheatSetTimeScale;

	bool gameplay;

	public float StartTime;

	public GaiaScript GaiaRef;

	public ParticleSystem psref;

	// Use this for initialization
	void Start () {
		CheatSetTimeScale = 1.0f;
		psref = (ParticleSystem)GetComponent("ParticleSystem");
	}
	
	// Update is called once per frame
	void Update () {

		Time.timeScale = CheatSetTimeScale;

		if (gameplay) {
			if (Time.time - StartTime <= 180.0f){
				if (Input.GetMouseButton(0)){
					// The offset of the mouse from the screen centre maps screen x to world x and
					// screen y to world z, at a fixed speed of 7.5. For example, an offset of (30,
					// 40) gives (4.5, 0, 6).
					Vector3 tempv3 = new Vector3(Input.mousePosition.x - Screen.width/2,
			                             0.0f,
			                             Input.mousePosition.y - Screen.height/2);
					tempv3.Normalize();
					tempv3.Scale(new Vector3(7.5f,0.0f,7.5f));
					rigidbody.velocity = tempv3;
				} else {
					// Without the button, horizontal velocity shrinks by 10% each frame, so the
					// slowdown depends on frame rate.
					rigidbody.velocity = Vector3.Scale(new Vector3(0.9f,1.0f,0.9f),rigidbody.velocity);
				}
			} else {
				rigidbody.velocity = new Vector3(0.0f,0.0f,0.0f);
				gameplay = false;
				GaiaRef.gameSequence = 3;
				GaiaRef.twittertime = Time.time;
			}
		}

		if (Input.GetKeyDown (KeyCode.Escape)) {
			Application.Quit ();
		}
	}

	public void GameStart(){
		gameplay = true;
		StartTime = Time.time;
		// Stopping before playing restarts the particle system from the beginning.
		psref.Stop ();
		psref.Play ();
	}
}
