using UnityEngine;


/// <summary>
/// Camera rig that follows the player from above once StartGame is called, slowly rising while the
/// background darkens.
/// </summary>
public class CamTrollyScript : MonoBehaviour {

	public GameObject Follow;
	private float zoomlevel;
	private Color sunrise;
	private Color sunset;
	private float StartTime;
	private bool GameIsActive;

	// Use this for initialization
	void Start () {
		zoomlevel = 3.5f;
		GameIsActive = false;
		sunrise = new Color(0.62f,0.84f,0.84f);
		sunset =new Color (0.0f,0.0f,0.0f);
		camera.backgroundColor = sunrise;
	}

	public void SetStartTime(float stime){
		StartTime = stime;
	}

	public void StartGame(){
		GameIsActive = true;
		AudioSource asource = (AudioSource)GetComponent("AudioSource");
		asource.PlayScheduled(0.0);
	}
	
	// Update is called once per frame
	void Update () {
		if (GameIsActive) {

			Vector3 pos = Follow.transform.position;
			pos.y = pos.y+zoomlevel;
			transform.position = pos;

			// Below height 680 the offset grows by 0.05% per frame, scaled by time scale. Above
			// it, the offset grows by a fixed 0.001 per frame.
			if (pos.y < 680.0f) {
				zoomlevel += zoomlevel*0.0005f*Time.timeScale;
			} else {
				zoomlevel = zoomlevel+0.001f;
			}
			
			// After 60 s the sky blends from sunrise to sunset over 120 s. At 120 s elapsed the
			// blend is halfway, and it is fully dark from 180 s on.
			if (Time.time-StartTime > 60.0f){
				float blend = Mathf.Min((Time.time-StartTime-60.0f)/120.0f, 1.0f);
				Color temp = new Color(sunrise.r*(1.0f-blend)+sunset.r*blend,
			                       sunrise.g*(1.0f-blend)+sunset.g*blend,
			                       sunrise.b*(1.0f-blend)+sunset.b*blend);
				camera.backgroundColor = temp;
			}
		}
	}
}
