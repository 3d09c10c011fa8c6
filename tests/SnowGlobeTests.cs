/*
 * Each test builds a SnowGlobeScene and advances it through Run calls, which take seconds to step,
 * a pointer x and y, and "down", "up" or an empty word, as Program also feeds them. It then reads
 * the camera, globe transform, particle systems, materials and animator that the scene exposes.
 * Most tests start from AfterIntro and press at the globe's base before moving, shaking or
 * releasing. The last test exercises PerlinSimplexNoise directly.
 */
using UnityEngine;
using Xunit;

// The world is static, so the tests run one at a time, each in a fresh scene
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class SnowGlobeTests
{
	//After the intro, with the pointer resting on the globe's base so that a press there holds it without an offset
	private static SnowGlobeScene AfterIntro()
	{
		SnowGlobeScene scene = new SnowGlobeScene();
		scene.Run(16.0f, 400.0f, 200.0f, "");
		return scene;
	}

	//Side to side with the pointer below the globe's base, which keeps a held globe down on the mantel
	private static void Shake(SnowGlobeScene scene, int swings)
	{
		// Each swing is two quarter-second moves between x 250 and 550, so N swings span N*0.5
		// seconds; 14 swings give seven seconds of shaking.
		for(int i = 0; i < swings; i++)
		{
			scene.Run(0.25f, 250.0f, 150.0f, "");
			scene.Run(0.25f, 550.0f, 150.0f, "");
		}
	}

	private static Vector3 GlobePosition(SnowGlobeScene scene)
	{
		return scene.globe.snowGlobe.transform.position;
	}

	[Fact]
	public void IntroZoomsOutThenStopsTheIntroSnowAndDropsSanta()
	{
		SnowGlobeScene scene = AfterIntro();
		// After 16 seconds the intro zoom is expected to have finished at z -21.61 with a field of
		// view of 16.
		Assert.Equal(-21.61f, Camera.main.transform.position.z, 0.01f);
		Assert.Equal(16.0f, Camera.main.fov, 0.1f);
		Assert.False(scene.globe.introSnowParticles.GetComponent<ParticleSystem>().isPlaying);
		Assert.True(scene.globe.innerObject.rigidbody.useGravity);
		Assert.False(scene.globe.introTextPlane.renderer.enabled);
	}

	[Fact]
	public void PressHoldsTheGlobeWhichFollowsThePointerAndFallsBackWhenReleased()
	{
		SnowGlobeScene scene = AfterIntro();
		scene.Run(0.1f, 400.0f, 200.0f, "down");
		scene.Run(1.0f, 500.0f, 300.0f, "");
		Assert.True(scene.globe.mouseObject.GetComponent<Dragable>().dragging);
		// The pointer moved 100 pixels right and up from the press point, and the held globe is
		// expected about 1.01 units along each axis.
		Assert.Equal(1.01f, GlobePosition(scene).x, 0.02f);
		Assert.Equal(1.01f, GlobePosition(scene).y, 0.02f);
		scene.Run(1.0f, 500.0f, 300.0f, "up");
		Assert.False(scene.globe.mouseObject.GetComponent<Dragable>().dragging);
		// Within one second of release the globe must be back exactly on the mantel.
		Assert.Equal(0.0f, GlobePosition(scene).y);
	}

	[Fact]
	public void ShakenSnowStaysInTheGlassAndMovesFasterThanAtRest()
	{
		SnowGlobeScene scene = AfterIntro();
		float restSpeed, shakenSpeed;
		// The same 300 count is required before and after shaking, and the speed given out after
		// shaking must exceed twice the resting one.
		Assert.Equal(300, scene.SnowInside(out restSpeed));
		scene.Run(0.1f, 400.0f, 200.0f, "down");
		Shake(scene, 4);
		Assert.Equal(300, scene.SnowInside(out shakenSpeed));
		Assert.True(shakenSpeed > 2.0f*restSpeed, shakenSpeed + " shaken, " + restSpeed + " at rest");
	}

	[Fact]
	public void ShakingSantaAgainstTheGlassMakesHimSicker()
	{
		SnowGlobeScene scene = AfterIntro();
		scene.Run(0.1f, 400.0f, 200.0f, "down");
		Shake(scene, 2);
		// Sickness is sampled after two swings and again after two more, so it must both start and
		// keep rising.
		float sick = scene.globe.santaHeadMat.GetFloat("_PukeAmount");
		Shake(scene, 2);
		Assert.True(sick > 0.0f);
		Assert.True(scene.globe.santaHeadMat.GetFloat("_PukeAmount") > sick);
	}

	[Fact]
	public void SantaPukesOnlyOnceTheSickGlobeIsSetDown()
	{
		SnowGlobeScene scene = AfterIntro();
		scene.Run(0.1f, 400.0f, 200.0f, "down");
		// Fourteen swings drive _PukeAmount to at least 1, yet with the globe held down at y 0 the
		// sick flag must stay off.
		Shake(scene, 14);
		Animator santa = scene.globe.innerObject.GetComponent<Animator>();
		Assert.True(scene.globe.santaHeadMat.GetFloat("_PukeAmount") >= 1.0f);
		Assert.Equal(0.0f, GlobePosition(scene).y);
		Assert.False(santa.GetBool("sick"));
		// Raising the pointer to y 260 lifts the globe above 0.5; the sick flag is set only after
		// release, once it has landed.
		scene.Run(0.5f, 400.0f, 260.0f, "");
		scene.Run(0.05f, 400.0f, 260.0f, "up");
		Assert.True(GlobePosition(scene).y > 0.5f);
		Assert.False(santa.GetBool("sick"));
		scene.Run(1.0f, 400.0f, 260.0f, "");
		Assert.Equal(0.0f, GlobePosition(scene).y);
		Assert.True(santa.GetBool("sick"));
		scene.Run(5.0f, 400.0f, 260.0f, "");
		// Glow alpha is sampled after five more seconds and must differ 0.1 seconds later, showing
		// it is animating rather than fixed.
		float glow = scene.globe.glowPlaneMat.GetColor("_TintColor").a;
		scene.Run(0.1f, 400.0f, 260.0f, "");
		Assert.True(santa.GetBool("puke"));
		Assert.True(glow > 0.0f && glow != scene.globe.glowPlaneMat.GetColor("_TintColor").a);
		Assert.True(Camera.main.transform.position.z > -15.0f);
	}

	[Fact]
	public void MantelLightsFlickerWithinTheirRange()
	{
		SnowGlobeScene scene = AfterIntro();
		float first = scene.flicker.matMantel.GetFloat("_GlowRange");
		for(int i = 0; i < 10; i++)
		{
			scene.Run(0.1f, 400.0f, 200.0f, "");
			float range = scene.flicker.matMantel.GetFloat("_GlowRange");
			// On each of ten 0.1-second steps the range must lie in 0.9..1.0 and differ from the
			// first reading.
			Assert.InRange(range, 0.9f, 1.0f);
			Assert.NotEqual(first, range);
		}
	}

	[Fact]
	public void WindowPansWithTheGlobeAndFadesAsItIsLifted()
	{
		SnowGlobeScene scene = AfterIntro();
		Assert.Equal(1.0f, scene.pan.panningMaterial2.GetFloat("_Alpha"));
		scene.Run(0.1f, 400.0f, 200.0f, "down");
		scene.Run(1.0f, 300.0f, 300.0f, "");
		// Pan follows globe x at half rate and alpha drops by 0.4 per unit of height; at y 1 alpha
		// would be 0.6.
		Assert.Equal(GlobePosition(scene).x*0.5f, scene.pan.panningMaterial2.GetFloat("_Pan"), 0.001f);
		Assert.Equal(1.0f - GlobePosition(scene).y*0.4f, scene.pan.panningMaterial2.GetFloat("_Alpha"), 0.001f);
		Assert.True(GlobePosition(scene).y > 0.5f);
	}

	[Fact]
	public void PressOnEmptySpaceOrReleaseWithNothingHeldLeavesTheGlobe()
	{
		SnowGlobeScene scene = AfterIntro();
		scene.Run(0.1f, 400.0f, 200.0f, "up");
		// The press at (50, 550) lands off the globe, so the later move must not drag it.
		scene.Run(0.1f, 50.0f, 550.0f, "down");
		scene.Run(1.0f, 600.0f, 300.0f, "");
		Assert.False(scene.globe.mouseObject.GetComponent<Dragable>().dragging);
		Assert.Equal(Vector3.zero, GlobePosition(scene));
	}

	[Fact]
	public void GlobeStaysWithinTheClampsWhenThePointerGoesBeyondThem()
	{
		SnowGlobeScene scene = AfterIntro();
		scene.Run(0.1f, 400.0f, 200.0f, "down");
		scene.Run(1.0f, 800.0f, 600.0f, "");
		// Pointer targets beyond the screen area stop at x 1.5 and y 3.2 on the right and top, and
		// x -1.25 on the left.
		Assert.Equal(1.5f, GlobePosition(scene).x, 0.02f);
		Assert.Equal(3.2f, GlobePosition(scene).y, 0.02f);
		scene.Run(1.0f, 0.0f, 300.0f, "");
		Assert.Equal(-1.25f, GlobePosition(scene).x, 0.02f);
	}

	[Fact]
	public void NoiseIsBoundedRepeatableAndChangesSmoothly()
	{
		PerlinSimplexNoise noise = new PerlinSimplexNoise();
		// Steps of 0.37 and 0.29 with z = 0.5x - y spread samples off a single plane; each must be
		// in -1..1, repeat exactly, and change by a nonzero amount below 0.1 for a 0.01 step in x.
		for(float x = -3.0f; x < 3.0f; x += 0.37f)
		{
			for(float y = -3.0f; y < 3.0f; y += 0.29f)
			{
				float n = noise.noise(x, y, 0.5f*x - y);
				Assert.InRange(n, -1.0f, 1.0f);
				Assert.Equal(n, noise.noise(x, y, 0.5f*x - y));
				float near = noise.noise(x + 0.01f, y, 0.5f*x - y);
				Assert.True(near != n && System.Math.Abs(near - n) < 0.1f);
			}
		}
	}
}
