using UnityEngine;
using System.Collections.Generic;

public class GlobeController : MonoBehaviour 
{
	public int numParticles = 300;
	public int santaPukeLimit = 170;
	public float innerObjectScale = 0.2f;
	public float globeBounciness = 0.6f;
	public float snowBounciness = 0.3f;
	public float speedRandomness = 0.3f;
	public float angleRandomness = 0.4f;
	public float flowNoiseScale = 10.0f;
	public float flowNoiseSpeed = 10.0f;
	public float flowMagnitude = 3.0f;
	public float flowRampTime = 20.0f;
	public float flowRampSpeed = 0.04f;
	private int iSantaHits;
	private bool bIntroDone;
	private bool bSantaPuking;
	private bool bCamTween;
	private bool bShaking;
	private bool bPukeAdded;
	private bool bDoneZooming;
	private const float SANTA_START_Y = 1.9873f;
	private const float CAMERA_START_Y = 1.056f;
	private const float CAMERA_START_Z = -2.039f;
	private const float CAMERA_INTRO_FOV = 15.0f;
	private const float CAMERA_START_FOV = 20.0f;
	private const float CAMERA_END_FOV = 16.0f;
	private const float CAMERA_END_Y = 1.017f;
	private const float CAMERA_END_Z = -21.61f;
	private const float CAMERA_INTRO_X_ROT = 340.15747f; // CAMERA_START_X_ROT - 14.152283f
	private const float CAMERA_START_X_ROT = 354.30975f;
	private Vector3 vSantaPukePos;

	//Scene References
	public GameObject snowGlobe;
	public GameObject innerGlobe;
	public GameObject groundCollider;
	public GameObject groundObject;
	public GameObject innerObject;
	public GameObject pukeObject;
	public GameObject noiseSphereObject;
	public GameObject snowParticle;
	public GameObject mouseObject;
	public GameObject cameraObject;
	public GameObject noisePileObject;
	public GameObject topGlowPlane;
	public GameObject pukeParticles;
	public GameObject introSnowParticles;
	public GameObject introTextPlane;
	public Material glowPlaneMat;
	public Material santaHeadMat;
	public Material santaLArmMat;
	public Material santaRArmMat;
	public Material snowParticleMat;
	public Material snowParticleIntroMat;
	public MovieTexture noiseTexture;
	private float fActualFOV;
	private float fActualMagnitude;
	private float fDragTime;
	private float fShakeTime;
	private float fGlowTime;

	private List<Color> listGlowColors = new List<Color>();

	private PerlinSimplexNoise simplexNoise; 

	//Any physics objects to simulate go in here
	List<GameObject> listPhysicsThings = new List<GameObject>();

	private GameObject objPuke;
	private GameObject objTimer;
	private GameObject objNoiseSphere;

	void Start () 
	{
		listGlowColors.Add(new Color(0.88f, 0.74f, 0.35f)); //This is yellowish
		listGlowColors.Add(new Color(0.59f, 0.87f, 0.49f)); //This is green
		listGlowColors.Add(new Color(0.87f, 0.62f, 0.72f)); //This is pink
		listGlowColors.Add(new Color(0.79f, 0.94f, 1.0f)); //This is blue

		Vector3 pos = cameraObject.transform.position;
		pos.y = CAMERA_START_Y;
		pos.z = CAMERA_START_Z;
		cameraObject.transform.position = pos;

		Camera.main.fov = CAMERA_INTRO_FOV;
		
		iTween.Init(cameraObject);
		iTween.Init(innerObject);
		objTimer = new GameObject();
		innerObject.animation.Play();
		
		// Santa is parked 5 units up, frozen and weightless, through the intro. DoZoomOut
		// re-enables physics, and gravity returns only once the snow fade finishes.
		innerObject.rigidbody.useGravity = false;
		innerObject.rigidbody.isKinematic = true;
		pos = innerObject.transform.position;
		pos.y += 5.0f;
		innerObject.transform.position = pos;
		listPhysicsThings.Add(innerObject);
		//Add a bunch of particles with physics to our list
		for(int i = 0; i < numParticles; i++)
		{
			Vector3 newPos = innerGlobe.transform.position;
			// x and y spread across ±radius of this object's SphereCollider, shifted down/left by
			// 0.1, while z spreads only ±0.25. With radius 1, x lands in [-1.1, 0.9].
			newPos.x += (Random.value-0.5f)*this.GetComponent<SphereCollider>().radius*2.0f - 0.1f;
			newPos.y += (Random.value-0.5f)*this.GetComponent<SphereCollider>().radius*2.0f - 0.1f;
			newPos.z += (Random.value-0.5f)*0.5f;
			GameObject go = Instantiate(snowParticle, newPos, Quaternion.Euler(Random.value*360.0f, Random.value*360.0f, Random.value*360.0f)) as GameObject;
			// Uniform scale from 0.005 to 0.035. The wall test reads only localScale.x, so the
			// scale must stay uniform.
			float sca = 0.005f + Random.value*0.03f;

			//This is the "snow" but with a texture instead of real particles
			go.transform.localScale = new Vector3(sca, sca, sca);
			listPhysicsThings.Add(go);
		}

		innerObject.transform.localScale = Vector3.one * innerObjectScale;

		simplexNoise = new PerlinSimplexNoise();

		//Reset all shader values
		santaHeadMat.SetFloat("_PukeAmount", 0.0f);
		santaLArmMat.SetFloat("_PukeAmount", 0.0f);
		santaRArmMat.SetFloat("_PukeAmount", 0.0f);
		// Materials are shared, so start values are set explicitly rather than inherited from the
		// last run.
		glowPlaneMat.SetColor("_TintColor", new Color(0.0f, 0.0f, 0.0f, 0.0f));
		snowParticleMat.SetColor("_TintColor", new Color(1.0f, 1.0f, 1.0f, 0.0f));
		snowParticleIntroMat.SetColor("_TintColor", new Color(1.0f, 1.0f, 1.0f, 0.275f));

		//Don't start the puke particles until we're ready
		this.pukeParticles.GetComponent<ParticleSystem>().Stop();

		//Do an intro
		DoIntro();
	}
	
	/**************** INTRO STUFF *****************/
	public void DoIntro()
	{
		Debug.Log("DO INTRO");
		iTween.MoveTo(this.introTextPlane, iTween.Hash("y", 1.5f, "z",-2.2f, "easeType", "easeInExpo", "time", 2.0f, "delay", 0.5f));
		// The onupdate callback drives the FOV during this rotation, and onComplete chains into
		// the zoom-out.
		iTween.RotateTo(this.cameraObject, iTween.Hash("x", CAMERA_START_X_ROT, "easeType", "easeInOutExpo", "time", 3.5f, "delay", 0.5f,
			"onupdate", "OnIntroUpdate", "onupdatetarget", gameObject, "onComplete", "DoZoomOut", "onCompleteTarget", gameObject));
	}

	//This function steadies our FOV while the camera rotates through the intro
	public void OnIntroUpdate()
	{
		// t is 0 at CAMERA_START_X_ROT and 1 at CAMERA_INTRO_X_ROT, both in the 0–360 form
		// eulerAngles returns. At x ≈ 347.23 (halfway), FOV is 17.5.
		Camera.main.fov = Mathf.Lerp(CAMERA_START_FOV, CAMERA_INTRO_FOV, (this.cameraObject.transform.rotation.eulerAngles.x - CAMERA_START_X_ROT)/(CAMERA_INTRO_X_ROT - CAMERA_START_X_ROT));
	}
	
	public void DoZoomOut()
	{
		Debug.Log("DO ZOOM OUT");
		// Update does nothing until this is set.
		this.bIntroDone = true;
		this.introTextPlane.renderer.enabled = false;

		//Show Santa
		Vector3 pos = this.innerObject.transform.position;
		pos.y = SANTA_START_Y;
		this.innerObject.transform.position = pos;

		//Reactivate Santa's physics
		this.innerObject.rigidbody.isKinematic = false;

		//Pan the camera back, hide that garish FOV change!
		pos = this.cameraObject.transform.position;
		pos.y = CAMERA_START_Y;
		pos.z = -2.03f;
		this.cameraObject.transform.position = pos;
		float sp = 10.0f; //seconds
		iTween.Init(cameraObject);
		// Position and rotation share the 10 s time and ease, so they finish together.
		iTween.MoveTo(this.cameraObject, iTween.Hash("y", CAMERA_END_Y, "z", CAMERA_END_Z, "easeType", "easeInOutExpo", "time", sp,  "onComplete", "OnZoomComplete", "onCompleteTarget", gameObject));
		iTween.RotateTo(this.cameraObject, iTween.Hash("x", 0.0f,"easeType", "easeInOutExpo", "time", sp));
	}

	public void OnZoomComplete()
	{
		Debug.Log("ON ZOOM COMPLETE");
		bDoneZooming = true;
	}
	/**************** INTRO STUFF ENDS *****************/

	// Update is called once per frame
	void Update () 
	{
		//Animate camera's FOV from 20 -> 16 while the tween for its y/z position runs
		// Hook into the `bDoneZooming` bool, which tells us whether the intro zooming is done
		if(bDoneZooming == false && bIntroDone)
		{
			//Animate the FOV ourselves between 20 -> 16 based on the camera object's position
			Camera.main.fov = Mathf.Lerp(CAMERA_START_FOV, CAMERA_END_FOV, 1.0f - ((this.cameraObject.transform.position.z - CAMERA_END_Z)/(CAMERA_START_Z - CAMERA_END_Z)));

			//fade-in snow code
			if(this.cameraObject.transform.position.z < -2.8f) //as soon as the camera has pulled back a little
			{
				//Bring the OTHER snow in
				Color c = this.snowParticleMat.GetColor("_TintColor");
				// Per frame, the intro snow loses 0.007 alpha and is gone in about 40 frames,
				// while the physics snow gains 0.001 and needs about 270 frames to reach the 0.27
				// hand-off.
				c.a = Mathf.Clamp(c.a + 0.001f, 0, 0.275f);
				//Shoo out the OTHER snow
				Color c2 = this.snowParticleIntroMat.GetColor("_TintColor");
				c2.a = Mathf.Clamp(c2.a - 0.007f, 0, 0.275f);
				this.snowParticleIntroMat.SetColor("_TintColor", c2);
				//Apply our snow colors
				this.snowParticleMat.SetColor("_TintColor", c);
				//Once the snow is in, we can finish making it snow. It has accumulated so the illusion can remain.
				if(c.a >= 0.27f)
				{
					//Stop making the old snow
					this.introSnowParticles.GetComponent<ParticleSystem>().Stop();

					//Resume physics for the inner Santa
					this.innerObject.rigidbody.useGravity = true;
				}
			}

			// Grows 0.01 per frame, so the default 3.0 is reached after 300 frames.
			fActualMagnitude = Mathf.Clamp(fActualMagnitude + 0.01f, 0.0f, flowMagnitude);

			//Check if our Z position is close to the destination. If it is, set our bool!
			if((this.cameraObject.transform.position.z - CAMERA_END_Z) < 0.13f)
			{
				//DONE!
				bDoneZooming = true;
			}
			//Keep the mouse locked at the globe now, too - Needed it to stay still at puke time
			this.mouseObject.transform.position = this.snowGlobe.transform.position;
		}
	}
	
	public void AddPuke()
	{
		Debug.Log("ADD PUKE");
		this.bPukeAdded = true;
		Vector3 pos = this.innerObject.transform.position;
		pos.y += 0.17f;
		this.objPuke = Instantiate(this.pukeObject, pos, Quaternion.Euler(0.0f, -75.0f, 0.0f)) as GameObject;
		// Parented so the puke travels with Santa.
		this.objPuke.transform.parent = this.innerObject.transform;
		this.objNoiseSphere = Instantiate(noiseSphereObject, this.innerGlobe.transform.position, Quaternion.Euler(0.0f, -63.0f, 0.0f)) as GameObject;	
		this.objNoiseSphere.transform.parent = this.innerGlobe.transform;
		this.noisePileObject.transform.localScale = Vector3.one;

		//Use iTween to move this little pile up to a height of 0.8f
		iTween.MoveTo(this.noisePileObject, iTween.Hash("y", 0.8f, "time", 3.0f, "delay", 0.05f, "easetype", "linear"));

		//This is the noise static that will fill a little patch around where Santa puked on camera
		noiseTexture.loop = true;
		noiseTexture.Play();

		//Make sure Santa can't move again
		this.innerObject.GetComponent<Animator>().SetBool("puke", true);

		//Start glowing in the dark!
		this.pukeParticles.transform.position = this.objPuke.transform.position;
		this.pukeParticles.transform.parent = this.objPuke.transform;
		this.pukeParticles.GetComponent<ParticleSystem>().Play();

		//Set the glowing plane at the top of the globe nicely on its X pos
		Vector3 pos2 = this.topGlowPlane.transform.position;
		pos2.x = this.innerGlobe.transform.position.x;
		this.topGlowPlane.transform.position = pos2;
	}
	
	// Called once per physics step
	void FixedUpdate () 
	{
		//When Santa starts puking, move the camera towards the center using an tween
		if(bSantaPuking && bCamTween == false)
		{
			// Latch so the camera tweens are issued only once.
			bCamTween = true;
			iTween.MoveTo(cameraObject, iTween.Hash("x", innerGlobe.transform.position.x, "y", 1.2f, "z", -14.7f, "easeType", "easeInOutQuad", "time", 5.0f));
			// The 5 s delay starts this move as the first one ends.
			iTween.MoveTo(cameraObject, iTween.Hash("y", 1.2f, "z", -13.0f, "easeType", "linear", "time", 6.0f, "delay", 5.0f));
			// objTimer has no target values; this tween only serves as a 3 s delay before AddPuke.
			iTween.MoveTo(this.objTimer, iTween.Hash("time", 3.0f, "onComplete", "AddPuke", "onCompleteTarget", gameObject));
			//Animate that putz
			this.innerObject.GetComponent<Animator>().SetBool("sick", true);
		}

		bool bSantaHitSide = false;
		float dist = this.mouseObject.GetComponent<Dragable>().mouseParent.GetComponent<MouseFollower>().distance;
		if(dist < 0.1f)
		{
			// fDragTime climbs 0.25 per step while the follower lags by 0.1 or more, and decays by
			// flowRampSpeed otherwise. With defaults, 0→20 takes 80 steps and 20→0 takes 500.
			fDragTime -= flowRampSpeed;
		}
		else
		{
			fDragTime += 0.25f;
		}

		//Ignore our mouse stuff now that Santa is puking
		if(bSantaPuking == true)
		{
			// Held at 0.1, so the noise force drops to 0.1/20 of fActualMagnitude.
			fDragTime = 0.1f;
			// Physics.gravity is global, so this affects every rigidbody in the scene.
			Physics.gravity = Vector3.down * 5.0f;
		}

		//Changes the tint of the glowing plane at the top of the globe
		if(this.bPukeAdded == true)
		{
			this.fGlowTime += 0.1f;
			Color c = this.listGlowColors[(int)(Mathf.Floor(Random.value*this.listGlowColors.Count))];
			// The alpha ceiling is 0.05 + fGlowTime*0.01, reaching 0.35 after 300 steps. The
			// random factor under it makes the flicker.
			c.a = Random.value*(Mathf.Clamp((0.05f + this.fGlowTime*0.01f), 0.0f, 0.35f));
			this.glowPlaneMat.SetColor("_TintColor", c);
		}

		fDragTime = Mathf.Clamp(fDragTime, 0.0f, flowRampTime);
		
		//Until Santa pukes, the globe follows the mouse object (which follows the mouse pointer)
		if(bSantaPuking == false && bDoneZooming == true)
		{
			this.snowGlobe.transform.position = this.mouseObject.transform.position;
			
			// This body's velocity is what pushes the particles below.
			this.rigidbody.MovePosition(innerGlobe.transform.position);
		}
		for(int i = 0; i < listPhysicsThings.Count; i++)
		{
			GameObject go = listPhysicsThings[i];
			// Once puking, Santa is kinematic and steered by position, not forces.
			if(go.tag == "Santa" && bSantaPuking == true)
			{
				vSantaPukePos = innerGlobe.transform.position;
				vSantaPukePos.x -= 0.15f;
				vSantaPukePos.y += 0.18f;
				vSantaPukePos.z -= 0.1f;

				// Seeds SmoothDamp's ref velocity with the current offset.
				Vector3 vVel = go.transform.position - vSantaPukePos;
				float touchTime = 0.06f;
				float rotDamp = 3.0f; //How fast Santa's fat belly turns to the right side
				// Within 0.3235 of the target, shaking latches on and stays on.
				if(vVel.magnitude < 0.3235f || bShaking == true)
				{
					if(bPukeAdded == false)
					{
						bShaking = true;
						// Each step adds fixedTime*0.035, so the shake speeds up the longer the
						// game has run.
						this.fShakeTime += Time.fixedTime*0.035f;
						// Offset is sin(t²*0.1)*t^1.4*0.005, clamped to ±0.3. At t = 10 the
						// amplitude is about 0.126.
						vSantaPukePos.y = this.innerGlobe.transform.position.y + 0.18f + Mathf.Clamp((Mathf.Sin((fShakeTime*fShakeTime)*0.1f)*Mathf.Pow(fShakeTime, 1.4f))*0.005f, -0.3f, 0.3f);
						vVel = go.transform.position - vSantaPukePos;

						touchTime = Mathf.Clamp01(touchTime - 0.01f) + 0.01f;
					}
				}

				if(this.bPukeAdded == true)
				{
					touchTime = 0.01f;
					this.fShakeTime += 2.0f;
					// Gentle bob of ±0.025. The phase advances 0.1 rad per step, a period of about
					// 63 steps.
					vSantaPukePos.y = this.innerGlobe.transform.position.y + 0.18f + Mathf.Sin(this.fShakeTime*0.05f)*0.025f;
				}

				go.transform.position = Vector3.SmoothDamp(go.transform.position, vSantaPukePos, ref vVel, touchTime);

				//Update our rotation to face the camera
				go.transform.rotation = Quaternion.RotateTowards(go.transform.rotation, Quaternion.Euler(0.0f, -78.0f, 0.0f), rotDamp);
			}
			//Don't update physics if this object is static!
			else if(go.rigidbody.isKinematic == false)
			{
				//Push all particles along with the globe's motion,
				//the farther you are from the globe's centre, the stronger the push
				float distanceToCentre = Vector3.Distance(go.transform.position, innerGlobe.transform.position);
				// Force scales with distance squared; a particle 0.5 from centre gets 0.25 × the
				// globe velocity.
				go.rigidbody.AddForce((rigidbody.velocity)*(distanceToCentre*distanceToCentre));
				//Dampen z-axis motion so everything is flat on the flor
				Vector3 vel = go.rigidbody.velocity;
				// Applied every step, this squeezes motion into a near-flat slab.
				vel.z *= 0.2f;
				go.rigidbody.velocity = vel;

				//Add an animating force that is driven by a noise field
				float magnitude = fActualMagnitude * (fDragTime/flowRampTime);
				Vector3 noisePos = go.transform.position*flowNoiseScale;
				// Drifting z animates the noise field over time.
				noisePos.z += Time.time * flowNoiseSpeed * 0.05f;
				if(magnitude > 0.0f)
				{
					// Permuted coordinates give three decorrelated force components from one
					// field.
					go.rigidbody.AddForce(new Vector3(simplexNoise.noise(noisePos.x, noisePos.y, noisePos.z),  simplexNoise.noise(noisePos.y, noisePos.z, noisePos.x), simplexNoise.noise(noisePos.z, noisePos.x, noisePos.y))*magnitude);
				}

				// Inner wall radius minus the particle's scaled radius. With 1, 0.5 and scale
				// 0.02, that gives 0.99.
				float globeRadius = this.GetComponent<SphereCollider>().radius - (go.GetComponent<SphereCollider>().radius*go.transform.localScale.x);
				if(distanceToCentre > globeRadius)
				{
					Vector3 targetPos = innerGlobe.transform.position + (go.transform.position - innerGlobe.transform.position).normalized*(globeRadius);
					// posDelta points outward by the overshoot past the wall.
					Vector3 posDelta = go.transform.position - targetPos;

					//Set the new position
					go.rigidbody.position -= posDelta;

					//Now do our billiards-type calculation to get our new post-collision velocity, 100% static, no drag, etc...
					go.rigidbody.velocity = Vector3.Normalize(Vector3.Lerp(go.rigidbody.velocity + Random.onUnitSphere * angleRandomness, posDelta, Random.value))* -(go.rigidbody.velocity.magnitude + (rigidbody.velocity.magnitude*0.2f) + Random.value*speedRandomness)*globeBounciness;

					Vector3 spin = posDelta;

					// Spin follows the overshoot direction.
					go.rigidbody.AddTorque(spin*100.0f);

					//Santa Hit Counter
					if(go.tag == "Santa")
					{
						// Slow grazes under 0.1 don't count as hits.
						if(go.rigidbody.velocity.magnitude > 0.1f)
						{
							bSantaHitSide = true;
						}
					}
				}
				//Snow On Ground bounce logic
				else
				{
					if(go.tag == "SnowParticle")
					{
						// Inside the globe, snow faces the camera and stops tumbling.
						go.transform.LookAt(Camera.main.transform);
						go.rigidbody.freezeRotation = true;
					}


					// Outside the ground sphere, so the radii add.
					globeRadius = groundCollider.GetComponent<SphereCollider>().radius + (go.GetComponent<SphereCollider>().radius*go.transform.localScale.x);
					if(Vector3.Distance(go.transform.position, groundCollider.transform.position) < globeRadius)
					{
						Vector3 targetPos = groundCollider.transform.position + (go.transform.position - groundCollider.transform.position).normalized*(globeRadius);
						Vector3 posDelta = go.transform.position - targetPos;
						
						//Set the new position
						go.rigidbody.position -= posDelta;
						
						//Now do our billiards-type calculation to get our new post-collision velocity, 100% static, no drag, etc...
						go.rigidbody.velocity = Vector3.Normalize(go.rigidbody.velocity) * -(go.rigidbody.velocity.magnitude + Random.value*speedRandomness)*snowBounciness;
					}
				}
				
			}
		}
		 
		//Check if Santa is hitting the sides
		if(bSantaHitSide == true && bSantaPuking == false && bDoneZooming == true)
		{
			// At most one hit per physics step.
			iSantaHits++;
			
			// 85 hits out of 170 gives 0.5. Hits keep counting until puking actually starts, so
			// this can pass 1.
			float fPukeAmount = (float)iSantaHits/this.santaPukeLimit;
			this.santaHeadMat.SetFloat("_PukeAmount", fPukeAmount);
			this.santaLArmMat.SetFloat("_PukeAmount", fPukeAmount);
			this.santaRArmMat.SetFloat("_PukeAmount", fPukeAmount);
			
			Debug.Log("SANTA HITS: " + iSantaHits);
		}
		
		//Puking starts when hits reach a certain amount.
		if(iSantaHits >= santaPukeLimit && bSantaPuking == false && this.mouseObject.GetComponent<Dragable>().dragging == false)
		{
			//But ONLY puke if the sphere is fully upright
			if(snowGlobe.transform.position.y <= 0.0f)
			{
				bSantaPuking = true;
				// Never reset, so the puke sequence runs only once.
				this.innerObject.rigidbody.isKinematic = true;
				Debug.Log("SANTA PUKE!");
			}
		}
	}

	void OnDrawGizmos()
	{
		Gizmos.color = Color.green;
		Gizmos.DrawRay(new Ray(innerObject.transform.position, innerObject.rigidbody.velocity));
	}
}
