/*
 * Drives each spawned life: it drifts under random forces, darkens between 180 s and 185 s after
 * its start time and then stops. A life turns light blue, gets a 180 s trail and plays its
 * particles once, either when the player enters its trigger or when it meets a life that was
 * already touched. Each such event adds to the GaiaScript counters that its score screen shows.
 */
using UnityEngine;

public class LifeScript : MonoBehaviour {

	float excitement;
	public bool touched;
	public bool animed;
	public GameObject GameControllerReference;

	private bool stillAlive;

	public float StartTime;

	public GaiaScript GaiaRef;

	public bool soulmate;

	// Use this for initialization
	void Start () {
		// excitement lies between 0 and 8, so each frame's force on x and z lies within plus or
		// minus half of it.
		excitement = Random.value*8.0f;
		touched = false;
		stillAlive = true;
		animed = false;
		MeshRenderer mrend = (MeshRenderer)GetComponent("MeshRenderer");
		mrend.material.SetColor("_Color",new Color(0.4f,0.4f,0.4f));
	}

	public void SetStartTime(float stime){
		StartTime = stime;
	}
	
	// Update is called once per frame
	void Update () {
		if (stillAlive) {
			rigidbody.AddForce(new Vector3(excitement*(Random.value-0.5f),
		                               0.0f,
		                               excitement*(Random.value-0.5f)));
		}

		if (Time.time - StartTime >= 180.0f) {
			//the lerp is for the 5 seconds after the trail fades
			MeshRenderer mrend = (MeshRenderer)GetComponent("MeshRenderer");
			// Between 180 s and 185 s the grey 0.4 blends toward a dark blue-grey, and holds it after
			// that. At 182.5 s each channel is halfway there.
			if (Time.time-StartTime > 180.0f) {
				float blend = Mathf.Min((Time.time - StartTime - 180.0f) / 5.0f, 1.0f);
				Color temp = new Color (0.4f * (1.0f - blend)
						+ 0.15f * blend,
				          				0.4f * (1.0f - blend)
						+ 0.15f * blend,
				          				0.4f * (1.0f - blend)
						+ 0.176f * blend);
				mrend.material.SetColor ("_Color", temp);
			} 
		}

		// From 185 s the random forces stop and velocity is zeroed once, because stillAlive stays
		// false afterwards.
		if ((stillAlive) && (Time.time - StartTime >= 185.0f)) {
			stillAlive = false;
			rigidbody.velocity = new Vector3(0.0f,0.0f,0.0f);
		}
		// animed makes the particles play only once, the first frame after touched becomes true,
		// however it was set.
		if (touched && !animed) {
			ParticleSystem particlesystem = (ParticleSystem)GetComponent("ParticleSystem");
			particlesystem.Play();
			animed = true;
		}
	}
	
	void OnTriggerEnter(Collider col){
		// The touched guard counts each life at most once in livesTouched, and touching the
		// soulmate also sets soulmatefound.
		if (!touched && col.gameObject.name == "Player"){
			touched = true;
			TrailRenderer trailz = (TrailRenderer)GetComponent("TrailRenderer");
			trailz.time = 180.0f;
			MeshRenderer mrend = (MeshRenderer)GetComponent("MeshRenderer");
			mrend.material.SetColor("_Color",new Color(0.4f,0.84f,1.0f));
			GaiaRef.livesTouched += 1;
			if (soulmate){
				GaiaRef.soulmatefound = true;
			}
		}

		// Spreading works only between objects named exactly "Life(Clone)". Both lives receive
		// this call; the first call marks both as touched, so the second changes nothing and
		// memories grows by one per pair.
		if (col.gameObject.name == "Life(Clone)") {
			LifeScript otherlifescript = (LifeScript)(col.GetComponent("LifeScript"));
			if ((touched) && (!(otherlifescript.touched))){
				otherlifescript.touched = true;
				TrailRenderer trailz = (TrailRenderer)(col.GetComponent("TrailRenderer"));
				trailz.time = 180.0f;
				MeshRenderer mrend = (MeshRenderer)(col.GetComponent("MeshRenderer"));
				mrend.material.SetColor("_Color",new Color(0.4f,0.84f,1.0f));
				GaiaRef.memories += 1;
			} else if ((!touched) && (otherlifescript.touched)){
				touched = true;
				TrailRenderer trailz = (TrailRenderer)GetComponent("TrailRenderer");
				trailz.time = 180.0f;
				MeshRenderer mrend = (MeshRenderer)GetComponent("MeshRenderer");
				mrend.material.SetColor("_Color",new Color(0.4f,0.84f,1.0f));
				GaiaRef.memories += 1;
			}
		}
	}
}
