using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using static Play;

// The chain campaign and the dynamic campaign, pressed through the host from the main menu
[Collection("scene")]
public class CampaignTests
{
	// A new chain is made and saved; fifty missions with zone, weather and time; ten ships bought, one released;
	// the first mission won; the program started again loads the chain with its score, stars and renown
	[Fact]
	public void RoyalNavyChainBoughtFoughtAndLoadedAgain() {
		Host host = Play.Start();
		DynamicCampaign dc = host.scene.Get<DynamicCampaign>();
		MissionManager mm = host.scene.Get<MissionManager>();
		Database db = host.scene.Get<Database>();
		UIFunctions ui = host.scene.Get<UIFunctions>();
		Do(host, "UIFunctions.ChainSelect", "MissionManager.Chain0");
		// Making the chain also saves it: rnc.dat exists before any mission is played.
		Assert.True(File.Exists(Application.persistentDataPath + "/rnc.dat"));
		Assert.Equal(Enumerable.Range(1, 50).Select(i => i + "."), mm.activeChainInstancesObjects.Select(m => m.missionNumber.Text));
		// Zones run from 1 to 44, except 6, 29 and 30.
		Assert.All(mm.chainZones, z => Assert.True(z > 0 && z < 45 && z != 6 && z != 29 && z != 30, "zone " + z));	// at sea
		Assert.All(mm.chainTimes, t => Assert.Contains(t, new[] { "Dawn", "Morning", "Noon", "Afternoon", "Evening", "Night" }));

		// mission 3 waits for mission 2; a battle needs a ship
		Do(host, "MissionManager.MissionDelegate 2", "MissionManager.LoadMission");
		// chainPlaying stays 0: mission 3 is refused because mission 2 is unplayed and no ship is
		// chosen.
		Assert.Equal(0, MissionManager.chainPlaying);
		Assert.True(mm.chainErrorBox.activeSelf && !mm.chainGUI.activeSelf);
		Assert.True(Shown(host, "chainError: Select the ships"));
		Do(host, "MissionManager.AcceptChainError");

		// The first ship the shipyard offers is Royal Navy class 2, so one purchase costs exactly
		// its shipCost.
		int renown = dc.currentRenown;
		Do(host, "MissionManager.AddRN", "UIFunctions.BuyShipConfirm", "UIFunctions.BuyShip");
		Assert.Equal(renown - db.rnDatabaseShipData[2].shipCost, dc.currentRenown);
		// Nine more purchases, each of the next class, fill the fleet to ten.
		for (int i = 1; i < 10; i++) Do(host, "MissionManager.AddRN", "UIFunctions.NextShip", "UIFunctions.BuyShipConfirm", "UIFunctions.BuyShip");
		Assert.Equal(10, mm.activeRosterChainRNObjects.Length);
		// The eleventh purchase is refused at the confirm step with "Fleet Full".
		Do(host, "MissionManager.AddRN", "UIFunctions.NextShip", "UIFunctions.BuyShipConfirm");
		Assert.Equal("Fleet Full", ui.shipyardError.Text);
		Do(host, "UIFunctions.DismissShipyardError");
		// Dismissing the error leaves the fleet manager open and no dialogue error box showing.
		Assert.True(dc.fleetManager.activeSelf && !dc.dialogueErrorBox.activeSelf);
		Do(host, "MissionManager.LeaveMissionShipyard");

		// a row pressed twice is yellow: released
		string released = mm.activeRosterChainRNObjects[0].shipName.Text;
		// The first press selects the row and the second marks it for release, so the release
		// removes only that ship.
		Do(host, "DynamicCampaign.ShipToggle 0", "DynamicCampaign.ShipToggle 0", "MissionManager.ReleaseChainRN");
		Assert.Equal(9, mm.activeRosterChainRNObjects.Length);
		Assert.DoesNotContain(released, mm.activeRosterChainRNObjects.Select(r => r.shipName.Text));

		// the first mission: its time and zone; one ship (blue) against the merchant Columbus, sunk
		string fighting = mm.activeRosterChainRNObjects[0].shipName.Text;
		Do(host, "DynamicCampaign.ShipToggle 0", "MissionManager.MissionDelegate 0", "MissionManager.NextChainMission");
		Assert.Equal(mm.chainTimes[0], mm.chainTime.Text);
		// The highlight sits on the weather icon of the first mission's zone, 5 units nearer on z.
		Assert.Equal(dc.weatherIcon[mm.chainZones[0]].transform.position + new Vector3(0f, 0f, -5f), mm.missionHighlight.transform.position);
		renown = dc.currentRenown;
		// Renown is read just before the battle, so the later check counts only this mission's
		// reward.
		Do(host, "MissionManager.LoadMission");
		Assert.Equal(fighting, GameDataManager.playervesselsonlevel.Single().shipData.shipname);
		Vessel enemy = GameDataManager.enemyvesselsonlevel.Single();
		// The enemy is sunk directly rather than fought, which keeps the battle's outcome fixed.
		enemy.bouyancyCompartments[0].SinkShip(enemy, false);
		// Next until the action report, then back to the chain
		for (int i = 0; i < 30 && ui.earnedPoints.Text == ""; i++) Do(host, "wait 2", "UIFunctions.CompleteAction");
		Do(host, "UIFunctions.CleanupLevel");
		// The score is Columbus's displacement, truncated to int, and the same amount is added to
		// renown.
		int tons = (int)db.kmDatabaseShipData[16].displacement;
		Assert.Equal(tons, dc.playerChainScores[0]);
		Assert.Equal(renown + tons, dc.currentRenown);
		Assert.Equal("# # #", mm.activeChainInstancesObjects[0].stars.Text);
		// The zones are kept so the reloaded chain can be compared with them.
		int[] zones = mm.chainZones;

		host = Play.Restart();
		dc = host.scene.Get<DynamicCampaign>();
		mm = host.scene.Get<MissionManager>();
		Do(host, "UIFunctions.ChainSelect", "MissionManager.Chain0");
		// Renown passes through a float in the save, so the expected value makes the same trip.
		Assert.Equal((int)(float)(renown + tons), dc.currentRenown);	// the save holds renown as a float
		Assert.Equal(zones, mm.chainZones);
		Assert.Equal(9, mm.activeRosterChainRNObjects.Length);
		Assert.Equal("# # #", mm.activeChainInstancesObjects[0].stars.Text);
		Assert.Equal("", mm.activeChainInstancesObjects[1].stars.Text);
		Assert.Empty(Engine.Errors);
	}

	// The Kriegsmarine keeps a chain of its own: new, with its ships (the red toggles), loaded again
	[Fact]
	public void KriegsmarineChainOfItsOwn() {
		Host host = Play.Start();
		MissionManager mm = host.scene.Get<MissionManager>();
		// Chain1 makes the Kriegsmarine chain, and its first purchase is Bismarck.
		Do(host, "UIFunctions.ChainSelect", "MissionManager.Chain1", "MissionManager.AddKM", "UIFunctions.BuyShipConfirm", "UIFunctions.BuyShip");
		Assert.True(File.Exists(Application.persistentDataPath + "/kmc.dat"));
		// Only kmc.dat is written, so the two navies' chains stay apart.
		Assert.False(File.Exists(Application.persistentDataPath + "/rnc.dat"));
		ShipRosterObject row = mm.activeRosterChainKMObjects.Single();
		Assert.Equal("Bismarck", row.shipName.Text);
		// Kriegsmarine rows show the second toggle and hide the first.
		Assert.True(row.shipToggle2.gameObject.activeSelf && !row.shipToggle.gameObject.activeSelf);
		Do(host, "DynamicCampaign.ShipToggle 0");
		Assert.Equal(1, mm.NumberofPlayerChain());

		host = Play.Restart();
		mm = host.scene.Get<MissionManager>();
		Do(host, "UIFunctions.ChainSelect", "MissionManager.Chain1");
		Assert.Equal("Bismarck", mm.activeRosterChainKMObjects.Single().shipName.Text);
		// Through the float, 999999999 - 20800 = 999979199 comes back as 999979200, since floats
		// near 1e9 are 64 apart.
		Assert.Equal((int)(float)(999999999 - 20800), host.scene.Get<DynamicCampaign>().currentRenown);
		Assert.Empty(Engine.Errors);
	}

	// A screen left hides the rows of its lists: in the campaign, row 0 is the port's first ship, not the mission's
	[Fact]
	public void RowsOfAScreenLeftCannotBePressed() {
		Host host = Play.Start();
		DynamicCampaign dc = host.scene.Get<DynamicCampaign>();
		// The mission screen is opened and left first, so its rows exist but are hidden when row 0
		// is pressed.
		Do(host, "MissionManager.InitialiseMissions", "MissionManager.MissionDelegate 2", "MissionManager.NextMission", "MissionManager.BackToMain",
			"UIFunctions.CampaignSelect", "MissionManager.Chain2", "DynamicCampaign.ZoneDelegate 0", "DynamicCampaign.ShipToggle 0");
		// The toggle landed on the port row's ship, not on a hidden mission row.
		Assert.Equal(1, dc.playerShipToggles[dc.activePortRosterObjects[0].shipIndex]);
	}

	// A new Royal Navy campaign; ships bought in the shipyard join the fleet in port, armed, until the renown runs
	// out; the turns go by; the program started again loads the same campaign; the Kriegsmarine's starts in 1941
	[Fact]
	public void CampaignBoughtAdvancedAndLoadedAgain() {
		Host host = Play.Start();
		DynamicCampaign dc = host.scene.Get<DynamicCampaign>();
		UIFunctions ui = host.scene.Get<UIFunctions>();
		Do(host, "UIFunctions.CampaignSelect", "MissionManager.Chain2");
		Assert.True(File.Exists(Application.persistentDataPath + "/rncampaignInfo.dat"));
		Assert.True(Shown(host, "renownDisplay: 3 September 1939 / Renown 50,000"));

		Do(host, "DynamicCampaign.ShipyardInit", "UIFunctions.BuyShipConfirm");
		// The first class offered is not yet available at the start date, so it cannot be bought.
		Assert.Equal("Ship Class not ready for action.\nAvailable: 14 December 1940", ui.shipyardError.Text);
		// This slot is read before buying, so it is the slot the first purchase takes.
		int slot = dc.GetNextFreeFleetSlot(true);
		Do(host, "UIFunctions.DismissShipyardError", "UIFunctions.NextShip");
		// 50,000 renown covers three ships of class 3 but not a fourth.
		for (int i = 0; i < 3; i++) Do(host, "UIFunctions.BuyShipConfirm", "UIFunctions.BuyShip");
		Do(host, "UIFunctions.BuyShipConfirm");
		Assert.Equal("Insufficient Renown", ui.shipyardError.Text);
		DatabaseShipData bought = host.scene.Get<Database>().rnDatabaseShipData[3];
		Assert.Equal(50000 - 3 * bought.shipCost, dc.currentRenown);
		Assert.Equal(3, dc.playerShipClasses.Count(c => c == bought.classID));
		Assert.Equal(bought.classID, dc.playerShipClasses[slot]);
		// A new ship lies in location 0 with the full ammunition of her class.
		Assert.Equal(new[] { 0, bought.primaryAmmo, bought.secondaryAmmo, bought.torpedoAmmo },
			new[] { dc.playerShipLocations[slot], dc.playerPrimaryAmmo[slot], dc.playerSecondaryAmmo[slot], dc.playerTorpedoAmmo[slot] });

		// Next Turn shows each encounter of the turn (pressed again, it is declined), then ends the turn
		Do(host, "UIFunctions.DismissShipyardError", "DynamicCampaign.LeaveShipyard");
		// Each press shows or declines an encounter, or ends the turn; 20 presses bound the loop.
		for (int i = 0; i < 20 && dc.campaignTurn < 2; i++) Do(host, "DynamicCampaign.NextTurn");
		Assert.Equal(2, dc.campaignTurn);
		Assert.True(Shown(host, "renownDisplay: 11 September 1939 / Renown 3,200"));
		int[] classes = dc.playerShipClasses, locations = dc.enemyShipLocations, weather = dc.zoneWeather;

		host = Play.Restart();
		dc = host.scene.Get<DynamicCampaign>();
		Do(host, "UIFunctions.CampaignSelect", "MissionManager.Chain2");
		Assert.Equal(2, dc.campaignTurn);
		Assert.Equal(3200, dc.currentRenown);
		Assert.Equal(classes, dc.playerShipClasses);
		Assert.Equal(locations, dc.enemyShipLocations);
		Assert.Equal(weather, dc.zoneWeather);
		Assert.Equal(bought.primaryAmmo, dc.playerPrimaryAmmo[slot]);

		Do(host, "MissionManager.BackToMain", "UIFunctions.CampaignSelect", "MissionManager.Chain3");
		Assert.True(File.Exists(Application.persistentDataPath + "/kmcampaignInfo.dat"));
		// The Kriegsmarine campaign reads the Kriegsmarine ship array itself, not a copy.
		Assert.Same(host.scene.Get<Database>().kmDatabaseShipData, dc.playerDatabaseShipData);
		Assert.True(Shown(host, "renownDisplay: 3 January 1941 / Renown 50,000"));
		Assert.Empty(Engine.Errors);
	}

	// A new Royal Navy campaign: Hood sails to zone 39 and meets Altmark there
	static readonly string[] hoodToAltmark = { "UIFunctions.CampaignSelect", "MissionManager.Chain2", "DynamicCampaign.ZoneDelegate 0",
		"DynamicCampaign.ShipToggle 0", "DynamicCampaign.ZoneDelegate 39", "DynamicCampaign.NextTurn" };

	// Altmark's fleet slot (32; her roster row holds her class, 15) is marked as met this turn; sunk, her slot is
	// free and she is not met again
	[Fact]
	public void MerchantSunkInTheCampaignStaysSunk() {
		Host host = Play.Start();
		DynamicCampaign dc = host.scene.Get<DynamicCampaign>();
		Do(host, hoodToAltmark);
		// Only slot 32 holds 0 in enemyLastDisturbed.
		Assert.Equal(new[] { 32 }, Enumerable.Range(0, dc.enemyLastDisturbed.Length).Where(s => dc.enemyLastDisturbed[s] == 0));
		// The battle is left at once, and the next turn clears slot 32 to -1 and brings up no
		// combat box.
		Do(host, "MissionManager.LoadMission", "UIFunctions.QuitLevel", "UIFunctions.WithdrawAll", "UIFunctions.CleanupLevel", "DynamicCampaign.NextTurn");
		Assert.Equal(-1, dc.enemyShipClasses[32]);
		Assert.False(dc.combatBox.activeSelf);
		Assert.Equal(1, dc.eMerchantsSunk);
	}

	// The combat box's Auto Resolve: the action report lists both sides, then the turn goes on
	[Fact]
	public void EncounterAutoResolved() {
		Host host = Play.Start();
		DynamicCampaign dc = host.scene.Get<DynamicCampaign>();
		Do(host, hoodToAltmark);
		Assert.True(Shown(host, "Auto Resolve: Auto Resolve"));
		Do(host, "DynamicCampaign.AutoResolve");
		// The end-level screen moved to (-500, 1, 0) is the action report showing.
		Assert.Equal(new Vector3(-500f, 1f, 0f), host.scene.Get<UIFunctions>().endLevelScreen.position);
		Assert.True(Shown(host, "shipClassNameAllies: BC Hood") && Shown(host, "shipClassNameAxis: MS Altmark"));
		Do(host, "DynamicCampaign.EndAutoResolve");
		// After auto resolve the campaign is still on turn 1, and nothing has been sunk.
		Assert.Equal(1, dc.campaignTurn);
		Assert.Equal(0, dc.eMerchantsSunk);
	}
}
