/*
 * Runs the shipyard purchase flow and the in-battle HUD for the player's active vessel. Buying is
 * two steps: BuyShipConfirm checks the mode's fleet cap, the class's availability, the instance's
 * status and the renown before it opens the confirm dialogue, and BuyShip then deducts the cost
 * and writes the new ship into the campaign's fleet arrays. In battle, FixedUpdate drives the
 * per-tick state: it runs timers, random lightning and dragging of the range and bearing tapes,
 * and it reacts to the shared GameDataManager flags ActionDone, PlayersTurn and turnNumber. The
 * action pickers map GameDataManager.CurrentAction to a slot in actionorder, step to the next
 * action the vessel's capableactions allows, and write the result back. UpdateHUD then rebuilds
 * the panels for that action, or for the start of the vessel's turn.
 */
using UnityEngine;

public partial class UIFunctions : MonoBehaviour
{
	private void BuyShipConfirm()
	{

		// Mission mode skips every check below and hands the purchase straight to the mission
		// manager.
		if(GameDataManager.missionMode == true) //mission mode
		{
			missionmanager.AddShip();
			missionmanager.LeaveMissionShipyard();
			return;
		}
		else if(GameDataManager.missionMode == false && GameDataManager.chainMode == false) //campaign mode
		{
			// The campaign fleet cap is 30, or 20 when options flag 13 is set; a fleet at or above
			// the cap opens the error box instead of the dialogue.
			int fleetcount = dynamiccampaign.GetNumberInGroup(dynamiccampaign.playerShipClasses);
			int fleetMax = 30;
			if(gamedatamanager.optionsSettings[13])
			{
				fleetMax = 20;
			}
			if(fleetcount >= fleetMax)
			{
				shipyardError.Text = "Fleet Full";
				dynamiccampaign.dialogueErrorBox.SetActive(true);
				dynamiccampaign.fleetManager.SetActive(false);
				return;
			}
		}
		else // chain campaign mode
		{
			// Chain mode uses a fixed cap of 10, whatever the options say.
			int fleetcount = dynamiccampaign.GetNumberInGroup(dynamiccampaign.playerShipClasses);
			int fleetMax = 10;

			if(fleetcount >= fleetMax)
			{
				shipyardError.Text = "Fleet Full";
				dynamiccampaign.dialogueErrorBox.SetActive(true);
				dynamiccampaign.fleetManager.SetActive(false);
				return;
			}
		}
			
		int playerrenown = dynamiccampaign.currentRenown;
		
		int cost = 0;
		
		if(GameDataManager.playerNavy == 0)
		{
			// Navy 0 prices come from the rn table and any other navy from the km table, keyed by
			// the class of the first vessel in enemyvesselsonlevel.
			cost = database.rnDatabaseShipData[GameDataManager.enemyvesselsonlevel[0].shipData.classID].shipCost;
		}
		else
		{
			cost = database.kmDatabaseShipData[GameDataManager.enemyvesselsonlevel[0].shipData.classID].shipCost;	
		}
		
		// A zero cost returns silently, with no error box shown.
		if(cost == 0)
		{
			return;
		}
		
		// Any text in the availability date label means the class cannot be bought yet, and that
		// text is added to the error message.
		if(dynamiccampaign.availableDate.Text != string.Empty)
		{
			shipyardError.Text = "Ship Class not ready for action.\n" + dynamiccampaign.availableDate.Text;
			dynamiccampaign.dialogueErrorBox.SetActive(true);
			dynamiccampaign.fleetManager.SetActive(false);
			return;
		}
		
		// Instances are indexed in blocks of fifty: instance 7 on page 2 gives 7 + 50*2 = 107. Any
		// nonzero status blocks the purchase.
		if(classInstanceStatus[dynamiccampaign.currentShipInstance + (50 * dynamiccampaign.nextFifty)] != 0)
		{
			if(GameDataManager.chainMode)
				shipyardError.Text = "Ship already in Fleet";
			else
				shipyardError.Text = "Ship already in Fleet or Sunk";
			dynamiccampaign.dialogueErrorBox.SetActive(true);
			dynamiccampaign.fleetManager.SetActive(false);
			return;
		}
		

		// Cost equal to renown is allowed; only a strictly greater cost is refused.
		if(cost > playerrenown)
		{
			shipyardError.Text = "Insufficient Renown";
			dynamiccampaign.dialogueErrorBox.SetActive(true);
			dynamiccampaign.fleetManager.SetActive(false);
			return;
		}

		
		ShipData enemyShip = GameDataManager.enemyvesselsonlevel[0].shipData;
				
		if(GameDataManager.chainMode)
		{
			dynamiccampaign.buyShipDialogue.SetActive(true);
			dynamiccampaign.fleetManager.SetActive(false);
			// The "{0:#,0}" format adds thousands separators, so a cost of 12500 shows as
			// "12,500".
			buyShipConfirm.Text = "Purchase " + enemyShip.shipDesignation + " " + shipname.Text;
			buyShipConfirm.Text += "\nfor " + string.Format("{0:#,0}", cost) + " Renown?";
		}
		else
		{
			dynamiccampaign.buyShipDialogue.SetActive(true);
			dynamiccampaign.fleetManager.SetActive(false);
			buyShipConfirm.Text = "Purchase " + enemyShip.shipDesignation + " " + shipname.Text;
			buyShipConfirm.Text += "\nfor " + string.Format("{0:#,0}", cost) + " Renown?";
		}
	}
	
	/// <summary>
	/// BuyShip compares the fleet size with the capacity of the playerShipClasses array; the
	/// mode-specific caps and the renown check are done only in BuyShipConfirm.
	/// </summary>
	private void BuyShip()
	{
		if(dynamiccampaign.GetNumberInGroup(dynamiccampaign.playerShipClasses) >= dynamiccampaign.playerShipClasses.Length)
		{
			shipyardError.Text = "Fleet full";
			dynamiccampaign.buyShipDialogue.SetActive(false);
			dynamiccampaign.dialogueErrorBox.SetActive(true);
			return;
		}
		
		int cost = 0;
		
		if(GameDataManager.playerNavy == 0)
		{
			// The cost is worked out the same way as in BuyShipConfirm, so the amount deducted
			// matches the amount shown in the dialogue.
			cost = database.rnDatabaseShipData[GameDataManager.enemyvesselsonlevel[0].shipData.classID].shipCost;
		}
		else
		{
			cost = database.kmDatabaseShipData[GameDataManager.enemyvesselsonlevel[0].shipData.classID].shipCost;	
		}
		
		dynamiccampaign.currentRenown -= cost;
		gamedatamanager.CurrentCost =0;
		if(GameDataManager.chainMode)
		{
			missionmanager.chainRenownText.Text = "Renown " + string.Format("{0:#,0}", dynamiccampaign.currentRenown);
			
			//get another free slot for chain
			int futureslot = dynamiccampaign.GetNextFreeFleetSlot(true);
			// Chain fleet slots record only the class, the instance (same block-of-fifty index)
			// and zero XP; location, repair, status and ammo are set only in the campaign branch
			// below.
			dynamiccampaign.playerShipClasses[futureslot] = GameDataManager.ActiveShip;
			dynamiccampaign.playerShipInstances[futureslot] = dynamiccampaign.currentShipInstance + (50 * dynamiccampaign.nextFifty);
			dynamiccampaign.playerXP[futureslot] = 0.0f;
			
			missionmanager.LeaveMissionShipyard();
			dynamiccampaign.buyShipDialogue.SetActive(false);
			// The ship order is rebuilt and the combat chain list is refilled for the player's
			// navy before the chain is saved.
			dynamiccampaign.GenerateShipIndexOrder(GameDataManager.playerNavy);
			if(GameDataManager.playerNavy == 0)
			{
				missionmanager.PopulateCombatChainRNShips();
			}
			else
			{
				missionmanager.PopulateCombatChainKMShips();
			}
			database.dynamiccampaigndata.SaveChain();
		}
		else
		{
			renownDisplay2.Text = "Renown " + string.Format("{0:#,0}", dynamiccampaign.currentRenown);
			//add ship to list of current ships
			if(dynamiccampaign.assignToFleet)
			{
				int profileslot = dynamiccampaign.GetNextFreeFleetSlot(true);
				
				dynamiccampaign.playerShipClasses[profileslot] = GameDataManager.ActiveShip;
				dynamiccampaign.playerShipInstances[profileslot] = dynamiccampaign.currentShipInstance + (50 * dynamiccampaign.nextFifty);
				dynamiccampaign.playerShipLocations[profileslot] = dynamiccampaign.currentZone;
				// The repair time is stored as the negated current turn, so on turn 12 it becomes
				// -12.
				dynamiccampaign.playerShipRepairTime[profileslot] = -dynamiccampaign.campaignTurn;
				dynamiccampaign.playerShipStatus[profileslot] = 0;
				dynamiccampaign.playerDamageStatus[profileslot] = string.Empty;
				dynamiccampaign.playerXP[profileslot] = 0.0f;

				// The loop writes zero into each element of the array that GetRosterShipDamage
				// returns for this slot.
				int[] damages = database.GetRosterShipDamage(profileslot, "player");
				for(int i = 0; i < damages.Length; i++)
				{
					damages[i] = 0;
				}

				if(GameDataManager.playerNavy == 0)
				{
					// Starting ammo is copied from the class entry for ActiveShip in the navy's
					// table, not from the enemy vessel used for the price.
					dynamiccampaign.playerPrimaryAmmo[profileslot] = database.rnDatabaseShipData[GameDataManager.ActiveShip].primaryAmmo;
					dynamiccampaign.playerSecondaryAmmo[profileslot] = database.rnDatabaseShipData[GameDataManager.ActiveShip].secondaryAmmo;
					dynamiccampaign.playerTorpedoAmmo[profileslot] = database.rnDatabaseShipData[GameDataManager.ActiveShip].torpedoAmmo;
				}
				else
				{
					dynamiccampaign.playerPrimaryAmmo[profileslot] = database.kmDatabaseShipData[GameDataManager.ActiveShip].primaryAmmo;
					dynamiccampaign.playerSecondaryAmmo[profileslot] = database.kmDatabaseShipData[GameDataManager.ActiveShip].secondaryAmmo;
					dynamiccampaign.playerTorpedoAmmo[profileslot] = database.kmDatabaseShipData[GameDataManager.ActiveShip].torpedoAmmo;
				}
			}
			
			// The fleet manager data is refreshed before the panel is reactivated, and the class
			// instances are repopulated after the index order is rebuilt.
			dynamiccampaign.SetFleetManagerData();
			dynamiccampaign.buyShipDialogue.SetActive(false);
			dynamiccampaign.fleetManager.SetActive(true);
			dynamiccampaign.GenerateShipIndexOrder(GameDataManager.playerNavy);
			dynamiccampaign.PopulateShipClassInstances();
		}
	}
	
	private void InfoDelegate(IUIObject control)
	{
		UIButton me = (UIButton)control;
		
		int index = (int)me.Data;
	}

	public void ManualGetShipStats()
	{	
		// Hides the HUD and shows the fleet manager with the damage report instead of the shipyard
		// panel, moved to a fixed local position.
		HudDisplayed(false);
		dynamiccampaign.fleetManager.SetActive(true);
		damagereport.SetActive(true);
		shipyardRightPanel.SetActive(false);
		dynamiccampaign.fleetManager.transform.localPosition = new Vector3(-495.218f,41.66681f,-150f);
	}
	
	public void DismissInfo()
	{
		// Undoes ManualGetShipStats, hides the cancel buttons and calls the wind meter's Start
		// again.
		dynamiccampaign.fleetManager.SetActive(false);
		HudDisplayed(true);
		cancelprojectilebutton.SetActive(false);
		cancelTurnButton.SetActive(false);
		levelloadmanager.windmeterobject.Start();
	}
	
	private void BuyDelegate(IUIObject control)
	{
		UIStateToggleBtn me = (UIStateToggleBtn)control;
		
		// Toggle state 4 steps back to 3 and state 2 back to 0, and either case returns without
		// going further.
		if(me.StateNum == 4)
		{
			me.SetToggleState(3);
			return;
		}
		else if(me.StateNum == 2)
		{
			me.SetToggleState(0);
			return;
		}

		int index = (int)me.Data;
	}

	private void FixedUpdate() {
		// Nothing below runs while the HUD is inactive, so timers and tapes freeze then.
		if(!GameDataManager.HUDActive)
		{
			return;
		}
		
		if(GameDataManager.globalcooldown > 0.0f)
		{
			// The cooldowns count down by the fixed step only while positive, so they can end
			// slightly below zero.
			GameDataManager.globalcooldown -= Time.fixedDeltaTime;
		}
		
		if(torpCameraTimer > 0.0f)
		{
			torpCameraTimer -= Time.fixedDeltaTime;
		}
		
		// In a storm the elapsed time builds up until it passes a random interval between 0.5 and
		// 120 seconds.
		if(LevelLoadManager.isStorm)
		{
			lightningcount += Time.fixedDeltaTime;
			if(lightningcount > lightningtimer)
			{
				Vector3 lpos = new Vector3(ManualCameraZoom.maincameratransform.position.x, 1020, ManualCameraZoom.maincameratransform.position.z);
				// The integer Random.Range excludes its upper bound, so only lightningObjects[0]
				// or [1] is picked. The bolt spawns at height 1020 above the camera's x and z,
				// turns to a random heading and moves 300 units along it.
				GameObject lightning = ObjectPoolManager.CreatePooled(lightningObjects[Random.Range(0, 2)], lpos, Quaternion.identity);
				lightning.transform.eulerAngles = new Vector3(0, Random.Range(0.0f, 360.0f), 0);
				lightning.transform.Translate(0, 0, 300.0f);
				lightningcount = 0.0f;
				lightningtimer = Random.Range(0.5f, 120.0f);
			}
		}
		
		// The range and bearing tapes can be dragged only during the player's turn while
		// CurrentAction is below 10.
		if(GameDataManager.PlayersTurn && GameDataManager.CurrentAction < 10)
		{
				if(grabBox.IsDragging)
				{
					// The drag moves the texture offset from the value recorded at drag start,
					// scaled by factor, and the result is clamped to [-0.151, 0.708].
					float newvaluey = rangeY + (grabBox.transform.localPosition.y/factor);
					if(newvaluey < -0.151f)
					{
						newvaluey = -0.1510f;
					}
					else if(newvaluey > 0.7080)
					{
						newvaluey = 0.7080f;
					}
					tapeRange.SetTextureOffset("_MainTex", new Vector2(0.0f, newvaluey));
					
					SolutionUpdate();
				}
				else
				{
					// While the tape is not being dragged its current offset is stored, so the
					// next drag starts from where the tape stands.
					rangeY = tapeRange.GetTextureOffset("_MainTex").y;
				}
				
				if(grabBox2.IsDragging)
				{
					// Unlike the range tape, the bearing tape wraps within ±0.2346: a value of
					// -0.25 becomes 0.2346 - 0.0154 = 0.2192. Only one wrap is applied per tick.
					float newvaluey = bearingX + (grabBox2.transform.localPosition.y/factorx);
					if(newvaluey < -0.2346f)
					{
						newvaluey = 0.2346f - (-0.2346f - newvaluey);
					}
					else if(newvaluey > 0.2346f)
					{
						newvaluey = -0.2346f + (newvaluey - 0.2346f);
					}
					tapeBearingSolution.SetTextureOffset("_MainTex", new Vector2(0.0f, newvaluey));
					
					SolutionUpdate();
				}
				else
				{
					bearingX = tapeBearingSolution.GetTextureOffset("_MainTex").y;
				}
		}
		
		// The camera yaw relative to the ship's heading is normalised into -180..180: camera 350
		// and ship 10 give 340, which becomes -20 and so an offset of 0.026.
		float actualangle = MainCamera.transform.eulerAngles.y - GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].transform.eulerAngles.y;
		
		if(actualangle > 180.0f)
		{
			actualangle -= 360;
		}
		else if(actualangle < -180.0f)
		{
			actualangle += 360;
		}

		tapeBearing.SetTextureOffset("_MainTex", new Vector2(0.0f, -actualangle * 0.0013f));
		
		// When the complete button has moved up on screen and the HUD is still showing, the HUD,
		// the bearing tape and both sliders are put away.
		if(CompleteActionButton.transform.localPosition.y > -200f)
		{
			if(HUD.transform.localPosition.y > 42f)
			{
				HUD.StartTransition("Dismiss Back");
				SetBearingTape(false);
				tapeTorpRangeSlider.SetActive(false);
				tapeBearingSlider.SetActive(false);
			}
		}
		
		if(GameDataManager.playermessage != string.Empty)
		{
			USNactionTextlocal.Text = GameDataManager.playermessage;
			// Each message is shown once and then cleared, so a new one is needed to change the
			// label.
			GameDataManager.playermessage = string.Empty;
		}
		
		if(GameDataManager.playersunk == GameDataManager.playerNumberofShips)
		{
			// Once every player ship is sunk, turnNumber is set to -5 unless it is already -6; the
			// -5 block below then sets it to -6, so the end-of-battle handling runs only once.
			if(GameDataManager.turnNumber != -6)
			{
				GameDataManager.turnNumber = -5;
			}
		}
		
		if(GameDataManager.turnNumber == -5)
		{
			completeActionText.Text = "DONE";
			EnemyActionDisplay.gameObject.SetActive(false);
			GameDataManager.PlayersTurn = false;
			GameDataManager.turnNumber = -6;
			if(ManualCameraZoom.binoculars)
				ZoomView();
			
			return;
		}
		
		// CurrentAction -1 marks the start of a vessel's turn, where no action is picked yet.
		// ActionDone is cleared here, but UpdateHUD can set it again with PlayersTurn false, and
		// then the branches below run in the same tick.
		if(GameDataManager.ActionDone && GameDataManager.CurrentAction == -1)
		{
			GameDataManager.ActionDone = false;
			if(allMove.StateNum == 1 && compressMove.StateNum != 0)
			{
				cancelprojectilebutton.active = false;
				dismisscompletebutton = true;
				BringInCompleteButton();
				CancelZoom();
			}
			else
			{
				GameDataManager.updateactions = true;
				UpdateHUD();
			}
		}
		
		// Any finished action hides the bomb release panel and clears the drop-bomb flag before
		// the turn-state branches.
		if(GameDataManager.ActionDone)
		{
			followIJNButton.Hide(false);
			if(BombRelease.transform.position.y > -90f)
			{
				BombRelease.StartTransition("Dismiss Forward");
			}
			
			GameDataManager.dropbomb = false;
		}
		

		// When the player's turn is over, the complete button is brought in. The zoom is cancelled
		// only when following the enemy's moves and not underwater.
		if(GameDataManager.ActionDone && !(GameDataManager.PlayersTurn))
		{
			GameDataManager.ActionDone = false;
			
			cancelprojectilebutton.active = false;
			dismisscompletebutton = true;
			BringInCompleteButton();
			
			if(GameDataManager.followIJN && !ManualCameraZoom.underwater)
			{
				CancelZoom();
			}
			
			return;
		}

		if(GameDataManager.ActionDone && GameDataManager.PlayersTurn) //at the end or start of turn, if finished
		{
			cancelprojectilebutton.active = false;
			GameDataManager.ActionDone = false;
		
			dismisscompletebutton = true;
			BringInCompleteButton();
			
			// turnNumber -1 ends the player's phase here. Setting ActionDone back to true with
			// PlayersTurn false sends the next tick into the branch above.
			if(GameDataManager.turnNumber == -1)
			{
				completeActionText.Text = "DONE";
				EnemyActionDisplay.gameObject.SetActive(false);
				GameDataManager.ActionDone = true;
				GameDataManager.PlayersTurn = false;
				if(ManualCameraZoom.binoculars)
					ZoomView();
			}
			return;
		}
	}
	
	private void FreelookOn()
	{
	}
	
	public void Freelook()
	{
		// Hides the fleet manager, dismisses the enemy action bar once if it is showing, and
		// points the camera at the map.
		dynamiccampaign.fleetManager.SetActive(false);
		if(GameDataManager.PlayersTurn && enemyactionbaron)
		{
			EnemyActionDisplay.StartTransition("Dismiss Back");
			enemyactionbaron = false;
		}
		
		ManualCameraZoom.target = pacificmap.transform;
	}
	
	public void ActionBarButtonDisplay()
	{
		if(!GameDataManager.HUDActive)
		{
			return;
		}
		
		int currentaction = GameDataManager.CurrentAction;
		int shipid = GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].shipID;
	}
	private void NextMoveAction() {
		// The move action cycles 0 to 3. A non-submarine jumps from any nonzero value to 3, and
		// submarines and merchants at 3 fall back to 0. A surface warship toggles None and Smoke,
		// a submarine cycles None, Surface, Dive, and a merchant stays at None.
		moveAction++;
		if(moveAction > 3)
		{
			moveAction = 0;
		}
		
		if(moveAction > 0 && !GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].isSubmarine)
		{
			moveAction = 3;
		}
		
		if(moveAction == 3) //smoke
		{
			if(GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].isSubmarine 
				|| GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].shipData.isMerchant)
			{
				moveAction = 0;
			}
		}
		
		switch(moveAction)
		{
			case 0:
			{moveActionButton.Text = "None";
				break;}
			case 1:
			{moveActionButton.Text = "Surface";
				break;}
			case 2:
			{moveActionButton.Text = "Dive";
				break;}
			case 3:
			{moveActionButton.Text = "Smoke";
				break;}
		}
	}
	private void NextAction()
	{
		// Searches all of actionorder from the slot after the current action for the first action
		// the vessel can take.
		int maxsize = 23;
		Vessel activeVessel = GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot];
		int slot = GetCurrentAction();
		slot++;
		for(; slot < maxsize; slot++)
		{
			if(activeVessel.capableactions[actionorder[slot]])
			{
				break;
			}
		}
		
		if(slot > 23)
		{
			slot = GetLowestAction(activeVessel);
		}
		GameDataManager.CurrentAction = actionorder[slot];
		activeVessel.lastActionTaken = GameDataManager.CurrentAction;
		// The first five slots go on bar 0, with the gun calibre for action ids below 4 and "Star
		// Shell" otherwise. Later slots choose bar 1, 2 or 3 by action id, not by slot.
		if(slot < 5)
		{
			if(actionorder[slot] < 2)
			{
				ActionDisplayBar[0].Text = activeVessel.gunSource.gunCalibre + "\" " + gamedatamanager.ActionNames[GameDataManager.CurrentAction];
			}
			else if(actionorder[slot] < 4)
			{
				ActionDisplayBar[0].Text = activeVessel.gunSource.gunCalibre + "\" " + gamedatamanager.ActionNames[GameDataManager.CurrentAction];
			}
			else
			{
				ActionDisplayBar[0].Text = "Star Shell";
			}
		}
		else if(actionorder[slot] < 15)
		{
			ActionDisplayBar[1].Text = gamedatamanager.ActionNames[GameDataManager.CurrentAction];
		}
		else if(actionorder[slot] < 20)
		{
			ActionDisplayBar[1].Text = gamedatamanager.ActionNames[GameDataManager.CurrentAction];
		}
		else if(actionorder[slot] < 25)
		{
			ActionDisplayBar[2].Text = gamedatamanager.ActionNames[GameDataManager.CurrentAction];
		}
		else
		{
			ActionDisplayBar[3].Text = gamedatamanager.ActionNames[GameDataManager.CurrentAction];
		}
		
		SwitchHUD(actionorder[slot]);
	}
	
	private void NextActionGuns()
	{
		// Gun actions are slots 0 to 4; when none after the current one is possible the choice
		// wraps to slot 0 without checking capableactions.
		int maxsize = 5;
		Vessel activeVessel = GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot];
		int slot = GetCurrentAction();
		slot++;
		for(; slot < maxsize; slot++)
		{
			if(activeVessel.capableactions[actionorder[slot]])
			{
				break;
			}
		}
		
		if(slot == maxsize)
		{
			slot = 0;
		}
		GameDataManager.CurrentAction = actionorder[slot];
		activeVessel.lastActionTaken = GameDataManager.CurrentAction;

		ActionDisplayBar[0].Text = activeVessel.gunSource.gunCalibre + "\" " + gamedatamanager.ActionNames[GameDataManager.CurrentAction];
	}
	
	private void NextActionTorpedo()
	{
		// Torpedo actions are slots 5 to 10 and wrap to slot 5; the pick is also kept in
		// torpedoType.
		int maxsize = 11;
		Vessel activeVessel = GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot];
		int slot = GetCurrentAction();
		slot++;
		for(; slot < maxsize; slot++)
		{
			if(activeVessel.capableactions[actionorder[slot]])
			{
				break;
			}
		}
		
		if(slot == maxsize)
		{
			slot = 5;
		}
		GameDataManager.CurrentAction = actionorder[slot];
		torpedoType = GameDataManager.CurrentAction;
		activeVessel.lastActionTaken = GameDataManager.CurrentAction;
		ActionDisplayBar[1].Text = gamedatamanager.ActionNames[GameDataManager.CurrentAction];
	}
	
	private void NextActionAir()
	{
		// Air actions wrap to slot 12 when the scan reaches slot 15.
		int maxsize = 15;
		Vessel activeVessel = GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot];
		int slot = GetCurrentAction();
		slot++;
		for(; slot < maxsize; slot++)
		{
			if(activeVessel.capableactions[actionorder[slot]])
			{
				break;
			}
		}
		
		if(slot == maxsize)
		{
			slot = 12;
		}
		GameDataManager.CurrentAction = actionorder[slot];
		activeVessel.lastActionTaken = GameDataManager.CurrentAction;
		ActionDisplayBar[2].Text = gamedatamanager.ActionNames[GameDataManager.CurrentAction];
	}
	
	private void NextActionSpecial()
	{
		// Special actions wrap to slot 20, or to slot 17 when the active ship is a submarine.
		int maxsize = 23;
		Vessel activeVessel = GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot];
		int slot = GetCurrentAction();
		slot++;
		for(; slot < maxsize; slot++)
		{
			if(activeVessel.capableactions[actionorder[slot]])
			{
				break;
			}
		}
		
		if(slot == maxsize)
		{
			slot = 20;
			
			if(IsSubmarine(GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].shipID))
			{
				slot = 17;
			}
		}
		GameDataManager.CurrentAction = actionorder[slot];
		activeVessel.lastActionTaken = GameDataManager.CurrentAction;
		ActionDisplayBar[3].Text = gamedatamanager.ActionNames[GameDataManager.CurrentAction];
	}
	
	/// <summary>
	/// Returns the index of CurrentAction in actionorder, or actionorder's length when it is
	/// absent, as with -1 at the start of a turn.
	/// </summary>
	private int GetCurrentAction()
	{
		int slot = 0;
		
		foreach(int s in actionorder)
		{
			if(s == GameDataManager.CurrentAction)
			{
				break;
			}
			slot++;
		}
		
		return slot;
	}
	
	/// <summary>
	/// Returns the first index whose capableactions entry is true, which is an action id rather
	/// than a slot in actionorder, or the array length when none is.
	/// </summary>
	private int GetLowestAction(Vessel activeVessel)
	{		
		int slot = 0;
		
		foreach(bool a in activeVessel.capableactions)
		{
			if(a)
			{
				break;
			}
			slot++;
		}
		
		return slot;
	}
	
	private void GetAction(int direction)
	{
		Vessel activeVessel = GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot];
		int slot = 0;

		foreach (int a in actionorder)
		{
			if (a == GameDataManager.CurrentAction) 
			{
				break;
			}
			slot++;
		}
		
		// Direction 1 moves forward and any other value moves backward through actionorder.
		if(direction == 1) //next
		{
			slot++;
			for(; slot<23; slot++)
			{
				if(activeVessel.capableactions[actionorder[slot]])
				{
					break;
				}
			}
			
			// At the end of the list the wrap target defaults to slot 0. The submerged, ActiveShip
			// 9 and merchant checks are applied in turn, so a later match replaces an earlier one.
			if(slot == 23)
			{
				slot = 0;
				
				if(activeVessel.submerged){
					if(activeVessel.capableactions[5]){
						slot = 5;
					}else{
						slot = 20;
					}
				}				
				
				if(GameDataManager.ActiveShip == 9){
					if(activeVessel.capableactions[12]){
						slot = 12;
					}else if(activeVessel.capableactions[13]){
						slot = 13;
					}else if(activeVessel.capableactions[22]){
						slot = 16;
					}else{
						slot = 21;
					}
				}
				
				if(IsMerchant(GameDataManager.ActiveShip))
				{
					slot = 21;
				}
			}
			
			GameDataManager.CurrentAction = actionorder[slot];
			activeVessel.lastActionTaken = GameDataManager.CurrentAction;
			
		}
		else //previous
		{
			slot--;

			// Going backward, lastActionTaken is updated only when a capable slot is found;
			// running off the start selects slot 22 without changing it.
			for(; slot > -1; slot--)
			{
				if(activeVessel.capableactions[actionorder[slot]])
				{
					activeVessel.lastActionTaken = actionorder[slot];
					break;
				}
			}
			
			if(slot == -1)
			{
				slot = 22;
			}
			
			GameDataManager.CurrentAction = actionorder[slot];
		}
		
		// After the change, the action bar and the HUD are refreshed for the new CurrentAction.
		ActionBarButtonDisplay();
		UpdateHUD();
	}
	
	public bool CanDisengageVessel(Vessel activeVessel)
	{
		bool retbool = false;
		// Any vessel can disengage after at least 3 turns of smoke while making 10 knots or more.
		if(activeVessel.damagesystem.smokedFor >= 3 && GetVesselSpeed(activeVessel) >= 10f)
		{
			retbool = true;
		}
		
		if(activeVessel.isSubmarine)
		{
			if(activeVessel.submarineFunctions.canDisangage)
			{
				retbool = true;
			}
			else
			{
				bool hostileAround = false;
				foreach (Vessel v in GameDataManager.enemyvesselsonlevel) 
				{			
					// A submarine without its own disengage flag can still leave when no enemy
					// other than an "MS" designation is within 16.6 units and still fighting: an
					// enemy at 12 units blocks it, one at 20 does not.
					if(v.shipData.shipDesignation != "MS" && !v.isSinking && !v.isCapsizing && !v.shipData.disengage && !v.shipData.disengaged
						&& Vector3.Distance(activeVessel.transform.position, v.transform.position) < 16.6f)
					{
						hostileAround = true;
					}
				}

				if(!hostileAround)
				{
					retbool = true;
				}
			}
		}
		
		return retbool;
	}
	
	public void UpdateHUD()
	{
		EnemyActionDisplay.StartTransition("Dismiss Back");
		GameDataManager.freeLookMode = 2;
		
		Vessel activeVessel = GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot];
		
		// After two actions the vessel's turn ends; FixedUpdate picks up ActionDone with
		// PlayersTurn false.
		if(activeVessel.takenaction >= 2)
		{
			GameDataManager.PlayersTurn = false;
			GameDataManager.ActionDone = true;
			return;
		}
		
		firecontrol.gameObject.SetActive(false);
		binoculars.gameObject.SetActive(true);
		currentShipName.gameObject.SetActive(true);
		
		int action = GameDataManager.CurrentAction;
		// Type XXI boats cannot use actions 0, 1 or 5, so these are replaced with action 4.
		if(GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].shipData.shipclass == "Type XXI")
		{
			if(action == 0 || action == 1 || action == 5)
			{
				action = 4;
				GameDataManager.CurrentAction = 4;
			}
		}
		
		binoculars.SetColor(Color.white);
		if(activeVessel.submerged)
		{
			// The binoculars are greyed out whenever the submarine is deeper than depth 1.
			if(activeVessel.submarineFunctions.currentDepth > 1)
			{
				binoculars.SetColor(new Color(0.5f, 0.5f, 0.5f, 0.5f));
			}
		}
		
		ManualCameraZoom.minDistance = activeVessel.shipData.cameraDistance;
		
		currentShipName.Text = GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].shipData.shipDesignation + " "
			+ GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].shipData.shipname;
		currentShipName.Text += "\n" + string.Format("{0:0.0}", GetVesselSpeed(activeVessel)) + "kn";
		
		SetBearingLevelHeight();
		
		if(GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].lastTarget != null)
		{
			// A last target that is sinking, disengaged or in the player's own navy is dropped,
			// and its index is reset to -1.
			if(!GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].lastTarget.isSinking && !GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].lastTarget.shipData.disengaged
				&& GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].lastTarget.whichNavy != GameDataManager.playerNavy)
			{
				Vessel lastTarget = GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].lastTarget;
				
				bearinglabels[0].transform.LookAt(lastTarget.transform.position);
				
				GetRayInfo();
			}
			else
			{
				GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].lastTarget = null;
				GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].lastTargetVesselIndex = -1;
			}
		}
		
		// Zero actions taken means the vessel's turn is starting: repairs, the secondary fire
		// check and movement controls come first, and CurrentAction is reset to -1.
		if(activeVessel.takenaction == 0)
		{
			tacmapHUDbutton.SetActive(true);
			playerDataButton.SetActive(true);

			RepairSubsystems(GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot]);
			
			GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].damagesystem.CheckFireSecondaries();
			
			allMove.gameObject.SetActive(true);
			allMove.SetToggleState(0);
			
			if(CanDisengageVessel(activeVessel))
			{
				disengageButton.SetActive(true);
			}
			else
			{
				disengageButton.SetActive(false);
			}
			
			GameDataManager.CurrentAction = -1;
			
			if(GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].damagesystem.damageArrayValues.Length > 0)
			{				
				// A rudder with no damage is centred and enabled. Otherwise the slider shows the
				// current angle over ±30 degrees (angle 30 gives 1.0, -30 gives 0.0) and is
				// locked.
				if(GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].damagesystem.damageArrayValues[1] == 0) //rudder
				{
					RudderSlider.Value = 0.5f;
					RudderSlider.SetColor(Color.white);
					RudderSlider.controlIsEnabled = true;
				}
				else
				{
					RudderSlider.Value = activeVessel.RudderAngle/60f + 0.5f;
					RudderSlider.SetColor(new Color(0.5f, 0.5f, 0.5f, 0.5f));
					RudderSlider.controlIsEnabled = false;
				}
			}
			
			SetTelegraphMarker(activeVessel.Telegraphvalue);
			
			splashHistoryButton.gameObject.SetActive(false);
			SetBearingTape(true);
			
			moveAction = 0;
			moveActionButton.Text = "None";
			movepanel.StartTransition("Bring In Forward");
			ManualCameraZoom.target = activeVessel.transform;
			ZoomView();
			if(GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].lastTarget != null)
			{
				directionFinder.transform.position = GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].transform.position;
				directionFinder.LookAt(GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].lastTarget.transform.position);
				ManualCameraZoom.x = directionFinder.transform.eulerAngles.y;
			}
			else
			{
				// With no last target, the camera faces the nearest enemy within 500 units that is
				// not sinking or capsizing; when none qualifies, tarslot stays 0 and the first
				// enemy in the list is used.
				float mindist = 500.0f;
				int slot = 0;
				int tarslot = 0;
				foreach(Vessel v in GameDataManager.enemyvesselsonlevel)
				{
					float dist = Vector3.Distance(GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].transform.position, v.transform.position);
					if(dist < mindist)
					{
						if(!v.isSinking && !v.isCapsizing)
						{
							mindist = dist;
							tarslot = slot;
						}
					}
					slot++;
				}

				directionFinder.transform.position = GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].transform.position;
				directionFinder.LookAt(GameDataManager.enemyvesselsonlevel[tarslot].transform.position);
				ManualCameraZoom.x = directionFinder.transform.eulerAngles.y;
			}
			
			if(GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].hasTorpedoes)
			{
				GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].torpedoSource.ResetTorpedoTubes();
			}
			
			return;
		}
		
		// Action 14 is enabled only while the player's side has air strikes left, and never for a
		// navy other than 0 or 1.
		if(GameDataManager.playerNavy == 0)
		{
			if(aircraftmanager.alliesAirStrikes > 0)
			{
				GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].capableactions[14] = true;
			}
			else
			{
				GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].capableactions[14] = false;
			}
		}
		else if(GameDataManager.playerNavy == 1)
		{
			if(aircraftmanager.axisAirStrikes > 0)
			{
				GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].capableactions[14] = true;
			}
			else
			{
				GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].capableactions[14] = false;
			}
		}
		else
		{
			GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].capableactions[14] = false;
		}
		
		tacmapHUDbutton.SetActive(true);
		playerDataButton.SetActive(true);
		
		// After the first action, the HUD resumes on the vessel's last action instead of the one
		// left in CurrentAction.
		action = activeVessel.lastActionTaken;
		
		GameDataManager.CurrentAction = action;
		
		cancelTurnButton.active = true;
		
		movepanel.StartTransition("Dismiss Back");

		// While either movement toggle is active, the action HUD is not rebuilt and the move panel
		// alone stays in use.
		if(allMove.StateNum != 0 || compressMove.StateNum != 0)
		{
			return;
		}

		allMove.gameObject.SetActive(false);
		compressMove.gameObject.SetActive(false);

		SwitchHUD(action);
		SetBearingTape(true);

		ActionBarButtonDisplay();
		SolutionUpdate();
	}
	
}
