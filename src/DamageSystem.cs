/*
 * Tracks one vessel's battle damage: which damage-roster entries apply, destroyed rangefinders and
 * guns, hull decals, intact or destroyed meshes, crew meshes and deck fires. DamageInit must run
 * first because it allocates firesBurning, weaponsKilled and damageArray and sets the intact
 * meshes; damageArrayValues is used by index but never allocated in this class. SetFire and
 * CheckFireSecondaries light fires, while CheckFireStatus and CheckFireHeight put them out and
 * then call VesselStillBurning, which recomputes isBurning and silences the fire and klaxon sounds
 * once nothing burns.
 */
using UnityEngine;

public class DamageSystem : MonoBehaviour
{
	public Vessel parentVessel;
	public LOD lodsystem;
	public ParticleSystem[] fires;
	/// <summary>
	/// Parallel to fires: slot i is true while fires[i] is lit. DamageInit makes it three long, and
	/// the fire methods index both arrays with the same i.
	/// </summary>
	public bool[] firesBurning;
	public bool isBurning;
	public bool isSmoking;
	/// <summary>
	/// Set when a fire explodes or spreads; the next CheckFireStatus call skips its extinguish roll
	/// once and clears it.
	/// </summary>
	public bool noFireOut;
	public bool canSmoke;
	public int smokeCounter;
	public int smokedFor;
	public ParticleSystem smoke;
	public BoxCollider smokeScreenCollider;
	public AudioSource fireSound;
	public AudioSource klaxonSound;
	public AudioSource screechSound;
	public AudioClip[] screeches;
	public int[] sensorObjectsKilled;
	public int[] weaponsKilled;
	/// <summary>
	/// One flag per roster entry (28 slots) saying whether that entry applies to this vessel;
	/// DamageInit sets the layout.
	/// </summary>
	public bool[] damageArray;
	/// <summary>
	/// Per-entry status indexed like damageArray; -10 marks an entry destroyed, and AddSubCrew
	/// reads that mark for gun 0.
	/// </summary>
	public int[] damageArrayValues;
	public PackedSprite[] damageSprites;
	/// <summary>
	/// Next decal slot in damageSprites; it wraps to 0, so once every sprite is used the oldest
	/// decal is moved.
	/// </summary>
	public int spriteNumber;
	/// <summary>
	/// Local decal bounds: x and y are the upper and lower Y limits, z and w the upper and lower Z
	/// limits.
	/// </summary>
	public Vector4 hullDimensions;
	public bool usesDamageMeshes;
	public bool destroyedMesh;
	public Mesh[] hull0Mesh;
	public Mesh[] hull1Mesh;
	public Mesh[] hull2Mesh;
	public Mesh[] transMesh;
	public Mesh[] trans1Mesh;
	public Mesh[] deck0Mesh;
	public Mesh[] deck1Mesh;
	public Mesh[] deck2Mesh;
	public Mesh[] staticAircraftMesh;
	public Mesh[] staticAircraftMesh2;
	public MeshFilter hull0Filter;
	public MeshFilter hull1Filter;
	public MeshFilter hull2Filter;
	public MeshFilter transFilter;
	public MeshFilter trans1Filter;
	public MeshFilter deck0Filter;
	public MeshFilter deck1Filter;
	public MeshFilter deck2Filter;
	public MeshFilter staticAircraftFilter;
	public MeshFilter staticAircraftFilter2;
	public Mesh[] crewMesh;
	public Mesh[] gunCrewMesh;
	public MeshFilter crewFilter;
	public MeshFilter[] gunCrewFilter;
	public ParticleSystem sinkingBubbles;
	
	public void DamageInit ()
	{
		firesBurning = new bool[3];
		foreach (PackedSprite sprite in damageSprites)
			sprite.gameObject.SetActive(false);
		
		// Each main gun mount takes two slots, while secondary mounts and launchers take one each;
		// for example, 4 mounts, 2 secondary mounts and 2 launchers give 8 + 2 + 2 = 12.
		int weaponCount = 0;
		if (parentVessel.hasGuns)
		{
			sensorObjectsKilled = new int[parentVessel.gunSource.rangeFinders.Length];
			weaponCount += parentVessel.gunSource.gunMounts.Length * 2;
			
			if (parentVessel.hasSecondaryGuns)
				weaponCount += parentVessel.secondaryGunSource.gunMounts.Length;
		}
		
		if (parentVessel.hasTorpedoes)
			weaponCount += parentVessel.torpedoSource.torpedoLaunchers.Length;

		weaponsKilled = new int[weaponCount];
		
		// Layout: entries 0-2 and 27 always apply, 3-8 rangefinders, 9 and 26 escorts or
		// submarines, 11 air wing, 12 upward one per gun mount, 20-21 secondaries, 22 upward one
		// per launcher.
		damageArray = new bool[28];
		damageArray[0] = true;
		damageArray[1] = true;
		damageArray[2] = true;
		damageArray[27] = true; 
		
		if (parentVessel.hasGuns)
		{
			for (int i = 0; i < parentVessel.gunSource.rangeFinders.Length; i++)
			{
				// Each known rangefinder enables a pair of entries: rf0 gives 3 and 6, rf1 gives 4
				// and 7, rf2 gives 5 and 8. Any other name adds nothing.
				switch(parentVessel.gunSource.rangeFinders[i].name)
				{
				case "rf0":
					damageArray[3] = true;
					damageArray[6] = true;
				break;
				case "rf1":
					damageArray[4] = true;
					damageArray[7] = true;
				break;
				case "rf2":
					damageArray[5] = true;
					damageArray[8] = true;
				break;
				}
			}			
			for (int a = 12; a < (12 + parentVessel.gunSource.gunMounts.Length); a++)
				damageArray[a] = true; // "Gun Turret [XX]"
		}

		if (parentVessel.hasSecondaryGuns)
		{
			damageArray[20] = true;
			damageArray[21] = true;
		}
			 	
		if (parentVessel.hasTorpedoes)
		{
			for (int a = 22; a < (22 + parentVessel.torpedoSource.torpedoLaunchers.Length); a++)
				damageArray[a] = true; // "Torpedo Launcher [XX]"
				
			// Cleared after the launcher loop, so with three or four launchers only entries 22 and
			// 23 remain set.
			damageArray[24] = false;
			damageArray[25] = false;
		}
		
		if (parentVessel.shipData.isEscort)
		{
			damageArray[9] = true;
			damageArray[26] = true;
		}
		
		if (parentVessel.shipData.isSubmarine)
		{
			damageArray[9] = true;
			damageArray[26] = true;
		}
		
		if (parentVessel.hasAirWings)
			damageArray[11] = true;
			
		SetMeshes(0);
		sinkingBubbles.Stop();
		sinkingBubbles.startColor = Environment.whiteLevel;
		
		smokedFor = 0;
		
		// Vessels designated MS or SS cannot lay smoke; every other designation can.
		if (parentVessel.shipData.shipDesignation != "MS" && parentVessel.shipData.shipDesignation != "SS")
			canSmoke = true;
		else
			canSmoke = false;
	}
	
	public void DestroySensor(int linkedGun)
	{
		string sensorToDestroy = "rf0";
		
		// linkedGun selects the rangefinder and its two roster entries, using the same pairs as
		// DamageInit.
		if (linkedGun == 0)
		{
			damageArrayValues[3] = -10;
			damageArrayValues[6] = -10;
		}
		if (linkedGun == 1)
		{
			sensorToDestroy = "rf1";
			damageArrayValues[4] = -10;
			damageArrayValues[7] = -10;
		}
		else if (linkedGun == 2)
		{
			sensorToDestroy = "rf2";
			damageArrayValues[5] = -10;
			damageArrayValues[8] = -10;
		}
			
		// The matching rangefinder is tilted by up to 6 degrees on X and Z while keeping its
		// heading.
		for (int i = 0; i < parentVessel.gunSource.rangeFinders.Length; i++)
		{
			if (parentVessel.gunSource.rangeFinders[i].name == sensorToDestroy)
			{				
				parentVessel.gunSource.rangeFinders[i].localRotation = Quaternion.Euler(Random.Range(-3f, 3f)*2, parentVessel.gunSource.rangeFinders[i].localEulerAngles.y, Random.Range(-3f, 3f)*2);
			}
		}
	}
	
	public void DestroyGun(int linkedGun)
	{
		// Marks the gun unloaded (status -1, no loaded barrels) and tilts its mount up to 2
		// degrees off level, keeping its heading.
		parentVessel.gunSource.gunsReloadStatus[linkedGun] = -1;
		parentVessel.gunSource.numberOfLoadedBarrels[linkedGun] = 0;
		parentVessel.gunSource.gunMounts[linkedGun].localRotation = Quaternion.Euler(Random.Range(-2f,2f), parentVessel.gunSource.gunMounts[linkedGun].localEulerAngles.y, Random.Range(-2f,2f));
		
		weaponsKilled[linkedGun] += 2;
		
		// The barrel gets a roll of plus or minus 3 and a yaw of plus or minus 5, with each sign
		// chosen by a coin flip.
		float curRoll = 3f;
		if (Random.value < 0.5f)
			curRoll *= -1f;
			
		float curYaw = 5f;
		if (Random.value < 0.5f)
			curYaw *= -1f;
			
		float curPitch = 7f;
		
		// Half the time the pitch is the current elevation plus 3 to 7 degrees, and it is capped
		// at 7 either way: elevation 2 plus 4 gives 6, elevation 5 plus 4 gives 9 and then 7.
		if (Random.value < 0.5f)
			curPitch = parentVessel.gunSource.gunBarrels[linkedGun].localEulerAngles.x + Random.Range(3f, 7f);

		if (curPitch > 7f)
			curPitch = 7f;
		
		parentVessel.gunSource.gunBarrels[linkedGun].localRotation = Quaternion.Euler(curPitch, curYaw, curRoll);
		
		// Gun roster entries start at 12, matching the mount loop in DamageInit.
		damageArrayValues[12 + linkedGun] = -10;
		
		if (parentVessel.gunSource.usesGunCrews)
			gunCrewFilter[linkedGun].mesh = gunCrewMesh[1];
	}
	
	public void DrawDamageDecal(RaycastHit hit)
	{
		PackedSprite curSprite = damageSprites[spriteNumber];
		
		curSprite.transform.position = hit.point;
		curSprite.transform.rotation = Quaternion.FromToRotation(Vector3.forward, hit.normal);

		// Local Y is clamped into [hullDimensions.y, hullDimensions.x] and local Z into
		// [hullDimensions.w, hullDimensions.z].
		if (curSprite.transform.localPosition.y > hullDimensions.x)
			curSprite.transform.localPosition = new Vector3(curSprite.transform.localPosition.x, hullDimensions.x, curSprite.transform.localPosition.z);
		
		if (curSprite.transform.localPosition.y < hullDimensions.y)
			curSprite.transform.localPosition = new Vector3(curSprite.transform.localPosition.x, hullDimensions.y, curSprite.transform.localPosition.z);
		
		if (curSprite.transform.localPosition.z > hullDimensions.z)
			curSprite.transform.localPosition = new Vector3(curSprite.transform.localPosition.x, curSprite.transform.localPosition.y, hullDimensions.z);
		
		if (curSprite.transform.localPosition.z < hullDimensions.w)
			curSprite.transform.localPosition = new Vector3(curSprite.transform.localPosition.x, curSprite.transform.localPosition.y, hullDimensions.w);

		// Only slots below spriteNumber are compared. A hit within 0.1 of one of them is dropped
		// without advancing spriteNumber, so this slot is reused by the next hit.
		for (int i = 0; i < spriteNumber; i++)
		{
			if (Vector3.Distance(curSprite.transform.position, damageSprites[i].transform.position) < 0.1f)
				return;
		}
		
		curSprite.gameObject.SetActive(true);
		
		curSprite.transform.rotation = Quaternion.Euler(curSprite.transform.eulerAngles.x, curSprite.transform.eulerAngles.y, Random.Range(0f,360f));
		
		// Random.Range with ints excludes the upper bound, so one of animations 0 to 5 plays.
		curSprite.PlayAnim(Random.Range(0,6));	
		
		spriteNumber+=1;
		
		// With 10 sprites, for example, the 11th decal reuses sprite 0.
		if (spriteNumber == damageSprites.Length)
			spriteNumber = 0;
	}
	
	public void RemoveCrew()
	{
		// Mesh index 1 is the crew state that RemoveCrew and DestroyGun both use; the crew filter
		// is swapped only if it already holds a mesh.
		if (crewFilter.mesh != null)
			crewFilter.mesh = crewMesh[1];
		
		if (parentVessel.hasGuns && parentVessel.gunSource.usesGunCrews)
		{
			foreach (MeshFilter filter in gunCrewFilter)
				filter.mesh = gunCrewMesh[1];
		}
	}
	
	public void AddSubCrew()
	{
		if (crewFilter.mesh != null)
			crewFilter.mesh = crewMesh[0];
		
		// Gun 0's crew is restored only if its roster value is not the -10 destroyed mark.
		if (damageArrayValues[12] != -10 && parentVessel.gunSource.usesGunCrews)
			gunCrewFilter[0].mesh = gunCrewMesh[0];
	}
	
	public void SetMeshes(int index)
	{
		// Without damage meshes nothing is swapped and destroyedMesh is set, even for the index 0
		// call from DamageInit.
		if (!usesDamageMeshes)
		{
			destroyedMesh = true;
			return;
		}
		
		// index picks the state in every mesh array, with 0 intact and 1 destroyed. Deck, trans
		// and aircraft groups are skipped when their arrays are empty.
		hull0Filter.mesh = hull0Mesh[index];
		hull1Filter.mesh = hull1Mesh[index];
		hull2Filter.mesh = hull2Mesh[index];
		
		// Crew is restored only for index 0; other indices leave the crew mesh as it is.
		if (index == 0)
			crewFilter.mesh = crewMesh[index];
		
		foreach (MeshFilter filter in gunCrewFilter)
			filter.mesh = gunCrewMesh[index];
		
		if (deck0Mesh.Length > 0)
		{
			deck0Filter.mesh = deck0Mesh[index];
			deck1Filter.mesh = deck1Mesh[index];
			deck2Filter.mesh = deck2Mesh[index];
		}
		
		if (transMesh.Length > 0)
			transFilter.mesh = transMesh[index];
		
		if (trans1Mesh.Length > 0)
			trans1Filter.mesh = trans1Mesh[index];
			
		if (staticAircraftMesh.Length > 0)
			staticAircraftFilter.mesh = staticAircraftMesh[index];
			
		if (staticAircraftMesh2.Length > 0)
			staticAircraftFilter2.mesh = staticAircraftMesh2[index];
		
		if (index == 1 && parentVessel.shipData.flagFlying)	// Destroyed state
			parentVessel.shipData.flag.transform.localPosition = parentVessel.shipData.altFlagLocation;
		
		if (index == 0)
			destroyedMesh = false;
		else
		{
			destroyedMesh = true;
			
			// Any non-zero index also spawns a database secondary effect at the vessel, keyed by
			// its designation.
			parentVessel.uifunctions.database.CreateSecondaryEffect(parentVessel.transform.position, parentVessel.shipData.shipDesignation, true);
		}
	}
	
	public void SetFire(int fireNumber, bool status)
	{
		// Submarines never burn, and a fire that is already playing is left alone. The fire sound
		// starts at the current game volume, but the klaxon is not started here.
		if (!parentVessel.isSubmarine && !fires[fireNumber].isPlaying)
		{
			isBurning = true;
			firesBurning[fireNumber] = true;
			fires[fireNumber].Play();
			
			if (!fireSound.isPlaying)
			{
				fireSound.volume = GameDataManager.currentvolume;
				fireSound.Play();
			}
		}
	}
	
	private void FireSecondary(ParticleSystem fire)
	{
		noFireOut = true;
		bool isCriticalHit = false;
		
		// A 5% chance makes the flare-up critical, which doubles the 0.04 to 0.08 damage rolled
		// below.
		if (Random.value < 0.05f)
		{
			parentVessel.bouyancyCompartments[0].CreateHitEffect(new Vector3(fire.transform.position.x, 1000f, fire.transform.position.z), true);
			isCriticalHit = true;
		}
		else
		{
			parentVessel.bouyancyCompartments[0].CreateHitEffect(new Vector3(fire.transform.position.x, 1000f, fire.transform.position.z), false);
		}
		
		float explosionDamage = Random.Range(0.04f, 0.08f);

		if (isCriticalHit)
		{
			explosionDamage *= 2;
		}

		// fire1 damages compartment 2 or 3, fire2 damages 4 or 5, and any other fire damages 6 or
		// 7, with even odds.
		int compNo;
		
		if (fire.name == "fire1")
		{
			compNo = 2;
			if (Random.value < 0.5f)
				compNo = 3;
		}
		else if (fire.name == "fire2")
		{
			compNo = 4;
			if (Random.value < 0.5f)
				compNo = 5;
		}
		else
		{
			compNo = 6;
			if (Random.value < 0.5f)
				compNo = 7;	
		}
		
		// Damage is divided by the compartment maximum, and the same ratio is added to compartment
		// damage, vessel damage and flooding; 0.06 against a maximum of 0.5 adds 0.12 to each.
		parentVessel.bouyancyCompartments[compNo].compartmentCurrentDamage += (explosionDamage/parentVessel.bouyancyCompartments[compNo].compartmentMaximumDamage);
		parentVessel.vesselTotalDamage += (explosionDamage/parentVessel.bouyancyCompartments[compNo].compartmentMaximumDamage);
		parentVessel.vesselTotalFlooding += (explosionDamage/parentVessel.bouyancyCompartments[compNo].compartmentMaximumDamage);
		
		// Once a carrier's flooding passes 0.2, entry 11 is marked destroyed and any wing on deck
		// is cleared.
		if (parentVessel.shipData.isCarrier && parentVessel.vesselTotalFlooding > 0.2f)
		{
			parentVessel.damagesystem.damageArrayValues[11] = -10; // Can't do airstrikes
			
			if (parentVessel.airwingsource.wingOnDeck != -1)
				parentVessel.airwingsource.ClearAirwing();
		}
	}
	
	public void CheckFireSecondaries()
	{
		if (parentVessel.isSubmarine)
			return;
			
		// An enemy vessel that is disengaging, has smoked at least 4 and is doing 10 or more only
		// rolls for flare-ups when the option is on and a player vessel is near. Other vessels
		// skip this gate.
		if (parentVessel.whichNavy != GameDataManager.playerNavy && parentVessel.shipData.disengage && smokedFor >= 4 && parentVessel.uifunctions.GetVesselSpeed(parentVessel) >= 10f)
		{
			// Player has this turned off
			if (!parentVessel.uifunctions.gamedatamanager.optionsSettings[9])
				return;
			
			// Player is less than 3.2 miles away
			if (Vector3.Distance(GameDataManager.playervesselsonlevel[parentVessel.uifunctions.combatai.ClosestPlayerVessel(parentVessel, "A")].transform.position, parentVessel.transform.position) > 83.2f)
				return;
		}
		
		// Each lit fire has a 5% chance to explode, and every explosion doubles the 10% spread
		// chance of the second pass; two explosions give 0.4.
		float checkFireDoubleChance = 0.05f;
		float checkFireSingleChance = 0.1f;
		
		foreach (ParticleSystem fire in fires)
		{
			if (fire.isPlaying && Random.value < checkFireDoubleChance)
			{
				FireSecondary(fire);
				
				checkFireSingleChance *= 2;
			}
		}
		
		foreach (ParticleSystem fire in fires)
		{
			if (fire.isPlaying && Random.value < checkFireSingleChance)
			{
				// A spreading fire1 or fire3 lights fires[1] if it is out. Otherwise, half the
				// time fires[0] is lit if out, else fires[2] if out.
				if (fire.name == "fire1" && !fires[1].isPlaying)
				{
					fires[1].Play();
					firesBurning[1] = true;
					noFireOut = true;
				}
				else if (fire.name == "fire3" && !fires[1].isPlaying)
				{
					fires[1].Play();
					firesBurning[1] = true;
					noFireOut = true;
				}
				else if (Random.value < 0.5f && !fires[0].isPlaying)
				{
					fires[0].Play();
					firesBurning[0] = true;
					noFireOut = true;
				}
				else if (!fires[2].isPlaying)
				{
					fires[2].Play();
					firesBurning[2] = true;
					noFireOut = true;
				}
			}
		}
	}
	
	public void CheckFireStatus()
	{
		if (parentVessel.isSubmarine)
			return;
			
		// A flare-up or spread since the last check protects every fire for this one call.
		if (noFireOut)
		{
			noFireOut = false;
			return;
		}
		
		// Each fire goes out independently with chance 0.3 plus 0.1 per XP rank; rank 2 gives 0.5,
		// and rank 7 or more reaches 1.0.
		float checkFireDeathChance = 0.3f + (0.1f * parentVessel.shipData.shipXPRank);

		for (int i = 0; i < fires.Length; i++)
		{
			if (Random.value < checkFireDeathChance)
			{
				fires[i].Stop();
				firesBurning[i] = false;
			}
		}
		
		isBurning = VesselStillBurning();
	}
	
	public void CheckFireHeight()
	{
		for (int i = 0; i < fires.Length; i++)
		{
			if (fires[i].isPlaying)
			{
				// Slerp with t = 1 snaps the plume straight to the target rotation built from the
				// shared smoke angle.
				fires[i].transform.rotation = Quaternion.Slerp(fires[i].transform.rotation, Quaternion.Euler(270f, GameDataManager.smokeAngle, 0f), 1f);

				if (fires[i].transform.position.y < 999.9f)
				{
					fires[i].Stop();
					firesBurning[i] = false;
				}
			}
		}
		
		isBurning = VesselStillBurning();
	}
	
	public void CheckSmokeScreenHeight()
	{
		// t = 1 snaps the smoke screen's yaw to the smoke angle minus 90; its position is not
		// touched.
		smoke.transform.rotation = Quaternion.Slerp(smoke.transform.rotation, Quaternion.Euler(0f, GameDataManager.smokeAngle-90f, 0f), 1f);
	}
	
	public void SetAllFiresOn(bool on)
	{
		// The loop runs over firesBurning's length and indexes fires with it, so fires needs at
		// least that many entries.
		for (int i = 0; i < firesBurning.Length; i++)
		{
			firesBurning[i] = on;
			if (on)
				fires[i].Play();
			else
				fires[i].Stop();
		}
		
		if (on)
		{
			if (!fireSound.isPlaying)
				fireSound.Play();

			if (!klaxonSound.isPlaying)
				klaxonSound.Play();
				
			isBurning = true;
		}
		else
		{
			fireSound.Stop();
			klaxonSound.Stop();

			isBurning = false;
		}
	}
	
	private bool VesselStillBurning()
	{
		// Returns true if any slot is set. When none is, it also stops both sounds, which callers
		// rely on for silencing.
		bool stillBurning = false;
		
		for (int i = 0; i < firesBurning.Length; i++)
		{
			if (firesBurning[i])
				stillBurning = true;
		}
		
		if (!stillBurning)
		{
			fireSound.Stop();
			klaxonSound.Stop();
		}
		
		return stillBurning;
	}
}
