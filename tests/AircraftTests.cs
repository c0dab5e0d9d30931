using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using static Play;

// Carrier wings (prepare, launch, sorties, recover, abort), land-based air strikes, bombs and aerial torpedoes
[Collection("scene")]
public class AircraftTests
{
	// Training lesson n (5 land-based aircraft, 6 carrier aircraft) or single battle n, with the chance seeded
	static Host Battle(bool training, int n, int seed) {
		Host host = Play.Start();
		// The seed is set after the scene starts but before the battle loads, so the rolls in the
		// battle repeat.
		UnityEngine.Random.InitState(seed);
		if (training) Do(host, "MissionManager.InitialiseTraining", "MissionManager.TrainingDelegate " + n, "MissionManager.LoadTraining");
		else Do(host, "MissionManager.InitialiseMissions", "MissionManager.MissionDelegate " + n, "MissionManager.NextMission", "MissionManager.LoadMission");
		return host;
	}

	static void RunUntil(Func<bool> done, float seconds) {
		// 50 frames per simulated second: 5 s allows at most 250 frames. done is checked before
		// each frame, so a condition already true runs none.
		for (int i = 0; i < seconds * 50 && !done(); i++) Engine.Frame();
		Assert.True(done(), "not within " + seconds + " s");
	}

	static Vessel Ship(string name) { return Scene.Find(name).GetComponent<Vessel>(); }

	// The active ship moves ahead, then the action bar is stepped on to that action
	static void MoveThenChoose(Host host, int action) {
		Do(host, "UIFunctions.DoAction");
		// Four seconds let the move finish before the bar is stepped.
		Engine.Run(4f);
		// At most 24 steps forward; the assert fails if the bar never offers the action.
		for (int i = 0; i < 24 && GameDataManager.CurrentAction != action; i++) Do(host, "UIFunctions.GetAction 1");
		Assert.Equal(action, GameDataManager.CurrentAction);
	}

	// Once the next ship is up, the other ships move together, the enemy has its turn, and the first ship is up again
	static void EndTurn(Host host) {
		// The next ship up means the first ship has used both actions.
		RunUntil(() => GameDataManager.PlayersTurn && GameDataManager.activePlayerSlot != 0, 15f);
		Engine.Run(1f);
		// allMove moves every remaining ship at once instead of one at a time.
		Do(host, "UIFunctions.allMove = 1", "UIFunctions.DoAction");
		// Allows 60 s for the enemy's turn; takenaction back at 0 marks the new turn.
		RunUntil(() => GameDataManager.PlayersTurn && GameDataManager.activePlayerSlot == 0 && GameDataManager.playervesselsonlevel[0].takenaction == 0, 60f);
		Engine.Run(1f);
	}

	// A sortie at the target from the heading slider's side, its ordnance released when offered
	static GameObject Sortie(Host host, float heading) {
		// The slider value only takes effect once SolutionUpdate runs.
		Do(host, "UIFunctions.HeadingSliderAircraft = " + heading, "UIFunctions.SolutionUpdate");
		GameObject aircraft = Play.Spawned(() => Do(host, "UIFunctions.DoAction"));
		Assert.NotNull(aircraft.GetComponent<Aircraft>());
		// Waits until release is offered, for up to 6 s; DropBomb before that would not count as a
		// release.
		RunUntil(() => GameDataManager.dropbomb, 6f);
		Do(host, "UIFunctions.DropBomb");
		return aircraft;
	}

	// Operation Tungsten: Victorious ranges her torpedo bombers, flies them off, strikes Tirpitz with an aerial
	// torpedo and recovers the wing
	[Fact]
	public void CarrierWingPreparedLaunchedStrikesAndIsRecovered() {
		Host host = Battle(false, 15, 1);
		AirwingSource air = Ship("Victorious").airwingsource;
		Vessel tirpitz = Ship("Tirpitz");

		MoveThenChoose(host, 15);
		// One step on each gives wing 1 with the torpedo loadout, as the shown labels confirm.
		Do(host, "UIFunctions.NextWing", "UIFunctions.NextLoadout");
		Assert.True(Shown(host, "airstrikeWingName: Torpedo Bomber") && Shown(host, "airStrikeLoadoutName: Torpedo"));
		Do(host, "UIFunctions.DoAction");
		Assert.Equal(1, air.wingOnDeck);
		// Status per wing: 0 in the hangar, 1 ranged on deck, 2 airborne, as this test and those
		// below read it.
		Assert.Equal(new[] { 0, 1, 0 }, air.airWingStatus);
		Assert.Equal(1, air.airWingLoadout[1]);
		Assert.True(air.airWingObjects[1].activeSelf);
		EndTurn(host);

		MoveThenChoose(host, 16);
		GameObject launch = Play.Spawned(() => Do(host, "UIFunctions.DoAction"));
		Assert.Same(air, launch.GetComponent<LaunchAircraft>().launchedAirwing);
		Assert.False(air.airWingObjects[1].activeSelf);
		Assert.Equal(new[] { 0, 2, 0 }, air.airWingStatus);
		Assert.Equal(4, air.airStrikesAvailable[1]);	// 36 aircraft: wings of 4
		RunUntil(() => !launch.activeSelf, 5f);	// clear of the deck: the action ends
		EndTurn(host);

		Assert.Equal(13, GameDataManager.playervesselsonlevel[0].lastActionTaken);
		Do(host, "UIFunctions.DoAction");
		Engine.Run(4f);
		// Tirpitz is picked as the target before the heading is set.
		Do(host, "Tirpitz.CameraShipSelection");
		Sortie(host, 0.25f);
		Assert.Equal(1, host.scene.Get<AircraftManager>().alliesTorpNumber);	// a torpedo in the water
		RunUntil(() => tirpitz.vesselTotalFlooding > 0f, 5f);
		// One sortie flown: 4 strikes down to 3.
		Assert.Equal(3, air.airStrikesAvailable[1]);
		EndTurn(host);

		MoveThenChoose(host, 17);
		Do(host, "UIFunctions.DoAction");
		// Recovered: every wing back to 0, in the hangar.
		Assert.Equal(new[] { 0, 0, 0 }, air.airWingStatus);
		Assert.Empty(Engine.Errors);
	}

	// A wing ranged on deck is struck down again: the deck is clear and it may be prepared anew
	[Fact]
	public void AbortedWingGoesBackToTheHangar() {
		Host host = Battle(true, 6, 1);
		Vessel ark = Ship("Ark Royal");
		MoveThenChoose(host, 15);
		Do(host, "UIFunctions.DoAction");
		// wingOnDeck is the index of the wing ranged on deck; -1 means none.
		Assert.Equal(0, ark.airwingsource.wingOnDeck);
		EndTurn(host);

		MoveThenChoose(host, 18);
		Do(host, "UIFunctions.DoAction");
		Assert.Equal(-1, ark.airwingsource.wingOnDeck);
		Assert.Equal(new[] { 0, 0, 0 }, ark.airwingsource.airWingStatus);
		Assert.False(ark.airwingsource.airWingObjects[0].activeSelf);
		// The carrier may prepare a wing again but has nothing to launch.
		Assert.True(ark.capableactions[15] && !ark.capableactions[16]);
		Assert.Empty(Engine.Errors);
	}

	// The lesson grants three land-based strikes: one called back is given back; the next bombs Admiral Hipper
	[Fact]
	public void LandBasedStrikeCalledBackIsGivenBackAndTheNextBombsTheTarget() {
		Host host = Battle(true, 5, 1);
		AircraftManager aircraft = host.scene.Get<AircraftManager>();
		Vessel hipper = Ship("Admiral Hipper");
		MoveThenChoose(host, 14);
		hipper.CameraShipSelection();
		GameObject bomber = Play.Spawned(() => Do(host, "UIFunctions.DoAction"));
		// The counter drops at launch, from 3 to 2, and rises again to 3 when the strike is called
		// back.
		Assert.Equal(2, aircraft.alliesAirStrikes);
		Engine.Run(1f);
		Do(host, "UIFunctions.CancelProjectile");
		RunUntil(() => !bomber.activeSelf, 1f);
		Assert.Equal(3, aircraft.alliesAirStrikes);
		Assert.Equal(0, GameDataManager.playerinair);
		// The called-back strike still ends the action; the turn runs on until the first ship is
		// up again.
		RunUntil(() => GameDataManager.PlayersTurn && GameDataManager.playervesselsonlevel[0].takenaction == 0, 60f);
		Engine.Run(1f);

		MoveThenChoose(host, 14);
		hipper.CameraShipSelection();
		// 0.75 sends this sortie from the other side than Tungsten's 0.25.
		Sortie(host, 0.75f);
		RunUntil(() => hipper.vesselTotalDamage > 0f, 4f);
		// The strike that hit is spent: 3 back down to 2.
		Assert.Equal(2, aircraft.alliesAirStrikes);
		Assert.Empty(Engine.Errors);
	}

	// A custom battle's land-based strike chosen with torpedoes: the aircraft carries an aerial torpedo
	[Fact]
	public void LandBasedStrikeCarriesItsLoadout() {
		Host host = Play.Start();
		// One land-based strike, with the torpedo choice; initiative 0 lets the player act first,
		// so MoveThenChoose works at once.
		Do(host, "MissionManager.InitialiseMissions", "MissionManager.NextMission", "MissionManager.AddRN", "UIFunctions.BuyShipConfirm", "MissionManager.AddKM",
			"UIFunctions.BuyShipConfirm", "MissionManager.rnPlanes = 1", "MissionManager.rnPlaneChoice = 1", "MissionManager.initiativeButton = 0", "MissionManager.LoadMission");
		MoveThenChoose(host, 14);
		Assert.True(Shown(host, "airStrikeLoadoutName: Torpedo"));
		Aircraft aircraft = Play.Spawned(() => Do(host, "UIFunctions.DoAction")).GetComponent<Aircraft>();
		Assert.Equal("allies_aerialtorpedo", aircraft.projectile.name);
		Assert.Empty(Engine.Errors);
	}

	// What the code refuses: a land-based strike with none granted, recovering over a wing on deck, air operations
	// on a burning carrier
	[Fact]
	public void AirOperationsRefused() {
		Host host = Battle(true, 6, 1);
		Vessel ark = Ship("Ark Royal");
		MoveThenChoose(host, 15);
		// This lesson grants no land-based strikes, so action 14 is refused and nothing takes off.
		// Preparing a wing (15) then puts one on deck for the refusals below.
		Do(host, "GameDataManager.CurrentAction = 14", "UIFunctions.DoAction");
		Assert.True(Shown(host, "USNactionTextlocal: No aircraft available"));
		Assert.Equal(0, GameDataManager.playerinair);
		Do(host, "GameDataManager.CurrentAction = 15", "UIFunctions.DoAction");
		EndTurn(host);

		Do(host, "UIFunctions.DoAction");
		Engine.Run(4f);
		// A wing is ranged on deck, so recovery (17) is refused.
		Do(host, "GameDataManager.CurrentAction = 17", "UIFunctions.DoAction");
		Assert.True(Shown(host, "USNactionTextlocal: Flight Deck not clear"));
		// A fire on board stops the launch; the wing stays ranged, with status still 1.
		ark.damagesystem.SetFire(1, true);
		Do(host, "GameDataManager.CurrentAction = 16", "UIFunctions.DoAction");
		Assert.True(Shown(host, "USNactionTextlocal: Air Operations suspended"));
		Assert.Equal(new[] { 1, 0, 0 }, ark.airwingsource.airWingStatus);
		Assert.DoesNotContain(Engine.Objects, g => g.activeSelf && g.GetComponent<LaunchAircraft>() != null);
		Assert.Empty(Engine.Errors);
	}

	// Enemy torpedo bombers flood Ark Royal past 30%: the flight deck is out of commission and the wing ranged on
	// it is struck down
	[Fact]
	public void FloodedCarrierLosesTheWingOnHerDeck() {
		Host host = Battle(true, 6, 2);
		Vessel ark = Ship("Ark Royal");
		GameObject torpedoBomber = host.scene.Get<AircraftManager>().axisWingAircraft[1];
		MoveThenChoose(host, 15);
		Do(host, "UIFunctions.DoAction");
		Assert.Equal(0, ark.airwingsource.wingOnDeck);
		// Up to six runs, stopping as soon as flooding passes 30%; six seconds each let each run
		// play out before the next.
		for (int i = 0; i < 6 && ark.vesselTotalFlooding <= 0.3f; i++) {
			Vector3 at = ark.transform.position;
			ObjectPoolManager.CreatePooled(torpedoBomber, new Vector3(at.x, 1005f, at.z), Quaternion.Euler(0f, 270f, 0f));
			Engine.Run(6f);
		}
		Assert.True(ark.vesselTotalFlooding > 0.3f);
		// -10 is the same out-of-action mark the Edinburgh test reads as lost.
		Assert.Equal(-10, ark.damagesystem.damageArrayValues[11]);
		Assert.Equal(-1, ark.airwingsource.wingOnDeck);
		Assert.Equal(new[] { 0, 0, 0 }, ark.airwingsource.airWingStatus);
		Assert.False(ark.airwingsource.airWingObjects[0].activeSelf);
		Assert.Empty(Engine.Errors);
	}

	// Admiral Hipper's anti-aircraft fire brings a bomber down: it releases nothing and its fall ends the action;
	// the next bomber, never released over the aim point, jettisons its bomb as it overflies
	[Fact]
	public void BomberShotDownReleasesNothingAndOneOverflyingJettisons() {
		// The test depends on seed 3 bringing the first bomber down; another seed may not.
		Host host = Battle(true, 5, 3);
		Vessel hipper = Ship("Admiral Hipper");
		MoveThenChoose(host, 14);
		hipper.CameraShipSelection();
		Aircraft bomber = Play.Spawned(() => Do(host, "UIFunctions.DoAction")).GetComponent<Aircraft>();
		RunUntil(() => bomber.goingDown, 5f);
		RunUntil(() => !bomber.gameObject.activeSelf, 5f);
		Assert.False(bomber.bombsAway);
		Assert.DoesNotContain(Engine.Objects, g => g.activeSelf && g.name == "allies_500lb(Clone)");
		Assert.Equal(0, GameDataManager.playerinair);
		// The bomber's fall ends the action, so the enemy's turn follows.
		RunUntil(() => hipper.takenaction > 0, 5f);	// the enemy's turn
		Assert.Equal(0f, hipper.vesselTotalDamage);
		RunUntil(() => GameDataManager.PlayersTurn && GameDataManager.playervesselsonlevel[0].takenaction == 0, 60f);
		Engine.Run(1f);

		MoveThenChoose(host, 14);
		hipper.CameraShipSelection();
		bomber = Play.Spawned(() => Do(host, "UIFunctions.DoAction")).GetComponent<Aircraft>();
		// DropBomb is never pressed here, so any release is the overflight jettison.
		RunUntil(() => bomber.bombsAway, 6f);
		Assert.True(bomber.forcedrop && !bomber.goingDown);
		Assert.Contains(Engine.Objects, g => g.activeSelf && g.name == "allies_500lb(Clone)");
		RunUntil(() => hipper.takenaction > 0, 10f);
		// The bomber shot down still used a strike: of three, one is left.
		Assert.Equal(1, host.scene.Get<AircraftManager>().alliesAirStrikes);
		Assert.Empty(Engine.Errors);
	}
}
