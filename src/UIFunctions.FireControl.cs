/*
 * Handles the end-of-level flow, gunnery readouts and a set of lookups keyed by ship-type index,
 * as one part of the UIFunctions MonoBehaviour. QuitLevel opens the quit dialog and decides
 * whether withdrawing is offered. QuitLevelYes, ScuttleShip and EndLevel lead to the end-of-level
 * screen, and CleanupLevel later tears the battle scene down and returns to the campaign, mission,
 * chain or training menus. For gunnery, ShotHistoryUpdate records each shot per GunSource in fixed
 * slots 1..6. SplashHistory reads those slots back to show the best elevations for the current
 * target, and GetGunElevationToDistance supplies the firing solution shown by FireControlUpdate.
 * Most state is shared through static GameDataManager and ManualCameraZoom fields.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public partial class UIFunctions: MonoBehaviour
{
	public void QuitLevel()
	{
		// The scuttle option names the ship in the active player slot.
		this.scuttleIndividualShip.Text = "Scuttle " + GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].shipData.shipname;
		int disabledEnemies = 0;
		int disabledMerchants = 0;
		// An enemy counts as out of the fight if it is sinking, capsizing, designated "MS",
		// disengaged or disengaging, or smoking. A submarine also counts once its current depth
		// exceeds 1. Merchants are tallied only through the first group of conditions.
		for (int i = 0; i < GameDataManager.enemyvesselsonlevel.Length; i++)
		{
			if (GameDataManager.enemyvesselsonlevel[i].isSinking || GameDataManager.enemyvesselsonlevel[i].isCapsizing || GameDataManager.enemyvesselsonlevel[i].shipData.shipDesignation == "MS" || GameDataManager.enemyvesselsonlevel[i].shipData.disengaged || GameDataManager.enemyvesselsonlevel[i].shipData.disengage || GameDataManager.enemyvesselsonlevel[i].damagesystem.isSmoking)
			{
				disabledEnemies++;
				if (GameDataManager.enemyvesselsonlevel[i].shipData.isMerchant)
				{
					disabledMerchants++;
				}
			}
			else if (GameDataManager.enemyvesselsonlevel[i].isSubmarine && GameDataManager.enemyvesselsonlevel[i].submarineFunctions.currentDepth > 1)
			{
				disabledEnemies++;
			}
		}
		bool playerShipAfloat = false;
		// True if at least one player ship is still in the fight under the same tests the enemy
		// loop uses, except smoke.
		for (int j = 0; j < GameDataManager.playervesselsonlevel.Length; j++)
		{
			if (!GameDataManager.playervesselsonlevel[j].isSinking && !GameDataManager.playervesselsonlevel[j].isCapsizing && GameDataManager.playervesselsonlevel[j].shipData.shipDesignation != "MS" && !GameDataManager.playervesselsonlevel[j].shipData.disengaged)
			{
				playerShipAfloat = true;
			}
		}
		// Withdrawal is offered only when every enemy was counted above. An empty enemy array
		// gives 0 == 0, so the button is shown.
		if (disabledEnemies == GameDataManager.enemyvesselsonlevel.Length)
		{
			this.withdrawButton.SetActive(true);
			// Outside chain and mission modes, disabled merchants plus an afloat player ship turn
			// the button into "sink and withdraw". The killAllMerhcants flag records that choice
			// for whatever handles the button.
			if (disabledMerchants > 0 && playerShipAfloat && !GameDataManager.chainMode && !GameDataManager.missionMode)
			{
				this.withdrawText.Text = "Sink merchants and withdraw";
				this.killAllMerhcants = true;
			}
			else
			{
				this.withdrawText.Text = "Withdraw";
				this.killAllMerhcants = false;
			}
		}
		else
		{
			this.withdrawButton.SetActive(false);
		}
		// Binocular zoom is cancelled before the dialog opens.
		if (ManualCameraZoom.binoculars)
		{
			this.CancelZoom();
		}
		this.levelloadmanager.tacticalmap.SetTacticalMap();
		this.DismissInfo();
		this.bearinglabels[0].SetActive(false);
		this.bearinglabels[1].SetActive(false);
		this.bearinglabels[2].SetActive(false);
		this.bearinglabels[3].SetActive(false);
		// The dialog is shown by moving it to (-500, 1). QuitLevelYes and QuitLevelNo move it back
		// to a y of -250.
		this.dialogueBox.gameObject.SetActive(true);
		this.dialogueBox.transform.position = new Vector3(-500f, 1f, 0f);
		GameDataManager.startRender = true;
		this.HUDholder.SetActive(false);
	}

	private void QuitLevelYes()
	{
		// Parks the dialog at a different x from QuitLevelNo, then goes straight to the
		// end-of-level sequence.
		this.dialogueBox.transform.position = new Vector3(-500f, -250f, 0f);
		this.EndLevel();
	}

	public void QuitLevelNo()
	{
		// Undoes what QuitLevel set: rendering flag off, HUD back on, dialog parked again.
		GameDataManager.startRender = false;
		this.HUDholder.SetActive(true);
		this.dialogueBox.transform.position = new Vector3(-480f, -250f, 0f);
	}

	/// <summary>
	/// Tears down the finished battle and hands control back to the menu for the current game mode.
	/// In campaign mode it also records which kind of encounter the zone had and advances the
	/// campaign turn.
	/// </summary>
	public void CleanupLevel()
	{
		if (GameDataManager.trainingMode)
		{
			UnityEngine.Object.Destroy(this.missionmanager.tutorialPages.gameObject);
		}
		this.SwitchMusicTrack(2);
		this.oceansound.pitch = 1f;
		this.levelloadmanager.tacticalmap.tacMapHudDisplay.SetActive(false);
		// Torpedoes are cleared for both values of the flag.
		this.ClearAllTorps(true);
		this.ClearAllTorps(false);
		this.DismissInfo();
		// The active ship resets to whatever ship occupies player slot 0.
		GameDataManager.ActiveShip = GameDataManager.playervesselsonlevel[0].shipID;
		if (ManualCameraZoom.underwater)
		{
			this.levelloadmanager.EnvironmentSwitch(false);
		}
		this.levelloadmanager.oceanblending.enabled = false;
		this.endLevelScreen.transform.position = new Vector3(-480f, -250f, 0f);
		// Only the GUI camera stays active, and the main camera's AudioListener is switched off.
		this.GUICamera.active = true;
		this.HUDCamera.active = false;
		this.MainCamera.active = false;
		AudioListener audioListener = this.MainCamera.GetComponent<AudioListener>();
		audioListener.enabled = false;
		this.HUDholder.SetActive(true);
		this.hudmaterial.color = new Color(0.5f, 0.5f, 0.5f, 1f);
		GameObject[] labels = this.bearinglabels;
		for (int i = 0; i < labels.Length; i++)
		{
			labels[i].active = false;
		}
		// A splash-history panel left open is toggled closed, so the button state and the data
		// object agree on the next level.
		if (this.splashHistoryButton.StateNum == 1)
		{
			this.splashHistoryButton.ToggleState();
			this.splashHistoryData.SetActive(false);
		}
		this.pacificmap.SetActive(true);
		// Elevation resets to 0 while heading, aircraft and rudder sliders return to their
		// midpoint. SolutionUpdate then recomputes from those values.
		this.ElevationSlider.Value = 0f;
		this.HeadingSlider.Value = 0.5f;
		this.ElevationSliderAircraft.Value = 0.5f;
		this.HeadingSliderAircraft.Value = 0.5f;
		this.RudderSlider.Value = 0.5f;
		this.SolutionUpdate();
		this.completeActionText.Text = "Next";
		GameDataManager.globalcooldown = 0f;
		GameDataManager.cooldownonce = false;
		this.DismissAllSwitches();
		// Both global rudder angles go back to -100, and the AI's engage and disengage flags are
		// cleared.
		this.combatai.globalCRudderAngle = -100f;
		this.combatai.globalERudderAngle = -100f;
		this.combatai.disengage = false;
		this.combatai.engaged = false;
		this.atlanticMap.SetTexture("_MainTex", (Texture)Resources.Load("background/atlanticMap"));
		this.skyboxmaterial.SetTexture("_MainTex", null);
		this.levelloadmanager.celestial[0].material = null;
		this.levelloadmanager.celestial[1].material = null;
		this.aircraftmanager.CleanupAircraft();
		// The environment and ocean instances are destroyed before unused assets are unloaded and
		// before every vessel on the tactical map's list is destroyed.
		UnityEngine.Object.Destroy(this.levelloadmanager.environmentObject.gameObject);
		UnityEngine.Object.Destroy(this.levelloadmanager.oceanObjectInstance.gameObject);
		Resources.UnloadUnusedAssets();
		foreach (Vessel vessel in this.levelloadmanager.tacticalmap.allVesselsList)
		{
			UnityEngine.Object.Destroy(vessel.gameObject);
		}
		// Star shells go back through the pool here, before the pool manager object itself is
		// destroyed further down.
		foreach (StarShell starShell in this.combatai.starshells)
		{
			ObjectPoolManager.DestroyPooled(starShell.gameObject);
		}
		this.CompleteActionButton.StartTransition("Dismiss Back");
		this.BombRelease.StartTransition("Dismiss Back");
		this.HUD.StartTransition("Bring In Forward");
		this.levelloadmanager.tacticalmap.TacticalMapCleanup();
		GameDataManager.freeLookMode = 2;
		this.EnemyActionDisplay.StartTransition("Dismiss Back");
		this.enemyactionbaron = false;
		this.dismisscompletebutton = false;
		this.bringinHUD = false;
		this.followIJNButton.Hide(false);
		this.USNactionTextlocal.Text = string.Empty;
		USNactionText = string.Empty;
		this.sonarReadout.Text = string.Empty;
		GameDataManager.HUDActive = false;
		this.dynamiccampaign.fleetManager.transform.localPosition = new Vector3(5.10216f, this.dynamiccampaign.fleetManager.transform.localPosition.y, 50f);
		// Training shows the training GUI. The dynamic campaign restores its filter bar and saves.
		// Mission mode shows the mission GUI. Chain mode repopulates the chain ships for the
		// player's navy, updates stars and saves the chain.
		if (!GameDataManager.trainingMode)
		{
			if (!GameDataManager.missionMode && !GameDataManager.chainMode)
			{
				this.dynamiccampaign.filterBar.SetActive(true);
				this.dynamiccampaign.zoneInfoToolbar.SetActive(true);
				this.dynamiccampaign.SetFilter();
				this.database.dynamiccampaigndata.Save();
			}
			else if (!GameDataManager.chainMode)
			{
				this.missionmanager.missionGUI.SetActive(true);
			}
			else
			{
				this.missionmanager.chainGUI.SetActive(true);
				if (GameDataManager.playerNavy == 0)
				{
					this.missionmanager.PopulateCombatChainRNShips();
				}
				else
				{
					this.missionmanager.PopulateCombatChainKMShips();
				}
				this.missionmanager.SetChainStars();
				this.database.dynamiccampaigndata.SaveChain();
				// After a won chain, the chain GUI is swapped for the event page with a victory
				// message for the player's navy. The completion flag is set and saved only the
				// first time, and warwon is cleared so the page is not shown again.
				if (this.warwon)
				{
					this.missionmanager.chainGUI.SetActive(false);
					this.dynamiccampaign.rndEventPage.SetActive(true);
					this.dynamiccampaign.rndEventDate.Text = string.Empty;
					if (GameDataManager.playerNavy == 0)
					{
						this.SwitchMusicTrack(0);
						this.dynamiccampaign.randomEventMaterial.SetTexture("_MainTex", (Texture)Resources.Load("background/event_allies_victory"));
						this.dynamiccampaign.rndEventTitle.Text = "Allied Victory";
						this.dynamiccampaign.rndEventText.Text = "Congratulations Commander: you have secured the flow of war materials\nfor the invasion and liberation of Europe.";
						if (!GameDataManager.rnChainComplete)
						{
							GameDataManager.rnChainComplete = true;
							this.database.dynamiccampaigndata.SaveCompleteData();
						}
					}
					else
					{
						this.SwitchMusicTrack(0);
						this.dynamiccampaign.randomEventMaterial.SetTexture("_MainTex", (Texture)Resources.Load("background/event_axis_victory"));
						this.dynamiccampaign.rndEventTitle.Text = "Axis Victory";
						this.dynamiccampaign.rndEventText.Text = "Congratulations Commander: you have denied the allies control of the Atlantic\nforcing Great Britain into submission.";
						if (!GameDataManager.kmChainComplete)
						{
							GameDataManager.kmChainComplete = true;
							this.database.dynamiccampaigndata.SaveCompleteData();
						}
					}
					this.warwon = false;
				}
			}
		}
		else
		{
			this.missionmanager.trainingGUI.SetActive(true);
		}
		this.oceansound.Stop();
		// Music restarts only when its volume is above zero and it is not already playing.
		if (GameDataManager.currentmusicvolume > 0f && !this.music.isPlaying)
		{
			this.music.Play();
		}
		// The scene's ObjectPoolManager is found and its whole GameObject destroyed, followed by a
		// forced garbage collection.
		ObjectPoolManager objectPoolManager = UnityEngine.Object.FindObjectOfType(typeof(ObjectPoolManager)) as ObjectPoolManager;
		UnityEngine.Object.Destroy(objectPoolManager.gameObject);
		System.GC.Collect ();
		// Campaign only: encounterInZonesDone gets 1 or 2 for the current zone. A zone with both
		// warships and submarines is decided by the first combat roster entry: class "SS" gives 2,
		// anything else gives 1. A zone with only warships gives 1. Every other case gives 2.
		if (!GameDataManager.missionMode && !GameDataManager.chainMode)
		{
			if (this.dynamiccampaign.enemyWarshipsInZone[this.dynamiccampaign.currentZone] != 0 && this.dynamiccampaign.enemySubmarinesInZone[this.dynamiccampaign.currentZone] != 0)
			{
				if (this.dynamiccampaign.activeCombatRosterObjects[0].shipClass.Text == "SS")
				{
					this.dynamiccampaign.encounterInZonesDone[this.dynamiccampaign.currentZone] = 2;
				}
				else
				{
					this.dynamiccampaign.encounterInZonesDone[this.dynamiccampaign.currentZone] = 1;
				}
			}
			else if (this.dynamiccampaign.enemyWarshipsInZone[this.dynamiccampaign.currentZone] != 0)
			{
				this.dynamiccampaign.encounterInZonesDone[this.dynamiccampaign.currentZone] = 1;
			}
			else
			{
				this.dynamiccampaign.encounterInZonesDone[this.dynamiccampaign.currentZone] = 2;
			}
			this.dynamiccampaign.NextTurn();
		}
		GameDataManager.startRender = false;
	}

	/// <summary>
	/// Common end point for QuitLevelYes and ScuttleShip. It resets binocular view, returns the
	/// active ship's torpedo lines to the pool, hides the campaign and mission panels, and shows
	/// the end-of-level screen before InitialiseEndOfLevel runs.
	/// </summary>
	public void EndLevel()
	{
		if (ManualCameraZoom.binoculars)
		{
			this.MainCamera.camera.fieldOfView = 30f;
			this.periscopeMask.SetActive(false);
			this.binocularMask.SetActive(false);
		}
		Vessel vessel = GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot];
		if (vessel.hasTorpedoes)
		{
			// Only non-null entries up to torpedoNumber are returned to the pool.
			for (int i = 0; i < vessel.torpedoSource.torpedoNumber; i++)
			{
				if (vessel.torpedoSource.torpedoLines[i] != null)
				{
					ObjectPoolManager.DestroyPooled(vessel.torpedoSource.torpedoLines[i]);
				}
			}
		}
		this.dynamiccampaign.combatBox.SetActive(false);
		this.dynamiccampaign.zoneInfoPanel.SetActive(false);
		this.missionmanager.missionGUI.SetActive(false);
		this.HUDholder.SetActive(false);
		this.endLevelScreen.position = new Vector3(-500f, 1f, 0f);
		this.dialogueBox.transform.position = new Vector3(-480f, -250f, 0f);
		this.hudmaterial.color = new Color(0.5f, 0.5f, 0.5f, 1f);
		AudioListener audioListener = this.MainCamera.GetComponent<AudioListener>();
		audioListener.enabled = false;
		this.GUICamera.active = true;
		this.DismissScreen();
		this.InitialiseEndOfLevel();
		GameDataManager.startRender = true;
		this.bearinglabels[0].active = false;
		this.bearinglabels[2].active = false;
	}

	private float GetFireForce(GunSource gunSourceFiring)
	{
		return gunSourceFiring.fireForce;
	}

	/// <summary>
	/// Firing-control toggle: state 1 sets free-look mode 10 and puts placeholder text on the
	/// button, and any other state sets mode 2.
	/// </summary>
	private void FireControl()
	{
		if (this.firecontrol.StateNum == 1)
		{
			GameDataManager.freeLookMode = 10;
			this.firecontrol.Text = "? ? ";
		}
		else
		{
			GameDataManager.freeLookMode = 2;
		}
	}

	/// <summary>
	/// Toggles the fire-control button, then writes the elevation needed to reach the given
	/// distance. Actions 0 and 1 use the main guns and all others use the secondary guns. The text
	/// ends with "$" in every case.
	/// </summary>
	public void FireControlUpdate(float distance)
	{
		this.firecontrol.ToggleState();
		float elevation;
		Vessel vessel = GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot];
		string padding = string.Empty;
		if (GameDataManager.CurrentAction == 0 || GameDataManager.CurrentAction == 1)
		{
			elevation = this.GetGunElevationToDistance(vessel.gunSource, distance);
		}
		else
		{
			elevation = this.GetGunElevationToDistance(vessel.secondaryGunSource, distance);
		}
		// The "0.0" format turns values from 9.95 up into "10.0", one digit longer. Lower values
		// get two spaces of padding so the text keeps the same width; for example 7.3 becomes "
		// 7.3$".
		if (elevation < 9.95f)
		{
			padding = "  ";
		}
		// Above the upper elevation limit, the readout shows ">" and the limit instead of a
		// number.
		if (elevation <= this.elevationLimits.y)
		{
			this.firecontrol.Text = padding + string.Format("{0:0.0}", elevation);
		}
		else
		{
			this.firecontrol.Text = ">" + this.elevationLimits.y.ToString();
		}
		this.firecontrol.Text += "$";
	}

	/// <summary>
	/// Returns the lower of the two launch angles, in degrees, that reach the given range at this
	/// gun's fire force under a gravity of 1.6. It uses atan((v² − √(v⁴ − g(g·x² + 2·h·v²))) /
	/// (g·x)), where h is the target height relative to the guns. Example: v = 40, x = 500, h = 0
	/// gives root ≈ 1385.6 and atan(214.4 / 800) ≈ 15°.
	/// </summary>
	public float GetGunElevationToDistance(GunSource gunsource, float distance)
	{
		float velocity = gunsource.fireForce;
		float range = distance;
		float gravity = 1.6f;
		float barrelHeight = 0f;
		Transform[] gunBarrels = gunsource.gunBarrels;
		// Barrel heights are measured from y = 1000, the same height SetBearingLevelHeight uses
		// for bearing labels. The sum is divided by the number of gun mounts.
		for (int i = 0; i < gunBarrels.Length; i++)
		{
			barrelHeight += gunBarrels[i].transform.position.y - 1000f;
		}
		barrelHeight /= (float)gunsource.gunMounts.Length;
		float heightOffset = -barrelHeight;
		float root = velocity * velocity * velocity * velocity - gravity * (gravity * (range * range) + 2f * heightOffset * (velocity * velocity));
		root = Mathf.Sqrt(root);
		float angle = Mathf.Atan((velocity * velocity - root) / (gravity * range));
		angle *= Mathf.Rad2Deg;
		// If the range is beyond reach, the square root is of a negative number and yields NaN, so
		// the gun's maximum elevation is returned instead.
		if (float.IsNaN(angle))
		{
			angle = gunsource.elevationRange.y;
		}
		return angle;
	}

	/// <summary>
	/// Records one shot for a gun source. Slots 1..6 hold the most recent six shots, and slot 0 is
	/// only ever cleared. Because the counter is incremented first, the first shot lands in slot 1.
	/// The history arrays need at least seven entries.
	/// </summary>
	public void ShotHistoryUpdate(Vessel activeVessel, float elevation, GunSource gunSourceFiring)
	{
		gunSourceFiring.shotsfired++;
		gunSourceFiring.totalshotsfired++;
		// On the seventh shot the counter is held at 6. Entries 2..6 shift down into 1..5, the
		// oldest is dropped, and the new shot is written to slot 6.
		if (gunSourceFiring.shotsfired > 6)
		{
			gunSourceFiring.shotsfired = 6;
			gunSourceFiring.shotHistory[0] = new Vector4(0f, 0f, 0f, 0f);
			gunSourceFiring.shotHistory[1] = new Vector4(gunSourceFiring.shotHistory[2].x, gunSourceFiring.shotHistory[2].y, gunSourceFiring.shotHistory[2].z, gunSourceFiring.shotHistory[2].w);
			gunSourceFiring.shotHistory[2] = new Vector4(gunSourceFiring.shotHistory[3].x, gunSourceFiring.shotHistory[3].y, gunSourceFiring.shotHistory[3].z, gunSourceFiring.shotHistory[3].w);
			gunSourceFiring.shotHistory[3] = new Vector4(gunSourceFiring.shotHistory[4].x, gunSourceFiring.shotHistory[4].y, gunSourceFiring.shotHistory[4].z, gunSourceFiring.shotHistory[4].w);
			gunSourceFiring.shotHistory[4] = new Vector4(gunSourceFiring.shotHistory[5].x, gunSourceFiring.shotHistory[5].y, gunSourceFiring.shotHistory[5].z, gunSourceFiring.shotHistory[5].w);
			gunSourceFiring.shotHistory[5] = new Vector4(gunSourceFiring.shotHistory[6].x, gunSourceFiring.shotHistory[6].y, gunSourceFiring.shotHistory[6].z, gunSourceFiring.shotHistory[6].w);
			gunSourceFiring.positionHistory[0] = new Vector4(0f, 0f, 0f, 0f);
			gunSourceFiring.positionHistory[1] = gunSourceFiring.positionHistory[2];
			gunSourceFiring.positionHistory[2] = gunSourceFiring.positionHistory[3];
			gunSourceFiring.positionHistory[3] = gunSourceFiring.positionHistory[4];
			gunSourceFiring.positionHistory[4] = gunSourceFiring.positionHistory[5];
			gunSourceFiring.positionHistory[5] = gunSourceFiring.positionHistory[6];
			gunSourceFiring.targetFiredAt[0] = string.Empty;
			gunSourceFiring.targetFiredAt[1] = gunSourceFiring.targetFiredAt[2];
			gunSourceFiring.targetFiredAt[2] = gunSourceFiring.targetFiredAt[3];
			gunSourceFiring.targetFiredAt[3] = gunSourceFiring.targetFiredAt[4];
			gunSourceFiring.targetFiredAt[4] = gunSourceFiring.targetFiredAt[5];
			gunSourceFiring.targetFiredAt[5] = gunSourceFiring.targetFiredAt[6];
		}
		// Elevation is stored in x, rounded to 0.01. The firing ship's world x and z are stored in
		// the position entry's x and y, rounded to 0.1.
		gunSourceFiring.shotHistory[gunSourceFiring.shotsfired] = new Vector4(Mathf.Round(elevation * 100f) / 100f, 0f, 0f, 0f);
		gunSourceFiring.positionHistory[gunSourceFiring.shotsfired].x = Mathf.Round(activeVessel.transform.position.x * 10f) / 10f;
		gunSourceFiring.positionHistory[gunSourceFiring.shotsfired].y = Mathf.Round(activeVessel.transform.position.z * 10f) / 10f;
		// A target name is written only for player-navy ships with a last target. Otherwise the
		// slot's name is left as it was.
		if (activeVessel.whichNavy == GameDataManager.playerNavy && activeVessel.lastTarget != null)
		{
			gunSourceFiring.targetFiredAt[gunSourceFiring.shotsfired] = activeVessel.lastTarget.shipData.shipname;
		}
	}

	/// <summary>
	/// Rebuilds the splash readouts for the active ship's current target. Each remembered shot at
	/// that target falls into one of five range bands, and the best elevation in each band is
	/// shown.
	/// </summary>
	private void SplashHistory()
	{
		SpriteText[] readouts = this.splashReadout;
		for (int i = 0; i < readouts.Length; i++)
		{
			readouts[i].gameObject.SetActive(false);
		}
		for (int j = 0; j < this.shotHistoryHighlights.Length; j++)
		{
			this.shotHistoryHighlights[j].SetActive(false);
		}
		// Splash-history button state 0 hides the gradients and data, and state 1 shows them.
		if (this.splashHistoryButton.StateNum == 0)
		{
			for (int k = 0; k < this.shotHistoryGradients.Length; k++)
			{
				this.shotHistoryGradients[k].SetActive(false);
			}
			this.splashHistoryData.SetActive(false);
		}
		else
		{
			for (int l = 0; l < this.shotHistoryGradients.Length; l++)
			{
				this.shotHistoryGradients[l].SetActive(true);
			}
			this.splashHistoryData.SetActive(true);
		}
		Vessel vessel = GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot];
		// Readouts stay hidden for ships without guns, with no last target, or of class "Type
		// XXI".
		if (!vessel.hasGuns || vessel.lastTarget == null || vessel.shipData.shipclass == "Type XXI")
		{
			return;
		}
		// A smoke-covered target spells the word across the five readouts, with readout 4 taking
		// the first letter.
		if (this.targetInfo.Text == "Smoke")
		{
			this.splashReadout[4].Text = "S";
			this.splashReadout[3].Text = "M";
			this.splashReadout[2].Text = "O";
			this.splashReadout[1].Text = "K";
			this.splashReadout[0].Text = "E";
			readouts = this.splashReadout;
			for (int m = 0; m < readouts.Length; m++)
			{
				readouts[m].gameObject.SetActive(true);
			}
			return;
		}
		if (vessel.lastTargetVesselIndex != -1)
		{
			GunSource gunSource;
			// Actions 0–1 read the main guns and 2–3 the secondary guns. Higher actions read the
			// secondary guns when the ship has them and the main guns otherwise.
			if (GameDataManager.CurrentAction < 2)
			{
				gunSource = vessel.gunSource;
			}
			else if (GameDataManager.CurrentAction < 4)
			{
				gunSource = vessel.secondaryGunSource;
			}
			else if (vessel.hasSecondaryGuns)
			{
				gunSource = vessel.secondaryGunSource;
			}
			else
			{
				gunSource = vessel.gunSource;
			}
			float targetDistance = Vector3.Distance(vessel.transform.position, vessel.lastTarget.transform.position);
			float[] splashElevations = new float[5];
			float[] splashOffsets = new float[5];
			bool[] hasSplash = new bool[5];
			float bearingToVessel = this.GetBearingToVessel(vessel, this.currentTarget);
			if (bearingToVessel < 0f)
			{
				bearingToVessel *= -1f;
			}
			bool radarOnTarget = this.RadarOnTarget(vessel, bearingToVessel);
			bool spotOnTarget = false;
			if (!radarOnTarget)
			{
				spotOnTarget = this.SpotOnTarget(vessel, bearingToVessel);
			}
			int spotQuality = 2;
			if (radarOnTarget)
			{
				spotQuality = 6;
			}
			else if (spotOnTarget)
			{
				spotQuality = 4;
			}
			int shotsfired = gunSource.shotsfired;
			if (shotsfired >= 0)
			{
				// Walks the history from the newest slot down to 0, using only shots whose
				// recorded target name matches the current target.
				for (; shotsfired >= 0; shotsfired--)
				{
					if (shotsfired <= gunSource.shotsfired && gunSource.targetFiredAt[shotsfired] == this.currentTarget.shipData.shipname)
					{
						float splashRange = gunSource.shotHistory[shotsfired].y;
						// offset is recorded range minus current distance. Bands: above 4 → 4;
						// above 2 up to 4 → 3; −2..2 → 2, stored as an absolute value; −4..below
						// −2 → 1; below −4 → 0. For example, distance 100 with a recorded 103
						// gives offset 3, which is band 3. Within a band, the lower offset
						// replaces the stored one.
						float offset = splashRange - targetDistance;
						if (offset > 4f)
						{
							if (!hasSplash[4])
							{
								splashOffsets[4] = offset;
								splashElevations[4] = gunSource.shotHistory[shotsfired].x;
								hasSplash[4] = true;
							}
							else if (offset < splashOffsets[4])
							{
								splashOffsets[4] = offset;
								splashElevations[4] = gunSource.shotHistory[shotsfired].x;
								hasSplash[4] = true;
							}
						}
						else if (offset > 2f)
						{
							if (!hasSplash[3])
							{
								splashOffsets[3] = offset;
								splashElevations[3] = gunSource.shotHistory[shotsfired].x;
								hasSplash[3] = true;
							}
							else if (offset < splashOffsets[3])
							{
								splashOffsets[3] = offset;
								splashElevations[3] = gunSource.shotHistory[shotsfired].x;
								hasSplash[3] = true;
							}
						}
						else if (offset <= 2f && offset >= -2f)
						{
							if (offset < 0f)
							{
								offset *= -1f;
							}
							if (!hasSplash[2])
							{
								splashOffsets[2] = offset;
								splashElevations[2] = gunSource.shotHistory[shotsfired].x;
								hasSplash[2] = true;
							}
							else if (offset < splashOffsets[2])
							{
								splashOffsets[2] = offset;
								splashElevations[2] = gunSource.shotHistory[shotsfired].x;
								hasSplash[2] = true;
							}
						}
						else if (offset < -4f)
						{
							if (!hasSplash[0])
							{
								splashOffsets[0] = offset;
								splashElevations[0] = gunSource.shotHistory[shotsfired].x;
								hasSplash[0] = true;
							}
							else if (offset < splashOffsets[0])
							{
								splashOffsets[0] = offset;
								splashElevations[0] = gunSource.shotHistory[shotsfired].x;
								hasSplash[0] = true;
							}
						}
						else if (offset < -2f)
						{
							if (!hasSplash[1])
							{
								splashOffsets[1] = offset;
								splashElevations[1] = gunSource.shotHistory[shotsfired].x;
								hasSplash[1] = true;
							}
							else if (offset < splashOffsets[1])
							{
								splashOffsets[1] = offset;
								splashElevations[1] = gunSource.shotHistory[shotsfired].x;
								hasSplash[1] = true;
							}
						}
					}
				}
				int index = 0;
				// When both bands on one side have a shot, the outer band is dropped so only the
				// nearer one shows.
				if (hasSplash[0] && hasSplash[1])
				{
					hasSplash[0] = false;
				}
				if (hasSplash[4] && hasSplash[3])
				{
					hasSplash[4] = false;
				}
				bool[] splashFlags = hasSplash;
				// Band n fills readout n and highlight n. shotHistoryData ends up holding the
				// offset and index of the highest-numbered band shown.
				for (int n = 0; n < splashFlags.Length; n++)
				{
					if (splashFlags[n])
					{
						this.splashReadout[index].gameObject.SetActive(true);
						this.shotHistoryHighlights[index].SetActive(true);
						this.splashReadout[index].Text = string.Format("{0:0.0}", splashElevations[index]);
						vessel.shotHistoryData.x = splashOffsets[index];
						vessel.shotHistoryData.y = (float)index;
					}
					index++;
				}
				return;
			}
			return;
		}
	}

	/// <summary>
	/// Follow-button handler. State 0 turns following on and, when following an aircraft, zooms to
	/// the minimum aircraft distance. States 1 and 2 turn following off and put an
	/// aircraft-following camera back on the active ship at the last saved zoom.
	/// </summary>
	private void FollowIJN()
	{
		switch (this.followIJNButton.StateNum)
		{
		case 0:
			GameDataManager.followIJN = true;
			GameDataManager.followIJNAutoRotate = true;
			if (ManualCameraZoom.followingAircraft)
			{
				ManualCameraZoom.distance = ManualCameraZoom.minAircraftDistance;
			}
			break;
		case 1:
		{
			GameDataManager.followIJN = false;
			GameDataManager.followIJNAutoRotate = false;
			if (ManualCameraZoom.followingAircraft)
			{
				ManualCameraZoom.target = GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].transform;
				ManualCameraZoom.distance = GameDataManager.lastcamerazoom;
				ManualCameraZoom.followingAircraft = false;
			}
			break;
		}
		case 2:
		{
			GameDataManager.followIJN = false;
			GameDataManager.followIJNAutoRotate = false;
			if (ManualCameraZoom.followingAircraft)
			{
				ManualCameraZoom.target = GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].transform;
				ManualCameraZoom.distance = GameDataManager.lastcamerazoom;
				ManualCameraZoom.followingAircraft = false;
			}
			break;
		}
		}
	}

	/// <summary>
	/// Unless the active ship's takenaction is 2, this sets action 23 and runs it through DoAction.
	/// </summary>
	private void CancelTurn()
	{
		if (GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].takenaction != 2)
		{
			GameDataManager.CurrentAction = 23;
			this.DoAction();
		}
	}

	/// <summary>
	/// Ends the current projectile view. The 1-second autoNextTimer is what BringInCompleteButton
	/// later waits on. For aircraft that have not yet bombed, gone down or been forced to drop, the
	/// strike is refunded.
	/// </summary>
	private void CancelProjectile()
	{
		autoNextTimer = 1f;
		this.submerged_marker.SetActive(false);
		// Projectile type 0 returns here. Every other type is assumed to carry an Aircraft
		// component.
		if (GameDataManager.currentProjectileType == 0)
		{
			return;
		}
		Aircraft aircraft = GameDataManager.currentProjectile.GetComponent<Aircraft>();
		if (aircraft.whichNavy == GameDataManager.playerNavy)
		{
			aircraft.timerLong = 0f;
		}
		if (aircraft.bombsAway || aircraft.goingDown || aircraft.forcedrop)
		{
			return;
		}
		// Action 13 refunds the active ship's own air wing for its current strike. Otherwise the
		// land-based pool of the player's navy is refunded, and when that pool rises back to 1,
		// land-based strikes are enabled again.
		if (GameDataManager.CurrentAction == 13)
		{
			GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].airwingsource.airStrikesAvailable[GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].airwingsource.currentStrike]++;
		}
		else if (GameDataManager.playerNavy == 0)
		{
			this.aircraftmanager.alliesAirStrikes++;
			if (this.aircraftmanager.alliesAirStrikes == 1)
			{
				this.SetLandBasedStrikes(true);
			}
		}
		else
		{
			this.aircraftmanager.axisAirStrikes++;
			if (this.aircraftmanager.axisAirStrikes == 1)
			{
				this.SetLandBasedStrikes(true);
			}
		}
	}

	/// <summary>
	/// Scuttles only the active ship through its first buoyancy compartment. It then closes the
	/// quit dialog the way QuitLevelNo does and continues the turn with DoAction, without ending
	/// the level.
	/// </summary>
	private void ScuttleIndividualShip()
	{
		Vessel vessel = GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot];
		vessel.shipData.scuttled = true;
		vessel.bouyancyCompartments[0].SinkShip(vessel, false);
		this.QuitLevelNo();
		this.DoAction();
	}

	/// <summary>
	/// Scuttles every player ship that is not already sinking, capsizing or disengaged, then ends
	/// the level.
	/// </summary>
	public void ScuttleShip()
	{
		for (int i = 0; i < GameDataManager.playervesselsonlevel.Length; i++)
		{
			Vessel vessel = GameDataManager.playervesselsonlevel[i];
			if (!vessel.isSinking && !vessel.isCapsizing && !vessel.shipData.disengaged)
			{
				vessel.shipData.scuttled = true;
				vessel.bouyancyCompartments[0].SinkShip(vessel, false);
			}
		}
		this.EndLevel();
	}

	/// <summary>
	/// Label 0 is moved over the active ship at y = 1000. Label 2 keeps its x and z and only takes
	/// the new height.
	/// </summary>
	public void SetBearingLevelHeight()
	{
		float y = 1000f;
		Vector3 position = GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].transform.position;
		this.bearinglabels[0].transform.position = new Vector3(position.x, y, position.z);
		this.bearinglabels[2].transform.position = new Vector3(this.bearinglabels[2].transform.position.x, y, this.bearinglabels[2].transform.position.z);
	}

	private void DropBomb()
	{
		this.aircraftmanager.currentAirStrikeAircraft.DropOrdnance();
	}

	/// <summary>
	/// Ready to show the complete-action button. With autoHold set, the button shows "Next", or
	/// "DONE" when turnNumber is negative, in which case the enemy action bar is also hidden.
	/// Without autoHold, any text other than "DONE" schedules CompleteAction after autoNextTimer
	/// seconds.
	/// </summary>
	public void BringInCompleteButton()
	{
		if (ManualCameraZoom.binoculars)
		{
			this.ZoomView();
		}
		if (autoHold)
		{
			this.completeActionText.Text = "Next";
			if (GameDataManager.turnNumber < 0)
			{
				this.completeActionText.Text = "DONE";
				this.EnemyActionDisplay.gameObject.SetActive(false);
				this.EnemyActionDisplay.StartTransition("Dismiss Back");
			}
			GameDataManager.freeLookMode = 2;
			this.CompleteActionButton.StartTransition("Bring In Forward");
			return;
		}
		if (this.completeActionText.Text != "DONE")
		{
			this.StartCoroutine(this.AutoNext(autoNextTimer));
			return;
		}
		GameDataManager.freeLookMode = 2;
		this.CompleteActionButton.StartTransition("Bring In Forward");
		// On "DONE", the HUD is dismissed along with the bearing tape and both tape sliders if its
		// local y is above 44.
		if (this.HUD.transform.localPosition.y > 44f)
		{
			this.HUD.StartTransition("Dismiss Back");
			this.SetBearingTape(false);
			this.tapeTorpRangeSlider.SetActive(false);
			this.tapeBearingSlider.SetActive(false);
		}
	}

	/// <summary>
	/// Coroutine started by BringInCompleteButton that waits the given seconds and then completes
	/// the action.
	/// </summary>
	private IEnumerator AutoNext(float time)
	{
		yield return new WaitForSeconds(time);
		this.CompleteAction();
		yield break;
	}

	/// <summary>
	/// Bonus rises by 0.2 for every 20,000 XP, up to 1.0 at 100,000. For example, 45,000 XP is at
	/// least 40,000, so the bonus is 0.4, and anything below 20,000 gives 0.
	/// </summary>
	public float GetShipXPBonus(int shipID, float xpamount)
	{
		float result = 0f;
		float xpPerTier = 10000f;
		if (xpamount >= xpPerTier * 10f)
		{
			result = 1f;
		}
		else if (xpamount >= xpPerTier * 8f)
		{
			result = 0.8f;
		}
		else if (xpamount >= xpPerTier * 6f)
		{
			result = 0.6f;
		}
		else if (xpamount >= xpPerTier * 4f)
		{
			result = 0.4f;
		}
		else if (xpamount >= xpPerTier * 2f)
		{
			result = 0.2f;
		}
		return result;
	}

	/// <summary>
	/// Progress through the current 20,000-XP band, where tier is a bonus value from GetShipXPBonus
	/// and XP is read from the campaign's playerXP for shipID. For example, tier 0.4 becomes 4, so
	/// the band is 40,000–60,000, and 50,000 XP gives 0.5. Tier 1.0 always returns 1.
	/// </summary>
	public float GetShipXPProgress(int shipID, float xpamount, float tier)
	{
		float result;
		float xpPerTier = 10000f;
		tier *= 10f;
		if (tier == 10f)
		{
			result = 1f;
		}
		else
		{
			float tierStart = tier * xpPerTier;
			float tierEnd = (tier + 2f) * xpPerTier;
			result = (this.dynamiccampaign.playerXP[shipID] - tierStart) / (tierEnd - tierStart);
		}
		return result;
	}

	/// <summary>
	/// Indices 14, 15 and 26 are the ones HasGuns also excludes.
	/// </summary>
	public bool IsMerchant(int shipindex)
	{
		return shipindex == 14 || shipindex == 15 || shipindex == 26;
	}

	/// <summary>
	/// The union of IsEscortCarrier (3, 9) and IsAircraftCarrier (6, 13).
	/// </summary>
	public bool IsCarrier(int shipindex)
	{
		return shipindex == 3 || shipindex == 6 || shipindex == 9 || shipindex == 13;
	}

	private bool IsEscortCarrier(int shipindex)
	{
		return shipindex == 3 || shipindex == 9;
	}

	private bool IsAircraftCarrier(int shipindex)
	{
		return shipindex == 6 || shipindex == 13;
	}

	private bool IsSubmarine(int shipindex)
	{
		return shipindex == 0;
	}

	private bool IsEscort(int shipindex)
	{
		return shipindex == 1 || shipindex == 7 || shipindex == 8;
	}

	/// <summary>
	/// Exclusive bounds, so indices 16 through 25.
	/// </summary>
	public bool IsIsland(int shipindex)
	{
		return shipindex > 15 && shipindex < 26;
	}

	private bool HasTorpedoes(int shipindex)
	{
		return shipindex == 0 || shipindex == 1 || shipindex == 7 || shipindex == 8 || shipindex == 10;
	}

	/// <summary>
	/// Every index except the three merchant indices and 9.
	/// </summary>
	private bool HasGuns(int shipindex)
	{
		return shipindex != 14 && shipindex != 15 && shipindex != 26 && shipindex != 9;
	}

	/// <summary>
	/// Maps a ship-type index to "small", "medium" or "large". Indices with no case, such as 21–25,
	/// keep the "small" default.
	/// </summary>
	private string ShipSize(int shipindex)
	{
		string result = "small";
		switch (shipindex)
		{
		case 0:
			result = "small";
			break;
		case 1:
			result = "small";
			break;
		case 2:
			result = "medium";
			break;
		case 3:
			result = "medium";
			break;
		case 4:
			result = "medium";
			break;
		case 5:
			result = "large";
			break;
		case 6:
			result = "large";
			break;
		case 7:
			result = "small";
			break;
		case 8:
			result = "medium";
			break;
		case 9:
			result = "medium";
			break;
		case 10:
			result = "medium";
			break;
		case 11:
			result = "large";
			break;
		case 12:
			result = "large";
			break;
		case 13:
			result = "large";
			break;
		case 14:
			result = "small";
			break;
		case 15:
			result = "small";
			break;
		case 16:
			result = "small";
			break;
		case 17:
			result = "small";
			break;
		case 18:
			result = "small";
			break;
		case 19:
			result = "small";
			break;
		case 20:
			result = "small";
			break;
		case 26:
			result = "medium";
			break;
		}
		return result;
	}
}
