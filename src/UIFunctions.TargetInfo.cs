/*
 * Builds the target readout for the player's active vessel: an estimated range, contact type,
 * speed, gun elevations and torpedo timing, written to the GUI and tactical-map labels.
 * GetDistanceToTarget blurs the true range with a random error from CalculateSolutionModifier and
 * caches the result in the target's lastRangeGiven, so later calls return the same figure while
 * that field holds anything but -1. GetTargetInfo fetches that range first, then layers text on
 * top of it; some branches replace the accumulated string outright instead of appending.
 * RadarOnTarget and SpotOnTarget read damage-system slots to decide whether sensors cover a
 * bearing, and both feed the error calculation.
 */
using UnityEngine;
using System;

public partial class UIFunctions : MonoBehaviour {


	/// <summary>
	/// Returns the range shown to the player in world units. A cached lastRangeGiven other than -1
	/// is returned unchanged. Otherwise the true distance is scaled by 1 plus a random modifier in
	/// [-0.15, 0.15]; e.g. a true distance of 40 with modifier 0.1 gives 44.
	/// </summary>
	public float GetDistanceToTarget(Vessel targetVessel) {
		
		Vessel activeVessel = GameDataManager.playervesselsonlevel [GameDataManager.activePlayerSlot];

		float distancetotarget = Vector3.Distance(activeVessel.transform.position,targetVessel.transform.position);
		float bearing = GetBearingToVessel(GameDataManager.playervesselsonlevel [GameDataManager.activePlayerSlot], targetVessel);
		if (targetVessel.shipData.lastRangeGiven != -1) {
			distancetotarget = targetVessel.shipData.lastRangeGiven;
		} else {
			float solution = CalculateSolutionModifier (GameDataManager.playervesselsonlevel [GameDataManager.activePlayerSlot], targetVessel, bearing);
			distancetotarget = distancetotarget * (1.0f + solution);
		
		//target soft coupling modifiers
		if (activeVessel.shotHistoryData.x > 0) {
					// Soft coupling applies only when a shot history exists (x > 0) and radar or a
					// spotter covers the bearing. rangeAmend = (y - 2) * -2, so y = 2 changes
					// nothing, y = 3 shortens the range by 2 and y = 1 lengthens it by 2.
					if (RadarOnTarget (activeVessel, bearing) || SpotOnTarget(activeVessel, bearing)) {
						float rangeAmend = (activeVessel.shotHistoryData.y - 2.0f) *-2.0f;
						if (rangeAmend != 0) {
							distancetotarget = distancetotarget + rangeAmend;
						}
					}
				}
			// The estimate, including any amendment, is cached so the next call takes the early
			// branch and the display does not jitter.
			targetVessel.shipData.lastRangeGiven = distancetotarget;
		}


		return distancetotarget;
		
	}

	/// <summary>
	/// Composes the target readout and writes it to targetInfo and/or highlightdata according to
	/// the two flags, then records the target as current. The range comes first because the
	/// distance text, gun elevations and torpedo rangefinding all derive from it.
	/// </summary>
	public void GetTargetInfo(Vessel targetVessel, bool guidisplay, bool tacmapdisplay) {

		Vessel activeVessel = GameDataManager.playervesselsonlevel [GameDataManager.activePlayerSlot];

		float distancetotarget = GetDistanceToTarget(targetVessel);
		
		string addition = string.Empty;
				
		// Plus marks show how many turns the active vessel has held this same target, one per turn
		// up to five; zero turns or a different target adds none.
		if (GameDataManager.playervesselsonlevel [GameDataManager.activePlayerSlot].lastTargetVesselIndex == targetVessel.shipData.vesselListIndex) {
			if(GameDataManager.playervesselsonlevel [GameDataManager.activePlayerSlot].turnsOnTarget == 1) {
				addition += "+ ";
			}
			else if(GameDataManager.playervesselsonlevel [GameDataManager.activePlayerSlot].turnsOnTarget == 2) {
				addition += "++ ";
			}
			else if(GameDataManager.playervesselsonlevel [GameDataManager.activePlayerSlot].turnsOnTarget == 3) {
				addition += "+++ ";
			}
			else if(GameDataManager.playervesselsonlevel [GameDataManager.activePlayerSlot].turnsOnTarget == 4) {
				addition += "++++ ";
			}
			else if(GameDataManager.playervesselsonlevel [GameDataManager.activePlayerSlot].turnsOnTarget > 4) {
				addition += "+++++ ";
			}
		}
		string shipType = targetVessel.shipData.shipDesignation;
		string shipName = targetVessel.shipData.shipname;
		// The distance text below multiplies the estimate by 75.13 * 4 = 300.52 and groups
		// thousands; e.g. an estimate of 44 prints as 13,223.
		string enemySpeed = string.Format("{0:0.0}",GetVesselSpeed(targetVessel));

		//bearing to target
		string shipBearing = string.Format ("{0:0.0}", targetVessel.transform.eulerAngles.y) + "$";
		//distance to target
		string distance = string.Format("{0:0,000}",distancetotarget*75.13f*4);

		addition = addition + shipType + " " + shipName + "\n" + enemySpeed + "kn";
		// Set when the enemy lies outside its visualRange; it later suppresses the torpedo
		// solution and the splash history.
		bool beyondvisualrange = false;
		
		//show position of vessel in direction of flight based on range
		if (targetVessel.whichNavy != GameDataManager.playerNavy) {
			
			//publish radar contact
			if (targetVessel.shipData.visualRange < Vector3.Distance (GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].transform.position, targetVessel.transform.position)) {
				
				// Unless capability 13 or 14 is set (14 is the land-based strike flag), the header
				// is replaced by RADAR Contact, dropping the plus marks, name and speed.
				if (!GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].capableactions[13] && !GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].capableactions[14]) {
					addition = "RADAR Contact\n";;}
				
				beyondvisualrange = true;
				//get bearing, correct and display
				float bearing = GetBearingToVessel(GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot], targetVessel);
				// The bearing is brought into 0–360 for display; e.g. -30 becomes 330.
				if(bearing < 0.0f) {
					bearing = bearing + 360.0f;
				}

				addition = addition + string.Format("{0:0.0}", bearing) + "$";
			}
			
			//publish sonar contact
			if(targetVessel.submerged && targetVessel != GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot]) {
				
				// With sonar fitted and damage slot 9 at zero, the header becomes SONAR Contact
				// and processing continues to the range and firing lines.
				if(GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].shipData.hasSonar && GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].damagesystem.damageArrayValues[9] == 0) {
					addition = "SONAR Contact\n";
				}
				else {
					// Without usable sonar the contact is shown only if capability 13 or 14 is set
					// or GetNearestSonar returns less than 30; otherwise all target state is
					// cleared. Both paths return early, so no range, gun or torpedo lines are
					// produced.
					if (GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].capableactions[13] || GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].capableactions[14] || levelloadmanager.tacticalmap.GetNearestSonar(targetVessel) < 30.0f) {
						targetInfo.Text = "Submerged Contact\n";
						highlightdata.Text = "Submerged Contact\n";
						currentTarget = targetVessel;
						activeVessel.lastTarget = targetVessel;
						return;
					}
					else {
						targetInfo.Text = string.Empty;
						highlightdata.Text = string.Empty;
						currentTarget = null;
						activeVessel.lastTarget = null;
						activeVessel.lastTargetVesselIndex = -1;
						// tacActiveShip is reset before mapContact is indexed, so the highlight
						// moves onto the player's own contact rather than the lost one.
						levelloadmanager.tacticalmap.tacActiveShip = levelloadmanager.tacticalmap.tacPlayerShip;
						levelloadmanager.tacticalmap.highlight.transform.position = levelloadmanager.tacticalmap.mapContact[levelloadmanager.tacticalmap.tacActiveShip].transform.position;
						return;
					}
				}
			}
			
			//publish sonar detection
			if(GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].submerged && GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].submarineFunctions.currentDepth > 1 && targetVessel != GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot]) {
				// While the player is submerged deeper than 1, any other enemy reads as a sonar
				// contact and the map label takes sonarColor.
				addition = "SONAR Contact\n";
				highlightdata.SetColor(levelloadmanager.tacticalmap.sonarColor);
			}
		}
		
		//display true distance
		if (distancetotarget > 0.0f) {
			// Range text is appended only for a positive estimate.
			addition = addition + "  " + distance;}
		
		addition = addition + "\n";
		
		//add necessary screen data
		//gun range protocols
		if (activeVessel.whichNavy != targetVessel.whichNavy) {
			// Firing data appears only against a different navy, and guns only while surfaced.
			if(activeVessel.hasGuns && !activeVessel.submerged) {
				float guntoTargetelevation = GetGunElevationToDistance(activeVessel.gunSource, distancetotarget);
				string guncircleRange;
				
				// If the required elevation exceeds the gun's maximum (elevationRange[1]), the
				// text shows ">" plus that maximum instead of the value.
				if(guntoTargetelevation <= activeVessel.gunSource.elevationRange[1]) {
					guncircleRange = string.Format("{0:0.0}", guntoTargetelevation);
				}
				else {
					guncircleRange = ">" + activeVessel.gunSource.elevationRange[1].ToString();
					guntoTargetelevation = activeVessel.gunSource.elevationRange[1];
				}
				
				addition = addition + "Elev: " + guncircleRange + "$";
			}
			// Secondary guns follow the same rule and are shown in brackets after the main
			// elevation.
			if(activeVessel.hasSecondaryGuns && !activeVessel.submerged) {
				float secgunelevation = GetGunElevationToDistance(activeVessel.secondaryGunSource, distancetotarget);
				string secguncircleRange;
				
				if(secgunelevation <= activeVessel.secondaryGunSource.elevationRange[1]) {
					secguncircleRange = string.Format("{0:0.0}", secgunelevation);
				}
				else {
					secguncircleRange = ">" + activeVessel.secondaryGunSource.elevationRange[1].ToString();
					secgunelevation = activeVessel.secondaryGunSource.elevationRange[1];
				}
				
				addition = addition + "  [" + secguncircleRange + "$]";
			}
			
			// A torpedo solution is offered only within visual range.
			if(activeVessel.hasTorpedoes && !beyondvisualrange) {
				
				Vector2 timeTorpedo = CalculateTorpedoSolution(activeVessel, targetVessel);
				
				addition = addition + "\nTorp. " + string.Format("{0:0.0}", timeTorpedo[1]) + "$";
				
				// The slider maps the solution's first component, scaled by 300.52, linearly from
				// the 1000–15000 band onto 0–1; e.g. 20 gives 6010.4, so (6010.4 - 1000) / 14000 ≈
				// 0.358.
				TorpedoRangeSlider.Value = (timeTorpedo[0]*75.13f*4.0f - 1000.0f) / (15000.0f-1000.0f);
				
				
				
				TorpedoRangefinding(distancetotarget*75.13f*4);
			}
		}
			
		if (targetVessel.damagesystem.isSmoking) {
			// A smoking target replaces the whole readout with Smoke, though it is still recorded
			// as the current target below.
			addition = "Smoke";}

		if (guidisplay) {
			targetInfo.Text = addition;}
		if (tacmapdisplay) {
			highlightdata.Text = addition;}
		currentTarget = targetVessel;
		activeVessel.lastTarget = targetVessel;

		if (!beyondvisualrange) {
			// Splash history is shown only for targets within visual range.
			SplashHistory();
		}
	}

	

	/// <summary>
	/// With option 9 on and the player surfaced, disengaging is refused when any enemy that is
	/// afloat, still engaged and not smoking lies closer than 83.2. The search starts at 500, so
	/// enemies beyond that never count. Otherwise action 22 is set and run through DoAction.
	/// </summary>
	private void DisengageShip() {

		if (gamedatamanager.optionsSettings[9]  && !GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].submerged) {
			
			float nearestdistance = 500.0f;
			for (int y = 0; y < GameDataManager.enemyvesselsonlevel.Length; ++y) {
				if (!GameDataManager.enemyvesselsonlevel[y].isSinking && !GameDataManager.enemyvesselsonlevel[y].isCapsizing && !GameDataManager.enemyvesselsonlevel[y].shipData.disengaged && !GameDataManager.enemyvesselsonlevel[y].shipData.disengage && !GameDataManager.enemyvesselsonlevel[y].damagesystem.isSmoking) {
					float distancetotarget = Vector3.Distance (GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].transform.position, GameDataManager.enemyvesselsonlevel[y].transform.position);
					if (distancetotarget < nearestdistance) {
						nearestdistance = distancetotarget;}
				}
			}

			if (nearestdistance < 83.2f) {
				disengageButton.SetActive(false);
				USNactionTextlocal.Text = "Hostile vessel too close";
			}
			else {
				GameDataManager.CurrentAction = 22;
				DoAction();
			}
		}
		else {
			GameDataManager.CurrentAction = 22;
			DoAction();
		}
	}
	
	/// <summary>
	/// Sets capability slot 14 on every player vessel; GetTargetInfo reads that slot to allow radar
	/// and submerged contacts.
	/// </summary>
	public void SetLandBasedStrikes(bool on){
		
		foreach (Vessel vessel in GameDataManager.playervesselsonlevel){
			vessel.capableactions[14] = on;

		}
	}
	
	/// <summary>
	/// Speed is shipSpeed.z times 10, cut to 40% when submerged unless the class is Type XXI, which
	/// instead loses 10% on the surface. Damage slot 0 scales it by 0.8 down to 0.2 in steps of 0.2
	/// for values 1–4, and to zero above that; an empty damage array leaves it unscaled. E.g. z =
	/// 2.5, submerged, not Type XXI, damage 2: 25 * 0.4 * 0.6 = 6. The method also writes
	/// aheadModifier.
	/// </summary>
	public float GetVesselSpeed(Vessel activeVessel) {
		
		float vesselSpeed = activeVessel.shipSpeed.z * 10.0f;

		if (activeVessel.submerged) {
			if (activeVessel.shipData.shipclass!="Type XXI") {vesselSpeed = vesselSpeed * 0.4f;}
		}
		else {
			if (activeVessel.shipData.shipclass=="Type XXI") {vesselSpeed = vesselSpeed * 0.9f;}
		}
		
		float thrustModifier = 1.0f;
		if (activeVessel.damagesystem.damageArrayValues.Length > 0) {
			if (activeVessel.damagesystem.damageArrayValues[0] == 0) {
				activeVessel.aheadModifier = 1.0f;
			}
			else if (activeVessel.damagesystem.damageArrayValues[0] == 1) {
				thrustModifier = 0.8f;
			}
			else if (activeVessel.damagesystem.damageArrayValues[0] == 2) {
				thrustModifier = 0.6f;
			}
			else if (activeVessel.damagesystem.damageArrayValues[0] == 3) {
				thrustModifier = 0.4f;
			}
			else if (activeVessel.damagesystem.damageArrayValues[0] == 4) {
				thrustModifier = 0.2f;
			}
			else {
				thrustModifier = 0.0f;
			}
		}

		if (activeVessel.shipData.aswHunt) {
			activeVessel.aheadModifier = 0.3f;
		}

		vesselSpeed = vesselSpeed * thrustModifier;
		
		return vesselSpeed;
	}
	
	/// <summary>
	/// The bearing is made absolute, so it measures 0–180 off the bow. Slot 3 covers every bearing,
	/// slot 4 up to 90 and slot 5 from 90; a slot counts only when present and its damage value is
	/// zero. Exactly 90 qualifies for both.
	/// </summary>
	public bool SpotOnTarget(Vessel activeVessel, float angletotarget) {
		
		if (angletotarget < 0.0f) {
			angletotarget = angletotarget * -1.0f;
		}
		
		bool spottingavailable = false;
		if (activeVessel.damagesystem.damageArray[3] && activeVessel.damagesystem.damageArrayValues[3] == 0) {
			spottingavailable = true;}
		if (activeVessel.damagesystem.damageArray[4] && activeVessel.damagesystem.damageArrayValues[4] == 0 && angletotarget <= 90.0f) {
			spottingavailable = true;}
		if (activeVessel.damagesystem.damageArray[5] && activeVessel.damagesystem.damageArrayValues[5] == 0 && angletotarget >= 90.0f) {
			spottingavailable = true;}
		
		return spottingavailable;
	}
	
	/// <summary>
	/// Same scheme as SpotOnTarget using slots 6, 7 and 8; RadarOnTarget is checked first wherever
	/// both are used.
	/// </summary>
	public bool RadarOnTarget(Vessel activeVessel, float angletotarget) {
		
		if (angletotarget < 0.0f) {
			angletotarget = angletotarget * -1.0f;
		}
		
		bool radarlock = false;
		if (activeVessel.damagesystem.damageArray[6] && activeVessel.damagesystem.damageArrayValues[6] == 0) {
			radarlock = true;
		}
		if (activeVessel.damagesystem.damageArray[7] && activeVessel.damagesystem.damageArrayValues[7] == 0 && angletotarget <= 90.0f) {
			radarlock = true;
		}
		if (activeVessel.damagesystem.damageArray[8] && activeVessel.damagesystem.damageArrayValues[8] == 0 && angletotarget >= 90.0f) {
			radarlock = true;
		}
		
		return radarlock;
	}
	
	/// <summary>
	/// Builds an error bound, then returns a random value within plus or minus that bound, clamped
	/// to ±0.15. It also caps the vessel's turnsOnTarget at 5. E.g. same target, 3 turns: 0.1 -
	/// 0.06 = 0.04; a range of 115 adds 0.1, giving 0.14; radar halves it to 0.07; by day, with no
	/// smoke, within visual range, for a surfaced player vessel, the result is random in [-0.07,
	/// 0.07].
	/// </summary>
	public float CalculateSolutionModifier(Vessel activeVessel, Vessel targetVessel, float angletotarget) {
		
		//calculates total display error
		float distancemodifier = 0.1f;
		
		// A different target starts from a flat 0.15 instead of the turn-based table.
		if (activeVessel.lastTargetVesselIndex == targetVessel.shipData.vesselListIndex) {
			if (activeVessel.turnsOnTarget > 5) {
				activeVessel.turnsOnTarget = 5;}

			switch (activeVessel.turnsOnTarget) {
				//no turns on target yet, add extra error
				case 0: {
					distancemodifier = distancemodifier + 0.08f;
					break;
				}
				//special circumstance for the player's first turn
				case 1: {
					// On the first turn a player vessel nets +0.05 and any other vessel -0.02.
					if (activeVessel.whichNavy == GameDataManager.playerNavy) {
						distancemodifier = distancemodifier + 0.07f;}
					distancemodifier = distancemodifier - 0.02f;
					break;
				}
				//reduce error further with each turn on target
				case 2: {
					distancemodifier = distancemodifier - 0.04f;
					break;
				}
				case 3: {
					distancemodifier = distancemodifier - 0.06f;
					break;
				}
				case 4: {
					distancemodifier = distancemodifier - 0.07f;
					break;
				}
				case 5: {
					distancemodifier = distancemodifier - 0.08f;
					break;
				}
			}
		}
		else {
			distancemodifier = 0.15f;
		}
		
		if (angletotarget < 0.0f) {
			angletotarget = angletotarget * -1.0f;
		}

		//error grows with range
		float rangeError = Vector3.Distance (activeVessel.transform.position, targetVessel.transform.position);
		// Beyond 15 units, each further unit of range adds 0.001 to the bound.
		if (rangeError > 15.0f) {
			rangeError = (rangeError - 15.0f) / 1000.0f;
			distancemodifier = distancemodifier + rangeError;
		}
		
		//if radar on target, halve the error
		if (RadarOnTarget(activeVessel, angletotarget)) {
			distancemodifier = distancemodifier / 2.0f;
		}
		//if active spotter, reduce the error by a third
		else if (SpotOnTarget(activeVessel, angletotarget)) {
			distancemodifier = distancemodifier / 1.5f;
		}
		//enemy vessels get the same reduction
		else if (activeVessel.whichNavy != GameDataManager.playerNavy) {
			distancemodifier = distancemodifier / 1.5f;
		}
		
		//if at night, more so when the target's not lit up
		if (GameDataManager.isNight) {
			if (targetVessel.shipData.isIlluminated > 0) {
				distancemodifier = distancemodifier + 0.02f;
			}
			else {
				distancemodifier = distancemodifier + 0.04f;
			}
		}
		
		//target smoking
		if (targetVessel.damagesystem.isSmoking) {
			distancemodifier = distancemodifier + 0.08f;
		}
		
		//beyond the target's visual range
		if (Vector3.Distance (activeVessel.transform.position, targetVessel.transform.position)>targetVessel.shipData.visualRange) {
			distancemodifier = distancemodifier + UnityEngine.Random.Range(0.04f, 0.08f);}


		// Enemy error doubles unless option 6 is set.
		if (activeVessel.whichNavy != GameDataManager.playerNavy) {
			if (!gamedatamanager.optionsSettings[6]) {
				distancemodifier = distancemodifier * 2.0f;
			}
		}
		
		//if underwater
		if (activeVessel.submerged) {
			distancemodifier = distancemodifier * 2.0f;}
		//submerged target
		if (targetVessel.submerged && Vector3.Distance (activeVessel.transform.position, targetVessel.transform.position) < 10f) {
			// A submerged target within 10 units divides the bound by 5.
			distancemodifier = distancemodifier / 5.0f;}

		distancemodifier = UnityEngine.Random.Range(-1.0f * distancemodifier, distancemodifier);
		// The clamp only takes effect when the bound itself exceeded 0.15.
		if (distancemodifier > 0.15f) {
			distancemodifier = 0.15f;}
		else if (distancemodifier < -0.15f) {
			distancemodifier = -0.15f;}
		
		return distancemodifier;
	}
	
	private void DisplayDamageRoster() {
		
		// Toggles the damage roster's visibility on each call.
		if(damageRoster.gameObject.activeSelf) {
			damageRoster.gameObject.SetActive(false);
		}
		else {
			damageRoster.gameObject.SetActive(true);
		}
	}

	
	/// <summary>
	/// Swaps the clip; playback restarts only while volume is above zero, so a muted game stays
	/// silent.
	/// </summary>
	public void SwitchMusicTrack(int track) {
		music.Stop();
		music.clip = musicScores[track];
		if (GameDataManager.currentmusicvolume > 0.0f) {
			music.Play();}
	}

	/// <summary>
	/// Each of these handlers opens a fixed web page in the system browser through
	/// Application.OpenURL.
	/// </summary>
	private void OpenMelletor() {
		Application.OpenURL("http://www.studio.example/");
	}

	private void OpenMelletorFBPage() {
		Application.OpenURL("https://social.example/pages/studio-page/");
	}

	private void OpenMelletorYouTube() {
		Application.OpenURL("https://video.example/channel/studio-channel/");
	}

}
