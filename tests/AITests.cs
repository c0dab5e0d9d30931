using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// The enemy's turns (CombatAI), in custom battles started through the host
[Collection("scene")]
public class AITests
{
	// A custom battle: the setup lines choose the ships (and AI off), then the battle is launched
	static Host Battle(params string[] setup) {
		// Seeded before anything else, so the battle's random rolls repeat from run to run.
		Random.InitState(15);
		Host host = Play.Start();
		host.Do("MissionManager.InitialiseMissions");
		host.Do("MissionManager.NextMission");
		foreach (string line in setup) host.Do(line);
		host.Do("MissionManager.LoadMission");
		// If the enemy has the initiative, its moves run here, before the test gets the player's
		// ship.
		UntilPlayersTurn(host, null);
		return host;
	}

	// Runs the game until the HUD is back for the player or the battle is over, calling watch each frame
	static void UntilPlayersTurn(Host host, System.Action watch) {
		UIFunctions ui = host.scene.Get<UIFunctions>();
		// Bounded at 10000 frames, so a turn that never comes back fails the test instead of
		// hanging it.
		for (int frame = 0; frame < 10000; frame++) {
			Engine.Frame();
			if (watch != null) watch();
			// && binds before ||, so a finished battle (turnNumber below 0) returns at once;
			// otherwise the HUD must be slid back above 42 with the ship name shown.
			if (GameDataManager.turnNumber < 0 || GameDataManager.PlayersTurn && ui.HUD.transform.localPosition.y > 42f && ui.currentShipName.gameObject.activeSelf) return;
		}
		Assert.Fail("the player's turn did not come back");
	}

	// The player's ship ends its turn: Done for each of its two actions
	static void PassTurn(Host host, System.Action watch) {
		// Stops early once the battle is no longer running. The action is set to 23 again before
		// each press.
		for (int i = 0; i < 2 && GameDataManager.turnNumber > 0; i++) {
			host.Do("GameDataManager.CurrentAction = 23");
			host.Do("UIFunctions.DoAction");
			UntilPlayersTurn(host, watch);
		}
	}

	// Each text the enemy action bar shows, in order
	static System.Action Texts(UIFunctions ui, List<string> seen) {
		// Only changes are kept and blanks skipped, so a text held for many frames is listed once;
		// A, blank, A is listed twice.
		string text = "";
		return () => {
			if (ui.enemyactionText.Text != text && ui.enemyactionText.Text != "") seen.Add(ui.enemyactionText.Text);
			text = ui.enemyactionText.Text;
		};
	}

	static readonly string[] kgvBismarck = { "MissionManager.AddRN", "UIFunctions.BuyShipConfirm", "MissionManager.AddKM", "UIFunctions.BuyShipConfirm" };

	// After the player's actions each enemy ship in turn moves, then fires at the player's ship; then the HUD comes back
	[Fact]
	public void EnemyShipsMoveThenFireOneAfterTheOther() {
		// The third purchase steps the KM list once past Bismarck, the Gneisenau the expected
		// texts name.
		Host host = Battle(kgvBismarck.Concat(new[] { "MissionManager.AddKM", "UIFunctions.NextShip", "UIFunctions.BuyShipConfirm" }).ToArray());
		UIFunctions ui = host.scene.Get<UIFunctions>();
		Vessel kgv = GameDataManager.playervesselsonlevel[0];
		Vessel[] enemy = GameDataManager.enemyvesselsonlevel;
		Vector3 start = enemy[0].transform.position;
		List<string> seen = new List<string>();
		bool[] moving = new bool[enemy.Length];
		System.Action texts = Texts(ui, seen);
		PassTurn(host, () => {
			for (int i = 0; i < enemy.Length; i++) {
				// Counted on the frame moveAhead turns on, so one move is listed once however long
				// it lasts.
				if (enemy[i].moveAhead && !moving[i]) seen.Add(enemy[i].shipData.shipname + " moves");
				moving[i] = enemy[i].moveAhead;
			}
			texts();
		});
		// Bismarck's firing comes before Gneisenau moves: the ships act one after the other, not
		// together.
		Assert.Equal(new[] { "Bismarck moves", "BB Bismarck", "BB Bismarck Firing", "Gneisenau moves", "BC Gneisenau", "BC Gneisenau Firing" }, seen);
		Assert.NotEqual(start, enemy[0].transform.position);
		Assert.All(enemy, v => Assert.Same(kgv, v.lastTarget));
		// Each ship's action count is back to 0 once the HUD returns, ready for the next turn.
		Assert.All(enemy, v => Assert.Equal(0, v.takenaction));
		Assert.Equal(0, kgv.takenaction);
		Assert.Empty(Engine.Errors);
	}

	// With AI off (the custom battle's toggle) the enemy ship neither moves nor fires, turn after turn
	[Fact]
	public void WithAIOffTheEnemyDoesNothing() {
		Host host = Battle(kgvBismarck.Concat(new[] { "MissionManager.aidisabledButton = 1" }).ToArray());
		UIFunctions ui = host.scene.Get<UIFunctions>();
		Vessel bismarck = GameDataManager.enemyvesselsonlevel[0];
		Vector3 start = bismarck.transform.position;
		Quaternion heading = bismarck.transform.rotation;
		List<string> seen = new List<string>();
		System.Action texts = Texts(ui, seen);
		bool moved = false;
		// Two turns, so a ship that only stays idle on the first turn would still fail.
		for (int turn = 0; turn < 2; turn++) {
			// moved collects every frame, so even a one-frame moveAhead counts.
			PassTurn(host, () => { texts(); moved |= bismarck.moveAhead; });
			Assert.True(GameDataManager.PlayersTurn);
			Assert.Equal(0, bismarck.takenaction);
		}
		Assert.True(MissionManager.noAI);
		Assert.False(moved);
		Assert.Empty(seen);
		Assert.Equal(start, bismarck.transform.position);
		Assert.Equal(heading, bismarck.transform.rotation);
		Assert.Null(bismarck.lastTarget);
		Assert.Empty(Engine.Errors);
	}

	// An enemy ship ordered to disengage runs; beyond 83.2 units of the player's ships it withdraws, and the battle ends
	[Fact]
	public void TheBattleEndsWhenTheLastEnemyWithdraws() {
		Host host = Battle(kgvBismarck);
		UIFunctions ui = host.scene.Get<UIFunctions>();
		Vessel kgv = GameDataManager.playervesselsonlevel[0], bismarck = GameDataManager.enemyvesselsonlevel[0];
		host.Do("Bismarck.disengage = true");
		// Bismarck keeps her own height and stands 82 units straight along +z of King George V,
		// just inside the 83.2 limit.
		bismarck.transform.position = kgv.transform.position + new Vector3(0f, bismarck.transform.position.y - kgv.transform.position.y, 82f);
		// Heading 45 degrees is half turned away; the run should bring her round towards 0,
		// straight away along +z.
		bismarck.transform.rotation = Quaternion.Euler(0f, 45f, 0f);
		List<string> seen = new List<string>();
		System.Action texts = Texts(ui, seen);
		PassTurn(host, texts);
		float range = Vector3.Distance(kgv.transform.position, bismarck.transform.position);
		// One turn's run takes her past 83.2 but no further than 86.
		Assert.InRange(range, 83.2f, 86f);
		Assert.InRange(bismarck.transform.eulerAngles.y, 0f, 45f);
		Assert.True(bismarck.gameObject.activeSelf);
		// Past the limit she is still afloat after this turn; she only withdraws on the next.
		Assert.Equal(1, GameDataManager.turnNumber);

		PassTurn(host, texts);
		// Two seconds let the withdrawal finish before the checks.
		Engine.Run(2f);
		Assert.Equal("BB Bismarck Withdraws", seen.Last());
		Assert.False(bismarck.gameObject.activeSelf);
		Assert.True(bismarck.shipData.disengaged);
		// A withdrawn ship counts in enemysunk; with the last enemy gone, the battle ends.
		Assert.Equal(1, GameDataManager.enemysunk);
		Assert.Equal("DONE", ui.completeActionText.Text);
		host.Do("UIFunctions.CompleteAction");
		Assert.False(ui.HUDholder.activeSelf);
		Assert.Equal(new Vector3(-500f, 1f, 0f), ui.endLevelScreen.position);
		Assert.Empty(Engine.Errors);
	}

	// A withdrawing enemy ship lays smoke on each move; when the fleet no longer withdraws, the smoke stops
	[Fact]
	public void AWithdrawingEnemyLaysSmoke() {
		Host host = Battle(kgvBismarck);
		DamageSystem bismarck = GameDataManager.enemyvesselsonlevel[0].damagesystem;
		// This order goes to the whole fleet through CombatAI, not to one ship as in the test
		// above.
		host.Do("CombatAI.disengage = true");
		PassTurn(host, null);
		PassTurn(host, null);
		Assert.True(bismarck.isSmoking);
		// Two withdrawing turns give two turns of smoke.
		Assert.Equal(2, bismarck.smokedFor);
		host.Do("CombatAI.disengage = false");
		PassTurn(host, null);
		Assert.False(bismarck.isSmoking);
		Assert.Empty(Engine.Errors);
	}

	// The enemy's land-based strikes: its first ship calls one in at the player's ship each turn
	[Fact]
	public void TheEnemyFliesItsLandBasedStrikes() {
		// Three land-based strikes granted to the enemy; one flown leaves the 2 checked below.
		Host host = Battle(kgvBismarck.Concat(new[] { "MissionManager.kmPlanes = 3" }).ToArray());
		UIFunctions ui = host.scene.Get<UIFunctions>();
		List<string> seen = new List<string>();
		System.Action texts = Texts(ui, seen);
		bool flown = false;
		// The flag stays true once any enemy aircraft has been airborne in any frame.
		PassTurn(host, () => { texts(); flown |= GameDataManager.enemyinair > 0; });
		Assert.Equal(new[] { "BB Bismarck", "BB Bismarck Air Strike" }, seen);
		Assert.True(flown);
		Assert.Equal(2, host.scene.Get<AircraftManager>().axisAirStrikes);
		Assert.Empty(Engine.Errors);
	}

	// A ship sunk weighs the fleets (fleetFactor: warship tonnage afloat, enemy to player): far the stronger, the enemy
	// fights on whatever it loses; far the weaker, its ships disengage
	[Fact]
	public void ASinkingMakesTheStrongerFleetAggressiveAndTheWeakerDisengage() {
		// The list ends on AddKM without confirming, so each case steps through the KM classes
		// before buying its second enemy ship.
		string[] twoKGV = { "MissionManager.AddRN", "UIFunctions.BuyShipConfirm", "MissionManager.AddRN", "UIFunctions.BuyShipConfirm", "MissionManager.AddKM", "UIFunctions.BuyShipConfirm", "MissionManager.AddKM" };
		Host host = Battle(twoKGV.Concat(new[] { "UIFunctions.NextShip", "UIFunctions.BuyShipConfirm" }).ToArray());
		CombatAI ai = host.scene.Get<CombatAI>();
		// Two King George Vs against this pair weigh nearly even, so only the sinking can tip the
		// balance.
		Assert.InRange(ai.fleetFactor(), 0.95f, 1.05f);
		Vessel pow = GameDataManager.playervesselsonlevel[1];
		pow.bouyancyCompartments[0].SinkShip(pow, false);
		Assert.True(ai.aggressive);

		// Seven steps choose a far weaker second ship, so losing Bismarck leaves the enemy far the
		// weaker.
		host = Battle(twoKGV.Concat(Enumerable.Repeat("UIFunctions.NextShip", 7)).Concat(new[] { "UIFunctions.BuyShipConfirm" }).ToArray());
		ai = host.scene.Get<CombatAI>();
		host.scene.Get<GameDataManager>().optionsSettings[9] = true;
		Vessel bismarck = GameDataManager.enemyvesselsonlevel[0], destroyer = GameDataManager.enemyvesselsonlevel[1];
		bismarck.bouyancyCompartments[0].SinkShip(bismarck, false);
		Assert.False(ai.aggressive);
		// The surviving enemy ship is ordered to disengage, not just the fleet marked as not
		// aggressive.
		Assert.True(destroyer.shipData.disengage);
		Assert.Empty(Engine.Errors);
	}
}
