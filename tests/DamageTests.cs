using System.Linq;
using UnityEngine;
using Xunit;

// The damage rules, by rule, the submerged cases among them. A shell is sent into a chosen part of the target
// as the guns send one; the game's own shell, its blast and the compartments' rules do the rest. AI off, chance seeded.
[Collection("scene")]
public class DamageTests
{
	// Armour: a 4" shell barely marks Bismarck's 12.6" belt, a 15" one goes through; the 4" shell holes Prinz Eugen's 3"
	[Fact]
	public void ArmourKeepsOutShellsTooSmallForIt() {
		Host host = Damage.Battle(7, 1);
		Vessel hood = Battle.Ship("Hood"), bismarck = Battle.Ship("Bismarck"), eugen = Battle.Ship("Prinz Eugen");
		// A 4" shell on part 31 does damage between 0.0001 and 0.005, a dent but not zero.
		Assert.InRange(Damage.Shell(host, hood, bismarck, "31", 4f).compartmentCurrentDamage, 0.0001f, 0.005f);
		Assert.True(Damage.Shell(host, hood, bismarck, "32", 15f).compartmentCurrentDamage > 0.05f);
		Assert.True(Damage.Shell(host, hood, eugen, "31", 4f).compartmentCurrentDamage > 0.02f);
		// One second of play lets the holes flood, compartment 5 among them.
		Engine.Run(1f);
		Assert.True(bismarck.vesselTotalFlooding > 0.05f && bismarck.bouyancyCompartments[5].floodingAmount > 0f);
		Assert.Empty(Engine.Errors);
	}

	// Flooding and sinking: hits along Prinz Eugen's waterline flood her until she sinks, broken (the destroyed meshes);
	// she goes under and is sunk on look
	[Fact]
	public void HitsFloodTheHullUntilTheShipSinksAndIsSunk() {
		Host host = Damage.Battle(7, 3);
		Vessel hood = Battle.Ship("Hood"), eugen = Battle.Ship("Prinz Eugen");
		// Shells go round the ten hull parts, at most 40, stopping once she sinks.
		for (int n = 0; n < 40 && !eugen.isSinking; n++) Damage.Shell(host, hood, eugen, Damage.Hull[n % 10], 15f);
		Assert.True(eugen.isSinking && eugen.vesselTotalFlooding > 0.5f);
		Assert.Equal("Prinz Eugen Sinking", host.scene.Get<UIFunctions>().USNactionTextlocal.Text);
		Assert.Equal(1, GameDataManager.enemysunk);
		Assert.True(eugen.damagesystem.destroyedMesh);
		// The wrecked hull swaps in the second hull mesh.
		Assert.Same(eugen.damagesystem.hull0Mesh[1], eugen.damagesystem.hull0Filter.mesh);
		Battle.Until(() => !eugen.gameObject.activeSelf, 300);
		Assert.True(eugen.transform.position.y < 994f);
		host.Do("look");
		// Only the last look line for Prinz Eugen is read, and it must end in "sunk".
		Assert.EndsWith("sunk", host.output.ToString().Split('\n').Last(l => l.StartsWith("KM CA Prinz Eugen at")).Trim());
		Assert.Empty(Engine.Errors);
	}

	// Capsizing: a ship sinking with her side under may capsize: her centre of mass rises and she rolls over
	[Fact]
	public void ASinkingShipMayCapsizeAndRollOver() {
		// Seed 1 makes this sinking a capsize; seed 3 in the previous test, with the same loop,
		// does not.
		Host host = Damage.Battle(7, 1);
		Vessel hood = Battle.Ship("Hood"), eugen = Battle.Ship("Prinz Eugen");
		for (int n = 0; n < 40 && !eugen.isSinking; n++) Damage.Shell(host, hood, eugen, Damage.Hull[n % 10], 15f);
		Assert.True(eugen.isCapsizing);
		Battle.Until(() => eugen.transform.up.y < 0f, 300);
		// Capsizing raises the rigidbody's centre of mass above its offset, which turns her over.
		Assert.True(eugen.transform.up.y < 0f && eugen.vesselRigidbody.centerOfMass.y > eugen.centerOfMassOffset.y);
		Assert.Empty(Engine.Errors);
	}

	// Magazine: hits on a magazine may set it off: the explosion, the next compartments breached, the ship sinks
	[Fact]
	public void AMagazineHitMayDetonateAndSinkTheShip() {
		Host host = Damage.Battle(7, 1);
		Vessel hood = Battle.Ship("Hood"), bismarck = Battle.Ship("Bismarck");
		Database db = host.scene.Get<Database>();
		for (int m = 0; m < 4 && !bismarck.isSinking; m++)
			for (int n = 0; n < 12 && !bismarck.isSinking && bismarck.gunSource.gunsReloadStatus[m] >= 0; n++) Damage.Shell(host, hood, bismarck, "magazine" + m, 15f);
		Assert.True(bismarck.isSinking);
		// A detonation sets the buoyancy modifier to 0.08.
		Assert.Equal(0.08f, bismarck.bouyancymodifier);
		Assert.Contains(Engine.Objects, g => g.activeSelf && db.magazineExplosions.Any(e => g.name == e.name + "(Clone)"));
		Assert.Empty(Engine.Errors);
	}

	// Guns and sensors: a wrecked magazine puts its turret out of action; hits by the range finder destroy it
	[Fact]
	public void HitsDestroyATurretAndARangefinder() {
		Host host = Damage.Battle(7, 2);
		Vessel hood = Battle.Ship("Hood"), bismarck = Battle.Ship("Bismarck");
		DamageSystem damage = bismarck.damagesystem;
		// A value of -10 marks the system as destroyed; the 12-shell limit bounds the loop.
		for (int n = 0; n < 12 && damage.damageArrayValues[12] != -10; n++) Damage.Shell(host, hood, bismarck, "magazine0", 15f);
		Assert.False(bismarck.isSinking);
		// A reload status of -1 means the turret is out of action and holds no loaded barrels.
		Assert.Equal(-1, bismarck.gunSource.gunsReloadStatus[0]);
		Assert.Equal(0, bismarck.gunSource.numberOfLoadedBarrels[0]);
		Assert.Equal(-10, damage.damageArrayValues[12]);
		for (int n = 0; n < 12 && damage.damageArrayValues[3] != -10; n++) Damage.Shell(host, hood, bismarck, "sensor0", 15f);
		Assert.Equal(-10, damage.damageArrayValues[3]);	// main range finder
		Assert.Equal(-10, damage.damageArrayValues[6]);	// and its radar
		Assert.Empty(Engine.Errors);
	}

	// Options, set through the host: with option 9, hits that flood Prinz Eugen past 0.2 make her withdraw; the wind meter shows
	[Fact]
	public void WithOption9ADamagedEnemyWithdraws() {
		Host host = Battle.Mission(7, 0, 1, "Windmeter.windmeterenabled = true", "MissionManager.aidisabledButton = 1");
		Assert.True(host.scene.Get<LevelLoadManager>().windmeterobject.gameObject.activeInHierarchy);
		Vessel hood = Battle.Ship("Hood"), eugen = Battle.Ship("Prinz Eugen");
		// The option is set after the mission loads, so it applies to the battle in play.
		Play.Do(host, "GameDataManager.optionsSettings[9] = true");
		// 6" shells flood her slowly enough for withdrawal to come before sinking.
		for (int n = 0; n < 20 && !eugen.shipData.disengage; n++) Damage.Shell(host, hood, eugen, Damage.Hull[n % 10], 6f);
		Assert.True(eugen.shipData.disengage && !eugen.isSinking && eugen.vesselTotalFlooding > 0.2f);
		Assert.Empty(Engine.Errors);
	}

	// Fire: a hit sets Cossack's midships afire; at the start of her turns fires spread, after her moves they may go out;
	// she is burning, with its sound, while a fire burns
	[Theory]
	[InlineData(24)]
	[InlineData(4)]
	public void FiresStartSpreadAndGoOut(int seed) {
		Host host = Damage.Battle(2, seed);
		Vessel cossack = Battle.Ship("Cossack"), altmark = Battle.Ship("Altmark");
		ParticleSystem[] fires = cossack.damagesystem.fires;
		// The shells cycle through the midships parts 21, 31 and 41 until she burns.
		for (int n = 0; n < 12 && !cossack.damagesystem.isBurning; n++) Damage.Shell(host, altmark, cossack, new[] { "21", "31", "41" }[n % 3], 6f);
		Assert.True(cossack.damagesystem.isBurning);
		int lit = fires.Count(f => f.isPlaying), most = lit;
		for (int turn = 0; turn < 12 && fires.Any(f => f.isPlaying); turn++) {
			Battle.Pass(host);
			most = Mathf.Max(most, fires.Count(f => f.isPlaying));
			// The burning flag and fire sound follow the fires on every turn.
			Assert.Equal(fires.Any(f => f.isPlaying), cossack.damagesystem.isBurning && cossack.damagesystem.fireSound.isPlaying);
		}
		// At some point more fires burned than the hit started, so they spread.
		Assert.True(most > lit);
		Assert.False(fires.Any(f => f.isPlaying) || cossack.damagesystem.isBurning);
		Assert.Empty(Engine.Errors);
	}

	// Submerged: squid (a Castle), hedgehog and depth charges (a Flower) sink the U-boat found where they fall
	[Theory]
	[InlineData(32, "Squid")]
	[InlineData(33, "Hedgehog")]
	[InlineData(33, "Depth Charges")]
	public void AswWeaponsSinkASubmergedUBoat(int escort, string weapon) {
		Host host = Battle.Custom(escort, 16, 0, time: "5", weather: "7");
		UIFunctions ui = host.scene.Get<UIFunctions>();
		Vessel ship = Battle.Active, u30 = GameDataManager.enemyvesselsonlevel[0];
		Battle.Move(host);
		Battle.Select(host, weapon);
		// Depth charges fall 0.15 behind their mount; squid and hedgehog fall on the marker.
		Vector3 spot = weapon == "Depth Charges" ? ship.shipData.depthChargeMount.position - ship.transform.forward * 0.15f : ui.asw_marker.transform.position;
		// Only x and z are moved, so the U-boat keeps her depth.
		u30.transform.position = new Vector3(spot.x, u30.transform.position.y, spot.z);
		Assert.True(u30.submerged);
		host.Do("UIFunctions.DoAction");
		Battle.Until(() => u30.isSinking, 10);
		Assert.Equal("U-30 Sinking", ui.USNactionTextlocal.Text);
		Assert.True(u30.vesselTotalDamage > 0.5f);
		// The escort's own weapon does her no damage.
		Assert.Equal(0f, ship.vesselTotalDamage);
		Assert.Empty(Engine.Errors);
	}

	// Damage report and repairs: bow hits on Hood damage her engines; her report marks them, DisplayDamageRoster shows
	// and hides it; at the start of her next turn a turn of repairs is done
	[Fact]
	public void DamageReportShowsTheDamageAndRepairsRunItDown() {
		Host host = Damage.Battle(7, 1);
		UIFunctions ui = host.scene.Get<UIFunctions>();
		Vessel hood = Battle.Ship("Hood"), bismarck = Battle.Ship("Bismarck");
		int[] values = hood.damagesystem.damageArrayValues;
		// Bismarck fires into Hood's parts 31 and 32 until her engine damage reaches 2.
		for (int n = 0; n < 8 && values[0] < 2; n++) Damage.Shell(host, bismarck, hood, new[] { "31", "32" }[n % 2], 15f);
		int engines = values[0];
		Assert.True(engines >= 2);
		host.Do("Hood.CameraShipSelection");
		DamageRosterObject row = ui.activeDamageObjects.Single(r => r.systemName.Text == "Engines");
		Assert.Equal((Color)host.scene.Get<DynamicCampaign>().colorOrange, row.damageToggle.Color);
		Assert.Equal((Color)host.scene.Get<DynamicCampaign>().colorGray, ui.activeDamageObjects.Single(r => r.systemName.Text == "Rudder").damageToggle.Color);
		bool shown = ui.damageRoster.gameObject.activeSelf;
		host.Do("UIFunctions.DisplayDamageRoster");
		Assert.NotEqual(shown, ui.damageRoster.gameObject.activeSelf);
		host.Do("UIFunctions.DisplayDamageRoster");
		Assert.Equal(shown, ui.damageRoster.gameObject.activeSelf);
		// Two passes bring the turn back to Hood, and her turn start repairs one step.
		Battle.Pass(host);
		Battle.Pass(host);
		Assert.Same(hood, Battle.Active);
		Assert.Equal(engines - 1, values[0]);
		Assert.Empty(Engine.Errors);
	}

	// The damage report closes: its rows, its list and the ship's texts stand under the panel DismissInfo closes
	[Fact]
	public void DamageReportClosesWithItsPanel() {
		Host host = Damage.Battle(10, 1);
		UIFunctions ui = host.scene.Get<UIFunctions>();
		Play.Do(host, "Edinburgh.CameraShipSelection");
		// Edinburgh's report shows 18 rows.
		Assert.Equal(18, ui.activeDamageObjects.Count(r => r.gameObject.activeInHierarchy));
		Play.Do(host, "UIFunctions.DismissInfo");
		Assert.DoesNotContain(ui.activeDamageObjects, r => r.gameObject.activeInHierarchy);
		Assert.False(ui.shipname.gameObject.activeInHierarchy || ui.shipclass.gameObject.activeInHierarchy);
	}
}

public static class Damage
{
	/// <summary>
	/// The ten hull parts, in pairs, used in turn to spread hits along the hull.
	/// </summary>
	public static readonly string[] Hull = { "11", "12", "21", "22", "31", "32", "41", "42", "51", "52" };

	// Single battle n with the AI off, chance seeded once the fleets are out
	public static Host Battle(int n, int seed) {
		Host host = global::Battle.Mission(n, 0, 1, "MissionManager.aidisabledButton = 1");
		// Seeding after the mission loads keeps the placing of the fleets out of the seeded
		// sequence.
		Random.InitState(seed);
		return host;
	}

	// A shell from the firing ship into that part of the target, level from its side just above the waterline
	public static Compartment Shell(Host host, Vessel firer, Vessel target, string part, float calibre) {
		UIFunctions ui = host.scene.Get<UIFunctions>();
		Compartment c = target.gameObject.GetComponentsInChildren<Compartment>(true).First(x => x.name == part);
		// The shell comes from the side the compartment lies on, by the sign of its local x.
		Vector3 side = target.transform.right * (c.transform.localPosition.x < 0 ? -1f : 1f);
		// It aims 0.025 above the target's waterline, starting 0.5 out to the side and 0.01
		// higher.
		Vector3 at = new Vector3(c.transform.position.x, target.transform.position.y + 0.025f, c.transform.position.z), from = at + side * 0.5f + Vector3.up * 0.01f;
		GameObject shell = ObjectPoolManager.CreatePooled(firer.whichNavy == 0 ? ui.alliesProjectile : ui.axisProjectile, from, Quaternion.LookRotation(at - from, Vector3.up));
		shell.rigidbody.velocity = (at - from).normalized * 10f;
		Projectile p = shell.GetComponent<Projectile>();
		p.projectileCalibre = calibre;
		p.firingVessel = firer;
		// A plain main shell with no modifier and no camera follow.
		p.projectileDamageModifier = 1f;
		p.secondaryShell = p.starShell = p.cameraFollowObject = false;
		// A shell that has hit goes back to the pool inactive; 5 bounds the wait.
		global::Battle.Until(() => !shell.activeSelf, 5);
		return c;
	}
}
