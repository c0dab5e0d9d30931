using System.Linq;
using UnityEngine;
using Xunit;

// The database's effects that clear themselves, the credits and the wind meter, each through the engine's loop
[Collection("scene")]
public class EffectsTests
{
	// A splash goes back to the pool when its timer ends, and taken again it lasts its time again
	[Fact]
	public void SplashGoesBackToThePoolWhenItsTimerEnds() {
		Host host = Play.Start();
		Database db = host.scene.Get<Database>();
		HUDOn(host);
		// Spawned returns the root that has newly become active, so a splash taken from the pool
		// counts as well as a new one.
		GameObject splash = Play.Spawned(() => db.CreateImpactEffect(4f, new Vector3(0f, 1000f, 0f)));
		float timer = splash.GetComponent<DestroyTimer>().timer;
		// The check lands a tenth of a second short of the timer, then two tenths later, so the
		// splash is checked just before and just after its end.
		Engine.Run(timer - 0.1f);
		Assert.True(splash.activeSelf);
		Engine.Run(0.2f);
		Assert.False(splash.activeSelf);
		// Going back to the pool also parents it under the ObjectPoolManager; deactivating it
		// alone would not pass.
		Assert.Same(host.scene.Get<ObjectPoolManager>().transform, splash.transform.parent);

		// This is the same instance, so the pool hands back the splash it took in. Its timer
		// starts over, as the next check shows.
		Assert.Same(splash, Play.Spawned(() => db.CreateImpactEffect(4f, new Vector3(0f, 1000f, 0f))));
		Engine.Run(timer - 0.1f);
		Assert.True(splash.activeSelf);
		Assert.Empty(Engine.Errors);
	}

	// When the HUD goes off, effects leave at once: DestroyTimer before its time, DestroyonHUDoff
	[Fact]
	public void EffectsLeaveWhenTheHUDGoesOff() {
		Host host = Play.Start();
		Database db = host.scene.Get<Database>();
		HUDOn(host);
		GameObject splash = Play.Spawned(() => db.CreateImpactEffect(4f, new Vector3(0f, 1000f, 0f)));
		GameObject slick = Play.Spawned(() => ObjectPoolManager.CreatePooled(db.oilSlicks[2], Vector3.zero, Quaternion.identity));
		// One frame runs with the HUD on first, so both effects have run before it goes off.
		Engine.Frame();
		Assert.True(splash.activeSelf && slick.activeSelf);
		GameDataManager.HUDActive = false;
		// A single frame is all they get to leave.
		Engine.Frame();
		Assert.False(splash.activeSelf);
		Assert.False(slick.activeSelf);
		Assert.Same(host.scene.Get<ObjectPoolManager>().transform, slick.transform.parent);
		Assert.Empty(Engine.Errors);
	}

	// A magazine explosion sends up its plume after its delay, just under sea level
	[Fact]
	public void CreateOnDelaySpawnsItsPlumeAfterItsDelay() {
		Host host = Play.Start();
		Database db = host.scene.Get<Database>();
		HUDOn(host);
		CreateOnDelay delay = Play.Spawned(() => db.CreateImpactEffect(20f, new Vector3(10f, 1003f, 20f))).GetComponent<CreateOnDelay>();
		string plume = delay.PlumeVerticle.name + "(Clone)";
		// The plume is checked 0.05 s either side of pausetime.
		Engine.Run(delay.pausetime - 0.05f);
		Assert.DoesNotContain(Engine.Objects, g => g.name == plume && g.activeSelf);
		Engine.Run(0.1f);
		GameObject column = Engine.Objects.Single(g => g.name == plume && g.activeSelf);
		// x and z come from the explosion. The height is 999.45 even though the explosion was at
		// 1003.
		Assert.Equal(new Vector3(10f, 999.45f, 20f), column.transform.position);
		Assert.Empty(Engine.Errors);
	}

	// The credits move up at their speed, go back to the start after resetTime, and scroll again
	[Fact]
	public void CreditsScrollUpAndStartAgain() {
		Play.Start();
		CreditScroll scroll = Scene.Find("Credits").GetComponent<CreditScroll>();
		Transform text = scroll.creditObject;
		float y = text.localPosition.y;
		Engine.Run(1f);
		// scrollSpeed is per second: after 1 s the text has risen by exactly that, to two
		// decimals.
		Assert.Equal(y + scroll.scrollSpeed, text.localPosition.y, 2);
		// This is half a second past resetTime in all, so the text has gone back to the start and
		// risen a little again.
		Engine.Run(scroll.resetTime - 0.5f);
		y = text.localPosition.y;
		Assert.True(y < scroll.scrollSpeed, "at " + y);
		Engine.Run(1f);
		Assert.Equal(y + scroll.scrollSpeed, text.localPosition.y, 2);
		Assert.Empty(Engine.Errors);
	}

	// The wind meter tilts with the camera (no less than 20 degrees), turns with camera and wind, and is hidden
	// when the meter is off
	[Fact]
	public void WindmeterTurnsWithCameraAndWind() {
		Host host = Play.Start();
		Windmeter meter = host.scene.Get<LevelLoadManager>().windmeterobject;
		Windmeter[] parts = meter.gameObject.GetComponentsInChildren<Windmeter>(true);
		Windmeter tilt = parts.Single(w => w.yrotation), turn = parts.Single(w => w.xrotation);
		HUDOn(host);
		Windmeter.windmeterenabled = true;
		Windmeter.winddirection = 50f;
		Windmeter.windcolor = Color.red;
		ManualCameraZoom.x = 30f;
		ManualCameraZoom.y = 40f;
		meter.Start();
		Engine.Frame();
		// The tilt is the negated camera pitch: y 40 gives -40. The turn is the negated sum of
		// camera yaw and wind: 30 + 50 gives -80.
		Assert.True(Play.Angle(Quaternion.Euler(-40f, 0f, 0f), tilt.transform.rotation) < 0.01f);
		Assert.True(Play.Angle(Quaternion.Euler(0f, -80f, 0f), turn.transform.localRotation) < 0.01f);
		Assert.Equal(Color.red, turn.windmeter.Color);
		ManualCameraZoom.y = 10f;
		Engine.Frame();
		// A pitch of 10 is held at 20, the least tilt.
		Assert.True(Play.Angle(Quaternion.Euler(-20f, 0f, 0f), tilt.transform.rotation) < 0.01f);

		Windmeter.windmeterenabled = false;
		// Start applies windmeterenabled at once, without a frame.
		meter.Start();
		Assert.False(meter.gameObject.activeSelf);
		Assert.Empty(Engine.Errors);
	}

	// The HUD on, without a battle: UIFunctions' own HUD update, which reads the battle's vessels, is left out
	static void HUDOn(Host host) {
		GameDataManager.HUDActive = true;
		host.scene.Get<UIFunctions>().enabled = false;
	}
}
