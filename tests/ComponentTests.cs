/*
 * Drives scene components frame by frame through EngineDriver and checks what they write.
 * ProgressOnParameter maps its t to scale, colour, alpha and sprite visibility.
 * ParticleSortingLayer passes its sorting settings to the Renderer. ExampleWheelController turns
 * held arrow keys into spin and a material value. Each helper builds a fresh GameObject with the
 * components the tested one reads, and the tests mostly run EngineDriver.Frame before reading
 * results.
 */
using UnityEngine;
using Xunit;
using Axis = ProgressOnParameter.ExpandAxis;
using Switch = ProgressOnParameter.SwitchType;

public class ComponentTests
{
	/// <summary>
	/// xUnit makes a new instance for each test, so this reset runs before every test and keeps
	/// objects and keys from leaking between tests.
	/// </summary>
	public ComponentTests()
	{
		EngineDriver.Reset();
	}

	static ProgressOnParameter Progress(float t)
	{
		// The SpriteRenderer is added and hasSprite set so the colour, alpha and switch paths have
		// a sprite to write to.
		var go = new GameObject("Progress");
		go.AddComponent<SpriteRenderer>();
		ProgressOnParameter progress = go.AddComponent<ProgressOnParameter>();
		progress.hasSprite = true;
		progress.t = t;
		return progress;
	}

	[Fact]
	public void ProgressFollowsTEveryFrame()
	{
		ProgressOnParameter bar = Progress(0.25f);
		bar.expandProgress = true;
		bar.expandAxis = Axis.Y;
		bar.expandEnd = 4;
		bar.colorProgress = true;
		bar.startColor = Color.black;

		// At t 0.25 the expected Y of 1 matches a lerp from 0 to expandEnd 4, and the grey of 0.25
		// is a quarter of the way from black to white.
		EngineDriver.Frame();
		Assert.Equal(new Vector3(1, 1, 1), bar.transform.localScale);
		Assert.Equal(new Color(0.25f, 0.25f, 0.25f, 1), bar.GetComponent<SpriteRenderer>().color);

		bar.t = 1;
		EngineDriver.Frame();
		Assert.Equal(new Vector3(1, 4, 1), bar.transform.localScale);
		Assert.Equal(Color.white, bar.GetComponent<SpriteRenderer>().color);
	}

	[Theory]
	[InlineData(Axis.X, false, 3, 1, 1)]
	[InlineData(Axis.Z, false, 1, 1, 3)]
	[InlineData(Axis.X, true, 3, 2, 2)] // scaling runs first, so the expanded axis wins
	public void ExpandLerpsOneAxisOnTopOfScale(Axis axis, bool scale, float x, float y, float z)
	{
		// Worked case: t 0.5 takes the expanded axis from 2 to 4, giving 3, while the scaled axes
		// reach half of endScale 4, giving 2.
		ProgressOnParameter bar = Progress(0.5f);
		bar.expandProgress = true;
		bar.expandAxis = axis;
		bar.expandStart = 2;
		bar.expandEnd = 4;
		bar.scaleProgress = scale;
		bar.endScale = new Vector3(4, 4, 4);

		EngineDriver.Frame();

		Assert.Equal(new Vector3(x, y, z), bar.transform.localScale);
	}

	[Fact]
	public void AlphaMovesAloneOnTheColourFoundAtStart()
	{
		ProgressOnParameter fade = Progress(0.5f);
		fade.GetComponent<SpriteRenderer>().color = Color.red;
		fade.alphaProgress = true;
		fade.endAlpha = 1;

		// Red's channels are expected to stay while alpha goes halfway to endAlpha 1.
		EngineDriver.Frame();

		Assert.Equal(new Color(1, 0, 0, 0.5f), fade.GetComponent<SpriteRenderer>().color);
	}

	[Theory]
	[InlineData(Switch.OnAtOne, 0f, false, 1f, true)]
	[InlineData(Switch.OnAtOne, 1f, true, 0.9f, false)]
	[InlineData(Switch.OnAtZero, 0f, true, 0.1f, false)]
	[InlineData(Switch.OnAtZero, 0.5f, false, 0f, true)]
	public void SwitchShowsTheSpriteOnlyAtItsEnd(Switch type, float t, bool shown, float later, bool shownLater)
	{
		ProgressOnParameter light = Progress(t);
		light.switchProgress = true;
		light.switchType = type;
		var sprite = light.GetComponent<SpriteRenderer>();

		// A second frame with a new t checks that the switch is read again each frame; 0.9 and 0.1
		// sit just off the showing end.
		EngineDriver.Frame();
		Assert.Equal(shown, sprite.enabled);

		light.t = later;
		EngineDriver.Frame();
		Assert.Equal(shownLater, sprite.enabled);
	}

	static (ParticleSortingLayer, Renderer) Particles()
	{
		var go = new GameObject("Sparks");
		go.AddComponent<ParticleSystem>();
		Renderer renderer = go.AddComponent<Renderer>();
		return (go.AddComponent<ParticleSortingLayer>(), renderer);
	}

	[Fact]
	public void ParticleSortingReachesTheRendererAtStart()
	{
		(ParticleSortingLayer sorting, Renderer renderer) = Particles();
		// FromJsonOverwrite fills the fields without the property setters, so the renderer gets
		// the values only after a frame.
		JsonUtility.FromJsonOverwrite("{\"sortingLayerName\":\"Foreground\",\"sortingOrder\":3}", sorting);

		EngineDriver.Frame();

		Assert.Equal("Foreground", renderer.sortingLayerName);
		Assert.Equal(3, renderer.sortingOrder);
	}

	[Fact]
	public void ParticleSortingSettersReachTheRendererAtOnce()
	{
		(ParticleSortingLayer sorting, Renderer renderer) = Particles();

		// No frame runs, so the setters must write through at once.
		sorting.SortingLayerName = "Background";
		sorting.SortingOrder = -2;

		Assert.Equal("Background", renderer.sortingLayerName);
		Assert.Equal(-2, renderer.sortingOrder);
	}

	static (Rigidbody, Material) Wheel(float acceleration)
	{
		var blur = new GameObject("MotionVectors").AddComponent<MeshRenderer>();
		var go = new GameObject("Wheel");
		Rigidbody body = go.AddComponent<Rigidbody>();
		ExampleWheelController wheel = go.AddComponent<ExampleWheelController>();
		wheel.acceleration = acceleration;
		wheel.motionVectorRenderer = blur;
		return (body, blur.material);
	}

	static float MotionAmount(Material m) { return m.GetFloat(Shader.PropertyToID("_MotionAmount")); }

	[Fact]
	public void HoldingUpSpinsTheWheelAndSetsItsMotion()
	{
		(Rigidbody body, Material motion) = Wheel(60);

		EngineDriver.PressKey(KeyCode.UpArrow);
		for (int i = 0; i < 10; i++)
			EngineDriver.Frame();

		// A speed of −10 rad/s after 60 × 10 frames fits a 1/60 s step.
		Assert.Equal(-10f, body.angularVelocity.x, 3);
		Assert.Equal(0.1f, MotionAmount(motion), 3);
	}

	[Theory]
	[InlineData(KeyCode.DownArrow, 60f, 30, 30f, -0.25f)]    // the motion is clamped to a quarter
	[InlineData(KeyCode.UpArrow, 6000f, 10, -100f, 0.25f)]   // the spin is capped at 100 rad/s
	public void TheWheelsSpinAndMotionAreBounded(KeyCode key, float acceleration, int frames, float spin, float amount)
	{
		(Rigidbody body, Material motion) = Wheel(acceleration);

		// The expected motion in every case equals −spin/100 clamped to ±0.25: a spin of 30 gives
		// −0.3, which becomes −0.25.
		EngineDriver.PressKey(key);
		for (int i = 0; i < frames; i++)
			EngineDriver.Frame();

		Assert.Equal(spin, body.angularVelocity.x, 3);
		Assert.Equal(amount, MotionAmount(motion), 3);
	}
}
