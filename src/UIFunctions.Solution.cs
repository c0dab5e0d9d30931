/*
 * Turns the player's controls and each vessel's state into movement and firing data for a naval
 * combat game. DiveSub and MoveShip get a vessel ready for its turn: one steps a submarine down
 * through depth tiers, the other turns damage into speed and rudder factors. SolutionUpdate reads
 * the bearing and range tape textures or the sliders, clamps elevation to the gun's limits,
 * updates the displays, and writes heading and elevation onto the active player vessel and its
 * weapon sources. It then passes those stored values to CheckWeaponOnTarget, which trains mounts
 * and launchers and scores how many can bear. Shared state lives in GameDataManager statics
 * (CurrentAction, activePlayerSlot, HUDActive) and in the fields elevationLimits, gunfiringpattern
 * and fireTorpedoes.
 */
using UnityEngine;
using System;

public partial class UIFunctions : MonoBehaviour
{
	/// <summary>
	/// Moves a submarine down one depth tier per call, up to tier 4. Entering tier 1 stops the bow
	/// wave, reverses the wake and raises the scope. Entering tier 2 lowers the scope. Tiers 3 and
	/// 4 only set the diving flag. Example: depth 3 becomes 4, and depth 4 becomes 5 and is clamped
	/// back to 4.
	/// </summary>
	public void DiveSub(Vessel activeVessel)
	{
		// The depth is checked before the increment, so RemoveCrew runs only on the call that
		// leaves the surface, not on later dives.
		if (activeVessel.submarineFunctions.currentDepth == 0)
		{
			activeVessel.damagesystem.RemoveCrew();
		}
		activeVessel.submarineFunctions.currentDepth ++;
		if (activeVessel.submarineFunctions.currentDepth > 4)
		{
			activeVessel.submarineFunctions.currentDepth = 4;
		}
		// While diving is set, MoveShip does not set moveAhead for this vessel.
		activeVessel.diving = true;
		if (activeVessel.submarineFunctions.currentDepth == 1)
		{
			activeVessel.bowwave.Stop();
			activeVessel.wakedirection = -1;
			activeVessel.wakeMoving = true;
			activeVessel.submarineFunctions.enabled = true;
			activeVessel.submarineFunctions.upScope = true;
		}
		else if (activeVessel.submarineFunctions.currentDepth == 2)
		{
			activeVessel.submarineFunctions.enabled = true;
			activeVessel.submarineFunctions.downScope = true;
		}
	}

	/// <summary>
	/// Gets a vessel ready for its move phase. It runs CheckGuns and CheckTorps first, ages the
	/// illumination and air-wing states, sets aheadModifier and rudderModifier from damage slots 0
	/// and 1, then counts the ship as moving.
	/// </summary>
	public void MoveShip(Vessel activeVessel)
	{
		CheckGuns(activeVessel);
		CheckTorps(activeVessel);
		
		// isIlluminated counts down one per move. From 2 it goes to 1 and then 0, and the normal
		// level visual range comes back on the call that reaches 0. A value of 0 leaves
		// visualRange alone.
		if (activeVessel.shipData.isIlluminated > 0)
		{
			activeVessel.shipData.isIlluminated--;
			
			if (activeVessel.shipData.isIlluminated == 0)
			{
				activeVessel.shipData.visualRange = LevelLoadManager.visualRange;
			}
		}
		
		if (activeVessel.hasAirWings)
		{
			for (int i = 0; i < activeVessel.airwingsource.airWingStatus.Length; i++)
			{
				// Only wings in status 3 change, and they drop to status 2. Every other status is
				// left as it is.
				if (activeVessel.airwingsource.airWingStatus[i] == 3)
				{
					activeVessel.airwingsource.airWingStatus[i] = 2;
				}
			}
		}

		float damageLevel;
		
		// Each whole damage level removes 0.2 of speed: level 0 gives 1, level 2 gives 0.6, level
		// 4 gives 0.2. The comparisons are exact, so any other value, such as 5 or 2.5, falls to
		// 0.
		damageLevel = activeVessel.damagesystem.damageArrayValues[0];
		
		if (damageLevel == 0f)
		{
			activeVessel.aheadModifier = 1f;
		}
		else if (damageLevel == 1f)
		{
			activeVessel.aheadModifier = 0.8f;
		}
		else if (damageLevel == 2f)
		{
			activeVessel.aheadModifier = 0.6f;
		}
		else if (damageLevel == 3f)
		{
			activeVessel.aheadModifier = 0.4f;
		}
		else if (damageLevel == 4f)
		{
			activeVessel.aheadModifier = 0.2f;
		}
		else
		{
			activeVessel.aheadModifier = 0f;
		}
		
		// ASW hunting sets speed to 0.3 whatever the damage gave, even 0. In that case the
		// ahead-timer reset below does not happen.
		if (activeVessel.shipData.aswHunt == true)
		{
			activeVessel.aheadModifier = 0.3f;
		}
		
		// With no forward speed left, the ahead timer is reset to zero.
		if (activeVessel.aheadModifier == 0f)
		{
			activeVessel.aheadtimer = 0f;
		}
		
		// The rudder uses the same 0.2-per-level scale from damage slot 1. ASW hunting does not
		// change the rudder.
		damageLevel = activeVessel.damagesystem.damageArrayValues[1];
		
		if (damageLevel == 0f)
		{
			activeVessel.rudderModifier = 1f;
		}
		else if (damageLevel == 1f)
		{
			activeVessel.rudderModifier = 0.8f;
		}
		else if (damageLevel == 2f)
		{
			activeVessel.rudderModifier = 0.6f;
		}
		else if (damageLevel == 3f)
		{
			activeVessel.rudderModifier = 0.4f;
		}
		else if (damageLevel == 4f)
		{
			activeVessel.rudderModifier = 0.2f;
		}
		else
		{
			activeVessel.rudderModifier = 0f;
		}
		
		// Diving or surfacing vessels are not flagged to move ahead in this phase.
		if (activeVessel.diving == false && activeVessel.surfacing == false)
		{
			activeVessel.moveAhead = true;
		}

		// Adds this ship to the combat AI's count of moving ships, and gives the vessel one move
		// for the turn.
		combatai.shipsMoving ++;
		activeVessel.numberOfMoves = 1;
	}

	/// <summary>
	/// Finds the nearest submerged enemy within 500 units of the active player vessel. It returns
	/// the depthTiers entry for that enemy's current depth, or 999.8 when there is none. As a side
	/// effect, the chosen sub may be told to disengage, with chance currentDepth × 0.08 and only
	/// below tier 1: 16% at depth 2, 32% at depth 4.
	/// </summary>
	public float GetNearestEnemySubDepth()
	{
		Vector3 playerPosition = GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].transform.position;
		
		// Starting at 500 lets this value also mean "nothing found". It drops below 500 only when
		// a submerged enemy is nearer than that.
		float distanceToTarget = 500f;
		
		float tempDistanceToTarget = 500f;
		
		int enemyToTarget = 0;
		
		for (int i = 0; i < GameDataManager.enemyvesselsonlevel.Length; i++)
		{
			if (GameDataManager.enemyvesselsonlevel[i].submerged == true)
			{
				tempDistanceToTarget = Vector3.Distance(playerPosition, GameDataManager.enemyvesselsonlevel[i].transform.position);
				
				// The test is strict, so an enemy exactly 500 away is never chosen.
				if (tempDistanceToTarget < 500f)
				{
					// On equal distances the earlier array index wins, because only a strictly
					// smaller distance replaces it.
					if (tempDistanceToTarget < distanceToTarget)
					{
						distanceToTarget = tempDistanceToTarget;
						enemyToTarget = i;
					}
				}
			}
		}
		
		float depthToShoot = 999.8f;
		if (distanceToTarget < 500f)
		{
			// currentDepth is used directly as an index, so depthTiers must have an entry for
			// every depth the sub can reach.
			depthToShoot = GameDataManager.enemyvesselsonlevel[enemyToTarget].submarineFunctions.depthTiers[GameDataManager.enemyvesselsonlevel[enemyToTarget].submarineFunctions.currentDepth];
			
			if (UnityEngine.Random.value < GameDataManager.enemyvesselsonlevel[enemyToTarget].submarineFunctions.currentDepth * 0.08f && GameDataManager.enemyvesselsonlevel[enemyToTarget].submarineFunctions.currentDepth > 1)
			{
				GameDataManager.enemyvesselsonlevel[enemyToTarget].shipData.disengage = true;
				GameDataManager.enemyvesselsonlevel[enemyToTarget].submarineFunctions.canDisangage = true;
			}
		}
		
		return depthToShoot;
	}

	/// <summary>
	/// Runs each update while aiming. It returns early during rendering, in rudder mode (action
	/// -1), and for vessels without guns unless the action is 13 or 14 or the class is "Type XXI".
	/// Otherwise it works out bearing and elevation, clamps and displays them, stores them, and
	/// checks the HUD aim.
	/// </summary>
	public void SolutionUpdate()
	{
		if (GameDataManager.startRender == true)
		{
			return;
		}

		// Clears any leftover action text before the display is rebuilt.
		if (USNactionTextlocal.Text != string.Empty)
		{
			USNactionTextlocal.Text = string.Empty;
		}
		
		float rotationangle = 0f;
		
		float rotationaligned = 0f;

		// In rudder mode the slider's 0..1 maps to -30..+30 degrees. The shown value is rounded to
		// the nearest 5: a slider value of 0.8 gives 18, and the display shows 20. The "$" suffix
		// is added to every display text.
		if (GameDataManager.CurrentAction == -1)
		{
			rotationangle = 60f * (-0.5f + RudderSlider.Value);
			rotationaligned = rotationangle;
			GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].RudderAngle = rotationangle;
			HeadingDisplay[0].Text = string.Format("{0:0}", Mathf.Round(rotationaligned / 5f) * 5f) + "$";
			return;
		}
		
		if (!GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].hasGuns && (GameDataManager.CurrentAction != 13 && GameDataManager.CurrentAction != 14) && GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].shipData.shipclass != "Type XXI")
		{
			return;
		}

		// Actions below 10 read bearing from the bearing tape's vertical texture offset. An offset
		// of -0.1 gives 76.726 degrees. Other actions keep a bearing of 0.
		if (GameDataManager.CurrentAction < 10)
		{
			rotationangle = 767.26f * -tapeBearingSolution.GetTextureOffset("_MainTex").y;
		}

		// Elevation comes from the range tape offset: an offset of 0.5 gives 63.991 × 0.5 − 0.3054
		// ≈ 31.69 degrees.
		float solutionelevation = (63.991f * tapeRange.GetTextureOffset("_MainTex").y) - 0.3054f;

		rotationaligned = rotationangle;
		// Only the displayed bearing is wrapped into 0..360, so -30 shows as 330. rotationangle
		// stays signed (-180..180) for aiming and the arc tests.
		if (rotationangle < 0f)
		{
			rotationaligned = 360f + rotationangle;
		}

		// With the HUD on, aircraft actions place label 2 between -5 and +5 units along the camera
		// target's forward axis and turn it to a heading of -180..180. The raw slider values are
		// stored and the method returns before any gun logic. With the HUD off they fall through.
		if (GameDataManager.CurrentAction == 13 || GameDataManager.CurrentAction == 14)
		{
			if (GameDataManager.HUDActive == true)
			{
				float tempdistance = 10f * (-0.5f + ElevationSliderAircraft.Value);
			
				rotationangle = 360f * (-0.5f + HeadingSliderAircraft.Value);
				Vector3 tempposition = ManualCameraZoom.target.TransformPoint(0f, 0f, tempdistance);
			
				Quaternion tempRotation = Quaternion.Euler(0f, rotationangle, 0f);
				bearinglabels[2].transform.position = new Vector3(tempposition.x, bearinglabels[2].transform.position.y, tempposition.z);
				bearinglabels[2].transform.rotation = Quaternion.Slerp(transform.rotation, tempRotation, 1f);

				GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].CurrentAircraftHeading = HeadingSliderAircraft.Value;
				GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].CurrentAircraftElevation = ElevationSliderAircraft.Value;
		
				return;
			}
		}
		
		float distance = 5f;
		// Range fraction = -0.0004e² + 0.041e − 0.0055, multiplied by the gun's maxRange. At e =
		// 30 it is 0.8645 of max range. It peaks near e = 51.25 at about 1.045. It uses the
		// elevation before the clamp below. Actions 5 and above leave elevationLimits at its
		// earlier value.
		if (GameDataManager.CurrentAction == 0 || GameDataManager.CurrentAction == 1)
		{
			elevationLimits = GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].gunSource.elevationRange;
			
			distance = ((-0.0004f * (solutionelevation * solutionelevation)) + (0.041f * solutionelevation) - 0.0055f) * GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].gunSource.maxRange;
		}
		else if (GameDataManager.CurrentAction == 2 || GameDataManager.CurrentAction == 3)
		{
			elevationLimits = GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].secondaryGunSource.elevationRange;
			
			distance = ((-0.0004f * (solutionelevation * solutionelevation)) + (0.041f * solutionelevation) - 0.0055f) * GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].secondaryGunSource.maxRange;
		}
		else if (GameDataManager.CurrentAction == 4)
		{
			if (GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].hasSecondaryGuns)
			{
				elevationLimits = GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].secondaryGunSource.elevationRange;
				distance = ((-0.0004f * (solutionelevation * solutionelevation)) + (0.041f * solutionelevation) - 0.0055f) * GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].secondaryGunSource.maxRange;
			}
			else
			{
				elevationLimits = GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].gunSource.elevationRange;
				distance = ((-0.0004f * (solutionelevation * solutionelevation)) + (0.041f * solutionelevation) - 0.0055f) * GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].gunSource.maxRange;
			}
		}

		// Only gun actions move the range marker, and it never sits closer than 5 units.
		if (GameDataManager.CurrentAction < 5)
		{
			if (distance < 5f)
			{
				distance = 5f;
			}
			distanceMarker.transform.localPosition = new Vector3(0f, 0f, distance);
		}

		// elevationLimits.x is the minimum and .y the maximum. Reaching either limit, not only
		// passing it, clamps the value, turns the readout red and shows the error object.
		if (solutionelevation >= elevationLimits.y)
		{
			solutionelevation = elevationLimits.y;
			ElevationDisplay.SetColor(Color.red);
			elevationError.SetActive(true);
		}
		else if (solutionelevation <= elevationLimits.x)
		{
			solutionelevation = elevationLimits.x;
			ElevationDisplay.SetColor(Color.red);
			elevationError.SetActive(true);
		}
		else
		{
			ElevationDisplay.SetColor(new Color32(210, 234, 188, 255));
			elevationError.SetActive(false);
		}

		// CheckWeaponOnTarget reads these stored values further down, so they must be written
		// first.
		GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].CurrentHeading = rotationangle;

		GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].CurrentElevation = solutionelevation;

		string rotationtospeak = string.Format("{0:0.0}", rotationaligned);
		
		string tempSpeech;
		
		tempSpeech = string.Format("{0:0.0}", solutionelevation);

		ElevationDisplay.Text = tempSpeech + "$";
		
		HeadingDisplay[1].Text = rotationtospeak + "$";
		
		HeadingDisplay[2].Text = rotationtospeak + "$";

		// Copies the solution to the weapon source that matches the action, so the turrets and the
		// fire logic aim at it.
		if (GameDataManager.CurrentAction == 0 || GameDataManager.CurrentAction == 1)
		{
			GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].gunSource.currentHeading = rotationangle;
			GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].gunSource.currentElevation = solutionelevation;
		}

		if (GameDataManager.CurrentAction == 2 || GameDataManager.CurrentAction == 3)
		{
			GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].secondaryGunSource.currentHeading = rotationangle;
			GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].secondaryGunSource.currentElevation = solutionelevation;
		}
		
		if (GameDataManager.CurrentAction == 4)
		{
			if (GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].hasSecondaryGuns)
			{
				GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].secondaryGunSource.currentHeading = rotationangle;
				GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].secondaryGunSource.currentElevation = solutionelevation;
			}
			else
			{
				GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].gunSource.currentHeading = rotationangle;
				GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].gunSource.currentElevation = solutionelevation;
			}
		}
		
		// Torpedo actions store the bearing, and also the elevation, on the torpedo source.
		if (GameDataManager.CurrentAction == 5 || GameDataManager.CurrentAction == 6)
		{
			GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].torpedoSource.currentHeading = rotationangle;
			GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].torpedoSource.currentElevation = solutionelevation;
		}
		
		// Elevation means nothing for torpedoes and other non-gun actions, so its readout is
		// blanked after it was filled above.
		if (GameDataManager.CurrentAction > 4)
		{
			ElevationDisplay.Text = string.Empty;
		}

		int weaponChosen = 0;
		
		// Slerp with t = 1 returns the target rotation, so label 0 ends up at the ship's yaw plus
		// the bearing. weaponChosen maps action 5 to torpedoes (2), actions 2–3 to secondary guns
		// (1), action 4 to secondary guns when fitted (1), and everything else to primary guns
		// (0).
		if (GameDataManager.HUDActive && GameDataManager.CurrentAction != -1)
		{
			Vessel tempVessel = GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot];
			
			Quaternion tempRotation = Quaternion.Euler(0f, tempVessel.transform.eulerAngles.y + rotationangle, 0f);
			bearinglabels[0].transform.rotation = tempVessel.transform.rotation;
			bearinglabels[0].transform.rotation = Quaternion.Slerp(transform.rotation, tempRotation, 1f);
			
			weaponChosen = 0;
			
			if (GameDataManager.CurrentAction == 5)
			{
				weaponChosen = 2;
			}
			else if (GameDataManager.CurrentAction == 2 || GameDataManager.CurrentAction == 3)
			{
				weaponChosen = 1;
			}
			else if (GameDataManager.CurrentAction == 4 && tempVessel.hasSecondaryGuns)
			{
				weaponChosen = 1;
			}
			
			// With aimAt true and fireguns false, the mounts train to the solution but nothing is
			// fired. A result of 0 means no weapon can bear.
			float onTarget = CheckWeaponOnTarget(tempVessel, tempVessel.CurrentHeading, tempVessel.CurrentElevation, false, weaponChosen, true);
			
			// Label 3 is shown when nothing bears and label 1 when something does.
			if (onTarget == 0f)
			{
				bearinglabels[1].SetActive(false);
				bearinglabels[3].SetActive(true);
			}
			else
			{
				bearinglabels[1].SetActive(true);
				bearinglabels[3].SetActive(false);
			}

			if (GameDataManager.CurrentAction == -1)
			{
				bearinglabels[1].SetActive(true);
				bearinglabels[3].SetActive(false);
			}
			
			// Elevation is saved as a fraction of 45 degrees, so 22.5 is saved as 0.5.
			GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].lastSliderValues.y = solutionelevation / 45f;
		}
		else
		{
			// Without the HUD, both bearing labels go back to the identity rotation.
			Quaternion tempRotation = Quaternion.Euler(0f, 0f, 0f);
			bearinglabels[2].transform.rotation = Quaternion.Slerp(transform.rotation, tempRotation, 1f);
			bearinglabels[0].transform.rotation = Quaternion.Slerp(transform.rotation, tempRotation, 1f);
		}
	}

	/// <summary>
	/// Clears the elevation readout and maps the heading slider to ±15 degrees, wrapping negatives
	/// into 0..360. A slider value of 0.2 gives -9, which wraps to 351.
	/// </summary>
	private void RudderUpdate ()
	{
		ElevationDisplay.Text = string.Empty;
		
		float rotationangle = 30f * (-0.5f + HeadingSlider.Value);
		
		float rotationaligned = rotationangle;
		if (rotationangle < 0f)
		{
			rotationaligned = 360f + rotationangle;
		}
		
		string rotationtospeak = string.Format("{0:0.0}", rotationaligned);
	}

	/// <summary>
	/// Scores and trains one weapon group. For guns it returns the fraction of all mounts that bear
	/// while loaded. For torpedoes it returns 1 or 0. For action 11 with no group chosen, it
	/// returns whether the bearing is at least 135. aimAt rotates the transforms, fireguns empties
	/// the guns that bear, and gunfiringpattern records which mounts bear.
	/// </summary>
	public float CheckWeaponOnTarget(Vessel activevessel, float rotation, float elevation, bool fireguns, int weaponToCheck, bool aimAt = true)
	{
		// A vessel with no damage entries scores 0 and nothing is moved.
		if (activevessel.damagesystem.damageArrayValues.Length == 0)
		{
			return 0f;
		}

		// A fresh 20-slot pattern is made on each call, so mount indices above 19 would not fit.
		gunfiringpattern = new int[20];
		
		float checkrotation = rotation;
		
		int gunnumber = 0;
		
		float speechonscreen = 0f;

		if (activevessel.playercontrolled)
		{		
			// For player vessels the action decides the group and the weaponToCheck argument is
			// ignored: 0–1 primary, 2–3 secondary, 4 secondary if fitted, 5 torpedoes. Other
			// actions keep the argument.
			if (GameDataManager.CurrentAction < 2)
			{
				weaponToCheck = 0;
			}
			else if (GameDataManager.CurrentAction < 4)
			{
				weaponToCheck = 1;
			}
			else if (GameDataManager.CurrentAction == 4)
			{
				weaponToCheck = 0;
				if (GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].hasSecondaryGuns)
				{
					weaponToCheck = 1;
				}
			}
			else if (GameDataManager.CurrentAction == 5)
			{
				weaponToCheck = 2;
			}
		}
		
		if (weaponToCheck == 0) // primary guns
		{
			if (!activevessel.hasGuns)
			{
				return 0f;
			}
		
			float clipSound = activevessel.gunSource.gunCalibre;
			
			float elevSound = 0.1f;
			
			if (activevessel.damagesystem.damageArrayValues.Length > 0)
			{
				// Rangefinder i reads damage slot i + 3, so the damage array must reach that far.
				for (int i = 0; i < activevessel.gunSource.rangeFinders.Length; i++)
				{
					if (activevessel.damagesystem.damageArrayValues[i + 3] >= 0 && aimAt == true)
					{
						activevessel.gunSource.rangeFinders[i].transform.localRotation = Quaternion.Slerp(transform.rotation, Quaternion.Euler(0f, checkrotation, 0f), 1f);
					}
				}
			}

			activevessel.gunSource.totalGunsOnTarget = 0;
			foreach (Transform child in activevessel.gunSource.gunMounts)
			{
				// Mount n reads damage slot n + 12, and only undamaged (0) mounts are tested.
				// gunnumber goes up for every mount, so trainAngles, reload and barrel indices
				// stay in step with the mount order.
				if (activevessel.damagesystem.damageArrayValues.Length > 0 && activevessel.damagesystem.damageArrayValues[gunnumber + 12] == 0)
				{
					bool isInArc = false;
					
					// "gund" mounts can bear on either side. With x = 30 and y = 150, bearings of
					// 90 and -90 both count.
					if (child.name == "gund")
					{
						if (rotation >= activevessel.gunSource.trainAngles[gunnumber].x && rotation <= activevessel.gunSource.trainAngles[gunnumber].y && activevessel.gunSource.gunsReloadStatus[gunnumber] >= 0)
						{
							isInArc = true;
						}
						
						if (rotation >= -activevessel.gunSource.trainAngles[gunnumber].y && rotation <= -activevessel.gunSource.trainAngles[gunnumber].x && activevessel.gunSource.gunsReloadStatus[gunnumber] >= 0)
						{
							isInArc = true;
						}
					}
					else if (activevessel.gunSource.trainAngles[gunnumber].z < 10f)
					{
						if (rotation >= activevessel.gunSource.trainAngles[gunnumber].x && rotation <= activevessel.gunSource.trainAngles[gunnumber].y && activevessel.gunSource.gunsReloadStatus[gunnumber] >= 0)
						{
							isInArc = true;
						}
					}
					else if (activevessel.gunSource.trainAngles[gunnumber].z > 170f)
					{
						if (rotation <= activevessel.gunSource.trainAngles[gunnumber].x || rotation >= activevessel.gunSource.trainAngles[gunnumber].y)
						{
							if (activevessel.gunSource.gunsReloadStatus[gunnumber] >= 0)
							{
								isInArc = true;
							}
						}
					}
					
					if (isInArc == true && activevessel.gunSource.numberOfLoadedBarrels[gunnumber] > 0 && activevessel.gunSource.gunsReloadStatus[gunnumber] > -1)
					{
						gunfiringpattern[gunnumber] = 1;
						
						// This totals barrels, not mounts: two bearing mounts with 3 and 2 loaded
						// barrels give 5.
						activevessel.gunSource.totalGunsOnTarget += activevessel.gunSource.numberOfLoadedBarrels[gunnumber];
						
						// Submerged vessels keep their gun transforms still but are still scored.
						if (!activevessel.submerged && aimAt == true)
						{
							child.transform.localRotation = Quaternion.Slerp(transform.rotation, Quaternion.Euler(0f, checkrotation, 0f), 1f);
							
							activevessel.gunSource.gunBarrels[gunnumber].transform.localRotation = Quaternion.Slerp(transform.rotation, Quaternion.Euler(-elevation, 0f, 0f), 1f);
						}

						speechonscreen += 1f;
						
						if (fireguns == true)
						{
							// Firing empties the mount, since its count minus itself is 0, and
							// resets the shells-fired tally.
							activevessel.gunSource.numberOfLoadedBarrels[gunnumber] -= activevessel.gunSource.numberOfLoadedBarrels[gunnumber];
							activevessel.gunSource.totalShellsFired = 0;
						}
					}
					else if (activevessel.gunSource.numberOfLoadedBarrels[gunnumber] > 0 && activevessel.gunSource.gunsReloadStatus[gunnumber] >= 0 && aimAt == true)
					{
						float tempbackangle = activevessel.gunSource.trainAngles[gunnumber].z;
						
						child.transform.localRotation = Quaternion.Slerp(transform.rotation, Quaternion.Euler(0f, tempbackangle, 0f), 1f);
						
						activevessel.gunSource.gunBarrels[gunnumber].transform.localRotation = Quaternion.Slerp(transform.rotation, Quaternion.Euler(0f, 0f, 0f), 1f);
					}
				}
				gunnumber++;
			}
			// The divisor counts every mount, damaged ones included. Two bearing mounts out of
			// four give 0.5.
			speechonscreen /= gunnumber;
		}
		else if (weaponToCheck == 1) // secondary guns
		{			
			if (!activevessel.hasSecondaryGuns)
			{
				return 0f;
			}
			
			float clipSound = activevessel.secondaryGunSource.gunCalibre;
			float elevSound = 0.1f;
			
			// The rangefinders used here belong to the primary gun source, and they turn with no
			// damage check.
			foreach (Transform child in activevessel.gunSource.rangeFinders)
            {
                if (aimAt == true)
				{
					child.transform.localRotation = Quaternion.Slerp(transform.rotation, Quaternion.Euler(0f, checkrotation, 0f), 1f);
				}
            }
		
			activevessel.secondaryGunSource.totalGunsOnTarget = 0;
			foreach (Transform child in activevessel.secondaryGunSource.gunMounts)
			{
				bool allowedToMove = true;
				
				// Damage slot 20 blocks "gunp" mounts and slot 21 blocks "guns" mounts. Mounts
				// with other names are not checked for damage and use the simple [x, y] arc.
				if (activevessel.damagesystem.damageArrayValues[20] != 0 && child.name == "gunp")
				{
					allowedToMove = false;
				}
				else if (activevessel.damagesystem.damageArrayValues[21] != 0 && child.name == "guns")
				{
					allowedToMove = false;
				}
				else
				{
					bool isInArc = false;
				
					if (rotation >= activevessel.secondaryGunSource.trainAngles[gunnumber].x && rotation <= activevessel.secondaryGunSource.trainAngles[gunnumber].y && activevessel.secondaryGunSource.gunsReloadStatus[gunnumber] >= 0)
					{
						isInArc = true;
					}

					if (isInArc == true && activevessel.secondaryGunSource.numberOfLoadedBarrels[gunnumber] > 0 && activevessel.secondaryGunSource.gunsReloadStatus[gunnumber] > -1)
					{
						gunfiringpattern[gunnumber] = 1;

						activevessel.secondaryGunSource.totalGunsOnTarget += activevessel.secondaryGunSource.numberOfLoadedBarrels[gunnumber];
							
						if (aimAt == true)
						{
							child.transform.localRotation = Quaternion.Slerp(transform.rotation, Quaternion.Euler(0f, checkrotation, 0f), 1f);
							
							activevessel.secondaryGunSource.gunBarrels[gunnumber].transform.localRotation = Quaternion.Slerp(transform.rotation, Quaternion.Euler(-elevation, 0f, 0f), 1f);
						}

						speechonscreen += 1f;
						
						if (fireguns == true)
						{
							// As with the primary guns, firing empties every secondary mount that
							// bears.
							activevessel.secondaryGunSource.numberOfLoadedBarrels[gunnumber] -= activevessel.secondaryGunSource.numberOfLoadedBarrels[gunnumber];
							activevessel.secondaryGunSource.totalShellsFired = 0;
						}
					}
					else if (activevessel.secondaryGunSource.numberOfLoadedBarrels[gunnumber] > 0 && activevessel.secondaryGunSource.gunsReloadStatus[gunnumber] >= 0 && aimAt == true)
					{
						float tempbackangle = activevessel.secondaryGunSource.trainAngles[gunnumber].z;
						
						child.transform.localRotation = Quaternion.Slerp(transform.rotation, Quaternion.Euler(0f, tempbackangle, 0f), 1f);
						
						activevessel.secondaryGunSource.gunBarrels[gunnumber].transform.localRotation = Quaternion.Slerp(transform.rotation, Quaternion.Euler(0f, 0f, 0f), 1f);
					}
				}
				gunnumber ++;
			}
			speechonscreen /= gunnumber;
		}
		else if (weaponToCheck == 2)
		{
			int numberLoadedInTarget = 0;
			
			bool fireTube = false;
			
			if (!activevessel.hasTorpedoes)
			{
				return 0f;
			}

			// For AI vessels fireTorpedoes is set to 100, a probe mode: tubes are checked and the
			// launcher index is recorded, but nothing is fired. A value of 1 fires one tube.
			if (!activevessel.playercontrolled)
			{
				fireTorpedoes = 100;
			}
			
			foreach (Transform child in activevessel.torpedoSource.torpedoLaunchers)
			{
				bool allowedToMove = true;
				
				// Slot 22 blocks "torphp" and slot 23 blocks "torphs". On vessels with fewer than
				// three launchers, launcher n reads slot n + 22 instead. A launcher also needs a
				// reload status of 0 or more.
				if (activevessel.damagesystem.damageArrayValues[22] != 0 && child.name == "torphp")
				{
					allowedToMove = false;
				}
				else if (activevessel.damagesystem.damageArrayValues[23] != 0 && child.name == "torphs")
				{
					allowedToMove = false;
				}
				else if (activevessel.damagesystem.damageArrayValues[gunnumber + 22] != 0 && activevessel.torpedoSource.torpedoLaunchers.Length < 3)
				{
					allowedToMove = false;
				}
				else if (activevessel.torpedoSource.torpedoReloadStatus[gunnumber] >= 0)
				{
					// Each ready launcher first goes to its rest yaw, 0 or 180 when flipTubes is
					// set. Side tubes then turn to the bearing if their sector matches.
					float flipTubes = 0f;
					
					if (activevessel.torpedoSource.flipTubes)
					{
						flipTubes = 180f;
					}
					
					if (aimAt == true)
					{
						child.transform.localRotation = Quaternion.Slerp(transform.rotation, Quaternion.Euler(0f, flipTubes, 0f), 1f);
					}
					
					// Sectors: "torpf" covers -45..45, "torphs" and "torpd" cover 45..135,
					// "torphp" and "torpd" cover -135..-45, and "torpr" covers beyond ±135.
					if (rotation >= -45f && rotation <= 45f && child.name == "torpf")
					{
						numberLoadedInTarget += activevessel.torpedoSource.numberOfLoadedTubes[gunnumber];
						
						// fireTube makes sure only the first eligible loaded launcher loses a
						// tube. Its index is recorded at torpedoNumber in torpedoSourcePattern.
						if (fireTorpedoes == 1 && activevessel.torpedoSource.numberOfLoadedTubes[gunnumber] > 0)
						{
							if (fireTube == false)
							{
								activevessel.torpedoSource.numberOfLoadedTubes[gunnumber] -= 1;
								activevessel.torpedoSource.torpedoSourcePattern[activevessel.torpedoSource.torpedoNumber] = gunnumber;
								
							}
							fireTube = true;
						}
						
						// The last launcher in the loop that covers the bearing decides the
						// result. In probe mode an empty launcher sets it back to 0.
						speechonscreen = 1f;
						
						if (fireTorpedoes == 100 && activevessel.torpedoSource.numberOfLoadedTubes[gunnumber] < 1)
						{
							speechonscreen = 0f;
						}
						else if (fireTorpedoes == 100)
						{
							activevessel.torpedoSource.torpedoSourcePattern[activevessel.torpedoSource.torpedoNumber] = gunnumber;
						}
					}
					else if (rotation >= 45f && rotation <= 135f)
					{
						if (child.name == "torphs" || child.name == "torpd")
						{
							numberLoadedInTarget += activevessel.torpedoSource.numberOfLoadedTubes[gunnumber];
							
							if (fireTorpedoes == 1 && activevessel.torpedoSource.numberOfLoadedTubes[gunnumber] > 0)
							{
								if (fireTube == false)
								{
									activevessel.torpedoSource.numberOfLoadedTubes[gunnumber] -= 1;
									activevessel.torpedoSource.torpedoSourcePattern[activevessel.torpedoSource.torpedoNumber] = gunnumber;
									
								}
								fireTube = true;
							}
							
							if (aimAt == true)
							{
								child.transform.localRotation = Quaternion.Slerp(transform.rotation, Quaternion.Euler(0f, checkrotation, 0f), 1f);
							}
							
							speechonscreen = 1f;
							
							if (fireTorpedoes == 100 && activevessel.torpedoSource.numberOfLoadedTubes[gunnumber] < 1	)
							{
								speechonscreen = 0f;
							}
							else if (fireTorpedoes == 100)
							{
								activevessel.torpedoSource.torpedoSourcePattern[activevessel.torpedoSource.torpedoNumber] = gunnumber;
							}
						}
					}
					else if (rotation >= -135f && rotation <= -45f)
					{
						if (child.name == "torphp" || child.name == "torpd")
						{
							numberLoadedInTarget += activevessel.torpedoSource.numberOfLoadedTubes[gunnumber];
							
							if (fireTorpedoes == 1 && activevessel.torpedoSource.numberOfLoadedTubes[gunnumber] > 0)
							{
								if (fireTube == false)
								{
									activevessel.torpedoSource.numberOfLoadedTubes[gunnumber] -= 1;
									activevessel.torpedoSource.torpedoSourcePattern[activevessel.torpedoSource.torpedoNumber] = gunnumber;
									
								}
								fireTube = true;
							}
							
							if (aimAt == true)
							{
								child.transform.localRotation = Quaternion.Slerp(child.transform.localRotation, Quaternion.Euler(0f, checkrotation, 0f), 1f);
							}
							
							speechonscreen = 1f;
							
							if (fireTorpedoes == 100 && activevessel.torpedoSource.numberOfLoadedTubes[gunnumber] < 1)
							{
								speechonscreen = 0f;
							}
							else if (fireTorpedoes == 100)
							{
								activevessel.torpedoSource.torpedoSourcePattern[activevessel.torpedoSource.torpedoNumber] = gunnumber;
							}
						}
					}
					else if (child.name == "torpr")
					{
						if (rotation <= -135f || rotation >= 135)
						{
							numberLoadedInTarget += activevessel.torpedoSource.numberOfLoadedTubes[gunnumber];
							
							if (fireTorpedoes == 1 && activevessel.torpedoSource.numberOfLoadedTubes[gunnumber] > 0)
							{
								if (fireTube == false)
								{
									activevessel.torpedoSource.numberOfLoadedTubes[gunnumber] -= 1;
									activevessel.torpedoSource.torpedoSourcePattern[activevessel.torpedoSource.torpedoNumber] = gunnumber;
									
								}
								fireTube = true;
							}
							
							speechonscreen = 1f;
							
							if (fireTorpedoes == 100 && activevessel.torpedoSource.numberOfLoadedTubes[gunnumber] < 1)
							{
								speechonscreen = 0f;
							}
							else if (fireTorpedoes == 100)
							{
								activevessel.torpedoSource.torpedoSourcePattern[activevessel.torpedoSource.torpedoNumber] = gunnumber;
							}
						}
					}
				}
				gunnumber ++;
			}
			
			// The fire request is used up by this call, so each request launches at most once.
			fireTorpedoes = 0;
			
			// The count shown is what is left after the shot. With 3 loaded and one fired, it
			// shows 2.
			if (fireTube == true)
			{
				numberLoadedInTarget--;
			}
			if (numberLoadedInTarget == 0 && fireTube == false)
			{
				speechonscreen = 0f;
			}
			
			torpOnTargetDisplay.Text = numberLoadedInTarget.ToString();

			// When no tube can bear, label 0 is moved onto the vessel's position.
			if (speechonscreen == 0f)
			{
				bearinglabels[0].transform.position = new Vector3(activevessel.gameObject.transform.position.x, bearinglabels[0].transform.position.y, activevessel.gameObject.transform.position.z);
			}
		}
		else if (GameDataManager.CurrentAction == 11)
		{
			if (rotation >= 135f)
			{
				speechonscreen = 1f;
			}
			else
			{
				speechonscreen = 0f;
			}
		}

		return speechonscreen;
	}

	/// <summary>
	/// Gives the target's bearing from the vessel in -180..180 degrees; a local yaw of 270 becomes
	/// -90. directionFinder is parented and zeroed on the vessel so its local yaw is relative to
	/// the hull, then unparented, and it keeps the world pose it had.
	/// </summary>
	public float GetBearingToVessel(Vessel activeVessel, Vessel targetVessel)
	{
		directionFinder.transform.parent = activeVessel.transform;
		
		directionFinder.localPosition = Vector3.zero;

		directionFinder.LookAt(targetVessel.transform.position);
	
		float heading = directionFinder.localEulerAngles.y;
	
		if (heading > 180f)
  		{
    		heading -= 360f;
		}
	
		directionFinder.transform.parent = null;

		return heading;
	}

	/// <summary>
	/// Returns false whatever the arguments.
	/// </summary>
	private bool IsFacingTarget(string name, float rotation, float actualrotation)
	{
		bool returnvalue = false;
		return returnvalue;
    }

	/// <summary>
	/// If binoculars are up, it first leaves that view. It then resets the near clip plane to 0.3
	/// and clears autoHold before CompleteAction runs, so the next action starts from the normal
	/// camera.
	/// </summary>
	private void CompleteActionM()
	{
		if (ManualCameraZoom.binoculars == true)
		{
			ZoomView();
		}

		MainCamera.camera.nearClipPlane = 0.3f;

		autoHold = false;
		CompleteAction();
	}
}
