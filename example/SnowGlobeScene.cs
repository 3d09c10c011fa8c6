/*
 * Builds a fixed scene of camera, globe, figure, snow and pointer objects in the engine's shared
 * world and drives it from outside. Run holds the pointer still and calls Frame once per 1/60 s.
 * Each frame sends Start to behaviours not yet seen, then catches the 50 a second physics steps up
 * with the frame clock, then sends Update. Press runs only on the first frame of a "down" line,
 * and State reads the scene back as one text line.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using UnityEngine;

// The host: builds the snow-globe scene as the Unity scene did and runs the player loop over it,
// frames at 60 a second and physics steps at 50 a second, as Unity does.
public class SnowGlobeScene
{
	private const int FrameRate = 60;
	private const int FixedRate = 50;
	public GlobeController globe;
	public LightFlicker flicker;
	public TexturePanFollower pan;
	/// <summary>
	/// Behaviours that have had Start, in the order first found; FixedUpdate and Update are sent in
	/// this order too.
	/// </summary>
	private List<MonoBehaviour> started = new List<MonoBehaviour>();
	private int frames;
	private int fixedSteps;

	public SnowGlobeScene()
	{
		// Must run before any object is made: it empties the shared world list and resets the
		// clock, input, gravity and random seed, so each scene starts the same.
		Object.NewWorld();
		GameObject cameraObject = Place(0.0f, 1.056f, -2.039f, null);
		cameraObject.tag = "MainCamera";
		cameraObject.AddComponent<Camera>();
		cameraObject.transform.rotation = Quaternion.Euler(340.15747f, 0.0f, 0.0f);

		//The globe rests on the mantel; its glass and the snow floor inside move with it
		GameObject snowGlobe = Place(0.0f, 0.0f, 0.0f, null);
		GameObject innerGlobe = Place(0.0f, 1.2f, 0.0f, snowGlobe);
		// Place takes world coordinates, so this floor sits at world y -0.3 though its parent is
		// at 1.2; after that it keeps that offset and moves with its parent.
		GameObject groundCollider = Place(0.0f, -0.3f, 0.0f, innerGlobe);
		groundCollider.AddComponent<SphereCollider>().radius = 1.5f;

		GameObject globeObject = Place(0.0f, 1.2f, 0.0f, null);
		globeObject.AddComponent<Rigidbody>().isKinematic = true;
		globeObject.AddComponent<SphereCollider>().radius = 1.0f;
		globe = globeObject.AddComponent<GlobeController>();

		GameObject santa = Place(0.0f, 1.3f, 0.0f, null);
		santa.tag = "Santa";
		santa.AddComponent<Rigidbody>();
		santa.AddComponent<SphereCollider>();
		santa.AddComponent<Animator>();
		santa.AddComponent<Animation>();

		// The snow template sits at the origin; with drag 8, each 1/50 s step keeps 1 - 8*0.02 =
		// 0.84 of a flake's velocity.
		GameObject snow = new GameObject();
		snow.tag = "SnowParticle";
		snow.AddComponent<Rigidbody>().drag = 8.0f;
		snow.AddComponent<SphereCollider>();

		//The globe is picked up through the mouse object, which hangs from the pointer's follower while dragged
		GameObject mouseObject = new GameObject();
		Dragable dragable = mouseObject.AddComponent<Dragable>();
		// With no gravity, only added forces and its ConstantForce move it; the 2.2 radius is what
		// Press tests the pointer ray against.
		mouseObject.AddComponent<Rigidbody>().useGravity = false;
		mouseObject.AddComponent<ConstantForce>();
		mouseObject.AddComponent<SphereCollider>().radius = 2.2f;
		dragable.mouseParent = new GameObject();
		MouseFollower follower = dragable.mouseParent.AddComponent<MouseFollower>();
		follower.targetObject = mouseObject;
		follower.snowGlobe = snowGlobe;

		globe.snowGlobe = snowGlobe;
		globe.innerGlobe = innerGlobe;
		globe.groundCollider = groundCollider;
		globe.groundObject = new GameObject();
		globe.innerObject = santa;
		globe.pukeObject = new GameObject();
		globe.noiseSphereObject = new GameObject();
		globe.snowParticle = snow;
		globe.mouseObject = mouseObject;
		globe.cameraObject = cameraObject;
		globe.noisePileObject = new GameObject();
		globe.topGlowPlane = Place(0.0f, 2.1f, 0.0f, null);
		globe.pukeParticles = new GameObject();
		globe.pukeParticles.AddComponent<ParticleSystem>();
		globe.introSnowParticles = new GameObject();
		globe.introSnowParticles.AddComponent<ParticleSystem>();
		globe.introTextPlane = new GameObject();
		globe.introTextPlane.AddComponent<Renderer>();
		globe.glowPlaneMat = new Material();
		globe.santaHeadMat = new Material();
		globe.santaLArmMat = new Material();
		globe.santaRArmMat = new Material();
		globe.snowParticleMat = new Material();
		globe.snowParticleIntroMat = new Material();
		globe.noiseTexture = new MovieTexture();

		flicker = new GameObject().AddComponent<LightFlicker>();
		flicker.matMantel = new Material();
		flicker.matStockingL = new Material();
		flicker.matStockingR = new Material();

		pan = new GameObject().AddComponent<TexturePanFollower>();
		pan.follower = snowGlobe;
		pan.mantel = new GameObject();
		pan.panningMaterial = new Material();
		pan.panningMaterial2 = new Material();
	}

	private static GameObject Place(float x, float y, float z, GameObject parent)
	{
		GameObject go = new GameObject();
		go.transform.position = new Vector3(x, y, z);
		if(parent)
		{
			go.transform.parent = parent.transform;
		}
		return go;
	}

	// Holds the pointer at screen pixel (x, y) for the given seconds; "down" presses the button in the first frame, "up" releases it
	public void Run(float seconds, float x, float y, string button)
	{
		Input.mousePosition = new Vector3(x, y, 0.0f);
		// Frames to add, rounded: 0.5 s gives 30; the loop below runs at least once, so a
		// zero-second line still presses or releases in one frame.
		int end = frames + (int)System.MathF.Round(seconds*FrameRate);
		for(bool first = true; first || frames < end; first = false)
		{
			Frame(first && button == "down", first && button == "up");
		}
	}

	private void Frame(bool press, bool release)
	{
		frames++;
		// Behaviours added during the last frame, such as new tweens, get Start here, before this
		// frame's FixedUpdate and Update.
		foreach(MonoBehaviour b in Object.FindObjectsOfType<MonoBehaviour>())
		{
			if(!started.Contains(b))
			{
				started.Add(b);
				Call(b, "Start");
			}
		}
		// FixedUpdate and the physics step see the 0.02 s step as deltaTime; Update then sees the
		// 1/60 s frame.
		Time.deltaTime = 1.0f/FixedRate;
		// Integer test that step n is due once n/50 s is no later than frames/60 s: over frames 1
		// to 6, steps run on frames 2, 3, 4, 5 and 6, five steps per six frames with no drift.
		while((fixedSteps + 1)*FrameRate <= frames*FixedRate)
		{
			fixedSteps++;
			Time.time = Time.fixedTime = (float)fixedSteps/FixedRate;
			Call("FixedUpdate");
			Physics.Simulate(Time.deltaTime);
		}
		Time.time = (float)frames/FrameRate;
		Time.deltaTime = 1.0f/FrameRate;
		if(press)
		{
			Press();
		}
		Input.buttonReleased = release;
		Call("Update");
		Input.buttonReleased = false;
	}

	private void Call(string method)
	{
		// Drops destroyed behaviours; the check inside the loop also skips one destroyed by an
		// earlier call in the same pass.
		started.RemoveAll(b => !b);
		foreach(MonoBehaviour b in started.ToArray())
		{
			if(b)
			{
				Call(b, method);
			}
		}
	}

	private static void Call(MonoBehaviour b, string method)
	{
		MethodInfo m = b.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
		if(m != null)
		{
			m.Invoke(b, null);
		}
	}

	// Sends OnMouseDown to each object whose sphere collider the pointer's ray passes through
	private void Press()
	{
		Camera cam = Camera.main;
		Vector3 origin = cam.transform.position;
		Vector3 ray = (cam.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, 1.0f)) - origin).normalized;
		foreach(SphereCollider c in Object.FindObjectsOfType<SphereCollider>())
		{
			Vector3 toCentre = c.transform.position - origin;
			// The dot product is the distance along the ray to the point nearest the centre; a hit
			// needs that to be positive and the point within the radius times the x scale. With
			// the pointer at (400, 300) the ray is +z and passes 0.144 from the globe's centre,
			// within 1.0.
			float along = toCentre.x*ray.x + toCentre.y*ray.y + toCentre.z*ray.z;
			if(along > 0.0f && Vector3.Distance(origin + ray*along, c.transform.position) <= c.radius*c.transform.localScale.x)
			{
				c.gameObject.SendMessage("OnMouseDown");
			}
		}
	}

	// Snow flakes inside the glass, and their mean speed; a flake that a step took just past the glass counts, the next step puts it back
	public int SnowInside(out float meanSpeed)
	{
		// Reach of the glass is the globe collider's radius plus 0.2, so 1.2 here, measured from
		// the inner globe's position.
		float glass = globe.GetComponent<SphereCollider>().radius + 0.2f;
		int count = 0;
		float speed = 0.0f;
		foreach(Rigidbody body in Object.FindObjectsOfType<Rigidbody>())
		{
			if(body.gameObject.tag == "SnowParticle" && Vector3.Distance(body.position, globe.innerGlobe.transform.position) <= glass)
			{
				count++;
				speed += body.velocity.magnitude;
			}
		}
		meanSpeed = count > 0 ? speed/count : 0.0f;
		return count;
	}

	public string State()
	{
		Camera cam = Camera.main;
		Vector3 c = cam.transform.position;
		Vector3 g = globe.snowGlobe.transform.position;
		float speed;
		int snow = SnowInside(out speed);
		return string.Format(CultureInfo.InvariantCulture,
			"t={0:F2} camera=({1:F2},{2:F2},{3:F2}) fov={4:F2} globe=({5:F2},{6:F2},{7:F2}) held={8} puke={9:F3} glow={10:F3} range={11:F3} pan={12:F3} alpha={13:F3} snow={14} speed={15:F2}",
			Time.time, c.x, c.y, c.z, cam.fov, g.x, g.y, g.z, globe.mouseObject.GetComponent<Dragable>().dragging,
			globe.santaHeadMat.GetFloat("_PukeAmount"), globe.glowPlaneMat.GetColor("_TintColor").a, flicker.matMantel.GetFloat("_GlowRange"),
			pan.panningMaterial2.GetFloat("_Pan"), pan.panningMaterial2.GetFloat("_Alpha"), snow, speed);
	}
}
