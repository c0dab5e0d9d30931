using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using static Play;

// Single and custom battles, training, the shipyard, the battle's start and ship handling, through the host
[Collection("scene")]
public class BattleTests
{
	static string[] Names(Vessel[] fleet) { return fleet.Select(v => v.shipData.shipname).ToArray(); }

	static string[] Rows(ShipRosterObject[] rows) { return rows.Select(r => r.shipName.Text).ToArray(); }

	// Mission 10 briefed and launched: both fleets afloat, each ship set up from its class by Vessel.Start;
	// Edinburgh starts with the damage of the torpedoes she took
	[Fact]
	public void HistoricalMissionBriefedAndLaunched() {
		Host host = Play.Start();
		MissionManager mm = host.scene.Get<MissionManager>();
		Database db = host.scene.Get<Database>();
		Do(host, "MissionManager.InitialiseMissions", "MissionManager.MissionDelegate 10");
		Assert.True(mm.briefBackground.activeSelf);
		Assert.StartsWith("Edinburgh, carrying Soviet gold", mm.briefText.Text);
		Do(host, "MissionManager.NextMission", "MissionManager.LoadMission");
		Assert.Equal(new[] { "Edinburgh", "Foresight", "Forester" }, Names(GameDataManager.playervesselsonlevel));
		Assert.Equal(new[] { "Hermann Schoemann", "Z24", "Z25" }, Names(GameDataManager.enemyvesselsonlevel));
		// That is 2.7 for every enemy ship, whatever its class.
		float cruise = 36f * 0.75f / 10f;	// the enemy destroyers keep together at cruise
		foreach (Vessel v in GameDataManager.playervesselsonlevel.Concat(GameDataManager.enemyvesselsonlevel)) {
			// whichNavy 0 reads the RN database, any other value the KM database.
			DatabaseShipData c = (v.whichNavy == 0 ? db.rnDatabaseShipData : db.kmDatabaseShipData)[v.shipData.classID];
			Assert.True(v.gameObject.activeSelf && !v.isSinking && !v.isCapsizing, v.name);
			// Loaded rounds count with those in the magazine; together they must equal the class's
			// figure.
			Assert.Equal(c.primaryAmmo, v.gunSource.ammoShells + v.gunSource.numberOfLoadedBarrels.Sum());
			Assert.Equal(c.secondaryAmmo, v.hasSecondaryGuns ? v.secondaryGunSource.ammoShells + v.secondaryGunSource.numberOfLoadedBarrels.Sum() : 0);
			Assert.Equal(c.torpedoAmmo, v.torpedoSource.currentTorpsOnBoard + v.torpedoSource.numberOfLoadedTubes.Sum());
			Assert.Equal(new[] { true, true, v.hasSecondaryGuns, v.hasSecondaryGuns, false, true }, v.capableactions.Take(6));
			Assert.True(v.capableactions[23]);
			// Edinburgh is left out: she starts slowed and damaged, checked below.
			if (v.name != "Edinburgh") {
				// x is top speed, y a tenth of it, and z the speed at the start: three quarters of
				// y for RN ships. 30 kn gives (30, 3, 2.25).
				Assert.Equal(new Vector3(c.speed, c.speed / 10f, v.whichNavy == 0 ? c.speed / 10f * 0.75f : cruise), v.shipSpeed);
				Assert.Equal(0f, v.vesselTotalDamage);
			}
		}
		Vessel edinburgh = GameDataManager.playervesselsonlevel[0];
		// Her starting speed equals her reduced top speed per move, 0.8.
		Assert.Equal(new Vector3(8f, 0.8f, 0.8f), edinburgh.shipSpeed);
		Assert.Equal(1f, edinburgh.vesselTotalDamage);
		Assert.Equal(0.5f, edinburgh.vesselTotalFlooding);
		Assert.Equal(0.5f, edinburgh.bouyancyCompartments[5].compartmentCurrentDamage);
		int[] lost = edinburgh.damagesystem.damageArrayValues;
		Assert.Equal(5, lost[0]);
		// -10 marks a system lost.
		Assert.All(new[] { 12, 14, 15, 22, 23 }, i => Assert.Equal(-10, lost[i]));
	}

	// Custom battle: ships added through the shipyard to each side and one released; a battle needs both sides;
	// the weather, time, initiative and AI-off toggles shape the battle
	[Fact]
	public void CustomBattleFleetsAndSettings() {
		Host host = Play.Start();
		MissionManager mm = host.scene.Get<MissionManager>();
		DynamicCampaign dc = host.scene.Get<DynamicCampaign>();
		UIFunctions ui = host.scene.Get<UIFunctions>();
		Do(host, "MissionManager.InitialiseMissions", "MissionManager.NextMission", "MissionManager.AddRN");
		Assert.True(dc.fleetManager.activeSelf && !mm.missionGUI.activeSelf);
		Assert.Equal("King George V", ui.shipname.Text);
		Assert.Equal("Add Ship", ui.shipBuyButton.Text);
		// Stepping back from the first class wraps round to the last.
		Do(host, "UIFunctions.PrevShip");	// round to the last class and back
		Assert.Equal("Athenia Class Merchant", ui.shipclass.Text);
		// Two steps forward wrap to the first class, then on to the second.
		Do(host, "UIFunctions.NextShip", "UIFunctions.NextShip");
		Assert.Equal("Queen Elizabeth Class Battleship", ui.shipclass.Text);
		Assert.StartsWith("8 x 15\" / 12 x 6\"\n13\" Belt", ui.shipguns.Text);
		Assert.Equal(new[] { "Queen Elizabeth", "Warspite", "Valiant" }, Rows(dc.activeShipInstancesObjects).Take(3));
		Do(host, "UIFunctions.PrevShip", "UIFunctions.BuyShipConfirm");
		Assert.Equal(new[] { "King George V" }, Rows(mm.activeRosterRNObjects));
		// The attack button stays hidden while only one side has ships.
		Assert.True(mm.missionGUI.activeSelf && !dc.fleetManager.activeSelf && !mm.attackbutton.activeSelf);

		Do(host, "MissionManager.LoadMission");
		// With no enemy ship, LoadMission loads nothing.
		Assert.Null(GameDataManager.playervesselsonlevel);
		Assert.True(mm.missionGUI.activeSelf);

		Do(host, "MissionManager.AddRN", "UIFunctions.NextShip", "UIFunctions.BuyShipConfirm", "MissionManager.AddKM", "UIFunctions.BuyShipConfirm");
		Assert.Equal(new[] { "King George V", "Warspite" }, Rows(mm.activeRosterRNObjects));
		Assert.Equal(new[] { "Bismarck" }, Rows(mm.activeRosterKMObjects));
		Assert.True(mm.attackbutton.activeSelf);
		// The first row is selected before DelRN, so King George V is the one released.
		Do(host, "DynamicCampaign.ShipToggle 0", "MissionManager.DelRN");
		Assert.Equal(new[] { "Warspite" }, Rows(mm.activeRosterRNObjects));
		Assert.Equal(new[] { 3 }, mm.missionrosterobjects[0].rnShipClasses);
		Assert.Equal(new[] { 1 }, mm.missionrosterobjects[0].rnShipInstances);

		// Weather 6 gives the storm and time 5 gives night, as the checks below read them.
		Do(host, "MissionManager.customWeather = 6", "MissionManager.UpdateWeather", "MissionManager.customTime = 5", "MissionManager.UpdateTime",
			"MissionManager.initiativeButton = 1", "MissionManager.aidisabledButton = 1", "MissionManager.LoadMission");
		Assert.Equal("Night", mm.missionTime.Text);
		Assert.True(LevelLoadManager.isStorm && GameDataManager.isNight && MissionManager.noAI);
		Vessel warspite = GameDataManager.playervesselsonlevel.Single();
		Assert.Equal("Warspite", warspite.name);
		Assert.True(warspite.capableactions[4]);	// star shells at night
		Assert.Equal(new[] { "Bismarck" }, Names(GameDataManager.enemyvesselsonlevel));
		Assert.Equal(2, warspite.takenaction);	// the enemy has the initiative
		Assert.Equal(1, GameDataManager.enemyvesselsonlevel[0].takenaction);
	}

	// RN and KM rows share Data: a KM row is pressed by naming its list, and that ship is released
	[Fact]
	public void RowPressedInTheListNamed() {
		Host host = Play.Start();
		Do(host, "MissionManager.InitialiseMissions", "MissionManager.NextMission", "MissionManager.AddRN", "UIFunctions.BuyShipConfirm",
			"MissionManager.AddKM", "UIFunctions.BuyShipConfirm", "MissionManager.AddKM", "UIFunctions.NextShip", "UIFunctions.BuyShipConfirm",
			"DynamicCampaign.ShipToggle 0 in kmRoster", "MissionManager.DelKM");
		Assert.Equal(new[] { "Gneisenau" }, Rows(host.scene.Get<MissionManager>().activeRosterKMObjects));
	}

	// A training lesson chosen and launched: its ships and its tutorial pages
	[Fact]
	public void TrainingLessonWithItsTutorial() {
		Host host = Play.Start();
		MissionManager mm = host.scene.Get<MissionManager>();
		Do(host, "MissionManager.InitialiseTraining", "MissionManager.TrainingDelegate 2");
		Assert.Equal("Telegraph and rudder: set speed and heading, then move ahead for a turn.", mm.trainBriefText.Text);
		Do(host, "MissionManager.LoadTraining");
		Assert.False(mm.trainingGUI.activeSelf);
		Assert.Equal(new[] { "Hardy" }, Names(GameDataManager.playervesselsonlevel));
		Vessel altmark = GameDataManager.enemyvesselsonlevel.Single();
		Assert.Equal("Altmark", altmark.name);
		Assert.True(!altmark.capableactions[0] && altmark.lastActionTaken == 23);	// unarmed: her action is Done
		Assert.Equal("movement(Clone)", mm.tutorialPages.name);
		Assert.True(mm.tutorialPages.activeInHierarchy);
	}

	// The campaign's shipyard: a class not yet available, too little renown, a purchase, a ship already in the fleet
	[Fact]
	public void ShipyardPurchaseAndItsRefusals() {
		Host host = Play.Start();
		DynamicCampaign dc = host.scene.Get<DynamicCampaign>();
		UIFunctions ui = host.scene.Get<UIFunctions>();
		Do(host, "UIFunctions.CampaignSelect", "DynamicCampaign.Camp1", "DynamicCampaign.CampaignVerifyYES", "DynamicCampaign.ShipyardInit");
		Assert.Equal("King George V", ui.shipname.Text);
		Assert.Equal("Buy Ship 18,400 Renown", ui.shipBuyButton.Text);
		Assert.Equal("Available: 14 December 1940", dc.availableDate.Text);
		Do(host, "UIFunctions.BuyShipConfirm");
		Assert.Equal("Ship Class not ready for action.\nAvailable: 14 December 1940", ui.shipyardError.Text);
		Assert.True(dc.dialogueErrorBox.activeSelf && !dc.fleetManager.activeSelf);

		Do(host, "UIFunctions.DismissShipyardError");
		Assert.True(dc.fleetManager.activeSelf && !dc.dialogueErrorBox.activeSelf);	// the shipyard back, the error gone
		Assert.False(ui.shipyardError.gameObject.activeInHierarchy);	// the text stands in the box
		// 15,599 is one short of the 15,600 price.
		Do(host, "UIFunctions.NextShip", "DynamicCampaign.currentRenown = 15599", "UIFunctions.BuyShipConfirm");
		Assert.Equal("", dc.availableDate.Text);
		Assert.Equal("Insufficient Renown", ui.shipyardError.Text);
		Assert.True(ui.shipyardError.gameObject.activeInHierarchy);	// shown again with the box
		int ships = dc.GetNumberInGroup(dc.playerShipClasses);
		Do(host, "UIFunctions.DismissShipyardError", "DynamicCampaign.currentRenown = 15600", "UIFunctions.BuyShipConfirm");
		Assert.Equal("Purchase BB Queen Elizabeth\nfor 15,600 Renown?", ui.buyShipConfirm.Text);
		Do(host, "UIFunctions.BuyShip");
		// 15,600 less 15,600 leaves 0.
		Assert.Equal(0, dc.currentRenown);
		Assert.Equal(ships + 1, dc.GetNumberInGroup(dc.playerShipClasses));
		// Exactly one slot holds class 3, instance 0; Single throws if there are none or several.
		int slot = Enumerable.Range(0, dc.playerShipClasses.Length).Single(i => dc.playerShipClasses[i] == 3 && dc.playerShipInstances[i] == 0);
		Assert.Equal(800, dc.playerPrimaryAmmo[slot]);
		Assert.Equal("In Fleet", dc.activeShipInstancesObjects[0].shipDamage.Text);
		// After the purchase the shipyard moves on to the next instance of the class.
		Assert.Equal("Warspite", ui.shipname.Text);

		// Instance 0 is the ship just bought, so buying it again is refused.
		Do(host, "DynamicCampaign.InstanceToggle 0", "UIFunctions.BuyShipConfirm");
		Assert.Equal("Ship already in Fleet or Sunk", ui.shipyardError.Text);
	}

	// Custom battle of King George V and Prince of Wales: telegraph, rudder, a move each, a second move that rams
	[Fact]
	public void ShipsSteerMoveAndRam() {
		Host host = Play.Start();
		Do(host, "MissionManager.InitialiseMissions", "MissionManager.NextMission", "MissionManager.AddRN", "UIFunctions.BuyShipConfirm",
			"MissionManager.AddRN", "UIFunctions.BuyShipConfirm", "MissionManager.AddKM", "UIFunctions.BuyShipConfirm",
			"MissionManager.aidisabledButton = 1", "MissionManager.LoadMission");
		Vessel kgv = GameDataManager.playervesselsonlevel[0], pow = GameDataManager.playervesselsonlevel[1];
		Assert.Equal(4, kgv.Telegraphvalue);	// half ahead
		// The second increase is held: the telegraph tops out at 5.
		Do(host, "UIFunctions.IncreaseTelegraph", "UIFunctions.IncreaseTelegraph");
		Assert.Equal(5, kgv.Telegraphvalue);
		Do(host, "UIFunctions.DecreaseTelegraph", "UIFunctions.RudderSlider = 1", "UIFunctions.SolutionUpdate");
		Assert.Equal(4, kgv.Telegraphvalue);
		// The slider at 1 gives a full 30 degrees of rudder.
		Assert.Equal(30f, kgv.RudderAngle);
		Vector3 from = kgv.transform.position, still = pow.transform.position;
		Do(host, "UIFunctions.DoAction", "wait 4");
		// 21 kn (2.1 units) a turn, hard to starboard: 25.6 degrees
		Vector3 to = kgv.transform.position;
		Assert.InRange(kgv.transform.eulerAngles.y, 25.1f, 26.1f);
		Assert.InRange(Vector3.Distance(from, to), 2.02f, 2.1f);
		Assert.Equal(1, kgv.vesselNumberofMoves);
		// The history keeps x and z only; index 1 holds the first move, after the start.
		Assert.Equal(new Vector2(to.x, to.z), kgv.vesselPositionHistory[1]);
		Assert.Equal(still, pow.transform.position);

		// Done (23) spends a ship's second action, so the turn passes on to the next ship.
		Do(host, "GameDataManager.CurrentAction = 23", "UIFunctions.DoAction", "wait 2",
			"UIFunctions.RudderSlider = 0", "UIFunctions.SolutionUpdate", "UIFunctions.DoAction", "wait 4",
			"GameDataManager.CurrentAction = 23", "UIFunctions.DoAction", "wait 4");
		Assert.InRange(pow.transform.eulerAngles.y, 333.9f, 334.9f);
		Assert.Equal(0f, kgv.vesselTotalDamage);
		Do(host, "UIFunctions.RudderSlider = 1", "UIFunctions.SolutionUpdate", "UIFunctions.DoAction", "wait 4",
			"GameDataManager.CurrentAction = 23", "UIFunctions.DoAction", "wait 2",
			"UIFunctions.RudderSlider = 0", "UIFunctions.SolutionUpdate", "UIFunctions.DoAction", "wait 4");
		Assert.Same(pow, kgv.shipData.collidedVessel);
		Assert.Same(kgv, pow.shipData.collidedVessel);
		Assert.True(kgv.vesselTotalDamage > 0f && pow.vesselTotalDamage > 0f);
		// Both ships are stopped dead at the impact.
		Assert.Equal(0f, kgv.shipSpeed.z);
		Assert.Equal(0f, pow.shipSpeed.z);
	}

	// Denmark Strait: Hood's action bar stepped on twice, then back once: the action picked stands, and the bar goes on from it
	[Fact]
	public void PreviousActionOnTheBarStands() {
		Host host = Battle.Mission(7);
		Battle.Move(host);
		UIFunctions ui = host.scene.Get<UIFunctions>();
		// Two steps forward and one back leave action 1.
		Do(host, "UIFunctions.NextAction", "UIFunctions.NextAction", "UIFunctions.GetAction -1");
		Assert.Equal(1, GameDataManager.CurrentAction);
		Assert.Equal("15\" Main Battery HE", ui.ActionDisplayBar[0].Text);
		// One step back and one forward also end on 1: the bar goes on from the action picked.
		Do(host, "UIFunctions.GetAction -1", "UIFunctions.NextAction");
		Assert.Equal(1, GameDataManager.CurrentAction);
	}

	// Denmark Strait: Hood's rudder follows the slider: hard to starboard in turn 1; in turn 2 the HUD centres the slider
	[Fact]
	public void RudderFollowsTheSliderCentredEachTurn() {
		Host host = Battle.Mission(7);
		Vessel hood = Battle.Active;
		Do(host, "UIFunctions.RudderSlider = 1");
		Assert.Equal(30f, hood.RudderAngle);
		Battle.Pass(host);
		// After two passes Hood is up again in turn 2, with the rudder centred.
		Battle.Pass(host);
		Assert.Same(hood, Battle.Active);
		Assert.Equal(0f, hood.RudderAngle);
	}

	// The lesson on movement: Hardy (36 kn) on a clear sea, or with Altmark stopped dead across her bow
	static Host Lesson() {
		Host host = Play.Start();
		// noAI is set after the load, so Altmark never acts.
		Do(host, "MissionManager.InitialiseTraining", "MissionManager.TrainingDelegate 2", "MissionManager.LoadTraining", "MissionManager.noAI = true");
		return host;
	}

	// The telegraph stops at full astern; a move there still carries her way ahead: 1.2 units where half ahead gives 2.7;
	// the position history keeps the last 39 positions
	[Fact]
	public void FullAsternCarriesWayAndHistoryKeepsTheLast39() {
		Host host = Lesson();
		Vessel hardy = GameDataManager.playervesselsonlevel[0];
		// From 4, four steps reach 0; the fifth is held there.
		for (int i = 0; i < 5; i++) Do(host, "UIFunctions.DecreaseTelegraph");
		Assert.Equal(0, hardy.Telegraphvalue);
		// Three steps of 9.08 below 4.54: 4.54 - 27.24 = -22.70.
		Assert.Equal(new Vector3(-4.22f, 4.54f + 9.08f * -3f, 0f), host.scene.Get<UIFunctions>().telegraphMarker.localPosition);
		Vector3 from = hardy.transform.position;
		Do(host, "UIFunctions.DoAction", "wait 4");
		// Even at full astern she carries way ahead, about 1.2 units in one move.
		Assert.InRange(hardy.transform.position.z - from.z, 1.17f, 1.2f);
		Assert.Equal(1.2f, hardy.shipSpeed.z, 4);
		// These 40 saves come on top of the start and one move, 42 positions in all. Only 40 are
		// kept (indexes 0 to 39), so the start and the first move drop out, and the count stops at
		// 39.
		for (int i = 1; i <= 40; i++) {
			hardy.transform.position = new Vector3(i, 1000f, 0f);
			hardy.SaveShipPosition();
		}
		Assert.Equal(39, hardy.vesselNumberofMoves);
		Assert.Equal(new Vector2(1f, 0f), hardy.vesselPositionHistory[0]);
		Assert.Equal(new Vector2(40f, 0f), hardy.vesselPositionHistory[39]);
	}

	// Stop takes her way off: from 27 kn, 18 kn after a move, then 12; slow astern, 5 kn
	[Fact]
	public void StopTakesTheWayOff() {
		Host host = Lesson();
		Vessel hardy = GameDataManager.playervesselsonlevel[0];
		// Two steps take the telegraph from 4 to 2. The way comes off by a third each move: 2.7 to
		// 1.8, then 1.2.
		Do(host, "UIFunctions.DecreaseTelegraph", "UIFunctions.DecreaseTelegraph", "UIFunctions.DoAction", "wait 4");
		Assert.Equal(2, hardy.Telegraphvalue);
		Assert.Equal(1.8f, hardy.shipSpeed.z, 4);
		Do(host, "GameDataManager.CurrentAction = -1", "UIFunctions.DoAction", "wait 4");
		Assert.Equal(1.2f, hardy.shipSpeed.z, 4);
		Do(host, "UIFunctions.DecreaseTelegraph", "GameDataManager.CurrentAction = -1", "UIFunctions.DoAction", "wait 4");
		// One more step astern gives slow astern, 0.5 units a move.
		Assert.Equal(0.5f, hardy.shipSpeed.z, 4);
	}

	// A ship that rams one stopped dead: both damaged, the rammer stopped at the impact and held there after
	[Fact]
	public void RammingAStoppedShip() {
		Host host = Lesson();
		Vessel hardy = GameDataManager.playervesselsonlevel[0], altmark = GameDataManager.enemyvesselsonlevel[0];
		Vector3 from = hardy.transform.position;
		// Altmark lies broadside 1.2 units ahead, well inside Hardy's 2.7-unit move.
		altmark.transform.position = from + new Vector3(0f, 0f, 1.2f);
		altmark.transform.rotation = Quaternion.Euler(0f, 90f, 0f);
		altmark.shipSpeed.z = 0f;
		Do(host, "UIFunctions.DoAction", "wait 4");
		float run = hardy.transform.position.z - from.z;
		// Hardy stops where the hulls meet, 0.8 to 1.1 units on.
		Assert.InRange(run, 0.8f, 1.1f);
		Assert.Same(altmark, hardy.shipData.collidedVessel);
		Assert.True(hardy.vesselTotalDamage > 0f && altmark.vesselTotalDamage > 0f);
		Assert.Equal(0f, hardy.shipSpeed.z);
		Do(host, "GameDataManager.CurrentAction = -1", "UIFunctions.DoAction", "wait 4");
		Assert.Equal(2, hardy.vesselNumberofMoves);
		// The next move still counts, but leaves her within 0.01 of the impact point.
		Assert.InRange(hardy.transform.position.z - from.z - run, -0.01f, 0.01f);
	}
}
