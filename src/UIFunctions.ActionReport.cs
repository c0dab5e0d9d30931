/*
 * Runs the turn flow after each combat action and builds the end-of-level report. CompleteAction
 * picks the next enemy vessel that still has actions left and starts its AI response coroutine.
 * When no enemy is due, it hands the turn back to the player, or it shows the DONE button and sets
 * a negative turnNumber so that the next call ends the level. InitialiseEndOfLevel fills the
 * report rows through GetShipStatus, which also adds to the sunk-tonnage totals and updates
 * campaign roster state, so its scoring section must run after those row loops. The other methods
 * are a bearing helper, a heading scatter helper and a name-only report for auto-resolved battles.
 */
using System;
using UnityEngine;

public partial class UIFunctions : MonoBehaviour
{
	/// <summary>
	/// Called each time an action is completed, and decides whether an enemy vessel acts next, the
	/// player's turn starts, or the level is wrapped up; several early returns leave the rest of
	/// the turn state untouched.
	/// </summary>
	public void CompleteAction()
	{
		// turnNumber is set to -5 or -6 further down when the level is over, so a negative value
		// with the complete button still on screen (y above -220) means this press should end the
		// level.
		if (GameDataManager.turnNumber < 0)
		{
			if (CompleteActionButton.transform.localPosition.y > -220f)
			{
				EndLevel();
				return;
			}
		}
		// Slide the complete button away if it is still visible, before the next actor is chosen.
		if (CompleteActionButton.transform.localPosition.y > -220f)
		{
			CompleteActionButton.StartTransition("Dismiss Back");
		}
		// After an action with CurrentAction 14, a zoom pulled out past 16 is put back to the
		// saved lastcamerazoom.
		if (GameDataManager.CurrentAction == 14)
		{
			if (ManualCameraZoom.distance > 16f)
			{
				ManualCameraZoom.distance = GameDataManager.lastcamerazoom;
			}
		}
		for (int i = 0; i < bearinglabels.Length; i++)
		{
			bearinglabels[i].SetActive(false);
		}
		// Aircraft follow mode is dropped only once both playerinair and enemyinair are zero, so
		// the camera keeps tracking while either side still has planes up.
		if (ManualCameraZoom.followingAircraft)
		{
			if (GameDataManager.playerinair == 0)
			{
				if (GameDataManager.enemyinair == 0)
				{
					ManualCameraZoom.followingAircraft = false;
					ManualCameraZoom.distance = GameDataManager.lastcamerazoom;
				}
			}
		}
		USNactionTextlocal.Text = string.Empty;
		dismisscompletebutton = false;
		enemyactionText.Text = string.Empty;
		// Stops with turnNumber -5 only when the active player ship is sinking, it is the player's
		// turn and playersunk equals the fleet size; a later call then takes the negative-turn
		// path at the top.
		if (GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].isSinking && GameDataManager.PlayersTurn && GameDataManager.playersunk == GameDataManager.playerNumberofShips)
		{
			GameDataManager.turnNumber = -5;
			return;
		}
		Vessel vessel = GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot];
		// Restore the action selection from the active player vessel, so the action panel reflects
		// what that ship last did.
		GameDataManager.CurrentAction = GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].lastActionTaken;
		GameDataManager.freeLookMode = 1;
		// enemySlot stays -1 unless the loop finds the first enemy that is not sinking, not
		// capsizing and has fewer than two actions this round; with takenaction values 2, 1, 0 the
		// vessel in slot 1 is picked.
		int enemySlot = -1;
		Vessel enemyVessel;
		for (int j = 0; j < GameDataManager.enemyNumberofShips; j++)
		{
			enemyVessel = GameDataManager.enemyvesselsonlevel[j];
			if (!enemyVessel.isSinking && !enemyVessel.isCapsizing && enemyVessel.takenaction < 2)
			{
				enemySlot = j;
				break;
			}
		}
		// If it is already the player's turn, any eligible enemy is ignored and the player branch
		// below runs.
		if (CheckIfPlayersTurn())
		{
			enemySlot = -1;
		}
		if (enemySlot != -1)
		{
			// The enemy torpedo check runs only while enemytorpchecked is false; when
			// CheckAllLiveTorpedoes returns true the method exits before takenaction is increased,
			// so the same enemy is picked on the next call.
			if (!combatai.enemytorpchecked && CheckAllLiveTorpedoes(false))
			{
				return;
			}
			enemyVessel = GameDataManager.enemyvesselsonlevel[enemySlot];
			// Incremented before the response starts, so a value of 1 marks this vessel's first
			// action of the round, which gates the camera auto-rotate and the secondary-gun check
			// below.
			enemyVessel.takenaction++;
			if (ManualCameraZoom.binoculars)
			{
				CancelZoom();
			}
			if (GameDataManager.followIJN)
			{
				Transform target = enemyVessel.transform;
				ManualCameraZoom.minDistance = enemyVessel.shipData.cameraDistance;
				ManualCameraZoom.target = target;
				if (GameDataManager.followIJNAutoRotate && enemyVessel.takenaction == 1)
				{
					// The helper object is placed on the enemy and turned toward the player's
					// active vessel, and its yaw becomes the camera's x angle, so the view looks
					// from the enemy toward the player.
					directionFinder.transform.position = enemyVessel.transform.position;
					directionFinder.transform.LookAt(vessel.transform.position);
					ManualCameraZoom.x = directionFinder.transform.eulerAngles.y;
				}
			}
			if (GameDataManager.enemyvesselsonlevel[enemySlot].takenaction == 1)
			{
				GameDataManager.enemyvesselsonlevel[enemySlot].damagesystem.CheckFireSecondaries();
			}
			// The coroutine runs on later frames, so this method continues straight on to the
			// banner handling without waiting for the enemy's move.
			StartCoroutine(combatai.EnemyResponse(GameDataManager.enemyvesselsonlevel[enemySlot], 1f, enemySlot));
			// With noAI set, the enemy banner and the ijnFinished flag are left as they are.
			if (MissionManager.noAI)
			{
				return;
			}
			// enemyactionbaron records that the enemy banner is already on screen, so the
			// transition runs only once per enemy phase; the background variant follows
			// playerNavy.
			if (!enemyactionbaron)
			{
				if (GameDataManager.playerNavy == 0)
				{
					levelloadmanager.enemyactionbackground[1].SetActive(false);
					levelloadmanager.enemyactionbackground[0].SetActive(true);
				}
				else
				{
					levelloadmanager.enemyactionbackground[1].SetActive(true);
					levelloadmanager.enemyactionbackground[0].SetActive(false);
				}
				EnemyActionDisplay.StartTransition("Bring In Forward");
				enemyactionbaron = true;
			}
			if (AllEnemyDone())
			{
				ijnFinished = true;
			}
		}
		else
		{
			// No enemy is due to act, so the enemy banner is dismissed if it is showing.
			if (enemyactionbaron)
			{
				EnemyActionDisplay.StartTransition("Dismiss Back");
				enemyactionbaron = false;
			}
			// A positive turnNumber starts a new player turn; zero or below falls to the
			// end-of-level branch.
			if (GameDataManager.turnNumber > 0)
			{
				// A player vessel that has used two actions marks the enemy side as finished
				// before the turn check is re-run.
				if (GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].takenaction >= 2)
				{
					ijnFinished = true;
					CheckIfPlayersTurn();
				}
				// As with the enemy side, the player torpedo check runs once; a true result stops
				// the player turn setup here.
				if (!combatai.playertorpchecked && CheckAllLiveTorpedoes(true))
				{
					return;
				}
				// A vessel that has not acted yet gets CurrentAction -1 and updateactions set, so
				// the action panel is refreshed.
				if (vessel.takenaction == 0)
				{
					GameDataManager.CurrentAction = -1;
					GameDataManager.updateactions = true;
				}
				UpdateHUD();
				HUD.StartTransition("Bring In Forward");
				SetBearingTape(true);
				GameDataManager.PlayersTurn = true;
				GameDataManager.freeLookMode = 2;
				// Each enemy that has not disengaged gets its action count reset to 0 for the next
				// round; disengaged ships keep their count, and at 2 or more the selection loop
				// above skips them.
				for (int j = 0; j < GameDataManager.enemyNumberofShips; j++)
				{
					enemyVessel = GameDataManager.enemyvesselsonlevel[j];
					if (!enemyVessel.shipData.disengaged)
					{
						enemyVessel.takenaction = 0;
					}
					// Cleared so the enemy torpedo check runs again in the next enemy phase.
					combatai.enemytorpchecked = false;
				}
			}
			else
			{
				// Level wrap-up: the button reads DONE and turnNumber becomes -6, so the next
				// press with the button visible goes to EndLevel.
				completeActionText.Text = "DONE";
				EnemyActionDisplay.gameObject.SetActive(false);
				BringInCompleteButton();
				GameDataManager.PlayersTurn = false;
				GameDataManager.turnNumber = -6;
				GameDataManager.freeLookMode = 2;
			}
		}
	}

	/// <summary>
	/// Converts an absolute angle to the target into a bearing relative to the heading, in the
	/// range -180 to 180; target 10 with heading 350 gives -340, which wraps to 20, and target 350
	/// with heading 10 gives 340, which becomes -20.
	/// </summary>
	private float ConvertAngleToBearing(float degreestotarget, float currentheading)
	{
		degreestotarget -= currentheading;
		if (degreestotarget < -180f)
		{
			degreestotarget = 360f + degreestotarget;
		}
		else if (degreestotarget > 360f)
		{
			degreestotarget -= 360f;
		}
		if (degreestotarget > 180f)
		{
			degreestotarget -= 360f;
		}
		return degreestotarget;
	}

	/// <summary>
	/// Adds a random scatter to a heading that shrinks as distance grows; with Random 0.4 and
	/// distance 20 the base is 0.4 × 5 × 0.5 = 1.0, ×1.5 for ActiveShip 3 gives 1.5, halved after a
	/// hit to 0.75, then doubled for action 3 to 1.5.
	/// </summary>
	private float GetNewHeading(float degreesHeading, float distance, float xoffset, int actionToTake, bool lastShotHit, float firingDistance)
	{
		float deviation = UnityEngine.Random.value * 5f * (10f / distance);
		if (GameDataManager.ActiveShip > 4)
		{
			deviation *= 2f;
		}
		else if (GameDataManager.ActiveShip > 1)
		{
			deviation *= 1.5f;
		}
		// The random sign flip is then overridden whenever xoffset is non-zero, so the scatter
		// always leans the same way as xoffset; only at xoffset 0 does the coin flip decide.
		if (UnityEngine.Random.value < 0.5f)
		{
			deviation *= -1f;
		}
		if (xoffset < 0f && deviation > 0f)
		{
			deviation *= -1f;
		}
		else if (xoffset > 0f && deviation < 0f)
		{
			deviation *= -1f;
		}
		if (lastShotHit)
		{
			deviation /= 2f;
		}
		if (actionToTake == 3)
		{
			deviation *= 2f;
		}
		return degreesHeading + deviation;
	}

	/// <summary>
	/// Builds the action report and applies the scores; the row loops must come first because
	/// GetShipStatus adds to the tonnage totals that the scoring section reads.
	/// </summary>
	public void InitialiseEndOfLevel()
	{
		gamedatamanager.tonnageTally = 0;
		// Clear the list and hide every roster row, then blank the text of the first ten rows so
		// nothing from an earlier report remains.
		actionReportList.ClearList(false);
		foreach (ActionReportListObject actionReportListObject in actionReportRosterObjects)
		{
			actionReportListObject.gameObject.SetActive(false);
		}
		for (int j = 0; j < 10; j++)
		{
			actionReportRosterObjects[j].shipClassNameAllies.Text = string.Empty;
			actionReportRosterObjects[j].statusPointsAllies.Text = string.Empty;
			actionReportRosterObjects[j].shipClassNameAxis.Text = string.Empty;
			actionReportRosterObjects[j].statusPointsAxis.Text = string.Empty;
		}
		// Enemy ships go in the Allies column when playerNavy is 1 and in the Axis column
		// otherwise, while player ships take the opposite column, so each navy keeps a fixed side
		// and row k holds both the k-th player and the k-th enemy ship.
		for (int k = 0; k < GameDataManager.enemyNumberofShips; k++)
		{
			if (GameDataManager.playerNavy == 1)
			{
				actionReportRosterObjects[k].shipClassNameAllies.Text = string.Concat(new string[]
				{
				GameDataManager.enemyvesselsonlevel[k].shipData.shipDesignation,
				" ",
				GameDataManager.enemyvesselsonlevel[k].shipData.shipname,
				"\n"
				});
				actionReportRosterObjects[k].statusPointsAllies.Text = GetShipStatus(GameDataManager.enemyvesselsonlevel[k], false);
			}
			else
			{
				actionReportRosterObjects[k].shipClassNameAxis.Text = string.Concat(new string[]
				{
				GameDataManager.enemyvesselsonlevel[k].shipData.shipDesignation,
				" ",
				GameDataManager.enemyvesselsonlevel[k].shipData.shipname,
				"\n"
				});
				actionReportRosterObjects[k].statusPointsAxis.Text = GetShipStatus(GameDataManager.enemyvesselsonlevel[k], false);
			}
		}
		for (int l = 0; l < GameDataManager.playerNumberofShips; l++)
		{
			if (GameDataManager.playerNavy == 0)
			{
				actionReportRosterObjects[l].shipClassNameAllies.Text = string.Concat(new string[]
				{
				GameDataManager.playervesselsonlevel[l].shipData.shipDesignation,
				" ",
				GameDataManager.playervesselsonlevel[l].shipData.shipname,
				"\n"
				});
				actionReportRosterObjects[l].statusPointsAllies.Text = GetShipStatus(GameDataManager.playervesselsonlevel[l], true);
			}
			else
			{
				actionReportRosterObjects[l].shipClassNameAxis.Text = string.Concat(new string[]
				{
				GameDataManager.playervesselsonlevel[l].shipData.shipDesignation,
				" ",
				GameDataManager.playervesselsonlevel[l].shipData.shipname,
				"\n"
				});
				actionReportRosterObjects[l].statusPointsAxis.Text = GetShipStatus(GameDataManager.playervesselsonlevel[l], true);
			}
		}
		// The number of rows shown is the larger fleet; with 3 player ships and 5 enemy ships, 5
		// rows are added and rows 3 and 4 carry only enemy text.
		int rowCount = GameDataManager.playerNumberofShips;
		if (GameDataManager.enemyNumberofShips > rowCount)
		{
			rowCount = GameDataManager.enemyNumberofShips;
		}
		for (int m = 0; m < rowCount; m++)
		{
			actionReportList.AddItem(actionReportRosterObjects[m].gameObject);
			actionReportRosterObjects[m].gameObject.SetActive(true);
		}
		victoryText.Text = string.Empty;
		previousTotal.Text = string.Empty;
		victoryStars[0].gameObject.SetActive(false);
		victoryStars[1].gameObject.SetActive(false);
		victoryStars[2].gameObject.SetActive(false);
		warwon = false;
		tonsbytype.SetActive(false);
		totalChain.gameObject.SetActive(false);
		totalPoints.gameObject.SetActive(false);
		// Campaign XP share is the total enemy warship plus merchant tonnage divided among the
		// player ships, using integer division; 10,000 + 2,500 over 3 ships gives 4,166 each.
		if (!GameDataManager.missionMode)
		{
			int xpShare = (gamedatamanager.totalenemytonnagesunk + gamedatamanager.totalenemymerchanttonnagesunk) / GameDataManager.playerNumberofShips;
			foreach (Vessel vessel in GameDataManager.playervesselsonlevel)
			{
				// Ships whose class entry GetShipStatus set to -1 because they were lost get no
				// share, and every ship's XP is capped at 200001.
				if (this.dynamiccampaign.playerShipClasses[vessel.shipData.rosterIndex] != -1)
				{
					this.dynamiccampaign.playerXP[vessel.shipData.rosterIndex] += xpShare;
				}
				if (this.dynamiccampaign.playerXP[vessel.shipData.rosterIndex] > 200001f)
				{
					this.dynamiccampaign.playerXP[vessel.shipData.rosterIndex] = 200001f;
				}
			}
		}
		// Three scoring modes follow: a plain mission scores enemy losses minus player losses,
		// chain mode awards renown for beating the best score, and the campaign awards renown for
		// enemy warship tonnage.
		if (!GameDataManager.chainMode && GameDataManager.missionMode)
		{
			this.totalPoints.gameObject.SetActive(false);
			this.earnedText.Text = "Score";
			this.earnedPoints.Text = string.Format("{0:#,0}", gamedatamanager.totalenemytonnagesunk + gamedatamanager.totalenemymerchanttonnagesunk - gamedatamanager.totalplayertonnagesunk - gamedatamanager.totalplayermerchanttonnagesunk);
		}
		else if (GameDataManager.chainMode)
		{
			this.totalPoints.gameObject.SetActive(true);
			this.totalChain.gameObject.SetActive(true);
			this.previousTotal.Text = "Best";
			this.earnedText.Text = "Earned";
			this.totalPoints.Text = string.Format("{0:#,0}", this.dynamiccampaign.playerChainScores[MissionManager.chainPlaying]);
			int chainTonnage = gamedatamanager.totalenemytonnagesunk + gamedatamanager.totalenemymerchanttonnagesunk;
			this.totalChain.Text = string.Format("{0:#,0}", chainTonnage);
			// Renown is earned only for the amount above the stored best; with a best of 8,000 and
			// 11,000 sunk the gain is 3,000, or 1,500 when optionsSettings[4] is on, and the best
			// score is raised only after this is worked out.
			int renownEarned = chainTonnage - (int)this.dynamiccampaign.playerChainScores[MissionManager.chainPlaying];
			if (renownEarned < 0)
			{
				renownEarned = 0;
			}
			if (gamedatamanager.optionsSettings[4])
			{
				renownEarned /= 2;
			}
			this.dynamiccampaign.currentRenown += renownEarned;
			if (chainTonnage > this.dynamiccampaign.playerChainScores[MissionManager.chainPlaying])
			{
				this.dynamiccampaign.playerChainScores[MissionManager.chainPlaying] = chainTonnage;
			}
			this.missionmanager.chainRenownText.Text = "Renown " + string.Format("{0:#,0}", this.dynamiccampaign.currentRenown);
			this.earnedPoints.Text = string.Format("{0:#,0}", renownEarned);
			// Stars come from the ratio of tonnage sunk to the zone's target; 7,000 against 10,000
			// gives 0.7 and shows elements 1 and 2, 0.33 or more shows element 0 only, and below
			// 0.33 all stay hidden from the reset above.
			float tonnageShare = (float)chainTonnage / this.missionmanager.chainZoneTonnage[MissionManager.chainPlaying];
			if (tonnageShare >= 1f)
			{
				this.victoryStars[0].gameObject.SetActive(true);
				this.victoryStars[1].gameObject.SetActive(true);
				this.victoryStars[2].gameObject.SetActive(true);
				// A full result on chain 49 sets warwon.
				if (MissionManager.chainPlaying == 49)
				{
					this.warwon = true;
				}
			}
			else if (tonnageShare >= 0.66f)
			{
				this.victoryStars[0].gameObject.SetActive(false);
				this.victoryStars[1].gameObject.SetActive(true);
				this.victoryStars[2].gameObject.SetActive(true);
			}
			else if (tonnageShare >= 0.33f)
			{
				this.victoryStars[0].gameObject.SetActive(true);
				this.victoryStars[1].gameObject.SetActive(false);
				this.victoryStars[2].gameObject.SetActive(false);
			}
		}
		else
		{
			this.tonsbytype.SetActive(true);
			// The two tonnage fields swap their sources with playerNavy in the same way as the
			// roster columns, each showing warship tonnage above merchant tonnage.
			if (GameDataManager.playerNavy == 0)
			{
				this.playerTonsType.Text = string.Format("{0:#,0}", gamedatamanager.totalplayertonnagesunk) + "\n" + string.Format("{0:#,0}", gamedatamanager.totalplayermerchanttonnagesunk);
				this.enemyTonsType.Text = string.Format("{0:#,0}", gamedatamanager.totalenemytonnagesunk) + "\n" + string.Format("{0:#,0}", gamedatamanager.totalenemymerchanttonnagesunk);
			}
			else
			{
				this.enemyTonsType.Text = string.Format("{0:#,0}", gamedatamanager.totalplayertonnagesunk) + "\n" + string.Format("{0:#,0}", gamedatamanager.totalplayermerchanttonnagesunk);
				this.playerTonsType.Text = string.Format("{0:#,0}", gamedatamanager.totalenemytonnagesunk) + "\n" + string.Format("{0:#,0}", gamedatamanager.totalenemymerchanttonnagesunk);
			}
			this.earnedText.Text = "Earned";
			this.earnedPoints.Text = string.Format("{0:#,0}", gamedatamanager.totalenemytonnagesunk);
			// Campaign renown counts enemy warship tonnage only, not merchants, and is halved with
			// integer division when optionsSettings[4] is on.
			if (gamedatamanager.optionsSettings[4])
			{
				this.dynamiccampaign.currentRenown += gamedatamanager.totalenemytonnagesunk / 2;
			}
			else
			{
				this.dynamiccampaign.currentRenown += gamedatamanager.totalenemytonnagesunk;
			}
		}
	}

	/// <summary>
	/// Fills the report rows with ship names straight from the campaign roster and the ship
	/// database, with no status or tonnage, for battles that were not played out.
	/// </summary>
	public void InitialiseEndOfLevelAutoResolve()
	{
		actionReportList.ClearList(false);
		foreach (ActionReportListObject actionReportListObject in actionReportRosterObjects)
		{
			actionReportListObject.gameObject.SetActive(false);
		}
		for (int j = 0; j < 10; j++)
		{
			actionReportRosterObjects[j].shipClassNameAllies.Text = string.Empty;
			actionReportRosterObjects[j].statusPointsAllies.Text = string.Empty;
			actionReportRosterObjects[j].shipClassNameAxis.Text = string.Empty;
			actionReportRosterObjects[j].statusPointsAxis.Text = string.Empty;
		}
		// The combat roster entries go in the Allies column when playerNavy is 1 and in the Axis
		// column otherwise, matching where InitialiseEndOfLevel puts enemy ships.
		for (int k = 0; k < this.dynamiccampaign.activeCombatRosterObjects.Length; k++)
		{
			int shipIndex = this.dynamiccampaign.activeCombatRosterObjects[k].shipIndex;
			if (GameDataManager.playerNavy == 1)
			{
				// When the roster entry's class text is "MS", shipIndex is used directly as the
				// database row and instance 0 is named; otherwise shipIndex looks up the class and
				// instance through enemyShipClasses and enemyShipInstances.
				if (!(this.dynamiccampaign.activeCombatRosterObjects[k].shipClass.Text != "MS"))
				{
				actionReportRosterObjects[k].shipClassNameAllies.Text = 
                    database.rnDatabaseShipData[shipIndex].shipDesignation + " " +
                    database.rnDatabaseShipData[shipIndex].instancesInClass[0] + "\n";
				}
				else
				{
				actionReportRosterObjects[k].shipClassNameAllies.Text = 
                    database.rnDatabaseShipData[dynamiccampaign.enemyShipClasses[shipIndex]].shipDesignation + " " +
                    database.rnDatabaseShipData[dynamiccampaign.enemyShipClasses[shipIndex]].instancesInClass[dynamiccampaign.enemyShipInstances[shipIndex]] + "\n";
				}
			}
			else if (!(this.dynamiccampaign.activeCombatRosterObjects[k].shipClass.Text != "MS"))
			{
				actionReportRosterObjects[k].shipClassNameAxis.Text = 
                    database.kmDatabaseShipData[shipIndex].shipDesignation + " " +
                    database.kmDatabaseShipData[shipIndex].instancesInClass[0] + "\n";
			}
			else
			{
				actionReportRosterObjects[k].shipClassNameAxis.Text = 
                    database.kmDatabaseShipData[dynamiccampaign.enemyShipClasses[shipIndex]].shipDesignation + " " +
                    database.kmDatabaseShipData[dynamiccampaign.enemyShipClasses[shipIndex]].instancesInClass[dynamiccampaign.enemyShipInstances[shipIndex]] + "\n";
			}
		}
		// The player roster follows the same pattern, using playerShipClasses and
		// playerShipInstances and the opposite column.
		for (int l = 0; l < this.dynamiccampaign.activeRosterObjects.Length; l++)
		{
			int shipIndex = this.dynamiccampaign.activeRosterObjects[l].shipIndex;
			if (GameDataManager.playerNavy == 0)
			{
				if (!(this.dynamiccampaign.activeRosterObjects[l].shipClass.Text != "MS"))
				{
				    this.actionReportRosterObjects[l].shipClassNameAllies.Text = 
                        database.rnDatabaseShipData[shipIndex].shipDesignation + " " +
                        database.rnDatabaseShipData[shipIndex].instancesInClass[0] + "\n";
				}
				else
				{
				    this.actionReportRosterObjects[l].shipClassNameAllies.Text = 
                        database.rnDatabaseShipData[dynamiccampaign.playerShipClasses[shipIndex]].shipDesignation + " " +
                        database.rnDatabaseShipData[dynamiccampaign.playerShipClasses[shipIndex]].instancesInClass[dynamiccampaign.playerShipInstances[shipIndex]] + "\n";
				}
			}
			else if (!(this.dynamiccampaign.activeRosterObjects[l].shipClass.Text != "MS"))
			{
				this.actionReportRosterObjects[l].shipClassNameAxis.Text = 
                    database.kmDatabaseShipData[shipIndex].shipDesignation + " " +
                    database.kmDatabaseShipData[shipIndex].instancesInClass[0] + "\n";
			}
			else
			{
				this.actionReportRosterObjects[l].shipClassNameAxis.Text = 
                    database.kmDatabaseShipData[dynamiccampaign.playerShipClasses[shipIndex]].shipDesignation + " " +
                    database.kmDatabaseShipData[dynamiccampaign.playerShipClasses[shipIndex]].instancesInClass[dynamiccampaign.playerShipInstances[shipIndex]] + "\n";
			}
		}
	}

	/// <summary>
	/// Returns a two-line cell: the status word, then the tonnage when the loss is counted; it also
	/// adds to the sunk-tonnage totals and, outside mission mode, updates the campaign roster, so
	/// each vessel should pass through it only once per report.
	/// </summary>
	private string GetShipStatus(Vessel currentVessel, bool playernavy)
	{
		string text = string.Empty;
		float damage = currentVessel.vesselTotalDamage;
		// Tonnage is the class displacement, read from the database chosen by whichNavy (0 selects
		// the rn table, anything else the km table).
		float tonnage = ((currentVessel.whichNavy != 0) ? this.database.kmDatabaseShipData[currentVessel.shipData.classID].displacement : this.database.rnDatabaseShipData[currentVessel.shipData.classID].displacement);
		// With maxDamage 3 the bands are below 0.75 Light, below 1.5 Medium, below 3 Heavy, and 3
		// or more counts as Scuttled; a total damage of 1.0 reads Medium.
		float maxDamage = 3f;
		// With killAllMerhcants set, merchants are marked sinking before the status is chosen, so
		// they are counted as sunk.
		if (currentVessel.shipData.isMerchant && this.killAllMerhcants)
		{
			currentVessel.isSinking = true;
		}
		// A loss adds its tonnage to the player or enemy totals according to the playernavy
		// argument, split by whether the designation is "MS".
		if (currentVessel.isSinking || currentVessel.isCapsizing)
		{
			text = "Sunk";
			if (playernavy)
			{
				if (currentVessel.shipData.scuttled)
				{
					text = "Scuttled";
				}
				if (currentVessel.shipData.shipDesignation != "MS")
				{
					this.gamedatamanager.totalplayertonnagesunk += (int)tonnage;
				}
				else
				{
					this.gamedatamanager.totalplayermerchanttonnagesunk += (int)tonnage;
				}
			}
			else if (currentVessel.shipData.shipDesignation != "MS")
			{
				this.gamedatamanager.totalenemytonnagesunk += (int)tonnage;
			}
			else
			{
				this.gamedatamanager.totalenemymerchanttonnagesunk += (int)tonnage;
			}
		}
		else if (damage == 0f)
		{
			text = string.Empty;
			tonnage *= 0f;
		}
		else if (damage < maxDamage / 4f)
		{
			text = "Light";
			tonnage *= 0f;
		}
		else if (damage < maxDamage / 2f)
		{
			text = "Medium";
			tonnage *= 0f;
		}
		else if (damage < maxDamage)
		{
			text = "Heavy";
			tonnage *= 0f;
		}
		else
		{
			text = "Scuttled";
			if (playernavy)
			{
				if (currentVessel.shipData.shipDesignation != "MS")
				{
					this.gamedatamanager.totalplayertonnagesunk += (int)tonnage;
				}
				else
				{
					this.gamedatamanager.totalplayermerchanttonnagesunk += (int)tonnage;
				}
			}
			else if (currentVessel.shipData.shipDesignation != "MS")
			{
				this.gamedatamanager.totalenemytonnagesunk += (int)tonnage;
			}
			else
			{
				this.gamedatamanager.totalenemymerchanttonnagesunk += (int)tonnage;
			}
		}
		// Campaign bookkeeping runs only outside mission and chain modes and only for
		// non-merchants; the side is decided by whichNavy against playerNavy, not by the
		// playernavy argument.
		if (!GameDataManager.missionMode && currentVessel.shipData.shipDesignation != "MS" && !GameDataManager.chainMode)
		{
			if (text == "Sunk" || text == "Scuttled")
			{
				if (currentVessel.whichNavy == GameDataManager.playerNavy)
				{
					this.dynamiccampaign.pShipsSunk++;
					this.dynamiccampaign.pShipTons += (int)tonnage;
					// A value of -1 empties the roster slot, which also stops the XP share in
					// InitialiseEndOfLevel from reaching this ship.
					this.dynamiccampaign.playerShipClasses[currentVessel.shipData.rosterIndex] = -1;
					this.dynamiccampaign.playerShipLocations[currentVessel.shipData.rosterIndex] = -1;
					this.dynamiccampaign.playerXP[currentVessel.shipData.rosterIndex] = 0f;
					if (currentVessel.shipData.shipDesignation == "SS")
					{
						this.dynamiccampaign.playerSubmarinesInZone[this.dynamiccampaign.currentZone]--;
					}
					else
					{
						this.dynamiccampaign.playerWarshipsInZone[this.dynamiccampaign.currentZone]--;
					}
					// The sunk lists grow by copying into arrays one longer and writing the new
					// entry at the end; a list of length 2 becomes length 3 with this ship at
					// index 2.
					int[] oldClassesSunk = this.dynamiccampaign.playerShipClassesSunk;
					int[] oldInstancesSunk = this.dynamiccampaign.playerShipInstancesSunk;
					this.dynamiccampaign.playerShipClassesSunk = new int[oldClassesSunk.Length + 1];
					this.dynamiccampaign.playerShipInstancesSunk = new int[oldClassesSunk.Length + 1];
					for (int i = 0; i < oldClassesSunk.Length; i++)
					{
						this.dynamiccampaign.playerShipClassesSunk[i] = oldClassesSunk[i];
						this.dynamiccampaign.playerShipInstancesSunk[i] = oldInstancesSunk[i];
					}
					this.dynamiccampaign.playerShipClassesSunk[this.dynamiccampaign.playerShipClassesSunk.Length - 1] = currentVessel.shipData.classID;
					this.dynamiccampaign.playerShipInstancesSunk[this.dynamiccampaign.playerShipInstancesSunk.Length - 1] = currentVessel.shipData.instanceOfClass;
				}
				else
				{
					this.dynamiccampaign.eShipsSunk++;
					this.dynamiccampaign.eShipTons += (int)tonnage;
					this.dynamiccampaign.enemyShipClasses[currentVessel.shipData.rosterIndex] = -1;
					this.dynamiccampaign.enemyShipLocations[currentVessel.shipData.rosterIndex] = -1;
					this.dynamiccampaign.enemyInFormationWith[currentVessel.shipData.rosterIndex] = -1;
					if (currentVessel.shipData.shipDesignation == "SS")
					{
						this.dynamiccampaign.enemySubmarinesInZone[this.dynamiccampaign.currentZone]--;
					}
					else
					{
						this.dynamiccampaign.enemyWarshipsInZone[this.dynamiccampaign.currentZone]--;
					}
					int[] oldClassesSunk = this.dynamiccampaign.enemyShipClassesSunk;
					int[] oldInstancesSunk = this.dynamiccampaign.enemyShipInstancesSunk;
					this.dynamiccampaign.enemyShipClassesSunk = new int[oldClassesSunk.Length + 1];
					this.dynamiccampaign.enemyShipInstancesSunk = new int[oldClassesSunk.Length + 1];
					for (int j = 0; j < oldClassesSunk.Length; j++)
					{
						this.dynamiccampaign.enemyShipClassesSunk[j] = oldClassesSunk[j];
						this.dynamiccampaign.enemyShipInstancesSunk[j] = oldInstancesSunk[j];
					}
					this.dynamiccampaign.enemyShipClassesSunk[this.dynamiccampaign.enemyShipClassesSunk.Length - 1] = currentVessel.shipData.classID;
					this.dynamiccampaign.enemyShipInstancesSunk[this.dynamiccampaign.enemyShipInstancesSunk.Length - 1] = currentVessel.shipData.instanceOfClass;
				}
				// The ship index order for that navy is rebuilt after the roster change.
				this.dynamiccampaign.GenerateShipIndexOrder(currentVessel.whichNavy);
			}
			else
			{
				// Survivors have their damage written into the array that GetRosterShipDamage
				// returns: entries 0 to 9 hold compartment damage ×100 (0.35 becomes 35), 11 to 26
				// copy the damage system values, 27 holds superstructure damage and 29 holds total
				// damage.
				int[] damages;
				if (currentVessel.whichNavy == GameDataManager.playerNavy)
				{
					damages = this.database.GetRosterShipDamage(currentVessel.shipData.rosterIndex, "player");
				}
				else
				{
					damages = this.database.GetRosterShipDamage(currentVessel.shipData.rosterIndex, "enemy");
				}
				for (int i = 0; i < 10; i++)
				{
					damages[i] = (int)(currentVessel.bouyancyCompartments[i].compartmentCurrentDamage * 100f);
				}
				for (int i = 11; i < 27; i++)
				{
					damages[i] = currentVessel.damagesystem.damageArrayValues[i];
				}
				damages[27] = (int)(currentVessel.vesselTotalSuperstructureDamage * 100f);
				damages[29] = (int)(currentVessel.vesselTotalDamage * 100f);
				// These -10 checks run after the copy loop, so they override entries 24 and 25
				// when both source values in their pair are -10.
				if (currentVessel.damagesystem.damageArrayValues[3] == -10 && currentVessel.damagesystem.damageArrayValues[6] == -10)
				{
					damages[10] = -10;
				}
				if (currentVessel.damagesystem.damageArrayValues[4] == -10 && currentVessel.damagesystem.damageArrayValues[7] == -10)
				{
					damages[24] = -10;
				}
				if (currentVessel.damagesystem.damageArrayValues[5] == -10 && currentVessel.damagesystem.damageArrayValues[8] == -10)
				{
					damages[25] = -10;
				}
				if (currentVessel.damagesystem.damageArrayValues[9] == -10)
				{
					damages[28] = -10;
				}
			}
			// Ammunition saved to the roster is the reserve plus whatever is loaded; 40 shells
			// with barrels holding 1, 1 and 0 store 42.
			if (currentVessel.whichNavy == GameDataManager.playerNavy)
			{
				if (currentVessel.hasGuns)
				{
					int primaryAmmo = currentVessel.gunSource.ammoShells;
					for (int k = 0; k < currentVessel.gunSource.numberOfLoadedBarrels.Length; k++)
					{
						primaryAmmo += currentVessel.gunSource.numberOfLoadedBarrels[k];
					}
					this.dynamiccampaign.playerPrimaryAmmo[currentVessel.shipData.rosterIndex] = primaryAmmo;
					if (currentVessel.hasSecondaryGuns)
					{
						int secondaryAmmo = currentVessel.secondaryGunSource.ammoShells;
						for (int l = 0; l < currentVessel.secondaryGunSource.numberOfLoadedBarrels.Length; l++)
						{
							secondaryAmmo += currentVessel.secondaryGunSource.numberOfLoadedBarrels[l];
						}
						this.dynamiccampaign.playerSecondaryAmmo[currentVessel.shipData.rosterIndex] = secondaryAmmo;
					}
				}
				if (currentVessel.hasTorpedoes)
				{
					int currentTorpsOnBoard = currentVessel.torpedoSource.currentTorpsOnBoard;
					for (int m = 0; m < currentVessel.torpedoSource.numberOfLoadedTubes.Length; m++)
					{
						currentTorpsOnBoard += currentVessel.torpedoSource.numberOfLoadedTubes[m];
					}
					this.dynamiccampaign.playerTorpedoAmmo[currentVessel.shipData.rosterIndex] = currentTorpsOnBoard;
				}
			}
			else
			{
				if (currentVessel.hasGuns)
				{
					int primaryAmmo = currentVessel.gunSource.ammoShells;
					for (int n = 0; n < currentVessel.gunSource.numberOfLoadedBarrels.Length; n++)
					{
						primaryAmmo += currentVessel.gunSource.numberOfLoadedBarrels[n];
					}
					this.dynamiccampaign.enemyPrimaryAmmo[currentVessel.shipData.rosterIndex] = primaryAmmo;
					if (currentVessel.hasSecondaryGuns)
					{
						int secondaryAmmo = currentVessel.secondaryGunSource.ammoShells;
						for (int barrel = 0; barrel < currentVessel.secondaryGunSource.numberOfLoadedBarrels.Length; barrel++)
						{
							secondaryAmmo += currentVessel.secondaryGunSource.numberOfLoadedBarrels[barrel];
						}
						this.dynamiccampaign.enemySecondaryAmmo[currentVessel.shipData.rosterIndex] = secondaryAmmo;
					}
				}
				if (currentVessel.hasTorpedoes)
				{
					int currentTorpsOnBoard2 = currentVessel.torpedoSource.currentTorpsOnBoard;
					for (int tube = 0; tube < currentVessel.torpedoSource.numberOfLoadedTubes.Length; tube++)
					{
						currentTorpsOnBoard2 += currentVessel.torpedoSource.numberOfLoadedTubes[tube];
					}
					this.dynamiccampaign.enemyTorpedoAmmo[currentVessel.shipData.rosterIndex] = currentTorpsOnBoard2;
				}
			}
		}
		else if (!GameDataManager.missionMode && !GameDataManager.chainMode && (text == "Sunk" || text == "Scuttled"))
		{
			// Reached for merchants in campaign play; a sunk merchant adds to that side's merchant
			// counters and clears its class slot.
			if (currentVessel.whichNavy == GameDataManager.playerNavy)
			{
				this.dynamiccampaign.pMerchantsSunk++;
				this.dynamiccampaign.pMerchantTons += (int)tonnage;
			}
			else
			{
				this.dynamiccampaign.eMerchantsSunk++;
				this.dynamiccampaign.eMerchantTons += (int)tonnage;
			}
			if (text == "Sunk" || text == "Scuttled")
			{
				(currentVessel.whichNavy == GameDataManager.playerNavy ? this.dynamiccampaign.playerShipClasses : this.dynamiccampaign.enemyShipClasses)[currentVessel.shipData.rosterIndex] = -1;
			}
		}
		else if (GameDataManager.chainMode && (text == "Sunk" || text == "Scuttled") && currentVessel.whichNavy == GameDataManager.playerNavy)
		{
			// In chain mode only player losses are recorded, by clearing the ship's class,
			// instance and XP.
			this.dynamiccampaign.playerShipClasses[currentVessel.shipData.rosterIndex] = -1;
			this.dynamiccampaign.playerShipInstances[currentVessel.shipData.rosterIndex] = -1;
			this.dynamiccampaign.playerXP[currentVessel.shipData.rosterIndex] = 0f;
		}
		// Tonnage is appended with thousands separators, so 12500 reads "Sunk\n12,500"; otherwise
		// a bare newline keeps every cell at two lines.
		if (tonnage > 0f)
		{
			text = text + "\n" + string.Format("{0:#,0}", tonnage);
		}
		else
		{
			text += "\n";
		}
		return text;
	}

	/// <summary>
	/// Withdrawing ends the level straight away through EndLevel.
	/// </summary>
	private void WithdrawAll()
	{
		EndLevel();
	}
}
