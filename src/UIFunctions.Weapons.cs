/*
 * Handles weapons and turn flow for the UIFunctions partial class. It maps vessel headings,
 * elevations and rudder angles onto 0 to 1 slider values, advances gun and torpedo reloads and
 * damage repair once per call, picks the next player ship allowed to act, and brings forward one
 * action panel at a time. Most shared state is reached through GameDataManager, above all
 * playervesselsonlevel indexed by activePlayerSlot, so CheckIfPlayersTurn has to set that slot
 * before the slider, switch and torpedo methods read it. SpawnTorpedo runs once per torpedo as a
 * coroutine, staggers launches by half a second, and has the last torpedo of a salvo commit its
 * counters.
 */
using UnityEngine;
using System.Collections;

public partial class UIFunctions : MonoBehaviour {

	
	///<summary>
	///Sliders range from 0 to 1, so we need to use offsets of 0.5 if we want to use any degradation in targeting
	///We do an offset from the center point called "RotationOrigin"
	///For finetune adjust, we want to use 0 as center point, because we don't want to affect the calculations
	///so we change the rotation origin to 0.
	///</summary>
	
	void SetRotationOriginTorpedo () {
		// With fine tune on (StateNum 1), the slider's distance from centre is kept as
		// rotationorigin in degrees and the slider recentres, so later movement is measured from
		// that origin; for example Value 0.75 gives 360 * 0.25 = 90. With fine tune off, the
		// slider is set back from the ship heading, where heading 0 sits at the centre value 0.5.
		if (finetunesliders[1].StateNum == 1){
			rotationorigin = 360 * (float)(-0.5 + TorpedoSlider.Value);
			TorpedoSlider.Value = 0.5f;
			torpedoFineTuneDisplay.SetActive(true);
		}else{
			TorpedoSlider.Value = 
				GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].CurrentHeading/360 + .5f;
			torpedoFineTuneDisplay.SetActive(false);
		}
	}
	
	/// <summary>
	/// Same scheme as the torpedo version, but it reads the guns toggle finetunesliders[0] and
	/// moves HeadingSlider. It then calls SetElevationOrigin, so elevation fine tune always follows
	/// the guns toggle.
	/// </summary>
	void SetRotationOriginGuns () {
		if (finetunesliders[0].StateNum == 1){
			rotationorigin = 360 * (float)(-0.5 + HeadingSlider.Value);
			HeadingSlider.Value = 0.5f;
		}else{
			HeadingSlider.Value = GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].CurrentHeading/360 + .5f;
		}
		
		if (finetunesliders[0].StateNum == 1){
			bearingFineTuneDisplay.SetActive(true);
		}else{
			bearingFineTuneDisplay.SetActive(false);
		}
		SetElevationOrigin();
	}
	
	void SetElevationOrigin(){
		if (finetunesliders[0].StateNum == 1){
			// Elevation takes the full slider value rather than its distance from centre; for
			// example Value 0.4 gives 45 * 0.4 = 18, and the slider then recentres to 0.5.
			elevationorigin = 45 * ElevationSlider.Value;
			ElevationSlider.Value = 0.5f;
			elevationFineTuneDisplay.SetActive(true);
		}else{
			// Maps an elevation of 0 to 45 onto the slider range 0 to 1.
			ElevationSlider.Value = GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].CurrentElevation/45;
			elevationFineTuneDisplay.SetActive(false);
		}
	}
	
	/// <summary>
	/// Hides the HUD by moving it along z rather than deactivating it. The bearing marker keeps its
	/// x and y while its z moves the opposite way, to +500.
	/// </summary>
	void HudDisplayed(bool displayed){
		if (displayed){
			HUDholder.transform.localPosition = new Vector3(0,0,0);
			bearingMarker.transform.localPosition = new Vector3(bearingMarker.transform.localPosition.x,bearingMarker.transform.localPosition.y,0);
		}else{
			HUDholder.transform.localPosition = new Vector3(0,0,-500);
			bearingMarker.transform.localPosition = new Vector3(bearingMarker.transform.localPosition.x,bearingMarker.transform.localPosition.y,500);
		}
	}
	
	bool IsAircraftAction(int currentAction){
		if (GameDataManager.CurrentAction == 12
			||GameDataManager.CurrentAction == 13
			||GameDataManager.CurrentAction == 14
			||GameDataManager.CurrentAction == 21
			||GameDataManager.CurrentAction == 22){
				return true;	
		}else{
			return false;
		}
	}
	
	public void AircraftCamera(Transform position, bool follow, float distance, float y = 20f){
		// Camera changes happen only when follow mode is on or the caller forces it. The current
		// zoom is saved in lastcamerazoom before the new distance replaces it.
		if (GameDataManager.followIJN || follow){
			
			GameDataManager.lastcamerazoom = ManualCameraZoom.distance;
			ManualCameraZoom.distance = distance;
			ManualCameraZoom.minAircraftDistance = distance;
			ManualCameraZoom.y = y;
			ManualCameraZoom.target = position;
			ManualCameraZoom.followingAircraft = true;
			// Auto rotate sets the camera yaw to the target's y rotation, so the view starts
			// behind its heading.
			if (GameDataManager.followIJNAutoRotate || follow){
				ManualCameraZoom.x = position.eulerAngles.y;
			}
		}
		// Runs the camera update at once, whether or not the settings above changed.
		GameDataManager.manualcamerazoom.LateUpdate();
	}
	
	public void ResetMainCamera(){
		// Puts the main camera back to depth 0, the full screen viewport and a 30 degree field of
		// view.
		MainCamera.camera.depth = 0;
		MainCamera.camera.rect = new Rect(0,0,1,1);
		MainCamera.camera.fieldOfView = 30;
	}
	
	void BackToPlayerShip(){
		// Sets the camera target back to the active player ship and takes the minimum zoom from
		// that ship's cameraDistance.
		ManualCameraZoom.target = GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].transform;
		ManualCameraZoom.minDistance = GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].shipData.cameraDistance;
	}
	
	public void BackToMain(){
		// The background render is switched off here only while startRender is false.
		// BackToMainRender sets the flag first and then switches the render off regardless.
		if (!GameDataManager.startRender){
			levelloadmanager.Background3DRender(false);
		}
	}

	void BackToMainRender(){
		GameDataManager.startRender = true;
		levelloadmanager.Background3DRender(false);
		pacificmap.SetActive(false);
		ResetMainCamera();
	}
	
	public void WaveSoundOff(){
		oceansound.Stop();
	}
	
	void DismissHelp(){
		levelloadmanager.Background3DRender(false);
	}
	
	public void ClearStartBackgroundRender(){
		// Does nothing unless the start background is being rendered.
		if (!GameDataManager.startRender)
			return;
		
		Destroy(levelloadmanager.environmentObject.gameObject);
		Destroy(levelloadmanager.oceanObjectInstance.gameObject);
		skyboxmaterial.SetTexture("_MainTex",null);
		
		Resources.UnloadUnusedAssets();
		
		// Destroys only the first enemyNumberofShips entries of enemyshipsonlevel.
		for (int i = 0; i < GameDataManager.enemyNumberofShips; i++){
			Destroy(GameDataManager.enemyshipsonlevel[i]);
		}
		
		MainCamera.active = false;
		AudioListener openworldaudiolistener = MainCamera.GetComponent<AudioListener>();
		openworldaudiolistener.enabled = false;
		
		
		
		//This causes it to re-render background, which is what we want with this setup
		GameDataManager.startRender = false;
		
		// Forces a garbage collection once the scene objects and their references have been
		// released.
		System.GC.Collect();
	}
	
	
	public void CheckTorps(Vessel activeVessel){
		if (!activeVessel.hasTorpedoes)
			return;
		
		
		// Each tube group i advances by at most one step per call, so a call counts as one turn.
		for (int i = 0; i < activeVessel.torpedoSource.numberOfTubes.Length; i++){
			
			TorpedoSource torpedosource = activeVessel.torpedoSource;
			// A group reloads only when it is not full, spare torpedoes remain, and the damage
			// entry at 22 + i is zero. For example, with turnsToReload 3 it takes three calls to
			// move one torpedo from stock into the tubes.
			if (torpedosource.numberOfLoadedTubes[i] < torpedosource.numberOfTubes[i]
				&& torpedosource.currentTorpsOnBoard > 0
				&& activeVessel.damagesystem.damageArrayValues[22 + i] == 0){
				torpedosource.torpedoReloadStatus[i]++;
				if (torpedosource.torpedoReloadStatus[i] >= torpedosource.turnsToReload[i]){
					torpedosource.torpedoReloadStatus[i] = 0;
					torpedosource.currentTorpsOnBoard--;
					torpedosource.numberOfLoadedTubes[i]++;
					if (activeVessel.whichNavy == GameDataManager.playerNavy){
						// Only the player's navy gets the reload message.
						GameDataManager.playermessage = "Torpedo Reloaded";
					}
				}	
			}

		}

	}
	
	/// <summary>
	/// Passively repairs damage by 1 turn.  For player ships, an additional turn can be repaired with a chance based on crew experience.
	/// </summary>
	/// <param name="activeVessel">
	/// A <see cref="Vessel"/>
	/// </param>
	public void RepairSubsystems(Vessel activeVessel){
	
		for (int i = 0; i < activeVessel.damagesystem.damageArrayValues.Length; i++){
			// Every damage entry except index 2 drops by one per call and never goes below zero.
			if (activeVessel.damagesystem.damageArrayValues[i] > 0 && i != 2){
				activeVessel.damagesystem.damageArrayValues[i] -= 1;
			}
			
			if (activeVessel.whichNavy == GameDataManager.playerNavy){
				// Player ships may repair one more point with probability shipXPRank * 0.05; rank
				// 4 gives 20 percent. The check on > 0 is repeated so the second step cannot push
				// an entry negative.
				if (Random.value < ((activeVessel.shipData.shipXPRank) * 0.05f) && activeVessel.damagesystem.damageArrayValues[i] > 0 && i != 2){
					activeVessel.damagesystem.damageArrayValues[i] -= 1;
				}
			}
		}
	}
	
	
	public void CheckGuns(Vessel activeVessel){
		if (!activeVessel.hasGuns)
			return;
		

		
		GunSource activeGuns = activeVessel.gunSource;
		for (int i = 0; i < activeGuns.gunMounts.Length; i++){
			// Mount i is skipped once all its barrels are loaded.
			if (activeGuns.numberOfLoadedBarrels[i] < activeGuns.numberOfBarrels[i]){ //Add one reload check per number of barrels per mount
				// A negative reload status never advances, which holds that mount. The damage
				// entry at 12 + i must be zero for the count to move.
				if (activeGuns.gunsReloadStatus[i] >= 0 && activeVessel.damagesystem.damageArrayValues[12 + i] == 0){
					activeGuns.gunsReloadStatus[i]++;
				}
				
				if (activeGuns.gunsReloadStatus[i] >= activeGuns.turnsToReload[i]){
					activeGuns.gunsReloadStatus[i] = 0;
					// On completion, one shell per barrel comes out of the shared ammoShells pool
					// and loading stops when the pool is empty, so a mount may end the turn partly
					// loaded.
					for (int j = 0; j < activeGuns.numberOfBarrels[i]; j++){
						if (activeGuns.ammoShells > 0){
							activeGuns.numberOfLoadedBarrels[i]++;
							activeGuns.ammoShells -= 1;
						}
					}
				}
			}
		}
		
		if (activeVessel.hasSecondaryGuns){
			activeGuns = activeVessel.secondaryGunSource;
			for (int i = 0; i < activeGuns.gunMounts.Length; i++){
				if (activeGuns.numberOfLoadedBarrels[i] < activeGuns.numberOfBarrels[i]){ //Add one reload check per number of barrels per mount
					if (activeGuns.gunsReloadStatus[i] >= 0){
						// Secondary mounts are split into halves by index: the lower half needs
						// damage entry 20 clear and the upper half entry 21. With 5 mounts, Length
						// / 2.0 is 2.5, so mounts 0 to 2 use entry 20 and mounts 3 and 4 use entry
						// 21.
						if (i < activeGuns.gunMounts.Length/2.0 && activeVessel.damagesystem.damageArrayValues[20] == 0){
							activeGuns.gunsReloadStatus[i] += 1;
						}else if (i >= activeGuns.gunMounts.Length/2.0 && activeVessel.damagesystem.damageArrayValues[21] == 0){
							activeGuns.gunsReloadStatus[i] += 1;	
						}
						
					}
					
					if (activeGuns.gunsReloadStatus[i] >= activeGuns.turnsToReload[i]){
						activeGuns.gunsReloadStatus[i] = 0;
						for (int j = 0; j < activeGuns.numberOfBarrels[i]; j++){
							if (activeGuns.ammoShells > 0){
								activeGuns.numberOfLoadedBarrels[i]++;
								activeGuns.ammoShells -= 1;
							}
						}
					}
				}
			}
		}//hassecondaryguns	
	}
	
	
	public bool CheckIfPlayersTurn(){
		
		// When every enemy ship is sunk, turnNumber is set to -5 and no ship is chosen.
		if (GameDataManager.enemyNumberofShips == GameDataManager.enemysunk){
			GameDataManager.turnNumber = -5;
			return false;
		}
		
		
		// Once the other side has finished, the player ships' action counts are cleared before any
		// ship is chosen.
		if (ijnFinished){
			ResetTakenAction();
			ijnFinished = false;	
		}
		
	
		// The first ship in slot order that has acted fewer than two times and is neither sinking
		// nor disengaged becomes active. If none qualifies, the method returns false and leaves
		// PlayersTurn as it was.
		for (int i = 0; i < GameDataManager.playerNumberofShips; i++){
			if (GameDataManager.playervesselsonlevel[i].takenaction < 2
				&& !GameDataManager.playervesselsonlevel[i].isSinking
				&& !GameDataManager.playervesselsonlevel[i].shipData.disengaged){
				
				
				GameDataManager.ActiveShip = GameDataManager.playervesselsonlevel[i].shipID;
				GameDataManager.activePlayerSlot = i;
				GameDataManager.PlayersTurn=true;
				
				// Sliders are reset after activePlayerSlot is set, because the slider code reads
				// the active ship through that slot.
				ResetSliders(GameDataManager.playervesselsonlevel[i]);
				
				GameDataManager.playerNavy = GameDataManager.playervesselsonlevel[i].whichNavy;
					
				//Checks for sonar
				if (GameDataManager.playervesselsonlevel[i].shipData.hasSonar){
					SonarCheck();
				}
				
				return true;
			}
		}
		
		
		return false;
	}
		
	
	bool AllEnemyDone(){
		// With noAI set the enemy is never treated as done. With no enemy ships at all, the count
		// 0 matches 0 and the result is true.
		if (MissionManager.noAI)
			return false;
		
		int shipsDone = 0;
		for (int i = 0; i < GameDataManager.enemyNumberofShips; i++){
			Vessel enemyVessel = GameDataManager.enemyvesselsonlevel[i];
			// An enemy counts as done once it has acted twice, is sinking or capsizing, has risen
			// above y 1500, or has disengaged.
			if (enemyVessel.takenaction > 1 || enemyVessel.isSinking || enemyVessel.isCapsizing || enemyVessel.transform.position.y > 1500 || enemyVessel.shipData.disengaged){
				shipsDone++;
			}
		}
		
		if (shipsDone == GameDataManager.enemyNumberofShips){
			return true;
		}else{
			return false;	
		}
	}
	
	void ResetSliders(Vessel activeVessel){
		
		// CurrentAction is restored from the ship's last action only before the ship has acted
		// this turn.
		if (activeVessel.takenaction < 1){
			GameDataManager.CurrentAction = activeVessel.lastActionTaken;
		}
		
		// lastActionTaken picks which weapon moves the tapes: below 2 the main guns, 2 and 3 the
		// secondary guns, 4 the secondary guns if present and otherwise the main guns, 5 and 6 the
		// torpedoes. Values of 7 and up leave the tapes unchanged. A heading of 90 gives a bearing
		// offset of -90 / 767.26, about -0.1173, and an elevation of 10 gives a range offset of 10
		// / 63.991 + 0.0045, about 0.1608.
		if (activeVessel.lastActionTaken < 2){ //Main Battery
			tapeBearingSolution.SetTextureOffset("_MainTex",new Vector2(0,-activeVessel.gunSource.currentHeading/767.26f));	
			tapeRange.SetTextureOffset("_MainTex",new Vector2(0,(activeVessel.gunSource.currentElevation/63.991f)+0.0045f));
		}else if (activeVessel.lastActionTaken < 4){ //Secondary Guns
			tapeBearingSolution.SetTextureOffset("_MainTex",new Vector2(0,-activeVessel.secondaryGunSource.currentHeading/767.26f));	
			tapeRange.SetTextureOffset("_MainTex",new Vector2(0,(activeVessel.secondaryGunSource.currentElevation/63.991f)+0.0045f));
		}else if (activeVessel.lastActionTaken == 4){
			if (activeVessel.hasSecondaryGuns){
				tapeBearingSolution.SetTextureOffset("_MainTex",new Vector2(0,-activeVessel.secondaryGunSource.currentHeading/767.26f));	
				tapeRange.SetTextureOffset("_MainTex",new Vector2(0,(activeVessel.secondaryGunSource.currentElevation/63.991f)+0.0045f));	
			}else{
				tapeBearingSolution.SetTextureOffset("_MainTex",new Vector2(0,-activeVessel.gunSource.currentHeading/767.26f));	
				tapeRange.SetTextureOffset("_MainTex",new Vector2(0,(activeVessel.gunSource.currentElevation/63.991f)+0.0045f));
			}
		}else if (activeVessel.lastActionTaken < 7){ //Torpedo Battery
			tapeBearingSolution.SetTextureOffset("_MainTex",new Vector2(0,-activeVessel.torpedoSource.currentHeading/767.26f));	
			tapeRange.SetTextureOffset("_MainTex",new Vector2(0,(activeVessel.torpedoSource.currentElevation/63.991f)+0.0045f));	
		}
		
		
		// The rudder slider is centred at 0.5 for a zero rudder angle.
		RudderSlider.Value = activeVessel.RudderAngle/60 + 0.5f;
		
		HeadingSliderAircraft.Value = activeVessel.CurrentAircraftHeading;
		ElevationSliderAircraft.Value = activeVessel.CurrentAircraftElevation;		
		telegraph.SetToggleState(activeVessel.Telegraphvalue);
	}
	
	void SwapNavies(){
		// Moves playerNavy from 0 to 1 and back, and any value above 1 wraps to 0.
		GameDataManager.playerNavy += 1;
		if (GameDataManager.playerNavy > 1){
			GameDataManager.playerNavy = 0;
		}
		// Swaps the ship arrays, ship counts and sunk counts, so the methods that read "player"
		// and "enemy" now act on the other side.
		GameObject[] playerships = GameDataManager.playershipsonlevel;
		Vessel[] playervessels = GameDataManager.playervesselsonlevel;
		GameDataManager.playershipsonlevel = GameDataManager.enemyshipsonlevel;
		GameDataManager.playervesselsonlevel = GameDataManager.enemyvesselsonlevel;
		GameDataManager.enemyshipsonlevel = playerships;
		GameDataManager.enemyvesselsonlevel = playervessels;
		
		
		int playercount = GameDataManager.playerNumberofShips;
		int enemycount = GameDataManager.enemyNumberofShips;
		int playerlost = GameDataManager.playersunk;
		int enemylost = GameDataManager.enemysunk;
		GameDataManager.playerNumberofShips = enemycount;
		GameDataManager.enemyNumberofShips = playercount;
		GameDataManager.playersunk = enemylost;
		GameDataManager.enemysunk = playerlost;
		
		
		GameDataManager.CurrentAction = -1;
		// Needs at least one ship on the new player side, since slot 0 becomes active straight
		// away.
		GameDataManager.ActiveShip = GameDataManager.playervesselsonlevel[0].shipID;
		GameDataManager.activePlayerSlot = 0;
		GameDataManager.updateactions = true;
		
		SolutionUpdate();
		
	}
	
	void ResetTakenAction(){
		for (int i = 0; i < GameDataManager.playerNumberofShips; i++){
			// Only ships that finished the turn (two actions) and have not disengaged start again
			// at zero; ships with 0 or 1 actions keep their count.
			if (GameDataManager.playervesselsonlevel[i].takenaction >= 2 && !GameDataManager.playervesselsonlevel[i].shipData.disengaged){
				GameDataManager.playervesselsonlevel[i].takenaction = 0;
			}
		}
		
		combatai.globalCRudderAngle = -100.0f;
		combatai.globalERudderAngle = -100.0f;
		
		combatai.turnsSinceLastFormationZig++;
		// Walks the whole enemy array, not just the first enemyNumberofShips entries.
		foreach (Vessel enemyvessel in GameDataManager.enemyvesselsonlevel){
			enemyvessel.shipData.turnsSinceLastZig++;
		}
		
		combatai.playertorpchecked = false;
	}
	
	void SetFleetAction(int navy, int actionNumber, bool status){
		// Both sides get the capability flag, but only the player side raises updateactions.
		if (navy == GameDataManager.playerNavy){
			for (int i = 0; i < GameDataManager.playerNumberofShips; i++){
				GameDataManager.playervesselsonlevel[i].capableactions[actionNumber] = status;
			}
			GameDataManager.updateactions = true;
		}else{
			for (int i = 0; i < GameDataManager.enemyNumberofShips; i++){
				GameDataManager.enemyvesselsonlevel[i].capableactions[actionNumber] = status;
			}	
		}
	}
	
	void DismissShipyardError(){
		// Without a won war the player returns to the Fleet Manager. With a won war the flag is
		// cleared and the level is cleaned up.
		if (!warwon){
			panelManager.BringIn("Fleet Manager");
			dynamiccampaign.dialogueErrorBox.SetActive(false);
		}else{
			
			//next mission outcome is win;
			warwon = false;
			CleanupLevel();
		}
	}
	
	void SwitchToGuns(){
		// Every Switch method first sends all panels back, so only the panel brought in at the end
		// is visible.
		DismissAllSwitches();
		
		splashHistoryButton.gameObject.SetActive(true);
		SplashHistory();
		
		// Star shell follows lastActionTaken, not CurrentAction, and uses the secondary guns when
		// the ship has them. This range offset adds 0.3054 before dividing, so an elevation of 10
		// gives 10.3054 / 63.991, about 0.1610, which differs from the formula in ResetSliders.
		if (GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].lastActionTaken == 4){
			ActionDisplayBar[0].Text = "Star Shell";
			if (GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].hasSecondaryGuns){
				tapeRange.SetTextureOffset("_MainTex",new Vector2(0,(GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].secondaryGunSource.currentElevation+0.3054f)/63.991f));	
			}else{
				tapeRange.SetTextureOffset("_MainTex",new Vector2(0,(GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].gunSource.currentElevation+0.3054f)/63.991f));	
			}
		}else if (GameDataManager.CurrentAction < 2){
			ActionDisplayBar[0].Text = GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].gunSource.gunCalibre+"\" "+gamedatamanager.ActionNames[GameDataManager.CurrentAction];
			tapeRange.SetTextureOffset("_MainTex",new Vector2(0,(GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].gunSource.currentElevation+0.3054f)/63.991f));
		}else if (GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].hasSecondaryGuns){
			ActionDisplayBar[0].Text = GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].secondaryGunSource.gunCalibre+"\" "+gamedatamanager.ActionNames[GameDataManager.CurrentAction];
			tapeRange.SetTextureOffset("_MainTex",new Vector2(0,(GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].secondaryGunSource.currentElevation+0.3054f)/63.991f));	
		}
		
		bearinglabels[0].SetActive(true);
		tapeBearingSlider.SetActive(true);
		
		gunpanel.StartTransition("Bring In Forward");
		
	}
	
	void SwitchToTorpedoes(){
		DismissAllSwitches();
		
		bearinglabels[0].SetActive(true);
		
		ActionDisplayBar[1].Text = gamedatamanager.ActionNames[GameDataManager.CurrentAction];
		
		SolutionUpdate();
		tapeBearingSlider.SetActive(true);
		
		// Without a target, or while the target info reads "Smoke", the display shows the
		// torpedo's full range. The "0,000" format forces at least four digits, so 500 shows as
		// 0,500. The marker is placed at range / 75.13 / 4, so 8000 gives about 26.62.
		if (GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].lastTarget == null
			|| targetInfo.Text == "Smoke"){
			float displayrange = GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].torpedoSource.torpedoRange;
			TorpedoRangeDisplay.Text = string.Format("{0:0,000}", displayrange);
			TorpedoRangeDisplay.SetColor(new Color32(210,234,188,255));
			
			distanceMarker.transform.localPosition = new Vector3(0, 0, displayrange/75.13f/4);
	
		}
		
		// Copies the torpedo mount's heading and elevation into the vessel, so the shared heading
		// and elevation slider code starts from the torpedo aim.
		GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].CurrentHeading
				= GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].torpedoSource.currentHeading;
		
		GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].CurrentElevation
				= GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].torpedoSource.currentElevation;
		
		torpedopanel.StartTransition("Bring In Forward");	
	}
	
	void SwitchToAircraft(){
		DismissAllSwitches();
		
		Vessel activeVessel = GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot];
		
		ActionDisplayBar[2].Text = gamedatamanager.ActionNames[GameDataManager.CurrentAction];
		
		// Air actions use no bearing labels, so all of them are hidden.
		foreach(GameObject bearing in bearinglabels){
			bearing.active = false;	
		}
		
		if (GameDataManager.CurrentAction == 17){
			//If recover action, get an airwing awaiting a recover
			aircraftmanager.GetFirstRecoverAirwing(activeVessel.airwingsource);
		}else if (GameDataManager.CurrentAction == 15){
			//If launch aircraft action, get a wing ready
			aircraftmanager.GetFirstReadyAirwing(activeVessel.airwingsource);
		}
		
		
		// Shows the vessel's currentWing after the wing choice above may have changed it.
		aircraftmanager.SetAirWingText(activeVessel.airwingsource, activeVessel.airwingsource.currentWing);
		aircraftpanel.StartTransition("Bring In Forward");	
	}
	
	void SwitchToAirStrike(){
		DismissAllSwitches();
		
		// The aircraft sliders recentre for a strike, unlike ResetSliders, which loads the
		// vessel's stored aircraft values.
		HeadingSliderAircraft.Value = 0.5f;
		ElevationSliderAircraft.Value = 0.5f;
		Vessel activeVessel = GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot];
		
		DisplayAirAttackVector();
		if (GameDataManager.CurrentAction == 14){
			// Navy 0 reads the allies strike loadout and count; any other navy reads the axis
			// ones.
			if (GameDataManager.playerNavy == 0){
				aircraftmanager.airstrikeWingName.Text = "Bomber";
				aircraftmanager.airStrikeLoadoutName.Text = aircraftmanager.ordnanceNames[aircraftmanager.alliesStrikeLoadout];
				aircraftmanager.airstrikeNumbers.Text = aircraftmanager.alliesAirStrikes.ToString();
			}else{
				aircraftmanager.airstrikeWingName.Text = "Bomber";
				aircraftmanager.airStrikeLoadoutName.Text = aircraftmanager.ordnanceNames[aircraftmanager.axisStrikeLoadout];
				aircraftmanager.airstrikeNumbers.Text = aircraftmanager.axisAirStrikes.ToString();
			}
		}
		
		SolutionUpdate();
		
		airstrikepanel.StartTransition("Bring In Forward");	
	}
	
	public void DisplayAirAttackVector(){
		foreach(GameObject bearing in bearinglabels){
			bearing.active = false;	
		}
		
		// The attack vector label (index 2) appears only while the action text is not "DONE".
		if (completeActionText.Text != "DONE"){
			bearinglabels[2].SetActive(true);	
		}
	}
	
	void SwitchToSpecial(){
		DismissAllSwitches();
		
		ActionDisplayBar[3].Text = gamedatamanager.ActionNames[GameDataManager.CurrentAction];
		foreach(GameObject bearing in bearinglabels){
			 bearing.active = false;	
		}
		
		specialpanel.StartTransition("Bring In Forward");	
	}
	
	public void DismissAllSwitches(){
		// Sends every action panel back and hides both tape sliders.
		splashHistoryButton.gameObject.SetActive(false);
		movepanel.StartTransition("Dismiss Back");
		gunpanel.StartTransition("Dismiss Back");
		torpedopanel.StartTransition("Dismiss Back");
		aircraftpanel.StartTransition("Dismiss Back");
		airstrikepanel.StartTransition("Dismiss Back");
		specialpanel.StartTransition("Dismiss Back");
		
		tapeBearingSlider.SetActive(false);
		tapeTorpRangeSlider.SetActive(false);
	}
	
	void NextWing(){
		// Wing cycling runs only for action codes 13, 15 and 17, and loadout cycling only for 15.
		if (GameDataManager.CurrentAction == 13 || GameDataManager.CurrentAction == 15 || GameDataManager.CurrentAction == 17){
			aircraftmanager.GetNextWing();	
		}
	}
	
	void NextLoadout(){
		if (GameDataManager.CurrentAction == 15){
			aircraftmanager.GetNextLoadout();	
		}
	}
	
	void MarkTorpedo(){
		Vessel activeVessel = GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot];
		// A submarine deeper than 1 cannot fire; the message is shown and no action runs.
		if (activeVessel.isSubmarine && activeVessel.submarineFunctions.currentDepth > 1){
			USNactionTextlocal.Text = "Too deep to fire torpedoes";
			return;	
		}
		
		// MarkTorpedo passes state 1 into DoAction and TorpedoesAway passes state 2.
		fireTorpedoes = 1;
		DoAction();
	}
	
	void TorpedoesAway(){
		fireTorpedoes = 2;
		DoAction();
	
	}
	
	float GetMaxGunRange(int shipID){
		float rangeDistance = 0;
		
		// Fixed range per shipID; ID 9 and any ID outside 0 to 13 give 0.
		switch (shipID){
		case 0:
			rangeDistance = 17300;
			break;
		case 1:
			rangeDistance = 17300;
			break;
		
		case 2:
			rangeDistance = 26000;
			break;
		
		case 3:
			rangeDistance = 17300;
			break;
		
		case 4:
			rangeDistance = 30000;
			break;
		
		case 5:
			rangeDistance = 42000;
			break;
		
		case 6:
			rangeDistance = 17300;
			break;
		
		case 7:
			rangeDistance = 17300;
			break;
		
		case 8:
			rangeDistance = 26000;
			break;
		
		case 9:
			rangeDistance = 0;
			break;
		
		case 10:
			rangeDistance = 30000;
			break;
		
		case 11:
			rangeDistance = 43000;
			break;
		
		case 12:
			rangeDistance = 46000;
			break;
		
		case 13:
			rangeDistance = 26000;
			break;
		
		default:
			rangeDistance = 0;
			break;
		}
		
		return rangeDistance;
	}
	
	
	public IEnumerator SpawnTorpedo(Vessel activeVessel, GameObject torpedoObj, int i, float depth){
		
		// Torpedo i starts after i * 0.5 seconds, so the fourth torpedo (i = 3) launches 1.5
		// seconds in.
		float time = i * 0.5f;
		
		yield return new WaitForSeconds(time);
		
		activeVessel.uifunctions.combatai.totalTorpsinWater += 1;
		// totalTorpedoesFired rises only on the last torpedo of a salvo, which launches last
		// because of the delay. Every torpedo in the salvo therefore reads the same base and gets
		// a consecutive ID, which is also its index into torpedoesInWater.
		int torpedoIncrement = activeVessel.torpedoSource.totalTorpedoesFired + i;
		
		
		//Schedule A slot gives us hasTDC = true
		//Schedule B gives us hasDetonators = true;
		//Schedules can't be mixed between ships within the same navy
		bool hasTDC = false;
		bool hasDetonators = false;
		// Equipment slot 10 being nonzero sets hasTDC, and slot 9 being nonzero sets
		// hasDetonators.
		if (activeVessel.equipmentlist[10] != 0){
			hasTDC = true;
		}
		if (activeVessel.equipmentlist[9] != 0){
			hasDetonators = true;
		}
		
		
		//Submarines and battleships of navy 0 launch from tubes.
		bool tubes = false;
		if (activeVessel.isSubmarine){
			tubes = true;
		}
		if (activeVessel.shipData.shipDesignation == "BB" && activeVessel.whichNavy == 0){
			tubes = true;	
		}
		
		// Tube launches point along the ship's own heading, and launcher pattern 1 turns the
		// torpedo 180 degrees. Other launches use the torpedo's stored bearing.
		if (tubes){
			torpedoObj = ObjectPoolManager.CreatePooled(torpedoObj, activeVessel.torpedoSource.torpedoLaunchers[activeVessel.torpedoSource.torpedoSourcePattern[i]].position, Quaternion.Euler(0, activeVessel.transform.eulerAngles.y, 0));
			if (activeVessel.torpedoSource.torpedoSourcePattern[i] == 1){
				torpedoObj.transform.Rotate(0,180,0);
			}
		}else{
			torpedoObj = ObjectPoolManager.CreatePooled(torpedoObj, activeVessel.torpedoSource.torpedoLaunchers[activeVessel.torpedoSource.torpedoSourcePattern[i]].position, Quaternion.Euler(0, activeVessel.torpedoSource.torpedoBearings[i], 0));
		}
		
 		
		// Lifts the torpedo slightly and clears any velocity the pooled object is carrying.
		torpedoObj.transform.Translate(Vector3.up * 0.04f);
		torpedoObj.rigidbody.velocity = Vector3.zero;
		
		Projectile torpedo = torpedoObj.GetComponent<Projectile>();
		
		// Run time is range / 4 / 75.13, so 8000 gives about 26.62.
		torpedo.torpedoTotalRunTime = activeVessel.torpedoSource.torpedoRange/4.0f/75.13f;
		torpedo.torpedoSpeed = activeVessel.torpedoSource.torpedoSpeed;
		torpedo.firingVessel = activeVessel;
		torpedo.torpedoID = torpedoIncrement;

		
		torpedo.runDepth = depth;
		// Player-controlled ships ignore the depth argument and use fixed run depth values; a
		// separate value applies when torpedoSubTarget is set for this torpedo.
		if (activeVessel.playercontrolled){
			torpedo.runDepth = 999.98f;
			if (activeVessel.torpedoSource.torpedoSubTarget[i]){
				torpedo.runDepth = 999.89f;	
			}
		}
		
		
		// A torpedo that starts above its run depth heads down (-1); otherwise it heads up (1).
		if (torpedo.transform.position.y > torpedo.runDepth){
			torpedo.torpdepthdirection = -1;
		}else{
			torpedo.torpdepthdirection = 1;	
		}
		activeVessel.torpedoSource.torpedoesInWater[torpedoIncrement] = torpedo;
		torpedo.targetposition = activeVessel.torpedoSource.torpedoTargetLocations[i];
		torpedo.guidanceActive = true;
		
		if (tubes){
			torpedo.torpedoSplash = true;
		}else{
			torpedo.torpedoSplash = false;	
		}
		
		
		//Assign targeting schedules to torpedoes if appropriate
		if (hasTDC || hasDetonators){
			if (hasTDC)
				torpedo.hasTDC = true;
			else 
				torpedo.hasTDC = false;
			
			if (hasDetonators)
				torpedo.hasDetonators = true;
			else
				torpedo.hasDetonators = false;
		}
		
		
		
		GameDataManager.currentProjectile = torpedoObj;
		
		// Only the last torpedo of the salvo commits the in-water and fired counters, resets the
		// tubes and takes the camera. Follow mode is switched on unless the follow button is in
		// state 1.
		if (i == activeVessel.torpedoSource.torpedoNumber-1){
			//set amount of gunsinflight for reloading rules
			activeVessel.torpedoSource.torpedoNumberActive += activeVessel.torpedoSource.torpedoNumber;
			activeVessel.torpedoSource.totalTorpedoesFired += activeVessel.torpedoSource.torpedoNumber;
			activeVessel.torpedoSource.ResetTorpedoTubes();
			
			torpedo.cameraFollowObject = true;
			
			
			if (followIJNButton.StateNum != 1){
				GameDataManager.followIJN = true;
			}
			
		}
		
	}
	
	
	int GetGunAmmo(GunSource gunsource){
			int totalGunShells = 0;
			// Total gun ammunition is the shells loaded in every mount plus the reserve.
			for (int i = 0; i < gunsource.numberOfLoadedBarrels.Length; i++){
				totalGunShells += gunsource.numberOfLoadedBarrels[i];	
			}
			totalGunShells += gunsource.ammoShells;
			return totalGunShells;
	}
	
	
	int GetTorpAmmo(TorpedoSource torpedosource){
			int totalTorpedoes = 0;
			// Total torpedoes are those loaded in every tube group plus the ones kept on board.
			for (int i = 0; i < torpedosource.numberOfLoadedTubes.Length; i++){
				totalTorpedoes += torpedosource.numberOfLoadedTubes[i];	
			}
			totalTorpedoes += torpedosource.currentTorpsOnBoard;
			return totalTorpedoes;
	}
	
	
	void ClearAllTorps(bool playernavy){
		Vessel[] vesselarray;
		
		if (playernavy){
			vesselarray = GameDataManager.playervesselsonlevel;
		}else{
			vesselarray = GameDataManager.enemyvesselsonlevel;
		}
		
		// Vessels with torpedoes or air wings return each live torpedo in their torpedoSource to
		// the pool and mark its slot as used.
		foreach (Vessel tempvessel in vesselarray){
			if (tempvessel.hasTorpedoes || tempvessel.hasAirWings){
				TorpedoSource active = tempvessel.torpedoSource;
				
				for (int i = 0; i < active.torpedoesInWater.Length; i++){
					if (active.torpedoesInWater[i] != null){
						active.torpedoSlotsUsed[i] = true;
						ObjectPoolManager.DestroyPooled(active.torpedoesInWater[i].gameObject);
					}
					
				}
				
			}
		}
		
		
		// Aerial torpedoes are chosen from the side and playerNavy together: the player side with
		// navy 0, or the enemy side while the player is navy 1, clears the allies set; the other
		// two cases clear the axis set. Only entries not yet marked used are flagged and
		// destroyed.
		if (playernavy){
			if (GameDataManager.playerNavy == 0){
				for (int i = 0; i < aircraftmanager.alliesTorpNumber; i++){
						if (!aircraftmanager.alliesAerialTorpsUsed[i]){
							aircraftmanager.alliesAerialTorpsUsed[i] = true;
							ObjectPoolManager.DestroyPooled(aircraftmanager.alliesAerialTorps[i].gameObject);
						}
						
					}
			}else{
				for (int i = 0; i < aircraftmanager.axisTorpNumber; i++){
						if (!aircraftmanager.axisAerialTorpsUsed[i]){
							aircraftmanager.axisAerialTorpsUsed[i] = true;
							ObjectPoolManager.DestroyPooled(aircraftmanager.axisAerialTorps[i].gameObject);
						}
						
					}	
			}
		}else{
			if (GameDataManager.playerNavy == 1){
				for (int i = 0; i < aircraftmanager.alliesTorpNumber; i++){
						if (!aircraftmanager.alliesAerialTorpsUsed[i]){
							aircraftmanager.alliesAerialTorpsUsed[i] = true;
							ObjectPoolManager.DestroyPooled(aircraftmanager.alliesAerialTorps[i].gameObject);
						}
						
					}
			}else{
				for (int i = 0; i < aircraftmanager.axisTorpNumber; i++){
						if (!aircraftmanager.axisAerialTorpsUsed[i]){
							aircraftmanager.axisAerialTorpsUsed[i] = true;
							ObjectPoolManager.DestroyPooled(aircraftmanager.axisAerialTorps[i].gameObject);
						}
						
					}		
			}
		}
		
		
	}

	//Raises ambient light for active star shells, counting at most five
	public void SetStarshellLight(){
		int totalLights = combatai.starshells.Length;
		
		// Counting stops at five star shells.
		if (totalLights > 5){
			totalLights = 5;	
		}
		
		Color origAmbient = levelloadmanager.environment.ambientcolor;
		
		// Each shell adds 0.15 to every colour channel of the level's own ambient colour, so three
		// shells add 0.45. The result is kept in combatai.currentAmbient as well as being applied.
		float darkenvalue = 0.15f*(float)totalLights;
		
		combatai.currentAmbient = new Color (origAmbient.r+darkenvalue,origAmbient.g+darkenvalue,origAmbient.b+darkenvalue, 1.0f);
		RenderSettings.ambientLight = combatai.currentAmbient;
	}
	
}
