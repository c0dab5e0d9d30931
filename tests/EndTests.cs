using System.Linq;
using UnityEngine;
using Xunit;
using static Play;

// The end of a battle: quit, scuttle, disengage, withdraw, the action report, back to the menus
[Collection("scene")]
public class EndTests
{
	// A single battle for that navy, the AI off, the player moving first
	internal static Host Battle(int mission, int navy = 0) {
		Host host = Play.Start();
		// aidisabledButton 1 turns the AI off. Setting initiativeButton to the player's navy lets
		// the player move first.
		Do(host, "MissionManager.InitialiseMissions", "MissionManager.MissionDelegate " + mission, "MissionManager.whichnavyButton = " + navy,
			"MissionManager.NextMission", "MissionManager.initiativeButton = " + navy, "MissionManager.aidisabledButton = 1", "MissionManager.LoadMission");
		return host;
	}

	// The report's status of each ship of a side, and tonnage lost
	static string[] Report(UIFunctions ui, bool allies) {
		// Only active rows hold a ship.
		return ui.actionReportRosterObjects.Where(r => r.gameObject.activeSelf).Select(r => (allies ? r.statusPointsAllies : r.statusPointsAxis).Text).ToArray();
	}

	[Fact]
	public void QuitAsksThenEndsWithTheReport() {
		Host host = Battle(10);
		UIFunctions ui = host.scene.Get<UIFunctions>();
		Vessel[] vessels = GameDataManager.playervesselsonlevel.Concat(GameDataManager.enemyvesselsonlevel).ToArray();
		Do(host, "UIFunctions.QuitLevel");
		// The dialogue box is shown and put away by moving it; these two positions are the places
		// relied on.
		Assert.Equal(new Vector3(-500f, 1f, 0f), ui.dialogueBox.transform.position);
		Assert.False(ui.HUDholder.activeSelf || ui.withdrawButton.activeSelf);	// the enemy is afloat
		Assert.Equal("Scuttle Edinburgh", ui.scuttleIndividualShip.Text);
		Do(host, "UIFunctions.QuitLevelNo");
		Assert.Equal(new Vector3(-480f, -250f, 0f), ui.dialogueBox.transform.position);
		Assert.True(ui.HUDholder.activeSelf);

		Do(host, "UIFunctions.QuitLevel", "UIFunctions.QuitLevelYes");
		Assert.Equal(new Vector3(-500f, 1f, 0f), ui.endLevelScreen.position);
		// There is one row per ship, status then tonnage on the next line, both empty for a ship
		// with nothing to report.
		Assert.Equal(new[] { "Medium\n", "\n", "\n" }, Report(ui, true));	// Edinburgh's torpedo damage
		Assert.Equal("Score 0", ui.earnedText.Text + " " + ui.earnedPoints.Text);

		Do(host, "UIFunctions.CleanupLevel");
		Assert.True(host.scene.Get<MissionManager>().missionGUI.activeSelf);
		// The vessels were taken before cleanup. Unity's == reports destroyed objects as null,
		// which Assert.Null would not see.
		Assert.All(vessels, v => Assert.True(v == null));
	}

	// Each ship scuttled in turn: the turn is DONE and ends the battle, the tonnage lost the score
	[Fact]
	public void ScuttledOneByOneTheBattleEnds() {
		Host host = Battle(10);
		UIFunctions ui = host.scene.Get<UIFunctions>();
		// One ship is scuttled at a time; "wait 2" lets each one go before the next quit.
		for (int i = 0; i < 3; i++) Do(host, "UIFunctions.QuitLevel", "UIFunctions.ScuttleIndividualShip", "wait 2");
		Assert.Equal("DONE", ui.completeActionText.Text);
		Do(host, "UIFunctions.CompleteAction");
		Assert.Equal(new[] { "Scuttled\n9,100", "Scuttled\n1,405", "Scuttled\n1,405" }, Report(ui, true));
		// Scuttled tonnage is lost: 9,100 + 1,405 + 1,405 = 11,910, taken off the score.
		Assert.Equal("-11,910", ui.earnedPoints.Text);
	}

	// Edinburgh (8 kn) is too slow to leave; with the option, a hostile within 83.2 keeps a ship in; ScuttleShip spares those gone
	[Fact]
	public void DisengageThenScuttleTheRest() {
		Host host = Battle(10);
		UIFunctions ui = host.scene.Get<UIFunctions>();
		bool[] options = host.scene.Get<GameDataManager>().optionsSettings;
		Assert.False(ui.disengageButton.activeSelf);	// not three turns in smoke
		Do(host, "UIFunctions.DisengageShip");
		Assert.Equal("Minimum 10kn required to leave combat", ui.USNactionTextlocal.Text);
		// This option is the one that keeps a ship in while a hostile is within 83.2.
		options[9] = true;
		Do(host, "GameDataManager.CurrentAction = 23", "UIFunctions.DoAction", "wait 2", "UIFunctions.DisengageShip");
		Assert.Equal("Hostile vessel too close", ui.USNactionTextlocal.Text);
		// With the option off again, the second ship leaves.
		options[9] = false;
		Do(host, "UIFunctions.DisengageShip");
		// Index 1 is the ship that left. ScuttleShip skips her, so her row stays empty.
		Vessel foresight = GameDataManager.playervesselsonlevel[1];
		Assert.True(foresight.shipData.disengaged && !foresight.gameObject.activeSelf);
		Do(host, "wait 2", "UIFunctions.QuitLevel", "UIFunctions.ScuttleShip");
		// 9,100 + 1,405 were scuttled, and the disengaged ship's row is blank.
		Assert.Equal(new[] { "Scuttled\n9,100", "\n", "Scuttled\n1,405" }, Report(ui, true));
	}

	// A submarine sees through the periscope; no hostile within 16.6, she may leave, whatever the option; then the turn is DONE
	[Fact]
	public void SubmarinePeriscopeThenDisengages() {
		Host host = Battle(12, 1);
		UIFunctions ui = host.scene.Get<UIFunctions>();
		Do(host, "UIFunctions.binoculars = 1", "UIFunctions.ZoomViewButton");
		Assert.True(ui.periscopeMask.activeSelf && !ui.binocularMask.activeSelf && ui.disengageButton.activeSelf);
		// The option is on, and still she leaves, because no hostile lies within 16.6.
		host.scene.Get<GameDataManager>().optionsSettings[9] = true;
		Do(host, "UIFunctions.DisengageShip");
		Assert.True(GameDataManager.playervesselsonlevel[0].shipData.disengaged);
		Assert.Equal("DONE", ui.completeActionText.Text);
	}

	// Every enemy sunk: the quit choice offers to withdraw; the tonnage sunk is the score
	[Fact]
	public void EnemySunkWithdrawScores() {
		Host host = Battle(10);
		UIFunctions ui = host.scene.Get<UIFunctions>();
		// SinkShip on the first compartment sinks each ship outright, without a shot.
		foreach (Vessel v in GameDataManager.enemyvesselsonlevel) v.bouyancyCompartments[0].SinkShip(v, false);
		Do(host, "UIFunctions.QuitLevel");
		Assert.Equal("Withdraw", ui.withdrawButton.activeSelf ? ui.withdrawText.Text : null);
		Do(host, "UIFunctions.WithdrawAll");
		Assert.Equal(new[] { "Sunk\n2,223", "Sunk\n2,600", "Sunk\n2,600" }, Report(ui, false));
		// The score is the tonnage sunk: 2,223 + 2,600 + 2,600 = 7,423.
		Assert.Equal("7,423", ui.earnedPoints.Text);
	}

	// A campaign battle won: the tonnage sunk is shared out among the ships as XP and earned as renown, and saved
	[Fact]
	public void CampaignBattleEarnsXPAndRenownAndIsSaved() {
		Host host = Play.Start();
		DynamicCampaign dc = host.scene.Get<DynamicCampaign>();
		Do(host, "UIFunctions.CampaignSelect", "MissionManager.Chain2");
		// This runs at most 30 turns, stopping as soon as the combat box opens.
		for (int i = 0; i < 30 && !dc.combatBox.activeSelf; i++) Do(host, "DynamicCampaign.NextTurn");
		Do(host, "MissionManager.LoadMission");
		Vessel[] players = GameDataManager.playervesselsonlevel;
		float[] xp = players.Select(v => dc.playerXP[v.shipData.rosterIndex]).ToArray();
		int[] shells = players.Select(v => dc.playerPrimaryAmmo[v.shipData.rosterIndex]).ToArray();
		int renown = dc.currentRenown;
		foreach (Vessel v in GameDataManager.enemyvesselsonlevel) v.bouyancyCompartments[0].SinkShip(v, false);
		Do(host, "UIFunctions.QuitLevel", "UIFunctions.WithdrawAll");
		GameDataManager data = host.scene.Get<GameDataManager>();
		// This is integer division over merchant and warship tonnage, with the remainder dropped:
		// 7,423 over 3 ships gives 2,474 each.
		int sunk = data.totalenemytonnagesunk, share = (sunk + data.totalenemymerchanttonnagesunk) / players.Length;
		Assert.True(sunk > 0);
		Assert.Equal(renown + sunk, dc.currentRenown);
		for (int i = 0; i < players.Length; i++) Assert.Equal(xp[i] + share, dc.playerXP[players[i].shipData.rosterIndex]);
		Assert.Equal(shells, players.Select(v => dc.playerPrimaryAmmo[v.shipData.rosterIndex]));	// none fired, none gained
		Do(host, "UIFunctions.CleanupLevel");
		Assert.True(dc.filterBar.activeSelf);

		// Restart keeps the same saves folder, so the renown read back comes from what the
		// battle's end saved.
		host = Play.Restart();
		Do(host, "UIFunctions.CampaignSelect", "MissionManager.Chain2");
		Assert.Equal(renown + sunk, host.scene.Get<DynamicCampaign>().currentRenown);
	}

	// A campaign battle against a merchant: its roster row holds its class, which the battle and the report read
	[Fact]
	public void CampaignBattleWithAMerchant() {
		Host host = Play.Start();
		Do(host, "UIFunctions.CampaignSelect", "MissionManager.Chain2", "DynamicCampaign.ZoneDelegate 0", "DynamicCampaign.ShipToggle 0",
			"DynamicCampaign.ZoneDelegate 39", "DynamicCampaign.NextTurn", "MissionManager.LoadMission");
		Assert.Equal("Altmark", GameDataManager.enemyvesselsonlevel.Single().shipData.shipname);
		Do(host, "UIFunctions.QuitLevel", "UIFunctions.ScuttleShip", "wait 3", "UIFunctions.CompleteAction");
		// The class shown in the report comes from the same roster row the battle read.
		Assert.Equal("MS Altmark\n", host.scene.Get<UIFunctions>().actionReportRosterObjects[0].shipClassNameAxis.Text);
	}
}
