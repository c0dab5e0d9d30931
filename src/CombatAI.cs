/*
 * Runs the enemy's turn one ship and one step at a time. EnemyResponse first moves a ship, and
 * later attacks with it once its takenaction reaches 2. Attack tries weapons in a fixed order:
 * depth charges, air strike, torpedoes, main guns, then secondary guns. An empty result ends the
 * ship's action through GameDataManager.PlayersTurn and ActionDone. The shared engaged flag
 * switches Steer from formation zigzags to steering on the closest player ship. Sightings, shots
 * and strikes set it, and nothing here clears it.
 */
using UnityEngine;
using System.Collections;

// The enemy's side of the battle: its turns and the figures the rest of the game reads.
public class CombatAI : MonoBehaviour {

	public UIFunctions uifunctions;

	public Vessel[] enemyVessels = new Vessel[0];
	public StarShell[] starshells = new StarShell[0];

	public bool engaged;		// someone has fired or been hit: formations break up and fight
	public bool aggressive;		// the enemy fights on whatever it loses
	public bool disengage;		// the whole enemy fleet withdraws
	public int shipsMoving;
	public float globalSpeed;	// formation speed in knots while not engaged
	public float globalCRudderAngle = -100f;	// convoy / escort rudder this turn, -100 = not chosen yet
	public float globalERudderAngle = -100f;
	public int turnsSinceLastFormationZig;

	public bool playertorpchecked;
	public bool enemytorpchecked;
	public int totalTorpsinWater;
	public int torpsDone;

	public Color currentAmbient;

	const float escapeDistance = 83.2f;	// beyond this a withdrawing ship leaves the battle

	// Index in GameDataManager.playervesselsonlevel of the live player vessel closest to this one.
	// mode "A": any vessel, "S": vessels on the surface only.
	public int ClosestPlayerVessel(Vessel activeVessel, string mode) {
		// When no player vessel qualifies, index 0 is returned anyway, so callers check the result
		// with IsVesselInCombat where it matters.
		int closest = 0;
		float best = float.MaxValue;
		for (int i = 0; i < GameDataManager.playervesselsonlevel.Length; i++) {
			Vessel v = GameDataManager.playervesselsonlevel[i];
			if (!IsVesselInCombat(v) || (mode == "S" && v.submerged)) {
				continue;
			}
			float d = Vector3.Distance(v.transform.position, activeVessel.transform.position);
			if (d < best) {
				best = d;
				closest = i;
			}
		}
		return closest;
	}

	public bool IsVesselInCombat(Vessel activeVessel) {
		// A ship sent off by Withdraw fails this test, because it is both marked disengaged and
		// deactivated.
		return !activeVessel.isSinking && !activeVessel.isCapsizing && !activeVessel.shipData.disengaged && activeVessel.gameObject.activeSelf;
	}

	// Strength of the enemy fleet against the player's: warship tonnage still fighting, less flooding.
	public float fleetFactor() {
		float enemy = FleetStrength(GameDataManager.enemyvesselsonlevel);
		float player = FleetStrength(GameDataManager.playervesselsonlevel);
		// With no player warship tonnage left, this returns 10 instead of dividing by zero.
		if (player <= 0f) {
			return 10f;
		}
		return enemy / player;
	}

	float FleetStrength(Vessel[] vessels) {
		float total = 0f;
		foreach (Vessel v in vessels) {
			if (!IsVesselInCombat(v) || v.shipData.isMerchant) {
				continue;
			}
			DatabaseShipData data = v.whichNavy == 0 ? uifunctions.database.rnDatabaseShipData[v.shipData.classID] : uifunctions.database.kmDatabaseShipData[v.shipData.classID];
			// Flooding scales tonnage down linearly. A 10000-ton ship at 0.25 flooding counts as
			// 7500, and flooding of 1 or more counts as 0.
			total += data.displacement * Mathf.Clamp01(1f - v.vesselTotalFlooding);
		}
		return total;
	}

	// One step of an enemy ship's turn, started by UIFunctions.CompleteAction after it raised takenaction:
	// takenaction 1 moves the ship (the Vessel hands back when the move ends), 2 fires at the closest player ship.
	public IEnumerator EnemyResponse(Vessel activeVessel, float delay, int index) {
		yield return new WaitForSeconds(delay);

		// With the AI off, before turn 0, or for a ship out of combat, both steps are marked done
		// and control passes straight back.
		if (MissionManager.noAI || GameDataManager.turnNumber < 0 || !IsVesselInCombat(activeVessel)) {
			activeVessel.takenaction = 2;
			uifunctions.CompleteAction();
			yield break;
		}

		Vessel target = GameDataManager.playervesselsonlevel[ClosestPlayerVessel(activeVessel, "A")];
		float distance = Vector3.Distance(activeVessel.transform.position, target.transform.position);
		if (!engaged && IsVesselInCombat(target) && target.detected && distance < target.shipData.visualRange) {
			engaged = true; //enemy sighted
		}
		// aggressive overrides both the ship's own disengage order and the fleet-wide one.
		bool flee = (activeVessel.shipData.disengage || disengage) && !aggressive;
		string name = activeVessel.shipData.shipDesignation + " " + activeVessel.shipData.shipname;

		if (activeVessel.takenaction < 2) {
			// A fleeing ship leaves only once it is beyond escapeDistance or below depth tier 1.
			// Until then it keeps steering away.
			if (flee && (distance > escapeDistance || (activeVessel.submerged && activeVessel.submarineFunctions.currentDepth > 1))) {
				Withdraw(activeVessel);
				uifunctions.enemyactionText.Text = name + " Withdraws";
				// Withdrawing ends the ship's action the same way an empty attack does, not
				// through CompleteAction.
				GameDataManager.PlayersTurn = false;
				GameDataManager.ActionDone = true;
				yield break;
			}
			// The movement step runs repairs, a depth change, steering and smoke before MoveShip
			// starts the move.
			uifunctions.RepairSubsystems(activeVessel);
			if (activeVessel.isSubmarine) {
				SubmarineDepth(activeVessel);
			}
			Steer(activeVessel, target, flee);
			if (flee && activeVessel.damagesystem.canSmoke) {
				uifunctions.VesselSetSmoke(activeVessel, true); //smoke covers the withdrawal
			} else if (activeVessel.damagesystem.smokeCounter > 0) {
				uifunctions.VesselSetSmoke(activeVessel, false);
			}
			shipsMoving = 0;
			uifunctions.MoveShip(activeVessel);
			uifunctions.enemyactionText.Text = name;
			yield break;
		}

		// This is the attack step, reached when takenaction is 2.
		string action = Attack(activeVessel);
		if (action == string.Empty) {
			GameDataManager.PlayersTurn = false;
			GameDataManager.ActionDone = true;
		} else {
			uifunctions.enemyactionText.Text = name + " " + action;
		}
	}

	void Withdraw(Vessel activeVessel) {
		activeVessel.shipData.disengaged = true;
		activeVessel.takenaction = 2;
		activeVessel.SleepVessel();
		activeVessel.wakeObject.SetActive(false);
		activeVessel.gameObject.SetActive(false);
		// A withdrawn ship is counted with the enemy's sunk ships.
		GameDataManager.enemysunk++;
	}

	void SubmarineDepth(Vessel activeVessel) {
		int depth = activeVessel.submarineFunctions.currentDepth;
		bool hunted = false;
		foreach (Vessel v in GameDataManager.playervesselsonlevel) {
			// The submarine counts as hunted if any in-combat player ship carrying depth charges
			// is within 16.6 units.
			if (IsVesselInCombat(v) && v.shipData.hasDepthCharges && Vector3.Distance(v.transform.position, activeVessel.transform.position) < 16.6f) {
				hunted = true;
			}
		}
		// A hunted or disengaging submarine dives while shallower than tier 3. Otherwise it
		// surfaces from anywhere below tier 1.
		if ((hunted || activeVessel.shipData.disengage) && depth < 3) {
			uifunctions.DiveSub(activeVessel);
		} else if (!hunted && !activeVessel.shipData.disengage && depth > 1) {
			uifunctions.SurfaceSub(activeVessel);
		}
	}

	// Sets navdata: x = rudder per second, y = 1 (ahead).
	void Steer(Vessel activeVessel, Vessel target, bool flee) {
		float rudder;
		if (!engaged) {
			// Merchants and escorts share one zig, because globalCRudderAngle copies the escort
			// angle. After more than 3 turns since the last zig there is a 50% chance of a new
			// angle between -20 and 20.
			if (globalERudderAngle == -100f) { //the first ship to move this turn chooses the formation's zig
				globalERudderAngle = 0f;
				if (turnsSinceLastFormationZig > 3 && Random.value < 0.5f) {
					globalERudderAngle = Random.Range(-20f, 20f);
					turnsSinceLastFormationZig = 0;
				}
				globalCRudderAngle = globalERudderAngle;
			}
			rudder = activeVessel.shipData.isMerchant ? globalCRudderAngle : globalERudderAngle;
		} else {
			float bearing = uifunctions.GetBearingToVessel(activeVessel, target);
			// side is the sign of the bearing, so a target at -40 degrees gives -1.
			float side = bearing < 0f ? -1f : 1f;
			float range = GetAttackRange(activeVessel);
			if (flee || activeVessel.shipData.isMerchant || activeVessel.hasAirWings) {
				// The ship turns hard away from the target's side. It holds straight when the
				// target is more than 150 degrees off, that is, nearly astern.
				rudder = Mathf.Abs(bearing) > 150f ? 0f : -side * 30f; //turn away
			} else if (target.submerged && activeVessel.shipData.hasDepthCharges) {
				rudder = bearing; //hunt the submarine
			} else if (Vector3.Distance(activeVessel.transform.position, target.transform.position) > range) {
				rudder = bearing; //close the range
			} else if (activeVessel.isSubmarine) {
				rudder = bearing; //bow tubes on
			} else {
				// Example: a bearing of 40 gives 40 - 90 = -50, which is clamped to -30 and turns
				// the target toward the beam.
				rudder = bearing - side * 90f; //bring the broadside to bear
			}
		}
		// The rudder is clamped to ±30 and then divided by turnModifier. A modifier of 2 turns 30
		// into 15.
		activeVessel.navdata = new Vector3(Mathf.Clamp(rudder, -30f, 30f) / activeVessel.turnModifier, 1f, 0f);
	}

	float GetAttackRange(Vessel activeVessel) {
		if (activeVessel.hasTorpedoes && (activeVessel.isSubmarine || !activeVessel.hasGuns)) {
			// torpedoRange is divided by 300.52 to get the units used by Attack's range check,
			// then cut to 60%. For example, 6000 becomes about 19.97, then about 11.98.
			return activeVessel.torpedoSource.torpedoRange / 300.52f * 0.6f;
		}
		if (activeVessel.hasGuns) {
			return activeVessel.gunSource.maxRange * 0.6f;
		}
		return 20f;
	}

	// Fires the best weapon at the closest player ship; returns what was done, empty when nothing.
	string Attack(Vessel activeVessel) {
		Vessel nearest = GameDataManager.playervesselsonlevel[ClosestPlayerVessel(activeVessel, "A")];
		// Depth charges need system 26 at 0, a submerged target within 4 units, and either
		// detection or sonar.
		if (nearest.submerged && activeVessel.shipData.hasDepthCharges && activeVessel.damagesystem.damageArrayValues[26] == 0
			&& Vector3.Distance(activeVessel.transform.position, nearest.transform.position) < 4f && (nearest.detected || activeVessel.shipData.hasSonar)) {
			DropDepthCharges(activeVessel, nearest);
			return "Depth Charges";
		}
		// Guns and torpedoes only aim at surface ships, so this target can differ from the
		// submarine checked above.
		Vessel target = GameDataManager.playervesselsonlevel[ClosestPlayerVessel(activeVessel, "S")];
		float distance = Vector3.Distance(activeVessel.transform.position, target.transform.position);
		// The attack ends empty if the target is out of combat, submerged, undetected or smoking.
		// It also ends empty if the target lies beyond its own visualRange.
		if (!IsVesselInCombat(target) || target.submerged || !target.detected || target.damagesystem.isSmoking || distance > target.shipData.visualRange) {
			return string.Empty;
		}
		if (AirStrike(activeVessel, target)) {
			return "Air Strike";
		}
		bool surfaced = !activeVessel.submerged;
		// Torpedoes need the firer surfaced or at tier 1 or shallower, and the target in range. A
		// surface ship with guns uses them only 40% of the time; otherwise it falls through to
		// guns.
		bool canTorpedo = activeVessel.hasTorpedoes && (surfaced || activeVessel.submarineFunctions.currentDepth <= 1)
			&& distance < activeVessel.torpedoSource.torpedoRange / 300.52f
			&& (!activeVessel.hasGuns || activeVessel.isSubmarine || Random.value < 0.4f);
		if (canTorpedo && FireTorpedoes(activeVessel, target)) {
			return "Torpedoes Away";
		}
		// A submerged submarine never fires guns.
		if (!surfaced) {
			return string.Empty;
		}
		if (activeVessel.hasGuns && distance < activeVessel.gunSource.maxRange && FireGuns(activeVessel, activeVessel.gunSource, 0, target, distance)) {
			return "Firing";
		}
		if (activeVessel.hasSecondaryGuns && distance < activeVessel.secondaryGunSource.maxRange && FireGuns(activeVessel, activeVessel.secondaryGunSource, 1, target, distance)) {
			return "Firing";
		}
		return string.Empty;
	}

	// The side's land-based strike, flown at the target as the player's (action 14): one a turn, called by its first ship in combat.
	bool AirStrike(Vessel activeVessel, Vessel target) {
		AircraftManager air = uifunctions.aircraftmanager;
		bool allies = activeVessel.whichNavy == 0;
		// Each side's strike counter is used only by the first in-combat ship in enemyVessels, so
		// only one ship per side can launch.
		if ((allies ? air.alliesAirStrikes : air.axisAirStrikes) == 0 || activeVessel != System.Array.Find(enemyVessels, IsVesselInCombat)) {
			return false;
		}
		if (allies) {
			air.alliesAirStrikes--;
		} else {
			air.axisAirStrikes--;
		}
		// Loadout 1 starts at height 1000.2 and the others at 1005.
		air.startHeight = (allies ? air.alliesStrikeLoadout : air.axisStrikeLoadout) == 1 ? 1000.2f : 1005f; //torpedo bombers come in low
		float heading = activeVessel.transform.eulerAngles.y + uifunctions.GetBearingToVessel(activeVessel, target) + 180f; //facing away from the attack, made from the ship's side
		Vector3 aim = new Vector3(target.transform.position.x, air.startHeight, target.transform.position.z);
		GameObject aircraft = ObjectPoolManager.CreatePooled(allies ? air.alliesStrikeAircraft : air.axisStrikeAircraft, aim, Quaternion.Euler(0f, heading, 0f));
		uifunctions.AircraftCamera(aircraft.transform, false, aircraft.GetComponent<Aircraft>().startcameradist);
		engaged = true;
		return true;
	}

	bool FireGuns(Vessel activeVessel, GunSource guns, int weapon, Vessel target, float distance) {
		float bearing = uifunctions.GetBearingToVessel(activeVessel, target);
		// The range is stretched by the solution modifier. For example, 10 units with a modifier
		// of 0.1 aims at 11.
		float aimDistance = distance * (1f + uifunctions.CalculateSolutionModifier(activeVessel, target, bearing));
		float elevation = uifunctions.GetGunElevationToDistance(guns, aimDistance);
		// A result of 0 means no mount bears, so nothing fires and Attack tries the next weapon.
		if (uifunctions.CheckWeaponOnTarget(activeVessel, bearing, elevation, true, weapon) == 0f) {
			return false;
		}
		float heading = activeVessel.transform.eulerAngles.y + bearing;
		Vector3 origin = new Vector3(activeVessel.transform.position.x, 1000f, activeVessel.transform.position.z);
		// The distance marker is placed at the aim point, along the firing heading at height 1000.
		uifunctions.distanceMarker.transform.position = origin + Quaternion.Euler(0f, heading, 0f) * Vector3.forward * aimDistance;
		GameObject shell = activeVessel.whichNavy == 0 ? uifunctions.alliesProjectile : uifunctions.axisProjectile;
		uifunctions.FireGuns(activeVessel, shell, -elevation, Quaternion.Euler(-elevation, heading, 0f), guns, false);
		uifunctions.ShotHistoryUpdate(activeVessel, elevation, guns);
		SetTarget(activeVessel, target);
		return true;
	}

	bool FireTorpedoes(Vessel activeVessel, Vessel target) {
		TorpedoSource torps = activeVessel.torpedoSource;
		Vector2 solution = uifunctions.CalculateTorpedoSolution(activeVessel, target);
		// The solution bearing is converted from 0..360 to -180..180, so 270 becomes -90.
		float bearing = solution.y > 180f ? solution.y - 360f : solution.y;
		torps.torpedoNumber = 0;
		if (uifunctions.CheckWeaponOnTarget(activeVessel, bearing, 0f, false, 2) == 0f) {
			return false;
		}
		// Only the first launcher in the pattern fires, and it empties all its loaded tubes at
		// once.
		int launcher = torps.torpedoSourcePattern[0];
		int count = torps.numberOfLoadedTubes[launcher];
		if (count == 0) {
			return false;
		}
		Vector3 aim = target.transform.position;
		for (int i = 0; i < count; i++) {
			torps.torpedoSourcePattern[i] = launcher;
			// Each torpedo is offset 2 degrees from the next, centred on the bearing. Three
			// torpedoes get -2, 0 and 2; four get -3, -1, 1 and 3.
			torps.torpedoBearings[i] = activeVessel.transform.eulerAngles.y + bearing + (i - (count - 1) / 2f) * 2f; //a small spread
			torps.torpedoTypePattern[i] = 0;
			torps.torpedoTargetLocations[i] = new Vector3(aim.x, 1000.002f, aim.z);
		}
		torps.numberOfLoadedTubes[launcher] = 0;
		torps.torpedoNumber = count;
		GameObject torpedo = activeVessel.whichNavy == 0 ? uifunctions.alliesTorpedo : uifunctions.axisTorpedo;
		for (int i = 0; i < count; i++) {
			uifunctions.StartCoroutine(uifunctions.SpawnTorpedo(activeVessel, torpedo, i, 999.98f));
		}
		// Firing from the surface reveals the ship.
		if (!activeVessel.submerged) {
			activeVessel.detected = true;
		}
		SetTarget(activeVessel, target);
		return true;
	}

	void DropDepthCharges(Vessel activeVessel, Vessel target) {
		// The charges are set to the target's current tier depth and spawn 0.5 above it, capped at
		// 1000.
		float depth = target.submarineFunctions.depthTiers[target.submarineFunctions.currentDepth];
		Vector3 mount = activeVessel.shipData.depthChargeMount.position;
		GameObject charges = ObjectPoolManager.CreatePooled(activeVessel.whichNavy == 0 ? uifunctions.allies_DepthChargeArray : uifunctions.axis_DepthChargeArray,
			new Vector3(mount.x, Mathf.Min(depth + 0.5f, 1000f), mount.z), Quaternion.Euler(0f, activeVessel.transform.eulerAngles.y, 0f));
		charges.GetComponent<Projectile_DepthCharge>().dcExplodeDepth = depth;
		engaged = true;
	}

	void SetTarget(Vessel activeVessel, Vessel target) {
		// turnsOnTarget counts consecutive shots at the same vessel index; switching targets
		// resets it to 1.
		if (activeVessel.lastTargetVesselIndex == target.shipData.vesselListIndex) {
			activeVessel.turnsOnTarget++;
		} else {
			activeVessel.turnsOnTarget = 1;
		}
		activeVessel.lastTarget = target;
		activeVessel.lastTargetVesselIndex = target.shipData.vesselListIndex;
		engaged = true;
	}
}
