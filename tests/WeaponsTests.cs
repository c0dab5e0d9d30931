using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using Xunit;

// In a battle, through the host: gunnery, torpedoes, submarines and ASW, smoke
[Collection("scene")]
public class WeaponsTests
{
	// Denmark Strait: Hood takes Bismarck, drags the range tape to the elevation given and fires the main battery
	[Fact]
	public void MainBatterySalvoSplashesAtTheRangeSetAndIsRecorded() {
		Host host = Battle.Mission(7);
		Battle.Move(host);
		Vessel hood = Battle.Active, bismarck = Battle.Ship("Bismarck");
		GunSource guns = hood.gunSource;
		Battle.Aim(host, bismarck);
		Assert.StartsWith("BB Bismarck", host.scene.Get<UIFunctions>().targetInfo.Text);
		float elevation = Battle.Elevation(host);
		Battle.Drag(host, elevation);
		host.Do("UIFunctions.DoAction");
		// One second in, every gun that bears has a shell in flight and no barrel is loaded.
		Engine.Run(1f);
		Assert.Equal(guns.totalGunsOnTarget, Battle.Shells().Count());
		Assert.Equal(0, guns.numberOfLoadedBarrels.Sum());
		// Until also ends on time without failing; the InRange below is what fails if no splash is
		// recorded.
		Battle.Until(() => guns.shotHistory[1].y > 0, 20);
		float range = Vector3.Distance(hood.transform.position, bismarck.transform.position);
		// The recorded range must be within 20% of the true distance to Bismarck.
		Assert.InRange(guns.shotHistory[1].y, range * 0.8f, range * 1.2f);
		// Elevation is recorded to two decimals, so 12.3456 becomes 12.35; position x is kept to
		// one decimal.
		Assert.Equal(Mathf.Round(elevation * 100f) / 100f, guns.shotHistory[1].x);
		Assert.Equal("Bismarck", guns.targetFiredAt[1]);
		Assert.Equal(Mathf.Round(hood.transform.position.x * 10f) / 10f, guns.positionHistory[1].x);
		// Until gives up after 30 s, and the empty-shells check then fails if the salvo never came
		// down.
		Battle.Until(() => Battle.Active.name == "Prince of Wales", 30);	// the salvo down, the next ship's turn
		Assert.Empty(Battle.Shells());
		Battle.Pass(host);
		// Once Prince of Wales passes, the turn comes back round to Hood.
		Battle.Move(host);	// Hood again, still on Bismarck: the splash history shows the salvo's elevation
		UIFunctions ui = host.scene.Get<UIFunctions>();
		Assert.StartsWith("+ BB Bismarck", ui.targetInfo.Text);
		// The readout gives the elevation to one decimal in the invariant culture.
		Assert.Contains(ui.splashReadout, r => r.gameObject.activeSelf && r.Text == elevation.ToString("0.0", CultureInfo.InvariantCulture));
		Assert.Empty(Engine.Errors);
	}

	// Hood fires at Bismarck a salvo short, then one over: the splash history shows both, the earlier one too
	[Fact]
	public void SplashHistoryShowsEachSalvoAtTheTarget() {
		Host host = Battle.Mission(7);
		Vessel bismarck = Battle.Ship("Bismarck");
		float[] fired = new float[2];
		for (int salvo = 0; salvo < 2; salvo++) {
			Battle.Move(host);
			Battle.Aim(host, bismarck);
			// The salvo is two degrees under the solution, then two over. The solution is read
			// again each turn as the ships move.
			fired[salvo] = Battle.Elevation(host) + (salvo == 0 ? -2f : 2f);
			Battle.Drag(host, fired[salvo]);
			host.Do("UIFunctions.DoAction");
			Battle.Until(() => Battle.Active.name == "Prince of Wales", 30);
			Battle.Pass(host);
		}
		Battle.Move(host);
		UIFunctions ui = host.scene.Get<UIFunctions>();
		// Both elevations must show together, the older one kept.
		foreach (float e in fired)
			Assert.Contains(ui.splashReadout, r => r.gameObject.activeSelf && r.Text == e.ToString("0.0", CultureInfo.InvariantCulture));
		Assert.Empty(Engine.Errors);
	}

	// North Cape: dead ahead no secondary mount bears (a mistake the HUD tells); on the target's bearing one side fires
	[Fact]
	public void SecondariesFireOnlyFromTheSideThatBears() {
		Host host = Battle.Mission(13);
		Battle.Move(host);
		Vessel duke = Battle.Active;
		GunSource secondary = duke.secondaryGunSource;
		Battle.Select(host, "Secondary Battery");
		// Bearing 0 on the tape is dead ahead, where no mount bears.
		Battle.Drag(host, 0f, true);
		host.Do("UIFunctions.DoAction");
		Assert.Equal("No Guns on Target", host.scene.Get<UIFunctions>().USNactionTextlocal.Text);
		// The salvo is refused before firing, so no shell has left the ship.
		Assert.Empty(Battle.Shells());
		Battle.Aim(host, Battle.Ship("Scharnhorst"));
		Battle.Drag(host, Battle.Elevation(host, true));
		host.Do("UIFunctions.DoAction");
		// The mounts are split in two halves; a positive CurrentHeading is expected to bring the
		// second half to bear.
		int half = secondary.gunMounts.Length / 2;
		bool starboard = duke.CurrentHeading > 0;
		for (int i = 0; i < secondary.gunMounts.Length; i++)
			Assert.Equal(i >= half == starboard ? 0 : secondary.numberOfBarrels[i], secondary.numberOfLoadedBarrels[i]);
		// The main battery is untouched, with all barrels still loaded.
		Assert.Equal(duke.gunSource.numberOfBarrels, duke.gunSource.numberOfLoadedBarrels);
		Battle.Until(() => secondary.shotHistory[1].y > 0, 20);
		Assert.Equal("Scharnhorst", secondary.targetFiredAt[1]);
		Assert.Empty(Engine.Errors);
	}

	// Altmark, at night: a star shell bursts over the target, lights it (wider sight, brighter ambient) and burns out
	[Fact]
	public void StarShellLightsTheTargetAtNightUntilItBurnsOut() {
		Host host = Battle.Mission(2);
		Battle.Move(host);
		Vessel altmark = Battle.Ship("Altmark");
		CombatAI ai = host.scene.Get<CombatAI>();
		// Only the red channel of the ambient light is compared.
		float ambient = RenderSettings.ambientLight.r;
		Battle.Select(host, "Star Shell");
		Battle.Aim(host, altmark);
		Battle.Drag(host, Battle.Elevation(host));
		host.Do("UIFunctions.DoAction");
		Battle.Until(() => ai.starshells.Length > 0, 20);
		StarShell flare = Assert.Single(ai.starshells);
		Assert.Equal(3, altmark.shipData.isIlluminated);
		// An illuminated ship is seen 33.3 farther than the level's range.
		Assert.Equal(LevelLoadManager.visualRange + 33.3f, altmark.shipData.visualRange, 3);
		Assert.True(RenderSettings.ambientLight.r > ambient);
		Battle.Turn(host);
		// At most four passes are made; the shell is expected to burn out within them.
		for (int turn = 0; turn < 4 && ai.starshells.Length > 0; turn++) Battle.Pass(host);
		Assert.Empty(ai.starshells);
		Assert.True(flare.down);
		// The flare is down first, then its object leaves within five seconds.
		Battle.Until(() => !flare.gameObject.activeSelf, 5);
		Assert.False(flare.gameObject.activeSelf);
		Assert.Empty(Engine.Errors);
	}

	// Custom battle at night in a storm, U-30 against a Liberty ship: away with no bearing set is refused; then two
	// torpedoes, one on the solution bearing (hits), one 15 degrees off (runs past and out of its run)
	[Fact]
	public void TorpedoesRunOnTheirBearingsAndHitOrRunOut() {
		// Navy 1 makes U-30 the player's ship and the Liberty ship the enemy.
		Host host = Battle.Custom(35, 16, 1, time: "5", weather: "7");
		Vessel u30 = Battle.Active, liberty = GameDataManager.enemyvesselsonlevel[0];
		TorpedoSource tubes = u30.torpedoSource;
		Battle.Move(host);
		Battle.Select(host, "Torpedoes");
		// This is refused because no bearing has been marked yet.
		host.Do("UIFunctions.TorpedoesAway");
		Assert.Equal("No torpedo bearings set", host.scene.Get<UIFunctions>().USNactionTextlocal.Text);
		Battle.Aim(host, liberty);
		string info = host.scene.Get<UIFunctions>().targetInfo.Text;
		// The solution is read from after "Torp. " up to '$'.
		int at = info.IndexOf("Torp. ") + 6;
		// Delta from 0 folds it into -180 to 180: 350 becomes -10.
		float solution = Play.Delta(0f, float.Parse(info.Substring(at, info.IndexOf('$', at) - at), CultureInfo.InvariantCulture));
		foreach (float bearing in new[] { solution, solution + 15f }) {
			// Each bearing is set on the tape and then marked; two marks make two torpedoes.
			Battle.Drag(host, bearing, true);
			host.Do("UIFunctions.MarkTorpedo");
		}
		Assert.Equal(2, tubes.torpedoNumber);
		host.Do("UIFunctions.TorpedoesAway");
		Engine.Run(2f);
		Projectile hit = tubes.torpedoesInWater[0], miss = tubes.torpedoesInWater[1];
		// The hit is within 5° of own heading plus the solution, and the miss within 5° of the hit
		// plus 15.
		Assert.InRange(Play.Delta(u30.transform.eulerAngles.y + solution, hit.transform.eulerAngles.y), -5f, 5f);
		Assert.InRange(Play.Delta(hit.transform.eulerAngles.y + 15f, miss.transform.eulerAngles.y), -5f, 5f);
		Battle.Turn(host);
		Assert.True(liberty.vesselTotalDamage > 0.1f);
		Assert.True(tubes.torpedoSlotsUsed[0] && !hit.gameObject.activeSelf);
		// The miss has run farther from U-30 than the target lies.
		Assert.True(Vector3.Distance(miss.transform.position, u30.transform.position) > Vector3.Distance(liberty.transform.position, u30.transform.position));
		// a hull over the torpedo waiting for the next turn's run does not set it off
		Vector3 was = liberty.transform.position;
		float damage = liberty.vesselTotalDamage;
		// The hull is put over the waiting torpedo, at its own height, for one second.
		liberty.transform.position = new Vector3(miss.transform.position.x, was.y, miss.transform.position.z);
		Engine.Run(1f);
		Assert.True(miss.gameObject.activeSelf && miss.alreadyHit == 0 && liberty.vesselTotalDamage == damage);
		// It is put back before the turn goes on, so the next run starts from the battle's own
		// positions.
		liberty.transform.position = was;
		Battle.Pass(host);
		// The miss ends in the next turn's run, with its slot used.
		Assert.True(tubes.torpedoSlotsUsed[1] && !miss.gameObject.activeSelf);
		Assert.Empty(Engine.Errors);
	}

	// U-30, at periscope depth, dives a depth a turn down to very deep (one more is refused), then surfaces a depth a turn
	[Fact]
	public void SubmarineDivesToEachDepthAndSurfacesBack() {
		Host host = Battle.Custom(35, 16, 1);
		Vessel u30 = Battle.Active;
		SubmarineFunctions sub = u30.submarineFunctions;
		string[] orders = { "Dive", "Dive", "Dive", "Surface", "Surface", "Surface", "Surface" };
		// Starting from periscope depth 1, each order moves one depth: down to 4, then up to 0.
		int[] depths = { 2, 3, 4, 3, 2, 1, 0 };
		for (int turn = 0; turn < orders.Length; turn++) {
			Battle.Move(host, orders[turn]);
			Assert.Equal(depths[turn], sub.currentDepth);
			// The hull sits at that depth's height, to three decimals.
			Assert.Equal(sub.depthTiers[depths[turn]], u30.transform.position.y, 3);
			Assert.Equal(depths[turn] > 0, u30.submerged);
			// At 4, the deepest depth, torpedoes are refused.
			if (turn == 2) {
				Battle.Select(host, "Torpedoes");
				host.Do("UIFunctions.MarkTorpedo");
				Assert.Equal("Too deep to fire torpedoes", host.scene.Get<UIFunctions>().USNactionTextlocal.Text);
			}
			Battle.Select(host, "Done");
			host.Do("UIFunctions.DoAction");
			Battle.Turn(host);
		}
		// Once surfaced, the wake shows and she is seen.
		Assert.True(u30.wakeObject.activeSelf && u30.detected);
		Assert.Empty(Engine.Errors);
	}

	// A Flower class corvette's sonar finds the submerged U-boat at the start of its turn; depth charges under repair are refused
	[Fact]
	public void SonarFindsTheSubmergedEnemyAndWeaponsUnderRepairAreRefused() {
		Host host = Battle.Custom(33, 16, 0, time: "5", weather: "7");
		UIFunctions ui = host.scene.Get<UIFunctions>();
		Vessel flower = Battle.Active, u30 = GameDataManager.enemyvesselsonlevel[0];
		// The boat is found before the player's first move, at the turn's start.
		Assert.True(u30.submerged && u30.detected);
		Assert.StartsWith("Sonar: Contact Bearing", ui.sonarReadout.Text);
		Assert.EndsWith("Periscope Depth", ui.sonarReadout.Text);
		// The marker sits at the boat's x and z, at height 1000.
		Assert.Equal(new Vector3(u30.transform.position.x, 1000f, u30.transform.position.z), ui.sonar_marker.transform.position);
		Battle.Move(host);
		Battle.Select(host, "Depth Charges");
		// This is set after the action is chosen and before it is taken, so the refusal comes at
		// firing.
		flower.damagesystem.damageArrayValues[26] = 2;	// the stern hit: ASW weapons under repair for two turns
		host.Do("UIFunctions.DoAction");
		Assert.Equal("Repairing Depth Charges", ui.USNactionTextlocal.Text);
		// The refusal launches no depth charge.
		Assert.DoesNotContain(Engine.Objects, g => g.activeInHierarchy && g.GetComponent<Projectile_DepthCharge>() != null);
		Assert.Empty(Engine.Errors);
	}

	// Two U-boats, the first deep: the sonar's longer reach for it does not carry to the second, at periscope depth 40 units off
	[Fact]
	public void SonarReachForADeepBoatDoesNotCarryToTheNext() {
		// Here currentShipToRender is set directly, without the minus one that Custom applies; two
		// AddShip after AddKM give two boats.
		Host host = Battle.Mission(0, 0, 1, "MissionManager.AddRN", "DynamicCampaign.currentShipToRender = 32", "UIFunctions.NextShip", "MissionManager.AddShip",
			"MissionManager.AddKM", "DynamicCampaign.currentShipToRender = 15", "UIFunctions.NextShip", "MissionManager.AddShip", "MissionManager.AddShip");
		Vessel deep = GameDataManager.enemyvesselsonlevel[0], near = GameDataManager.enemyvesselsonlevel[1];
		Vector3 at = Battle.Active.transform.position;
		deep.submarineFunctions.currentDepth = 2;
		near.transform.position = new Vector3(at.x + 40f, near.transform.position.y, at.z);
		// This is cleared so only this SonarCheck can set it.
		near.detected = false;
		host.Do("UIFunctions.SonarCheck");
		// The deep boat is more than 50 away; the near one is 40 away and submerged.
		Assert.True(near.submerged && Vector3.Distance(at, deep.transform.position) > 50f);
		Assert.False(near.detected);
		Assert.Empty(Engine.Errors);
	}

	// A U-boat at periscope depth far off: its range error is that of a surfaced boat (only within 10 units is it less)
	[Fact]
	public void ASubmergedTargetBeyondShortRangeKeepsItsRangeError() {
		Host host = Battle.Custom(33, 16, 0);
		UIFunctions ui = host.scene.Get<UIFunctions>();
		Vessel corvette = Battle.Active, u30 = GameDataManager.enemyvesselsonlevel[0];
		Assert.True(u30.submerged && Vector3.Distance(corvette.transform.position, u30.transform.position) > 15f);
		// The same seed before each call makes both draw the same random numbers, so only
		// submerged differs.
		UnityEngine.Random.InitState(2);
		float submerged = ui.CalculateSolutionModifier(corvette, u30, 0f);
		u30.submerged = false;
		UnityEngine.Random.InitState(2);
		Assert.Equal(ui.CalculateSolutionModifier(corvette, u30, 0f), submerged);
	}

	// Hood makes smoke on its move: the screen is laid (and the ship seen); the next move without the order stops it
	[Fact]
	public void SmokeIsLaidOnTheMoveOrderAndStopsWithout() {
		Host host = Battle.Mission(7);
		Vessel hood = Battle.Active;
		DamageSystem damage = hood.damagesystem;
		// Smoke takes the ship's action, so the turn passes to Prince of Wales.
		Battle.Move(host, "Smoke");	// smoke takes the ship's action: Prince of Wales's turn
		Assert.Equal("Prince of Wales", Battle.Active.name);
		Assert.True(damage.isSmoking && damage.smoke.isPlaying && damage.smokeScreenCollider.enabled && hood.detected);
		// The counter is at 2, smoked for one turn so far.
		Assert.Equal(2, damage.smokeCounter);
		Assert.Equal(1, damage.smokedFor);
		Battle.Pass(host);
		Assert.Same(hood, Battle.Active);
		Assert.True(damage.isSmoking);
		// A move without the order stops the screen at once.
		Battle.Move(host);
		Assert.False(damage.isSmoking || damage.smoke.isPlaying || damage.smokeScreenCollider.enabled);
		Assert.Equal(0, damage.smokedFor);
		Assert.Empty(Engine.Errors);
	}

	// Prince of Wales makes smoke alone; the next turn Hood moves the whole line without it: her screen stops too
	[Fact]
	public void AFleetMoveWithoutSmokeStopsEachShipsScreen() {
		Host host = Battle.Mission(7);
		// Hood passes, so Prince of Wales is the one to make smoke.
		Battle.Pass(host);
		DamageSystem damage = Battle.Active.damagesystem;
		Battle.Move(host, "Smoke");
		Battle.Turn(host);
		Assert.True(damage.isSmoking);
		// With allMove 1, the next move order goes to the whole line.
		host.Do("UIFunctions.allMove = 1");
		Battle.Move(host);
		Assert.False(damage.isSmoking || damage.smoke.isPlaying || damage.smokeScreenCollider.enabled);
		Assert.Empty(Engine.Errors);
	}

	// Altmark: Cossack fires, fires again (refused, yet counted: a third action), then moves: the turn still passes
	[Fact]
	public void ARefusedSalvoCountsAndTheTurnStillPasses() {
		Host host = Battle.Mission(2);
		Vessel altmark = Battle.Ship("Altmark");
		Battle.Select(host, "Main Battery");
		Battle.Aim(host, altmark);
		host.Do("UIFunctions.DoAction");
		// Ten seconds let the first salvo land before the second try.
		Engine.Run(10f);
		host.Do("UIFunctions.DoAction");
		Assert.Equal("No Guns on Target", host.scene.Get<UIFunctions>().USNactionTextlocal.Text);
		Vector3 at = altmark.transform.position;
		// CurrentAction -1 is the move order.
		host.Do("GameDataManager.CurrentAction = -1");
		host.Do("UIFunctions.DoAction");
		Battle.Turn(host);
		// The next ship starts with no action taken, and Altmark has moved in the enemy's turn.
		Assert.Equal(0, Battle.Active.takenaction);
		Assert.NotEqual(at, altmark.transform.position);
		Assert.Empty(Engine.Errors);
	}
}

// A battle played through the host as the player plays it: choose a mission, move, choose an action, aim, fire
public static class Battle
{
	// Single battle n of the missions screen (0 = custom battle, made by setup), the player's navy chosen, chance seeded
	public static Host Mission(int n, int navy = 0, int seed = 1, params string[] setup) {
		Host host = Play.Start();
		// Reseeded after Start's 0, so a mission's chance depends only on its seed.
		UnityEngine.Random.InitState(seed);
		foreach (string line in new[] { "MissionManager.InitialiseMissions", "MissionManager.MissionDelegate " + n, "MissionManager.NextMission" }.Concat(setup))
			host.Do(line);
		if (navy == 1) host.Do("MissionManager.whichnavyButton = 1");
		host.Do("MissionManager.LoadMission");
		// Until does not fail on time: 60 s at 0.02 a frame is at most 3000 frames.
		Until(() => GameDataManager.PlayersTurn && GameDataManager.CurrentAction == -1, 60);
		return host;
	}

	// Custom battle of one RN and one KM ship, by their place in the shipyard, at that time of day and weather
	public static Host Custom(int rnShip, int kmShip, int navy, int seed = 1, string time = "0", string weather = "0") {
		return Mission(0, navy, seed, "MissionManager.AddRN", "DynamicCampaign.currentShipToRender = " + (rnShip - 1), "UIFunctions.NextShip", "MissionManager.AddShip",
			"MissionManager.AddKM", "DynamicCampaign.currentShipToRender = " + (kmShip - 1), "UIFunctions.NextShip", "MissionManager.AddShip",
			"MissionManager.customTime = " + time, "MissionManager.customWeather = " + weather, "MissionManager.UpdateWeather");
	}

	public static Vessel Ship(string name) { return Scene.Find(name).GetComponent<Vessel>(); }

	public static Vessel Active { get { return GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot]; } }

	public static System.Collections.Generic.IEnumerable<Projectile> Shells() {
		return Engine.Objects.Where(g => g.activeInHierarchy && g.name.EndsWith("_projectile(Clone)")).Select(g => g.GetComponent<Projectile>());
	}

	public static void Until(Func<bool> done, float seconds) {
		// t counts 0.02 per frame, so seconds caps the frames: 20 gives 1000. It returns on time
		// without failing, and callers assert after.
		for (float t = 0; t < seconds && !done(); t += 0.02f) Engine.Frame();
	}

	// The move phase with its order (None, Surface, Dive, Smoke), back when the action phase (or the next ship's turn) opens
	public static void Move(Host host, string order = "None") {
		UIFunctions ui = host.scene.Get<UIFunctions>();
		Vessel ship = Active;
		// Four presses go once round the four orders.
		for (int i = 0; i < 4 && ui.moveActionButton.Text != order; i++) host.Do("UIFunctions.NextMoveAction");
		host.Do("UIFunctions.DoAction");
		// This waits for this ship's action phase, or for another ship's turn when the order took
		// the action.
		Until(() => GameDataManager.PlayersTurn && (GameDataManager.CurrentAction != -1 || Active != ship), 60);
	}

	// The action of that name on the action bar (Main Battery, Torpedoes, Squid, Done ...)
	public static void Select(Host host, string action) {
		string[] names = host.scene.Get<GameDataManager>().ActionNames;
		// CurrentAction below 0 is the move phase, which has no name; at most 30 presses are made.
		for (int i = 0; i < 30 && (GameDataManager.CurrentAction < 0 || names[GameDataManager.CurrentAction] != action); i++) host.Do("UIFunctions.NextAction");
	}

	// The rest of the turn (the enemy's moves and shots, torpedo runs), to the player's next move phase or the end
	public static void Turn(Host host) {
		// A turnNumber below 0 is taken as the battle's end.
		Until(() => GameDataManager.turnNumber < 0 || GameDataManager.PlayersTurn && GameDataManager.CurrentAction == -1 && Active.takenaction == 0, 120);
	}

	// A turn passed: the move, no action, the rest of the turn
	public static void Pass(Host host) {
		Move(host);
		Select(host, "Done");
		host.Do("UIFunctions.DoAction");
		Turn(host);
	}

	// The view turned onto the target, "bearing to view", and the ray that takes the target
	public static void Aim(Host host, Vessel target) {
		Vector3 d = target.transform.position - Active.transform.position;
		// Atan2(x, z) gives degrees clockwise from z, from -180 to 180.
		host.Do("ManualCameraZoom.x = " + ((float)Math.Atan2(d.x, d.z) * Mathf.Rad2Deg).ToString(CultureInfo.InvariantCulture));
		host.Do("UIFunctions.SetBearingToView");
		// GetRayInfo takes the target along the view, which is why the view is turned first.
		host.Do("UIFunctions.GetRayInfo");
	}

	// The range tape dragged to that gun elevation, or the bearing tape to that bearing, as the player drags them
	public static void Drag(Host host, float value, bool bearing = false) {
		UIFunctions ui = host.scene.Get<UIFunctions>();
		// A frame runs first, so the tape offset read is current.
		Engine.Frame();
		float from = (bearing ? ui.tapeBearingSolution : ui.tapeRange).GetTextureOffset("_MainTex").y;
		// This is the tape offset for the value: elevation 10 gives (10 + 0.3054) / 63.991 =
		// 0.1610, and bearing 30 gives -30 / 767.26 = -0.0391.
		float to = bearing ? -value / 767.26f : (value + 0.3054f) / 63.991f;
		// The drag is the change in offset times the tape's factor.
		float by = (to - from) * (bearing ? ui.factorx : ui.factor);
		host.Do("UIFunctions." + (bearing ? "grabBox2" : "grabBox") + " = " + by.ToString(CultureInfo.InvariantCulture));
	}

	// The elevation the target's information gives the main battery, or ([..]) the secondaries
	public static float Elevation(Host host, bool secondary = false) {
		string text = host.scene.Get<UIFunctions>().targetInfo.Text;
		// The secondary elevation sits between '[' and '$'; the main battery's follows "Elev: ".
		int at = secondary ? text.IndexOf('[') + 1 : text.IndexOf("Elev: ") + 6;
		// A leading '>' is dropped before parsing.
		return float.Parse(text.Substring(at, text.IndexOf('$', at) - at).TrimStart('>'), CultureInfo.InvariantCulture);
	}
}
