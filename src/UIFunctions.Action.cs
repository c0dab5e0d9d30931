/*
 * Carries out the player's chosen action for the active vessel and sets up the HUD for it.
 * SwitchHUD maps an action number to a HUD layout: guns, torpedoes, special/ASW, aircraft or
 * submarine controls. DoAction reads GameDataManager.CurrentAction and the active slot, then
 * updates detection and action counters. It then fires, launches, dives or moves, and ends by
 * hiding the targeting HUD. Most paths share static state in GameDataManager plus this class's
 * fireTorpedoes, moveAction and autoNextTimer fields. The smoke, ASW-depth, max-speed and
 * SurfaceSub helpers serve DoAction and other callers.
 */
using UnityEngine;
using System;

public partial class UIFunctions : MonoBehaviour {

	/// <summary>
	/// Branches are tested in ascending order, so each range is 0–4 guns, 5–9 torpedoes, 10–12
	/// special, 13 launch aircraft, 14 airstrike, 15–19 air wing ops, and everything from 20 up is
	/// submarine/escort controls. Negative values such as -1 fall into the gun branch.
	/// </summary>
	private void SwitchHUD (int currentAction) {
		// The ASW marker is hidden first so that only actions 11 and 12 turn it back on below.
		asw_marker.SetActive(false);
		if (currentAction < 5) {
			firecontrol.gameObject.SetActive(true);
			SwitchToGuns();
			SolutionUpdate();
		} else if (currentAction < 10) {
			firecontrol.gameObject.SetActive(true);
			SwitchToTorpedoes();
			SolutionUpdate();
		} else if (currentAction < 13) {
			firecontrol.gameObject.SetActive(false);
			// The two specActions panels are toggled as a pair: [1] for actions 10–12 and [0] for
			// 20 and above.
			specActions[0].SetActive(false);
			specActions[1].SetActive(true);
			SwitchToSpecial();
			if ((currentAction == 11) || (currentAction == 12)) { //ASW or Sonar
				asw_marker.SetActive(true);
			}
		} else if (currentAction == 13) { //Launch Aircraft
			firecontrol.gameObject.SetActive(false);
			SwitchToAircraft();
			if (aircraftmanager.GetFirstAirstrike(GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].airwingsource) < 0) { // no airstrike available so use Bomb
				// This overwrites the global selection, so DoAction will later dispatch to case 15
				// instead of 13. SwitchToAircraft is called again after the change.
				GameDataManager.CurrentAction = 15; //bomb mission
				SwitchToAircraft();
			} else { // airstrike available
				SwitchToAirStrike();
			}
		} else if (currentAction == 14) { //morale bomb
			firecontrol.gameObject.SetActive(false);
			SwitchToAirStrike();
		} else if (currentAction < 20) { //Air Wing operations
			firecontrol.gameObject.SetActive(false);
			SwitchToAircraft();
		} else {
			firecontrol.gameObject.SetActive(false);
			specActions[0].SetActive(true);
			specActions[1].SetActive(false);
			SwitchToSpecial();
		}
	}

	/// <summary>
	/// Runs the currently selected action once; the early returns below skip the HUD teardown at
	/// the end, which leaves the HUD up for another try. With more than one touch the call is
	/// ignored, except for exactly two touches while dragging a torpedo bearing under action 5.
	/// </summary>
	private void DoAction () {
		if (Input.touchCount > 1) {
			if (GameDataManager.CurrentAction == 5 && grabBox2.IsDragging && Input.touchCount == 2) { //allow for setting torpedo bearings
			} else {
				return;
			}
		}
		// While fireTorpedoes is 1 the player is laying bearings one at a time, so the readouts
		// are kept instead of cleared on each placement.
		if (fireTorpedoes != 1) {
			targetInfo.Text = string.Empty;
			USNactionTextlocal.Text = string.Empty;
			sonarReadout.Text = string.Empty;
		}
		GameDataManager.lastcamerazoom = ManualCameraZoom.distance;
		GameObject activeVesselObj = GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].gameObject;
		Vessel activeVessel = GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot];
		// A sinking or capsizing vessel is forced to action 23, which reaches the Done case below
		// and ends its turn. When playersunk equals the fleet size, the whole player turn is
		// closed.
		if (activeVessel.isSinking || activeVessel.isCapsizing) {
			activeVessel.takenaction = 2;
			GameDataManager.CurrentAction = 23; //Done
			if (GameDataManager.playerNumberofShips == GameDataManager.playersunk) {
				completeActionText.Text = "DONE";
				EnemyActionDisplay.gameObject.SetActive(false);
				GameDataManager.PlayersTurn = false;
				GameDataManager.turnNumber = -6;
			}
		}
		if ((activeVessel.shipData.shipDesignation == "HK") && (!activeVessel.detected)) {
			// Random.value lies in [0,1], so each call on an undetected HK vessel reveals it
			// roughly one time in twenty.
			if (UnityEngine.Random.value < 0.05f) { //5% chance
				activeVessel.detected = true;
			}
		}
		// Submerged vessels lose detection when no enemy is within 30 units. dist starts at 500,
		// so with no enemies listed the vessel also becomes undetected. For example, a nearest
		// enemy at 40 clears detection, while one at 25 leaves it unchanged.
		if (activeVessel.submerged) {
			float dist = 500f;
			for (int i = 0; i < GameDataManager.enemyvesselsonlevel.Length; i++) {
				float tempdist = Vector3.Distance(activeVessel.transform.position, GameDataManager.enemyvesselsonlevel[i].transform.position);
				if (tempdist < dist) {
					dist = tempdist;
				}
			}
			if (dist > 30f) {
				activeVessel.detected = false;
			}
		}
		// -1 is the move action and is never stored as lastActionTaken.
		if (GameDataManager.CurrentAction != -1) {
			activeVessel.lastActionTaken = GameDataManager.CurrentAction;
		}
		// Minesweepers count two per action, reaching 2 after one action, which is the value other
		// branches set for a vessel that has finished.
		activeVessel.takenaction++;
		if (activeVessel.shipData.shipDesignation == "MS") { //minesweeper
			activeVessel.takenaction++;
		}
		currentPosition = activeVesselObj.transform.position;
		// selAction is a local copy so starshell and torpedo-type remapping below do not alter
		// GameDataManager.CurrentAction.
		int selAction = GameDataManager.CurrentAction;
		Quaternion shotRot;
		GameObject activeRound;
		if ((selAction >= 0) && (selAction < 5)) {
			// The returned modifier is kept globally for later hit calculation; 0 means no gun
			// bears on the target and the shot is refused.
			GameDataManager.gunsontargetmodifier = CheckWeaponOnTarget(activeVessel, activeVessel.CurrentHeading, activeVessel.CurrentElevation, true, activeVessel.shipID);
			if (GameDataManager.gunsontargetmodifier == 0) {
				USNactionTextlocal.Text = "No Guns on Target";
				return;
			} else if (activeVessel.submerged) {
				USNactionTextlocal.Text = "Cannot fire gun when submerged";
				return;
			}
			bool isStarshell = false;
			// A starshell (action 4) is fired from the main guns (0), or from the secondary
			// battery (2) when the vessel has one.
			if (selAction == 4) {
				isStarshell = true;
			}
			if (isStarshell) {
				selAction = 0;
				if (activeVessel.hasSecondaryGuns) {
					selAction = 2;
				}
			}
			// 0–1 select the main battery and 2–3 the secondary. The shell prefab is chosen by
			// playerNavy, with 1 taking the axis projectile.
			if (selAction < 2) { //main guns
				float gunCalibre = activeVessel.gunSource.gunCalibre;
				float fireForce = activeVessel.gunSource.fireForce;
				// Elevation is negated because a positive Euler x rotation in Unity pitches the
				// forward vector downward.
				float activegunelev = -activeVessel.CurrentElevation;
				GameObject localshell = alliesProjectile;
				if (GameDataManager.playerNavy == 1) {
					localshell = axisProjectile;
				}
				shotRot = Quaternion.Euler(activegunelev, bearinglabels[0].transform.eulerAngles.y, 0);
				FireGuns(activeVessel, localshell, activegunelev, shotRot, activeVessel.gunSource, isStarshell);
				// Starshells are left out of the shot history so they do not affect the
				// fall-of-shot record.
				if (!isStarshell) {
					ShotHistoryUpdate(activeVessel, activeVessel.CurrentElevation, activeVessel.gunSource);
				}
			} else if (selAction < 4) {
				float gunCalibre = activeVessel.secondaryGunSource.gunCalibre;
				float fireForce = activeVessel.secondaryGunSource.fireForce;
				float activegunelev = -activeVessel.CurrentElevation;
				GameObject localshell = alliesProjectile;
				if (GameDataManager.playerNavy == 1) {
					localshell = axisProjectile;
				}
				shotRot = Quaternion.Euler(activegunelev, bearinglabels[0].transform.eulerAngles.y, 0);
				FireGuns(activeVessel, localshell, activegunelev, shotRot, activeVessel.secondaryGunSource, isStarshell);
				if (!isStarshell) {
					ShotHistoryUpdate(activeVessel, activeVessel.CurrentElevation, activeVessel.secondaryGunSource);
				}
			}
			// Firing guns reveals the vessel and puts the enemy combat AI into its engaged state.
			if (!activeVessel.detected) { // only iIf undetected because if detected then gun rate won't matter
				activeVessel.detected = true;
			}
			if (!combatai.engaged) {
				combatai.engaged = true;
			}
		} else {
			// Non-gun actions use a level rotation taken only from the yaw of the main bearing
			// label.
			shotRot = Quaternion.Euler(0, bearinglabels[0].transform.eulerAngles.y, 0);
			int isHardAttack = 0;
			// Actions 6–9 are torpedo variants: torpedoType becomes 1–4 (for example, 8 gives 3)
			// and the action is then handled as 5. A plain 5 keeps whatever torpedoType was last
			// set.
			if ((selAction > 5) && (selAction < 10)) {
				torpedoType = selAction - 5;
				selAction = 5;
			}
			switch (selAction) {
				case 5: //torpedoes
					// Mode 1 records a single bearing into slot torpedoNumber and advances the
					// count. It then returns early so the HUD stays up for the next bearing. A
					// modifier of 0 or -12 refuses the bearing and resets the mode to 0.
					if (fireTorpedoes == 1) {
						GameDataManager.gunsontargetmodifier = CheckWeaponOnTarget(activeVessel, activeVessel.CurrentHeading, activeVessel.CurrentElevation, false, activeVessel.shipID);
						if (GameDataManager.gunsontargetmodifier == 0) {
							USNactionTextlocal.Text = "No Torpedoes on Target";
							fireTorpedoes = 0;
							return;
						} else if (GameDataManager.gunsontargetmodifier == -12) {
							USNactionTextlocal.Text = "Torpedo Tubes Empty";
							fireTorpedoes = 0;
							return;
						}
						activeVessel.torpedoSource.torpedoLines[activeVessel.torpedoSource.torpedoNumber] = ObjectPoolManager.CreatePooled(torpedoLine, bearinglabels[0].transform.position, Quaternion.Euler(0, bearinglabels[0].transform.eulerAngles.y, 0));
						activeVessel.torpedoSource.torpedoLines[activeVessel.torpedoSource.torpedoNumber].SetActive(true);
						bearinglabels[1].SetActive(false);
						activeVessel.torpedoSource.torpedoBearings[activeVessel.torpedoSource.torpedoNumber] = bearinglabels[0].transform.eulerAngles.y;
						activeVessel.torpedoSource.torpedoTypePattern[activeVessel.torpedoSource.torpedoNumber] = torpedoType;
						// Only the marker's x and z are kept; the height is fixed.
						activeVessel.torpedoSource.torpedoTargetLocations[activeVessel.torpedoSource.torpedoNumber] = new Vector3(distanceMarker.transform.position.x, 1000.002f, distanceMarker.transform.position.z);
						activeVessel.torpedoSource.torpedoNumber++;
						// store vertical targeting if at a sub
						if (activeVessel.lastTarget != null) {
							if (activeVessel.lastTarget.submerged) {
								// The index is torpedoNumber - 1 because the count was already
								// advanced for this bearing.
								activeVessel.torpedoSource.torpedoSubTarget[activeVessel.torpedoSource.torpedoNumber - 1] = true;
							}
						}
						return;
					} else if (fireTorpedoes == 2) {
						if (activeVessel.torpedoSource.torpedoNumber == 0) {
							USNactionTextlocal.Text = "No torpedo bearings set";
							return;
						} else {
							for (int i = 0; i < activeVessel.torpedoSource.torpedoNumber; i++) {
								ObjectPoolManager.DestroyPooled(activeVessel.torpedoSource.torpedoLines[i]);
							}
							GameObject torpedoObj;
							if (activeVessel.whichNavy == 0) {
								torpedoObj = alliesTorpedo;
							} else {
								torpedoObj = axisTorpedo;
							}
							GameDataManager.followIJN = false;
							float dropDepth = 999.98f;
							for (int i = 0; i < activeVessel.torpedoSource.torpedoNumber; i++) {
								StartCoroutine(SpawnTorpedo(activeVessel, torpedoObj, i, dropDepth));
							}
							GameDataManager.currentProjectileType = 0;
							followIJNButton.Hide(true);
							fireTorpedoes = 0;
							// Firing torpedoes reveals the vessel only if it is on the surface.
							if (!activeVessel.detected) {
								if (!activeVessel.submerged) {
									activeVessel.detected = true;
								}
							}
						}
					}
					break;
				case 10: //Depth Charge
					// Damage slot 26 is shared by depth charges, hedgehog and squid, so the same
					// repair and destroyed checks gate all three.
					if (activeVessel.damagesystem.damageArrayValues[26] > 0) { //Check Depth Charges not repairing
						USNactionTextlocal.Text = "Repairing Depth Charges";
						return;
					} else if (activeVessel.damagesystem.damageArrayValues[26] == -10) { //Check Depth Charges not destroyed
						USNactionTextlocal.Text = "Depth Charges destroyed";
						return;
					} else {
						// GetASWDepth returns x as the detonation depth and y as the spawn height,
						// just above the nearest enemy sub.
						Vector2 dcDetonationDepth = GetASWDepth();
						GameObject activeDepthCharge = allies_DepthChargeArray;
						if (GameDataManager.playerNavy == 1) {
							activeDepthCharge = axis_DepthChargeArray;
						}
						Vector3 spawnPosition = new Vector3(activeVessel.shipData.depthChargeMount.position.x, dcDetonationDepth.y, activeVessel.shipData.depthChargeMount.position.z);
						activeDepthCharge = ObjectPoolManager.CreatePooled(activeDepthCharge, spawnPosition, activeVesselObj.transform.rotation);
						// Slerp with t = 1 returns the second rotation, so the charge keeps only
						// the ship's yaw and is levelled.
						activeDepthCharge.transform.rotation = Quaternion.Slerp(activeDepthCharge.transform.rotation, Quaternion.Euler(0, activeDepthCharge.transform.eulerAngles.y, 0), 1f);
						Projectile_DepthCharge activeDepthChargeScript = activeDepthCharge.GetComponent<Projectile_DepthCharge>();
						activeDepthChargeScript.dcExplodeDepth = dcDetonationDepth.x;
						if (GameDataManager.followIJN) {
							ManualCameraZoom.distance = 6f;
						}
					}
					break;
				// Unlike depth charges, the hedgehog spawns at the ASW marker position. It always
				// uses the allied prefab, whatever the player's navy.
				case 11: //HH Rocket
					if (activeVessel.damagesystem.damageArrayValues[26] > 0) { //Check Hedgehog not repairing
						USNactionTextlocal.Text = "Repairing Hedgehog";
						return;
					} else if (activeVessel.damagesystem.damageArrayValues[26] == -10) { //Check Hedgehog not destroyed
						USNactionTextlocal.Text = "Hedgehog destroyed";
						return;
					} else {
						Vector2 dcDetonationDepth = GetASWDepth();
						Vector3 spawnPosition = new Vector3(asw_marker.transform.position.x, dcDetonationDepth.y, asw_marker.transform.position.z);
						GameObject activeDepthCharge = allies_HedgeHogArray;
						activeDepthCharge = ObjectPoolManager.CreatePooled(activeDepthCharge, spawnPosition, Quaternion.identity);
						activeDepthCharge.transform.rotation = Quaternion.Slerp(activeDepthCharge.transform.rotation, Quaternion.Euler(0, activeVesselObj.transform.eulerAngles.y, 0), 1f);
						Projectile_DepthCharge activeDepthChargeScript = activeDepthCharge.GetComponent<Projectile_DepthCharge>();
						activeDepthChargeScript.dcExplodeDepth = dcDetonationDepth.x;
						autoNextTimer = 1f;
						if (GameDataManager.followIJN) {
							ManualCameraZoom.distance = 6f;
						}
					}
					break;
				// Squid follows the hedgehog path but leaves autoNextTimer unchanged.
				case 12: //Squid
					if (activeVessel.damagesystem.damageArrayValues[26] > 0) { //Check Squid not repairing
						USNactionTextlocal.Text = "Repairing Squid";
						return;
					} else if (activeVessel.damagesystem.damageArrayValues[26] == -10) { //Check Squid not destroyed
						USNactionTextlocal.Text = "Squid destroyed";
						return;
					} else {
						Vector2 dcDetonationDepth = GetASWDepth();
						Vector3 spawnPosition = new Vector3(asw_marker.transform.position.x, dcDetonationDepth.y, asw_marker.transform.position.z);
						GameObject activeDepthCharge = allies_SquidArray;
						activeDepthCharge = ObjectPoolManager.CreatePooled(activeDepthCharge, spawnPosition, Quaternion.identity);
						activeDepthCharge.transform.rotation = Quaternion.Slerp(activeDepthCharge.transform.rotation, Quaternion.Euler(0, activeVesselObj.transform.eulerAngles.y, 0), 1f);
						Projectile_DepthCharge activeDepthChargeScript = activeDepthCharge.GetComponent<Projectile_DepthCharge>();
						activeDepthChargeScript.dcExplodeDepth = dcDetonationDepth.x;
						if (GameDataManager.followIJN) {
							ManualCameraZoom.distance = 6f;
						}
					}
					break;
				case 13: //Launch One Aircraft
					// Each single launch uses up one aircraft from the current strike's available
					// count.
					if (activeVessel.airwingsource.airStrikesAvailable[activeVessel.airwingsource.currentStrike] <= 0) { //Check strikes available
						USNactionTextlocal.Text = "No aircraft in Wing available";
						return;
					} else {
						activeVessel.airwingsource.airStrikesAvailable[activeVessel.airwingsource.currentStrike]--;
						cancelprojectilebutton.active = true;
						GameDataManager.currentProjectileType = 1;
						followIJNButton.Hide(true);
						// The aircraft faces 180° from the yaw of bearing label 2. The force is
						// then applied in the spawned body's local frame, scaled by aircraftSpeed.
						shotRot = Quaternion.Euler(0, bearinglabels[2].transform.eulerAngles.y + 180f, 0);
						activeRound = aircraftmanager.GetAircraftLaunched(activeVessel);
						activeRound = ObjectPoolManager.CreatePooled(activeRound, new Vector3(bearinglabels[2].transform.position.x, aircraftmanager.startHeight, bearinglabels[2].transform.position.z), shotRot);
						Vector3 localProjectileDirection = transform.TransformDirection(transform.forward);
						activeRound.rigidbody.velocity = Vector3.zero;
						activeRound.rigidbody.AddRelativeForce(localProjectileDirection * (aircraftmanager.aircraftSpeed));
						GameDataManager.currentProjectile = activeRound;
						aircraftmanager.currentAirStrikeAircraft = activeRound.GetComponent<Aircraft>();
						aircraftmanager.currentAirStrikeAircraft.takeoffVessel = activeVessel;
						AircraftCamera(activeRound.transform, true, aircraftmanager.currentAirStrikeAircraft.startcameradist);
						// Aircraft launches wait 4 seconds before auto-advancing, against 1 for
						// most other actions, presumably giving the aircraft camera time to
						// follow.
						autoNextTimer = 4f;
					}
					break;
				case 14: //Launch Airstrike
					// Land-based strikes are counted per navy. When a navy's count reaches zero,
					// SetLandBasedStrikes(false) is called.
					if ((GameDataManager.playerNavy == 0) && (aircraftmanager.alliesAirStrikes == 0)) {
						USNactionTextlocal.Text = "No aircraft available";
						return;
					} else if ((GameDataManager.playerNavy == 1) && (aircraftmanager.axisAirStrikes == 0)) {
						USNactionTextlocal.Text = "No aircraft available";
						return;
					} else {
						int planeLoadout = 0;
						GameObject planeprefab = aircraftmanager.alliesStrikeAircraft;
						if (GameDataManager.playerNavy == 0) {
							aircraftmanager.alliesAirStrikes--;
							planeLoadout = aircraftmanager.alliesStrikeLoadout;
							if (aircraftmanager.alliesAirStrikes == 0) {
								SetLandBasedStrikes(false);
							}
						} else {
							aircraftmanager.axisAirStrikes--;
							planeLoadout = aircraftmanager.axisStrikeLoadout;
							if (aircraftmanager.axisAirStrikes == 0) {
								SetLandBasedStrikes(false);
							}
							planeprefab = aircraftmanager.axisStrikeAircraft;
						}
						// The start height and speed are written into the shared aircraftmanager
						// before spawning, so later single launches read these values too.
						aircraftmanager.startHeight = 1005f;
						aircraftmanager.aircraftSpeed = 65f;
						if (planeLoadout == 1) { // for strikes from carriers, aircraft are loaded in hangar
							aircraftmanager.startHeight = 1000.2f;
						}
						cancelprojectilebutton.active = true;
						GameDataManager.currentProjectileType = 1;
						followIJNButton.Hide(true);
						shotRot = Quaternion.Euler(0, bearinglabels[2].transform.eulerAngles.y + 180f, 0);
						planeprefab = ObjectPoolManager.CreatePooled(planeprefab, new Vector3(bearinglabels[2].transform.position.x, aircraftmanager.startHeight, bearinglabels[2].transform.position.z), shotRot);
						Vector3 localProjectileDirection = transform.TransformDirection(transform.forward);
						planeprefab.rigidbody.velocity = Vector3.zero;
						planeprefab.rigidbody.AddRelativeForce(localProjectileDirection * (aircraftmanager.aircraftSpeed));
						GameDataManager.currentProjectile = planeprefab;
						Aircraft activeAircraft = GameDataManager.currentProjectile.GetComponent<Aircraft>();
						aircraftmanager.currentAirStrikeAircraft = planeprefab.GetComponent<Aircraft>();
						AircraftCamera(planeprefab.transform, true, aircraftmanager.currentAirStrikeAircraft.startcameradist);
						autoNextTimer = 4f;
					}
					break;
				case 15: //Prepare new Air Wing
					// airWingStatus uses 0 for in the hangar, 1 for on deck and 2 for launched.
					// The checks run in order: wing status, then burning or flight-deck repair
					// (slot 11 > 0), then a destroyed deck (-10).
					if (activeVessel.airwingsource.airWingStatus[activeVessel.airwingsource.currentWing] != 0) { //Check Air Wing is in hanger
						USNactionTextlocal.Text = aircraftmanager.airWingNames[activeVessel.airwingsource.currentWing] + " Wing already in the air";
						return;
					} else if (activeVessel.damagesystem.isBurning || (activeVessel.damagesystem.damageArrayValues[11] > 0)) {
						USNactionTextlocal.Text = "Air Operations suspended"; // If ship is burning or flight deck has suffered damage
						return;
					} else if (activeVessel.damagesystem.damageArrayValues[11] == -10) {
						USNactionTextlocal.Text = "Flight Deck out of commission";
						return;
					}
					activeVessel.airwingsource.wingOnDeck = activeVessel.airwingsource.currentWing; //set the wing
					activeVessel.airwingsource.airWingStatus[activeVessel.airwingsource.currentWing] = 1; //set wing as out on flight deck
					activeVessel.airwingsource.airWingLoadout[activeVessel.airwingsource.currentWing] = activeVessel.airwingsource.currentLoadout;
					activeVessel.airwingsource.SetAirwing(activeVessel.airwingsource.wingOnDeck, true, true);
					aircraftmanager.CheckAirWingActions();
					// lastActionTaken was set to 15 above, so this makes it 16, the number of the
					// launch-from-deck case.
					activeVessel.lastActionTaken++;
					GameDataManager.ActionDone = true;
					GameDataManager.PlayersTurn = false;
					autoNextTimer = 1f;
					break;
				case 16: //Launch Air Wing from Deck
					if (activeVessel.damagesystem.isBurning || (activeVessel.damagesystem.damageArrayValues[11] > 0)) {
						USNactionTextlocal.Text = "Air Operations suspended"; // If ship is burning or flight deck has suffered damage
						return;
					} else if (activeVessel.damagesystem.damageArrayValues[11] == -10) {
						USNactionTextlocal.Text = "Flight Deck out of commission";
						return;
					} else if (activeVessel.airwingsource.wingOnDeck == -1) {
						USNactionTextlocal.Text = "Air Operations suspended";
						return;
					}
					GameObject activeLaunch = activeVessel.airwingsource.airWingLaunchObjects[activeVessel.airwingsource.wingOnDeck];
					activeLaunch = ObjectPoolManager.CreatePooled(activeLaunch, activeVessel.airwingsource.catapultPosition.position, activeVessel.airwingsource.catapultPosition.rotation);
					LaunchAircraft activeLaunchScript = activeLaunch.GetComponent<LaunchAircraft>();
					activeLaunchScript.launchedAirwing = activeVessel.airwingsource;
					// The launch object starts at the catapult and is raised by the prefab's own
					// catapultHeight before a fixed forward push of 50.
					activeLaunch.transform.Translate(Vector3.up * activeLaunchScript.catapultHeight);
					Vector3 localLaunchDirection = transform.TransformDirection(transform.forward);
					activeLaunch.rigidbody.velocity = Vector3.zero;
					activeLaunch.rigidbody.AddRelativeForce(localLaunchDirection * (50f));
					activeVessel.airwingsource.wingOnDeck = -1;
					activeVessel.airwingsource.airWingStatus[activeVessel.airwingsource.currentWing] = 2; //set wing as off carrier and ready to be put in hanger once it returns
					aircraftmanager.CheckAirWingActions();
					// Refills this wing's available-aircraft slot with wingSize sorties, which
					// case 13 then draws down one at a time. Case 16 does not end the player's
					// turn.
					activeVessel.airwingsource.airStrikesAvailable[activeVessel.airwingsource.currentWing] = activeVessel.airwingsource.wingSize;
					activeVessel.lastActionTaken = 13; //set last action to normal sortie for subsequent action options
					activeVessel.capableactions[13] = true;
					autoNextTimer = 1f;
					break;
				case 17: //Finish AirWing Ops
					if (activeVessel.damagesystem.isBurning || (activeVessel.damagesystem.damageArrayValues[11] > 0)) {
						USNactionTextlocal.Text = "Air Operations suspended"; // If ship is burning or flight deck has suffered damage
						return;
					} else if (activeVessel.damagesystem.damageArrayValues[11] == -10) {
						USNactionTextlocal.Text = "Flight Deck out of commission";
						return;
					} else if (activeVessel.airwingsource.wingOnDeck != -1) { //check flight deck is clear
						USNactionTextlocal.Text = "Flight Deck not clear";
						return;
					} else if (activeVessel.airwingsource.airWingStatus[activeVessel.airwingsource.currentWing] != 2) { //Check Air Wing is in hanger
						USNactionTextlocal.Text = aircraftmanager.airWingNames[activeVessel.airwingsource.currentWing] + " Wing already in hanger";
						return;
					}
					activeVessel.airwingsource.airWingStatus[activeVessel.airwingsource.currentWing] = 0;
					aircraftmanager.CheckAirWingActions();
					activeVessel.lastActionTaken = 15; //set last action to finish ops for subsequent action options
					GameDataManager.ActionDone = true;
					GameDataManager.PlayersTurn = false;
					autoNextTimer = 1f;
					break;
				case 18: //Abort Prepare New Wing
					// Abort works only while a wing is on deck. It clears the deck, the status and
					// the loadout, then hides the aircraft models.
					if (activeVessel.airwingsource.wingOnDeck == -1) {
						USNactionTextlocal.Text = "No Air Wing being prepared";
						return;
					}
					activeVessel.airwingsource.wingOnDeck = -1;
					activeVessel.airwingsource.airWingStatus[activeVessel.airwingsource.currentWing] = 0; //set wing
					activeVessel.airwingsource.airWingLoadout[activeVessel.airwingsource.currentWing] = 0;
					activeVessel.airwingsource.HideAirwing();
					aircraftmanager.CheckAirWingActions();
					activeVessel.lastActionTaken = 15; //set last action to finish ops for subsequent action options
					GameDataManager.ActionDone = true;
					GameDataManager.PlayersTurn = false;
					autoNextTimer = 1f;
					break;
				case 20: // Submarines - Surface
					// Depth steps run from 0 (surface) through 1 (periscope) to 4 (deepest). This
					// branch relies on the submerged check and does not clamp the depth, unlike
					// SurfaceSub.
					if (!activeVessel.submerged) {
						USNactionTextlocal.Text = "Already on surface";
						return;
					} else {
						activeVessel
.submarineFunctions.currentDepth--;
						activeVessel.surfacing = true;
						if (activeVessel.submarineFunctions.currentDepth == 0) { //at surface
							activeVessel.wakeObject.SetActive(true);
							activeVessel.bowwave.Play();
							activeVessel.submarineFunctions.periWave.Stop();
							activeVessel.wakedirection = 1;
							activeVessel.wakeMoving = true;
							activeVessel.submarineFunctions.enabled = true;
							activeVessel.submarineFunctions.downScope = true;
						}
						if (activeVessel.submarineFunctions.currentDepth == 1) { //at periscope level
							activeVessel.submarineFunctions.enabled = true;
							activeVessel.submarineFunctions.upScope = true;
						}
						activeVessel.moveAhead = true;
					}
					break;
				case 21: // Submarines - Dive
					// A refused dive resets takenaction to 0, undoing the increment made earlier
					// in this call.
					if (activeVessel.submarineFunctions.currentDepth == 4) {
						activeVessel.takenaction = 0;
						USNactionTextlocal.Text = "Already at maximum depth";
						return;
					} else {
						activeVessel.submarineFunctions.currentDepth++;
						activeVessel.diving = true;
						if (activeVessel.submarineFunctions.currentDepth == 1) { //at periscope level
							activeVessel.bowwave.Stop();
							activeVessel.submarineFunctions.periWave.Play();
							activeVessel.wakedirection = -1;
							activeVessel.wakeMoving = true;
							activeVessel.submarineFunctions.enabled = true;
							activeVessel.submarineFunctions.upScope = true;
						} else if (activeVessel.submarineFunctions.currentDepth == 2) { // at 45m
							activeVessel.submarineFunctions.enabled = true;
							activeVessel.submarineFunctions.downScope = true;
							activeVessel.submarineFunctions.periWave.Stop();
						}
					}
					activeVessel.moveAhead = true;
					break;
				case -1: //Move action
					compressMove.gameObject.SetActive(false);
					// moveAction 1 surfaces, 2 dives and 3 lays smoke. Surfacing or diving also
					// drops the binocular view.
					if (moveAction == 1) {
						if (!activeVessel.submerged) {
							USNactionTextlocal.Text = "Already on surface";
							return;
						} else {
							SurfaceSub(activeVessel);
							if (ManualCameraZoom.binoculars) {
								CancelZoom();
							}
						}
					} else if (moveAction == 2) {
						if (activeVessel.submarineFunctions.currentDepth == 4) {
							activeVessel.takenaction = 0;
							USNactionTextlocal.Text = "Already at maximum depth";
							return;
						} else {
							DiveSub(activeVessel);
							if (ManualCameraZoom.binoculars) {
								CancelZoom();
							}
						}
					}
					combatai.shipsMoving = 0;
					// With both fleet-order toggles at state 0 only this vessel moves, and the
					// player's turn is not ended here.
					if ((allMove.StateNum == 0) && (compressMove.StateNum == 0)) { //single ship moved
						activeVessel.currentTurnModifier = activeVessel.turnModifier;
						MoveShip(activeVessel);
						if (moveAction == 3) { //deploy smoke
							activeVessel.takenaction = 2;
							DeploySmoke(activeVessel);
						} else if (activeVessel.damagesystem.smokeCounter > 0) {
							StopSmoke(activeVessel);
						}
					} else { //all move or compress orders, so do all ships
						// The active vessel is set to 1 first so it passes the takenaction < 2
						// filter and is moved inside the loop with the others.
						activeVessel.takenaction = 1;
						for (int i = (GameDataManager.playervesselsonlevel.Length - 1); i >= 0; i--) {
							// Vessels that have finished (takenaction ≥ 2), are sinking or
							// capsizing, or have disengaged are skipped. The rest copy the active
							// vessel's turn modifier and telegraph, and copy its rudder only if
							// their own rudder slot (1) is undamaged.
							if ((GameDataManager.playervesselsonlevel[i].takenaction < 2) && (!GameDataManager.playervesselsonlevel[i].isSinking) && (!GameDataManager.playervesselsonlevel[i].isCapsizing) && (!GameDataManager.playervesselsonlevel[i].shipData.disengaged)) {
								GameDataManager.playervesselsonlevel[i].currentTurnModifier = activeVessel.turnModifier;
								GameDataManager.playervesselsonlevel[i].Telegraphvalue = activeVessel.Telegraphvalue;
								if (GameDataManager.playervesselsonlevel[i].damagesystem.damageArrayValues[1] == 0) { //Check Rudder
									GameDataManager.playervesselsonlevel[i].RudderAngle = activeVessel.RudderAngle;
								}
								GameDataManager.playervesselsonlevel[i].takenaction = 2;
								if (GameDataManager.playervesselsonlevel[i].damagesystem.canSmoke) {
									if (moveAction == 3) { //deploy smoke
										DeploySmoke(GameDataManager.playervesselsonlevel[i]);
									} else if (GameDataManager.playervesselsonlevel[i].damagesystem.smokeCounter > 0) {
										StopSmoke(GameDataManager.playervesselsonlevel[i]);
									}
								}
								MoveShip(GameDataManager.playervesselsonlevel[i]);
							}
						}
						GameDataManager.PlayersTurn = false;
					}
					if (GameDataManager.followIJN) {
						ManualCameraZoom.target = activeVessel.transform;
					}
					autoNextTimer = 1f;
					break;
				case 22: // Disengage Action for escorts / maintaining depth for subs
					// A surfaced vessel below speed 1 cannot disengage. The action resets to -1
					// and the disengage button is hidden.
					if ((activeVessel.shipSpeed.z < 1f) && !activeVessel.submerged) { //must be going at least 10knts and on the surface
						disengageButton.SetActive(false);
						USNactionTextlocal.Text = "Minimum 10kn required to leave combat";
						GameDataManager.CurrentAction = -1; //back to action menu
						return;
					} else {
						activeVessel.shipData.disengaged = true;
						activeVessel.takenaction = 2;
						activeVessel.SleepVessel();
						activeVessel.wakeObject.SetActive(false);
						activeVessel.shipData.disengaged = true;
						activeVessel.gameObject.SetActive(false);
						// A disengaged vessel counts toward playersunk, so the sunk-equals-fleet
						// check at the top treats it as out of the fight.
						GameDataManager.playersunk++;
						GameDataManager.ActionDone = true;
						GameDataManager.PlayersTurn = false;
						autoNextTimer = 1f;
					}
					break;
				case 19: // Maintain Depth
					// Maintain depth toggles the surfacing or diving flag according to whether the
					// vessel is submerged. currentDepth is left unchanged.
					if (activeVessel.submerged) {
						activeVessel.surfacing = true;
						activeVessel.bowwave.Play();
					} else {
						activeVessel.diving = true;
						activeVessel.bowwave.Stop();
					}
					activeVessel.wakeMoving = true;
					break;
				case 23: // Done
					GameDataManager.ActionDone = true;
					GameDataManager.PlayersTurn = false;
					break;
			}
		}
		// Clears every vessel's last reported range so it is recomputed after the action.
		foreach (Vessel allVessel in levelloadmanager.tacticalmap.allVesselsList) {
			allVessel.shipData.lastRangeGiven = -1;
		}
		// Any torpedo preview lines are removed whenever the action is not 5, for example after
		// the player switches to another weapon.
		if (activeVessel.hasTorpedoes && (activeVessel.torpedoSource.torpedoNumber > 0) && (GameDataManager.CurrentAction != 5)) {
			for (int j = 0; j < activeVessel.torpedoSource.torpedoNumber; j++) {
				if (activeVessel.torpedoSource.torpedoLines[j] != null) {
					ObjectPoolManager.DestroyPooled(activeVessel.torpedoSource.torpedoLines[j]);
				}
			}
		}
		if (GameDataManager.CurrentAction != -1) {
			// turnsOnTarget grows while lastTarget's list index matches the stored index;
			// otherwise it restarts at 1. For example, a stored index of 3, a matching target and
			// a count of 2 give 3. The stored index is then taken from currentTarget.
			if (GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].lastTarget != null) {
				if (GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].lastTarget.shipData.vesselListIndex == GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].lastTargetVesselIndex) {
					GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].turnsOnTarget++;
				} else {
					GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].turnsOnTarget = 1;
				}
				GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].lastTargetVesselIndex = currentTarget.shipData.vesselListIndex;
			}
		}
		// HUD teardown runs only when no branch above returned early.
		asw_marker.SetActive(false);
		sonar_marker.SetActive(false);
		firecontrol.gameObject.SetActive(false);
		binoculars.gameObject.SetActive(false);
		cancelTurnButton.SetActive(false);
		splashHistoryButton.gameObject.SetActive(false);
		tacmapHUDbutton.SetActive(false);
		playerDataButton.SetActive(false);
		currentShipName.gameObject.SetActive(false);
		DismissAllSwitches();
		// The bearing tape stays up while the binocular view is active.
		if (!ManualCameraZoom.binoculars) {
			SetBearingTape(false);
		}
		foreach (GameObject bearinglabel in bearinglabels) {
			bearinglabel.active = false;
		}
		// All bearing labels are first turned off through the legacy active flag. Labels 1–3 are
		// then switched off again through SetActive.
		GameDataManager.freeLookMode = 1;
		bearinglabels[1].SetActive(false);
		bearinglabels[2].SetActive(false);
		bearinglabels[3].SetActive(false);
		if (activeVessel.hasTorpedoes || activeVessel.hasAirWings) {
			// The torpedoSource flag is reset for carriers as well as torpedo vessels, so its next
			// check runs again.
			activeVessel.torpedoSource.alreadychecked = false;
		}
	}

	/// <summary>
	/// smokedFor counts consecutive smoke deployments. smokeCounter is set to 2 so that StopSmoke
	/// runs on later non-smoke moves, and laying smoke always reveals the vessel.
	/// </summary>
	void DeploySmoke(Vessel activeVessel) {
		activeVessel.damagesystem.isSmoking = true;
		activeVessel.damagesystem.smokedFor++;
		activeVessel.damagesystem.smokeScreenCollider.enabled = true;
		activeVessel.damagesystem.smoke.Play();
		activeVessel.damagesystem.smokeCounter = 2;
		activeVessel.detected = true;
	}

	/// <summary>
	/// Each call lowers smokeCounter. After a deployment (2), the next two non-smoke moves bring it
	/// to 1 and then 0, after which callers stop calling this.
	/// </summary>
	void StopSmoke(Vessel activeVessel) {
		activeVessel.damagesystem.isSmoking = false;
		activeVessel.damagesystem.smokedFor = 0;
		activeVessel.damagesystem.smoke.Stop();
		activeVessel.damagesystem.smokeScreenCollider.enabled = false;
		activeVessel.damagesystem.smokeCounter--;
	}

	/// <summary>
	/// Returns x as the nearest enemy sub's depth and y as that depth plus 0.5, capped at 1000. For
	/// example, 998 gives y 998.5, while 999.8 gives y 1000.
	/// </summary>
	Vector2 GetASWDepth() {
		Vector2 depths = Vector2.zero;
		float nearestEnemySub = GetNearestEnemySubDepth();
		depths.x = nearestEnemySub;
		nearestEnemySub = nearestEnemySub + 0.5f;
		if (nearestEnemySub > 1000) {
			nearestEnemySub = 1000;
		}
		depths.y = nearestEnemySub;
		return depths;
	}

	/// <summary>
	/// Performs the same state changes as DeploySmoke and StopSmoke, except that switching smoke on
	/// does not mark the vessel detected.
	/// </summary>
	public void VesselSetSmoke (Vessel activeVessel, bool on) {
		if (on) {
			activeVessel.damagesystem.isSmoking = true;
			activeVessel.damagesystem.smokedFor++;
			activeVessel.damagesystem.smokeScreenCollider.enabled = true;
			activeVessel.damagesystem.smoke.Play();
			activeVessel.damagesystem.smokeCounter = 2;
		} else {
			activeVessel.damagesystem.isSmoking = false;
			activeVessel.damagesystem.smokedFor = 0;
			activeVessel.damagesystem.smoke.Stop();
			activeVessel.damagesystem.smokeScreenCollider.enabled = false;
			activeVessel.damagesystem.smokeCounter--;
		}
	}

	/// <summary>
	/// Returns the highest forward speed (shipSpeed.z) of any vessel in the given navy. Because it
	/// starts at 0, an empty navy or one with only stopped or reversing ships returns 0.
	/// </summary>
	public float GetMaxSpeed (int navy) {
		float maxSpeed = 0f;
		foreach (Vessel allVesselsent in levelloadmanager.tacticalmap.allVesselsList) {
			if ((allVesselsent.whichNavy == navy) && (allVesselsent.shipSpeed.z > maxSpeed)) {
				maxSpeed = allVesselsent.shipSpeed.z;
			}
		}
		return maxSpeed;
	}

	public void SurfaceSub (Vessel activeVessel) {
		// Clamped at 0, so calling this on a surfaced vessel keeps depth 0 and replays the surface
		// effects.
		activeVessel.submarineFunctions.currentDepth--;
		if (activeVessel.submarineFunctions.currentDepth < 0) {
			activeVessel.submarineFunctions.currentDepth = 0;
		}
		activeVessel.surfacing = true;
		if (activeVessel.submarineFunctions.currentDepth == 0) { //at surface
			activeVessel.wakeObject.SetActive(true);
			activeVessel.bowwave.Play();
			activeVessel.wakedirection = 1;
			activeVessel.wakeMoving = true;
			activeVessel.submarineFunctions.enabled = true;
			activeVessel.submarineFunctions.downScope = true;
			activeVessel.submarineFunctions.periWave.Stop();
			// Clearing removes periscope-wake particles already emitted, which Stop alone leaves
			// to fade out.
			activeVessel.submarineFunctions.periWave.Clear();
		}
		if (activeVessel.submarineFunctions.currentDepth == 1) { //at periscope level
			activeVessel.submarineFunctions.enabled = true;
			activeVessel.submarineFunctions.upScope = true;
			activeVessel.submarineFunctions.periWave.Play();
		}
	}

}
