/*
 * Handles the firing and targeting side of the combat UI. At night, star shells are aged each turn
 * and expired ones are dropped before any pending torpedoes launch. Pending ship and aerial
 * torpedoes are released on staggered coroutines. A gun salvo fans out through three nested
 * coroutines: per mount, per barrel, then per shell. Torpedo intercept solutions are worked out by
 * moving the shared directionFinder transform between target and shooter, and LookAtTarget reuses
 * that transform. Raycast targeting feeds GetTargetInfo and SolutionUpdate, while zoom, bearing
 * tape, telegraph and sonar readouts are driven from GameDataManager's active player slot.
 */
using UnityEngine;
using System.Collections;

public partial class UIFunctions : MonoBehaviour
{
	/// <summary>
	/// Runs only at night, so star shells keep their turn counters by day. Each shell loses one
	/// turn; survivors are copied into a new array sized by a first counting pass. For example,
	/// counters {1,3} become {0,2}, so only the second shell is kept and the first is flagged down.
	/// </summary>
	void CheckStarShells()
	{
		if(GameDataManager.isNight == false)
		{
			return;
		}
		
		for(int i = 0; i < combatai.starshells.Length;i++)
		{
			combatai.starshells[i].turnsActive--;
		}
		int count = 0;
		for(int i = 0; i < combatai.starshells.Length;i++)
		{
			if(combatai.starshells[i].turnsActive > 0)
			{
				count++;
			}
		}
		StarShell[] temp_starshells = new StarShell[count];
		int index = 0;
		for(int i = 0; i < combatai.starshells.Length;i++)
		{
			if(combatai.starshells[i].turnsActive > 0)
			{
				temp_starshells[index] = combatai.starshells[i];
				index++;
			}
			else
			{
				combatai.starshells[i].down = true;
			}
		}
		combatai.starshells = temp_starshells;
		// Refreshes the lighting after the array has been replaced, so it reflects only the
		// surviving shells.
		SetStarshellLight();
	}
	
	/// <summary>
	/// Returns true when at least one torpedo was launched, because first stays true until a
	/// pending torpedo is found. Star shells are aged first, and the torpedo counters are reset
	/// before counting starts again.
	/// </summary>
	public bool CheckAllLiveTorpedoes (bool playernavy)
	{
		CheckStarShells();
		bool first = true;
		int whichnavy = 0;
		combatai.totalTorpsinWater = 0;
		combatai.torpsDone = 0;
		
		Vessel[] activevessels;
		// Only the first launched torpedo is followed by the camera. This field is set again below
		// when one is found.
		cameraFollowingTorpedo = null;
		if(playernavy)
		{
			activevessels = GameDataManager.playervesselsonlevel;
			combatai.playertorpchecked = true;
		}
		else
		{
			activevessels = GameDataManager.enemyvesselsonlevel;
			combatai.enemytorpchecked = true;
		}
		
		foreach (Vessel activeVessel in activevessels)
		{
			if(activeVessel.hasTorpedoes || activeVessel.hasAirWings)
			{
				// A slot counts as pending when it is not marked used and still holds a torpedo.
				for(int p = 0; p < activeVessel.torpedoSource.torpedoesInWater.Length; p++)
				{
					if(!activeVessel.torpedoSource.torpedoSlotsUsed[p] && activeVessel.torpedoSource.torpedoesInWater[p] != null)
					{
						Projectile activeTorpedo = activeVessel.torpedoSource.torpedoesInWater[p];
						// The counter is incremented before being passed on, so the nth torpedo
						// waits n × 0.15 s; the third waits 0.45 s.
						combatai.totalTorpsinWater++;
						StartCoroutine(ActivateTorpedo(activeTorpedo, combatai.totalTorpsinWater));
						if(first == true)
						{
							activeTorpedo.cameraFollowObject = true;
							cameraFollowingTorpedo = activeTorpedo;
							HUD.StartTransition("Dismiss Back");
							
						}
						else
						{
							activeTorpedo.cameraFollowObject = false;
						}


						first = false;
						whichnavy = activeTorpedo.whichNavy;

					}
				}
			}
			
		}
		
		// The aerial list is chosen by the navy of the first vessel in the array, which assumes
		// the array is not empty. Navy 0 reads the allies arrays and any other value reads the
		// axis arrays.
		if(activevessels[0].whichNavy == 0)
		{
			// Resets the done counter before this turn's aerial torpedoes are started.
			aircraftmanager.alliesTorpNumberDone = 0;
			for(int i = 0; i < aircraftmanager.alliesTorpNumber; i++)
			{
				if(!aircraftmanager.alliesAerialTorpsUsed[i])
				{
					Projectile activeTorpedo = aircraftmanager.alliesAerialTorps[i];
					combatai.totalTorpsinWater++;
					StartCoroutine(ActivateTorpedo(activeTorpedo, combatai.totalTorpsinWater));
					
					if(first == true)
					{
						activeTorpedo.cameraFollowObject = true;
						cameraFollowingTorpedo = activeTorpedo;
						HUD.StartTransition("Dismiss Back");
					}
					first = false;
					whichnavy = activeTorpedo.whichNavy;
				}
			}
		}
		else
		{
			aircraftmanager.axisTorpNumberDone = 0;
			for(int i = 0; i < aircraftmanager.axisTorpNumber; i++)
			{
				if(!aircraftmanager.axisAerialTorpsUsed[i])
				{
					Projectile activeTorpedo = aircraftmanager.axisAerialTorps[i];
					combatai.totalTorpsinWater++;
					StartCoroutine(ActivateTorpedo(activeTorpedo, combatai.totalTorpsinWater));
					if(first == true)
					{
						activeTorpedo.cameraFollowObject = true;
						cameraFollowingTorpedo = activeTorpedo;
						HUD.StartTransition("Dismiss Back");
					}
					first = false;
				}
			}
		}

		
		// When anything launched, the player's turn ends, the action is marked not done, and the
		// "Torpedoes in the water" banner is shown.
		if(!first)
		{
			GameDataManager.PlayersTurn = false;
			GameDataManager.ActionDone = false;
			enemyactionText.Text = "Torpedoes in the water";
			EnemyActionDisplay.StartTransition("Bring In Forward");
			// The banner background is picked by the same first-vessel navy test used for the
			// aerial torpedoes.
			if(activevessels[0].whichNavy == 0)
			{
				levelloadmanager.enemyactionbackground[1].SetActive(true);
				levelloadmanager.enemyactionbackground[0].SetActive(false);
			}
			else
			{
				levelloadmanager.enemyactionbackground[1].SetActive(false);
				levelloadmanager.enemyactionbackground[0].SetActive(true);
			}
			return true;
		}
		
		return false;
		
	}
	
	/// <summary>
	/// Waits the staggered delay, then checks whether any opposing vessel lies ahead of the torpedo
	/// and within 75 units. Without such a target the run time is cut to 0.1, but the torpedo is
	/// still activated.
	/// </summary>
	IEnumerator ActivateTorpedo(Projectile activeTorpedo, int i)
	{
		float time = i * 0.15f;
		yield return new WaitForSeconds(time);
		
		// Stores the guidance yaw, because the LookAt calls below overwrite the rotation during
		// the target test.
		float guideY = activeTorpedo.torpedoGuidance.transform.localRotation.eulerAngles.y;
		bool haveTarget = false;
		
		
		// A torpedo of the player's navy tests enemy vessels; any other torpedo tests player
		// vessels.
		if(activeTorpedo.whichNavy == GameDataManager.playerNavy)
		{
			for(int j = 0; j < GameDataManager.enemyvesselsonlevel.Length; j++)
			{
				activeTorpedo.torpedoGuidance.transform.LookAt(GameDataManager.enemyvesselsonlevel[j].transform.position);
				
				// A local yaw above 270 or below 90 means the vessel is within 90° of straight
				// ahead. For example, a yaw of 300 counts as ahead and a yaw of 180 does not.
				if(activeTorpedo.torpedoGuidance.transform.localRotation.eulerAngles.y > 270 || activeTorpedo.torpedoGuidance.transform.localRotation.eulerAngles.y < 90)
				{
					float distance = Vector3.Distance(activeTorpedo.transform.position, GameDataManager.enemyvesselsonlevel[j].transform.position);
					if(distance < 75f)
					{
						haveTarget = true;
					}
				}
			}
		}
		else
		{
			for(int j = 0; j < GameDataManager.playervesselsonlevel.Length; j++)
			{
				activeTorpedo.torpedoGuidance.transform.LookAt(GameDataManager.playervesselsonlevel[j].transform.position);
				
				if(activeTorpedo.torpedoGuidance.transform.localRotation.eulerAngles.y > 270 || activeTorpedo.torpedoGuidance.transform.localRotation.eulerAngles.y < 90)
				{
					float distance = Vector3.Distance(activeTorpedo.transform.position, GameDataManager.playervesselsonlevel[j].transform.position);
					if(distance < 75f)
					{
						haveTarget = true;
					}
				}
			}
		}
		
		
		
		
		// Slerp with t = 1.0 yields the end rotation, so this restores the stored yaw with zero
		// pitch and roll.
		activeTorpedo.torpedoGuidance.transform.localRotation = Quaternion.Slerp(activeTorpedo.torpedoGuidance.transform.localRotation, Quaternion.Euler(0,guideY,0),1.0f);
		activeTorpedo.enabled = true;
		activeTorpedo.gameObject.SetActive(true);
		// The projectile timer is derived from speed; a torpedoSpeed of 40 gives about 6.0.
		activeTorpedo.timerProjectile= activeTorpedo.torpedoSpeed / 6.67f;
		
		if(!haveTarget)
		{
			activeTorpedo.torpedoTotalRunTime = 0.1f;
		}
		
		// Velocity is cleared before the collision volumes and the trail are switched on.
		activeTorpedo.rigidbody.velocity = Vector3.zero;
		activeTorpedo.shellbox.enabled = true;
		activeTorpedo.blastzone.collisionvolume.enabled = true;
		activeTorpedo.trail.Play();
	}
	
	/// <summary>
	/// Walks the mounts from last to first. g and i fall together, so gunfiringpattern[g] decides
	/// whether mount i fires. Returns whether any mount fired. A star shell returns right after the
	/// first mount fires, so only one mount takes part.
	/// </summary>
	public bool FireGuns (Vessel activeVessel, GameObject shell, float actualElevation, Quaternion shellRotation, GunSource gunSourceFiring, bool starshell)
	{
		int g = gunSourceFiring.gunMounts.Length-1;
		
		float time = 1f;
		int currentMount = gunSourceFiring.gunMounts.Length-1;
		
		bool fired = false;
		for(int i = (gunSourceFiring.gunMounts.Length-1); i > -1; i--)
		{
			if(gunfiringpattern[g] == 1)
			{
				
				
				int shellindex = 1;
				
				// currentMount drops only when a mount fires, so it is 0 only on the last mount of
				// a salvo in which every mount fires. With 4 mounts all firing, mounts 3, 2, 1 and
				// 0 see 3, 2, 1 and 0.
				if(currentMount == 0)
				{
					shellindex = 0;
				}
				
				StartCoroutine(CreateShells(activeVessel, shell, i, shellRotation, g, shellindex, gunSourceFiring, actualElevation, starshell));
				fired = true;
				
				if(starshell)
				{
					return true;
				}
				
				
				currentMount--;	
			}
			g--;
		}
		return fired;
	}
	
	/// <summary>
	/// Each mount waits i × 0.2 s. Mount 0 therefore fires at once and mount 3 after 0.6 s, even
	/// though the higher mounts are started first. The mount shows one pooled muzzle flash and then
	/// starts one shell coroutine per barrel.
	/// </summary>
	IEnumerator CreateShells(Vessel activeVessel, GameObject shell, int i, Quaternion shellRotation, int shellnumber, int shellindex, GunSource gunSourceFiring, float actualElevation, bool starshell)
	{
		yield return new WaitForSeconds(i * 0.2f);
		
		ObjectPoolManager.CreatePooled(database.muzzleFlashes[gunSourceFiring.muzzleFlashIndex], gunSourceFiring.muzzleFlashes[i].transform.position, gunSourceFiring.muzzleFlashes[i].transform.rotation);
		
		for(int j = 0; j < gunSourceFiring.numberOfBarrels[i]; j++)
		{
			// Offsets spread the barrels sideways by barrelDistance d. Two barrels get ±d and
			// three get +d, 0 and −d. Four get +d, +d/2, −d/2 and −d; with d = 0.4 that is 0.4,
			// 0.2, −0.2 and −0.4. Any other barrel count stays at 0.
			float zoffset = 0f;
			if(gunSourceFiring.numberOfBarrels[i] == 2)
			{
				if(j == 0)
				{
					zoffset = gunSourceFiring.barrelDistance[i];
				}
				else
				{
					zoffset = -gunSourceFiring.barrelDistance[i];
				}
			}
			if(gunSourceFiring.numberOfBarrels[i] == 3)
			{
				if(j == 0)
				{
					zoffset = gunSourceFiring.barrelDistance[i];
				}
				else if(j == 1)
				{
					zoffset = 0f;
				}
				else 
				{
					zoffset = -gunSourceFiring.barrelDistance[i];
				}
			}
			if(gunSourceFiring.numberOfBarrels[i] == 4)
			{
				if(j == 0)
				{
					zoffset = gunSourceFiring.barrelDistance[i];
				}
				else if(j == 1)
				{
					zoffset = gunSourceFiring.barrelDistance[i] / 2;
				}
				else if(j == 2)
				{
					zoffset = -gunSourceFiring.barrelDistance[i] / 2;
				}
				else 
				{
					zoffset = -gunSourceFiring.barrelDistance[i];
				}
			}
			
			StartCoroutine(CreateIndividualShell(activeVessel, shell, i, shellRotation, shellnumber, shellindex, zoffset, j, gunSourceFiring, actualElevation, starshell));

			// A star shell uses only the first barrel.
			if(starshell)
			{
				break;
			}
		}
	}
	
	/// <summary>
	/// Yields once, then counts the shell on the gun source and places a pooled shell at barrel i.
	/// The shell is shifted along its local right by zoffset and aimed at distanceMarker. Its pitch
	/// is then replaced with actualElevation, keeping its yaw and zeroing its roll.
	/// </summary>
	IEnumerator CreateIndividualShell(Vessel activeVessel, GameObject shell, int i, Quaternion shellRotation, int shellnumber, int shellindex, float zoffset, int j, GunSource gunSourceFiring, float actualElevation, bool starshell)
	{
		yield return new WaitForSeconds(0f);
		
		gunSourceFiring.totalShellsFired++;
		
		shell = ObjectPoolManager.CreatePooled(shell, gunSourceFiring.gunBarrels[i].position, gunSourceFiring.gunBarrels[i].rotation);
		shell.transform.Translate(Vector3.right * zoffset);
		shell.gameObject.transform.LookAt(distanceMarker.transform.position);
		shell.gameObject.transform.rotation = Quaternion.Euler(actualElevation, shell.gameObject.transform.eulerAngles.y, 0);
		
		Vector3 forward =  transform.TransformDirection( transform.forward );
		
		
		
		// The base speed is fireForce along the shell's forward, before any scatter is added.
		shell.rigidbody.velocity = shell.transform.forward * gunSourceFiring.fireForce;
		
		
		// The incoming shellindex is overwritten here. The shell whose running count equals
		// totalGunsOnTarget becomes the camera shell and flies without scatter.
		shellindex = 1;
		if(gunSourceFiring.totalShellsFired == gunSourceFiring.totalGunsOnTarget)
		{
			shellindex = 0;
		}
		
		Projectile shellProjectile = shell.GetComponent<Projectile>();
		
		if(shellindex != 0)
		{
			// Scatter is random. With fireForce 60, the forward push is up to ±4.5 and the
			// sideways push up to ±3. The direction vectors come from this component's transform,
			// and AddRelativeForce applies them in the shell's local frame.
			float zmodifier = Random.Range(-1.5f, 1.5f);
			float xmodifier = Random.Range(-0.75f, 0.75f);
			shell.rigidbody.AddRelativeForce(forward * (gunSourceFiring.fireForce / 20.0f) * (zmodifier));
			shell.rigidbody.AddRelativeForce(transform.TransformDirection(transform.right) * (gunSourceFiring.fireForce / 15.0f) * xmodifier);
			shellProjectile.cameraFollowObject = false;
		}
		else
		{

			shellProjectile.cameraFollowObject = true;
		}
		
		shellProjectile.projectileCalibre = gunSourceFiring.gunCalibre;
		
		shellProjectile.firingVessel = activeVessel;
		shellProjectile.launchAngle = actualElevation;
		
		// Pitch falls with calibre: calibre 8 gives 1.0 and calibre 16 gives 0.6.
		shellProjectile.projectilepitch = ( -0.05f * gunSourceFiring.gunCalibre) + 1.4f;
		
		if(gunSourceFiring.isSecondary)
		{
			shellProjectile.secondaryShell = true;
		}
		else
		{
			shellProjectile.secondaryShell = false;
		}
		
		// Player shells get 1.5 damage when CurrentAction is 1 or 3 and 1.0 when it is 0 or 2. Any
		// other action leaves the value as it was. Shells of the other navy always get 1.0.
		if(shellProjectile.whichNavy == GameDataManager.playerNavy)
		{
			if(GameDataManager.CurrentAction == 0 || GameDataManager.CurrentAction == 2)
			{
				shellProjectile.projectileDamageModifier = 1f;
			}
			if(GameDataManager.CurrentAction == 1 || GameDataManager.CurrentAction == 3)
			{
				shellProjectile.projectileDamageModifier = 1.5f;
			}
		}
		else
		{
			shellProjectile.projectileDamageModifier = 1f;
		}
		
		if(starshell)
		{
			// The camera follows a star shell whatever the scatter test above decided.
			shellProjectile.starShell = true;
			shellProjectile.cameraFollowObject = true;
		}
		else
		{
			shellProjectile.starShell = false;
		}
	}
	
	/// <summary>
	/// Runs only while the HUD is active. Distances of 1000 or less are raised to 1000 and shown
	/// red. Distances beyond the active vessel's torpedoRange are also shown red, and everything
	/// else uses the pale green colour.
	/// </summary>
	void TorpedoRangefinding (float distance)
	{
		if(GameDataManager.HUDActive == false)
		{
			return;
		}
		
		if(distance <= 1000)
		{
			distance = 1000;
			TorpedoRangeDisplay.SetColor(Color.red);
		}
		else if(distance > GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].torpedoSource.torpedoRange)
		{
			TorpedoRangeDisplay.SetColor(Color.red);
		}
		else
		{
			TorpedoRangeDisplay.SetColor(new Color32(210, 234, 188, 255));
		}
		
		// The "0,000" format groups thousands and pads to four digits, so 1234.6 shows as "1,235".
		string DistanceAsString = string.Format("{0:0,000}" , distance) ;
		TorpedoRangeDisplay.Text = DistanceAsString;
		
		
		// The marker's local z scales with distance: 1000 gives about 3.33 units.
		distanceMarker.transform.localPosition = new Vector3(0,0,distance / 75.13f / 4f);
	}
	
	/// <summary>
	/// Expects x as a distance and y as a bearing, as CalculateTorpedoSolution returns them. The
	/// text has the bearing to one decimal on the first line and the scaled range below. For
	/// example, x = 5 becomes 1502.6 and shows "1,503".
	/// </summary>
	public void TorpedoRangeUpdate(Vector2 parameters)
	{
		parameters.x *= 300.52f;
		torpRange.Text = string.Format("{0:0.0}" , parameters.y) + "\n";
		torpRange.Text += string.Format("{0:0,000}" , parameters.x);
	}
	
	/// <summary>
	/// Predicts where the target will be when the torpedo arrives and returns the distance to that
	/// point with its local bearing from the shooter. Run time is floor(distance ÷ (torpedoSpeed ÷
	/// 5)).
	/// </summary>
	public Vector2 CalculateTorpedoSolution (Vessel activeVessel, Vessel targetVessel)
	{
		float distance = Vector3.Distance(activeVessel.transform.position, targetVessel.transform.position);
		// Example: distance 40 and torpedoSpeed 50 give 40 ÷ 10 = 4 time steps.
		float tempTime = ( distance / (activeVessel.torpedoSource.torpedoSpeed/5) );
		tempTime = Mathf.Floor(tempTime);
		
		
		// directionFinder is parented to the target, so moving it forward follows the target's
		// heading. With shipSpeed.z = 2 and 4 steps, it moves 8 units ahead.
		directionFinder.transform.parent = targetVessel.transform;
		directionFinder.transform.localPosition = Vector3.zero;
		directionFinder.transform.localRotation = Quaternion.identity;
		
		directionFinder.transform.Translate(Vector3.forward * targetVessel.shipSpeed.z * tempTime, Space.Self);
		
		
		
		float interceptDistance = Vector3.Distance(activeVessel.transform.position, directionFinder.position);
		float interceptTime = ( interceptDistance / (activeVessel.torpedoSource.torpedoSpeed/5) );
		interceptTime = Mathf.Floor(interceptTime);
		
		
		// If the predicted point changes the whole-step run time, the prediction is redone once
		// with the new time. The result is not iterated further.
		if(interceptTime != tempTime)
		{
			directionFinder.transform.localPosition = Vector3.zero;
			directionFinder.transform.localRotation = Quaternion.identity;
			directionFinder.transform.Translate(Vector3.forward * targetVessel.shipSpeed.z * interceptTime, Space.Self);
			interceptDistance = Vector3.Distance(activeVessel.transform.position, directionFinder.position);
		}
		
		
		Vector3 tempPosition = directionFinder.position;
		
		
		// Reparenting to the shooter makes the LookAt yaw a bearing relative to the shooter's
		// heading, in the 0–360 range.
		directionFinder.transform.parent = activeVessel.transform;
		directionFinder.transform.localPosition = Vector3.zero;
		directionFinder.transform.LookAt(tempPosition);
		float y = directionFinder.transform.localEulerAngles.y;
		
		
		// Detached so the shared transform follows neither vessel until it is next used.
		directionFinder.transform.parent = null;
		
		return new Vector2(interceptDistance, y);	
		
	}
	
	/// <summary>
	/// Raises the active vessel's telegraph by one, capped at 5, and moves the marker to match.
	/// </summary>
	void IncreaseTelegraph()
	{
		GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].Telegraphvalue++;
		
		if(GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].Telegraphvalue > 5)
		{
			GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].Telegraphvalue = 5;
		}
		
		SetTelegraphMarker(GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].Telegraphvalue);
	}
	
	/// <summary>
	/// Lowers the telegraph by one, floored at 0, and moves the marker to match.
	/// </summary>
	void DecreaseTelegraph()
	{
		GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].Telegraphvalue--;
		
		if(GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].Telegraphvalue < 0)
		{
			GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].Telegraphvalue = 0;
		}
		
		SetTelegraphMarker(GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].Telegraphvalue);
	}
	
	/// <summary>
	/// Value 3 is the centre notch. Each step moves the marker 9.08 units, so 0 sits at −22.7, 3 at
	/// 4.54 and 5 at 22.7.
	/// </summary>
	public void SetTelegraphMarker(int value)
	{
		float notch = value;
		notch -= 3;
		telegraphMarker.transform.localPosition = (new Vector3(-4.22f, 4.54f + (9.08f * notch),0));
	}
	
	/// <summary>
	/// Applies to every vessel on the tactical map within 16.64 units of the burst, whichever side
	/// it belongs to. Each one gets an illumination count of 3 and a visual range 33.3 above the
	/// level's base.
	/// </summary>
	public void StarShell(Vector3 illuminationposition)
	{
		foreach (Vessel activeVessel in levelloadmanager.tacticalmap.allVesselsList)
		{
			if(Vector3.Distance(illuminationposition, activeVessel.transform.position) < 16.64f)
			{
				activeVessel.shipData.isIlluminated = 3;
				activeVessel.shipData.visualRange = LevelLoadManager.visualRange + 33.3f;
	
			}
		}
	}
	
	/// <summary>
	/// A submarine deeper than periscope depth (currentDepth above 1) cannot use the zoom. The
	/// toggle is reset to 0 and the view is left unchanged.
	/// </summary>
	public void ZoomViewButton()
	{
		if(GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].submerged == true &&  GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].submarineFunctions.currentDepth > 1)
		{
			binoculars.SetToggleState(0);
			return;
		}
		
		ManualCameraZoom.target = GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].transform;
		ZoomView();
	}
	
	/// <summary>
	/// Toggle state 1 on a vessel that is not sinking enters the zoomed view. Any other state, or a
	/// sinking vessel, restores the normal camera.
	/// </summary>
	public void ZoomView()
	{
		if(ManualCameraZoom.underwater == true)
		{
			levelloadmanager.EnvironmentSwitch(false);
		}
		
		int activeState = binoculars.StateNum;
		if(activeState == 1 && GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].isSinking == false)
		{
			zoomToggle.gameObject.SetActive(true);
			SetFOV();
			
			Transform playervessel = GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].transform;
			
			
			// The camera is mounted just above the vessel's x/z position. It sits lower and uses
			// the periscope mask when the vessel is submerged, and uses the binocular mask
			// otherwise.
			float yvalue = 1000.2f;
			if(GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].submerged == true)
			{
				yvalue = 1000.048f;
				periscopeMask.SetActive(true);
				binocularMask.SetActive(false);
				tapeBearingGameObject.transform.position = new Vector3(tapeBearingGameObject.transform.position.x, levelloadmanager.scopeTransformPosition.position.y, tapeBearingGameObject.transform.position.z);
				MainCamera.camera.nearClipPlane = 0.1f;
			}
			else
			{
				periscopeMask.SetActive(false);
				binocularMask.SetActive(true);
				tapeBearingGameObject.transform.position = new Vector3(tapeBearingGameObject.transform.position.x, levelloadmanager.directorTapePosition.position.y, tapeBearingGameObject.transform.position.z);
				MainCamera.camera.nearClipPlane = 2f;
			}
			
			cameraMount.transform.position = new Vector3(playervessel.position.x, yvalue, playervessel.position.z);
			MainCamera.transform.localPosition = Vector3.zero;
			MainCamera.transform.localRotation = Quaternion.identity;
			ManualCameraZoom.cameraMount = cameraMount;
			ManualCameraZoom.binoculars = true;
			weatherholder.transform.localPosition = new Vector3(0f, 0f, 2.5f);
			GameDataManager.followIJN = false;
		}
		else
		{
			// On the player's turn the camera returns to the active vessel. Otherwise the current
			// target is kept.
			if(GameDataManager.PlayersTurn == true)
			{
				ManualCameraZoom.target = GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].transform;
			}
			zoomToggle.gameObject.SetActive(false);
			// Follow mode is on only when the follow button is in state 0.
			if(followIJNButton.StateNum == 0)
			{
				GameDataManager.followIJN = true;
			}
			else
			{
				GameDataManager.followIJN = false;
			}
			MainCamera.camera.fieldOfView = 30;
			periscopeMask.SetActive(false);
			binocularMask.SetActive(false);
			
			// The tape is white underwater or at night and black by day.
			if(ManualCameraZoom.underwater == true)
			{
				tapeBearing.SetColor("_Color", Color.white);
				bearingMarker.SetColor(Color.white);
			}
			else if(GameDataManager.isNight == false)
			{
				tapeBearing.SetColor("_Color", Color.black);
				bearingMarker.SetColor( Color.black);
			}
			else
			{
				tapeBearing.SetColor("_Color", Color.white);
				bearingMarker.SetColor(Color.white);
			}
			tapeBearingGameObject.transform.localPosition = new Vector3(tapeBearingGameObject.transform.localPosition.x, 7.25f, tapeBearingGameObject.transform.localPosition.z);
			
			
			MainCamera.camera.nearClipPlane = 0.3f;
			ManualCameraZoom.cameraMount = null;
			ManualCameraZoom.binoculars = false;
			weatherholder.transform.localPosition = new Vector3(0f, 0f, 0.5f);
		}
		
	}
	
	public void CancelZoom()
	{
		binoculars.SetToggleState(0);
		ZoomView();
	}
	
	/// <summary>
	/// Each zoom state halves the field of view: 15, 7.5, 3.75 and 1.875. Any other state leaves
	/// the current value.
	/// </summary>
	void SetFOV()
	{
		int activeState = zoomToggle.StateNum;
		switch(activeState)
		{
			case 0:
				MainCamera.camera.fieldOfView = 15;
				break;
			
			case 1:
				MainCamera.camera.fieldOfView = 7.5f;
				break;
			
			case 2:
				MainCamera.camera.fieldOfView = 3.75f;
				break;
			
			case 3:
				MainCamera.camera.fieldOfView = 1.875f;
				break;
		}
	}
	
	/// <summary>
	/// Does nothing when CurrentAction is −1. Otherwise it scrolls the solution tape to the
	/// camera's bearing relative to the vessel's heading and refreshes the solution.
	/// </summary>
	public void SetBearingToView()
	{
		if(GameDataManager.CurrentAction != -1)
		{
		float newVoffset = MainCamera.transform.eulerAngles.y - GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].transform.eulerAngles.y;
		
		// Wraps the difference into the range above −180 up to 180. Camera 10 and ship 350 give
		// −340, then 20; camera 350 and ship 10 give 340, then −20.
		if(newVoffset > 360)
		{
			newVoffset -= 360;
		}
		else if(newVoffset < 0)
		{
			newVoffset += 360;
		}
		
		if(newVoffset > 180)
		{
			newVoffset -= 360;
		}
		
		// Converts degrees into texture offset units. −20 becomes an offset of about +0.026 after
		// negation.
		newVoffset /= 767.26f;
		
		
		
		tapeBearingSolution.SetTextureOffset("_MainTex", new Vector2(0, -newVoffset));
		SolutionUpdate();
		}
	}
	
	/// <summary>
	/// Hiding switches off only the marker and leaves the tape colour as it was.
	/// </summary>
	void SetBearingTape(bool status)
	{
		if(status)
		{
			bearingMarker.gameObject.SetActive(true);
			if(ManualCameraZoom.underwater == true)
			{
				tapeBearing.SetColor("_Color", Color.white);
				bearingMarker.SetColor(Color.white);
				
			}
			else
			{
				tapeBearing.SetColor("_Color", levelloadmanager.tapeColor);
				bearingMarker.SetColor(levelloadmanager.tapeColor);
			}
		}
		else
		{
			bearingMarker.gameObject.SetActive(false);
		}
	}
	
	
	/// <summary>
	/// The marker is hidden first, so it stays hidden on every early return.
	/// </summary>
	void SonarCheck()
	{
		sonar_marker.SetActive(false);
		if(GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].whichNavy != GameDataManager.playerNavy)
		{
			return;
		}
		
		if(GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].damagesystem.damageArrayValues.Length == 0)
		{
			return;
		}
		
		// Vessels with either ASW weapon get a marker 3.6 units ahead, level, at a fixed height.
		// This happens before the sonar damage test, so the marker is placed even when sonar is
		// offline.
		if(GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].shipData.hasHedgeHog == true || GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].shipData.hasSquid == true)
		{
			asw_marker.transform.parent = GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].transform;
			asw_marker.transform.localPosition = Vector3.zero;
			asw_marker.transform.localRotation = Quaternion.identity;
			asw_marker.transform.Translate(Vector3.forward * 3.6f);
			asw_marker.transform.rotation = Quaternion.identity;
			asw_marker.transform.parent = null;
			asw_marker.transform.position = new Vector3(asw_marker.transform.position.x, 1000.002f, asw_marker.transform.position.z);
		}		
		
		// Damage entry 9 must be 0 for the sonar search to run.
		if(GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].damagesystem.damageArrayValues[9] != 0)
		{
			USNactionTextlocal.Text = "Sonar offline";
			return;
		}
		
		// 500 acts as a "nothing found" mark. Detection ranges never exceed 50, so any contact
		// brings distance below it.
		float distance = 500f;
		float tempDistance = 500f;
		int sonarTarget = 0;
		float extendedRange = 30f;
		for (int l = 0; l < combatai.enemyVessels.Length; l++)
		{
			if(combatai.enemyVessels[l].submerged == true)
			{
				// Submerged enemies are heard within 30 units, or 50 when deeper than periscope
				// depth. Every enemy in range is marked detected, and the nearest one becomes the
				// readout target.
				extendedRange = 30f;
				if(combatai.enemyVessels[l].submarineFunctions.currentDepth > 1)
				{
					extendedRange +=20;
				}
				tempDistance = Vector3.Distance(GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].transform.position, combatai.enemyVessels[l].transform.position);
				if(tempDistance < extendedRange)
				{
					combatai.enemyVessels[l].detected = true;
					
					if(tempDistance < distance)
					{
						distance = tempDistance;
						sonarTarget = l;
					}
				}
		}

	}
	
		if(distance < 500f)
		{
			// The ping plays at a quarter of the current volume, and only when the active vessel
			// has taken no action, the player's navy is 0 and the vessel is not a submarine.
			if(GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].takenaction == 0 && GameDataManager.playerNavy == 0 && GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].isSubmarine == false)
			{
				sonarPing.audio.volume = GameDataManager.currentvolume * 0.25f;
				sonarPing.audio.Play();
			}
			
			float bearing = GetBearingToVessel(GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot],combatai.enemyVessels[sonarTarget]);
			// Negative bearings are shifted into 0–360, so −30 becomes 330.
			if(bearing < 0)
			{
				bearing = 360+bearing;
			}
			sonarReadout.Text = "Sonar: Contact Bearing " + string.Format("{0:0.0}" , bearing ) + "$ ";
			
			// Depths 1–4 add a depth label; any other depth adds nothing.
			switch(combatai.enemyVessels[sonarTarget].submarineFunctions.currentDepth)
			{
			case 1:
				sonarReadout.Text += "Periscope Depth";
				break;
			case 2:
				sonarReadout.Text += "Shallow";
				break;
			case 3:
				sonarReadout.Text += "Deep";
				break;
			case 4:
				sonarReadout.Text += "Very Deep";
				break;
			}
				
			// The contact marker is shown only while the player's vessel is on the surface.
			if(GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].submerged == false)
			{
				
				sonar_marker.transform.position = new Vector3(combatai.enemyVessels[sonarTarget].transform.position.x, 1000f, combatai.enemyVessels[sonarTarget].transform.position.z);
				sonar_marker.gameObject.SetActive(true);
			}
		}
	}
	
	/// <summary>
	/// Casts two 500-unit rays along the first bearing label. The first ray, on layer 19, gives a
	/// blocking distance. The second, on layer 13, finds a vessel. A smoking vessel, or one behind
	/// a closer blocking hit, reads "Smoke". Otherwise it becomes the target: its info is shown, it
	/// is stored as lastTarget, and the solution is updated.
	/// </summary>
	public void GetRayInfo()
	{
		RaycastHit hit;
		
		float landdistance = 500f;
		int layer_mask = 1 << 19;
		if (Physics.Raycast(bearinglabels[0].transform.position, bearinglabels[0].transform.forward, out hit, 500f, layer_mask))
		{
			landdistance = hit.distance;
		}

		RaycastHit vesselhit;
		int vessel_layer_mask = 1 << 13;
		if (Physics.Raycast(bearinglabels[0].transform.position, bearinglabels[0].transform.forward, out vesselhit, 500f, vessel_layer_mask))
	    {
			Vessel tempVessel = vesselhit.transform.gameObject.GetComponent<Vessel>();
			if(tempVessel.damagesystem.isSmoking || landdistance < vesselhit.distance)
			{
				targetInfo.Text = "Smoke";
			}
			else
			{
				GetTargetInfo(tempVessel, true, true);
				GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].lastTarget = tempVessel;
				SetWeaponsToTargetOn(tempVessel);
			}
	    }
	    else
	    {
			targetInfo.Text = "No Target";
	    }

	}
	
	/// <summary>
	/// Returns when the target text is "No Target" or empty. In binocular mode only the camera yaw
	/// is turned toward currentTarget through directionFinder. Otherwise the camera orbits
	/// lastTarget at its camera distance, the label and submerged marker move over it, and
	/// submergedTarget records whether it is submerged.
	/// </summary>
	void LookAtTarget()
	{
		if(targetInfo.Text == "No Target" || targetInfo.Text == string.Empty)
		{
			return;
		}
		if(ManualCameraZoom.binoculars == true)
		{
		directionFinder.position = GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].transform.position;
		directionFinder.LookAt(currentTarget.transform.position);
		ManualCameraZoom.x = directionFinder.transform.eulerAngles.y;
		}
		else
		{
			ManualCameraZoom.target = GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].lastTarget.transform;
			ManualCameraZoom.minDistance = GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].lastTarget.shipData.cameraDistance;
			bearinglabels[2].transform.position  = new Vector3(ManualCameraZoom.target.position.x, 1000f, ManualCameraZoom.target.position.z);
			submerged_marker.transform.position = new Vector3(ManualCameraZoom.target.position.x, 1000f, ManualCameraZoom.target.position.z);
			
			if(GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].lastTarget.submerged == true)
			{
				submergedTarget = true;
			}
			else
			{
				submergedTarget = false;
			}
		}
	}
	
	/// <summary>
	/// Returns the distance scaled by a random factor of 1 ± distortion. The distortion sums a
	/// range term (distance ÷ 150 × 0.25) and a weather term (0 to 0.3 by environment type). At
	/// night it adds 0.2 − 0.05 per illumination level. It also adds |y| ÷ 10 and subtracts 0.02
	/// per damage entry from 3 to 8 that is flagged with a value of 0.
	/// </summary>
	float GetModifiedDistance(float distance, float y, bool issmoking, int illumination)
	{
		float distancemodifier = (distance / 150f * 0.25f);
		float weathermodifier = 0f;
		// Wraps y into the range above −180 up to 180, so 350 becomes −10 before its size is used.
		if(y > 180)
		{
			y = (360 - y) * -1;
		}
		switch(levelloadmanager.environmenttype)
		{
		case 0:
			weathermodifier = 0f;
			break;
		case 1:
			weathermodifier = 0.05f;
			break;
		case 2:
			weathermodifier = 0.1f;
			break;
		case 3:
			weathermodifier = 0.15f;
			break;
		case 4:
			weathermodifier = 0.25f;
			break;
		case 5:
			weathermodifier = 0.3f;
			break;
		case 6:
			weathermodifier = 0.3f;
			break;
		case 7:
			weathermodifier = 0.3f;
			break;
		}
		
		if(GameDataManager.isNight == true)
		{
			weathermodifier += 0.2f - ((float)illumination * 0.05f);
		}

		
		float bonusmodifier = 0f;
		DamageSystem ds = GameDataManager.playervesselsonlevel[GameDataManager.activePlayerSlot].damagesystem;
		for(int c = 3; c < 6; c++)
		{
			if(ds.damageArray[c] == true && ds.damageArrayValues[c] == 0)
			{
				bonusmodifier -= 0.02f;
			}
		}
		
		for(int c = 6; c < 9; c++)
		{
			if(ds.damageArray[c] == true && ds.damageArrayValues[c] == 0)
			{
				bonusmodifier -= 0.02f;
			}
		}
		
		float totaldistortion = distancemodifier + weathermodifier + Mathf.Abs(y) / 10f + bonusmodifier;
		// The sum is capped at 0.1, but smoke sets it to 0.15 afterwards. Example: distance 30 in
		// environment type 2 by day with y = 0 gives 0.05 + 0.1 = 0.15, capped to 0.1, so the
		// result falls between 27 and 33.
		if(totaldistortion > 0.1f)
		{
			totaldistortion = 0.1f;
		}
		
		if(issmoking == true)
		{
			totaldistortion = 0.15f;
		}
		
		
		distance *= 1 + Random.Range(-totaldistortion, totaldistortion);
		
		return distance;
	}
	
	void SetWeaponsToTarget()
	{
		GetRayInfo();
	}
	
	/// <summary>
	/// Returns early for a smoke reading or a null vessel. Otherwise it refreshes the firing
	/// solution.
	/// </summary>
	void SetWeaponsToTargetOn(Vessel targetVessel)
	{
		if(targetInfo.Text == "Smoke" || targetVessel == null)
		{
			return;
		}
		
		
		SolutionUpdate();
	}
}
