using UnityEngine;

/// <summary>
/// One hit zone of a vessel. compartmentType picks the handling: 0 waterline, 1 magazine, 3
/// superstructure, 4 deck, 6 sensors; names such as "21" or "51" pick an area within a type.
/// </summary>
public class Compartment : MonoBehaviour
{
	public Vessel activeVessel;
	public int compartmentType;
	public float compartmentHeight;
	public float floodingAmount;
	public float lowestYValue;
	public bool isSinking;
	public bool isCapsizing;
	public bool isBurning;
	public int whichNavy; //0=allies, 1=axis
	public float compartmentArmor;
	public float compartmentTorpDefense;
	public float compartmentMaximumDamage;
	public float compartmentCurrentDamage;
	public PackedSprite[] decals;
	public bool isSleeping;
	public Compartment linkedCompartment1;
	public Compartment linkedCompartment2;
	public int linkedGun; //If this is a magazine, this is the gun attached to it.
	public int linkedSecondary;
	public int linkedTorp;
	public GameObject debris; //The uhh debris object that comes out and sits in the water after a hit.
	public bool isdestructible;
	public bool isdestroyed;
	public bool canflood;
	float sinkRate = 0.15f;

	// Use this for initialization
	void Start ()
	{
		// Replaces the field's 0.15 with 0.05 to 0.1, so compartments flood at different speeds.
		sinkRate=Random.value*0.05f+0.05f;
		lowestYValue=1.0f;
		canflood=false;
		if (isdestructible)
			{debris.SetActive(false);
			}
		foreach (PackedSprite dec in decals)
			{dec.gameObject.SetActive(false);
			}
		isdestroyed=false;
		// Superstructure takes the armour of bouyancyCompartments[4], so the vessel needs at least
		// five of them.
		if (compartmentType==3)
			{compartmentArmor=activeVessel.bouyancyCompartments[4].compartmentArmor;
			}
	}
	
	void FixedUpdate ()
	{
		if (isSleeping)
			{return;}
		if (compartmentType!=0)
			{return;}
		if (activeVessel.submerged)
			{return;} //Submarines store their sinking status in the equalizeWater functions.
		if (compartmentType!=0)
			{return;}
			
		// Once the vessel sinks, a compartment starts filling only after dropping below y 999.94.
		if (activeVessel.isSinking)
			{if (this.transform.position.y<999.94f)
				{isSinking=true;}
			}
		// At sinkRate 0.1 this adds 0.01 a second, 0.0002 per 0.02 s step.
		if (isSinking)
			{floodingAmount+=(sinkRate*Time.deltaTime)/10f;
			}
		// Capped at the maximum unless the vessel sinks; otherwise flooding creeps toward current
		// damage at sinkRate/1.5 a second (0.1 gives about 0.067).
		if ((floodingAmount>compartmentMaximumDamage) && (!activeVessel.isSinking))
			{floodingAmount = compartmentMaximumDamage;}
		else
		if (floodingAmount<compartmentCurrentDamage)
			{floodingAmount+=(sinkRate*Time.deltaTime)/1.5f;
			}
	}

	/// <summary>
	/// damage acts as a probability here. Integer Random.Range excludes its upper bound: (2,5) adds
	/// 2 to 4, (3,8) draws 3 to 7. -10 is a final value that is no longer raised.
	/// </summary>
	void CheckSubmergedDamage(int compartmenttypehit, string compartmentnamehit, float damage)
		{if (compartmenttypehit==1)
			{if (Random.value<damage)
				{activeVessel.damagesystem.damageArrayValues[12+linkedGun]=-10;
				}
			}
		else if ((compartmenttypehit==0)&&(activeVessel.isSubmarine))
			{if ((this.name=="11")||(this.name=="12")) //command
				{if (activeVessel.damagesystem.damageArrayValues[22]!=-10)
					{if (compartmentCurrentDamage>=Random.value)
						{int plusout = Random.Range(2,5);
						activeVessel.damagesystem.damageArrayValues[22]+=plusout;
						if (activeVessel.damagesystem.damageArrayValues[22]>Random.Range(3,8))
							{activeVessel.damagesystem.damageArrayValues[22]=-10;}
						}
					}
				}
			else if ((this.name=="51")||(this.name=="52")) //stern
				{if (activeVessel.damagesystem.damageArrayValues[23]!=-10)
					{if (compartmentCurrentDamage>=Random.value)
						{int plusout = Random.Range(2,5);
						activeVessel.damagesystem.damageArrayValues[23]+=plusout;
						if (activeVessel.damagesystem.damageArrayValues[23]>Random.Range(3,8))
							{activeVessel.damagesystem.damageArrayValues[23]=-10;}
						}
					}
				if (compartmentCurrentDamage>=Random.value)
					{int plusout = Random.Range(2,4);
					activeVessel.damagesystem.damageArrayValues[0]+=plusout;
					}
				if (compartmentCurrentDamage>=Random.value)
					{int plusout = Random.Range(2,4);
					activeVessel.damagesystem.damageArrayValues[1]+=plusout;
					}
				}
			else if ((this.name=="41")||(this.name=="42")) //bow
				{if (compartmentCurrentDamage>=Random.value)
					{int plusout = Random.Range(2,4);
					activeVessel.damagesystem.damageArrayValues[0]+=plusout;
					}
				if (compartmentCurrentDamage>=Random.value)
					{int plusout = Random.Range(2,4);
					activeVessel.damagesystem.damageArrayValues[2]+=plusout;
					// Each point raises every compartment's maximum by 10%, so plusout 3 adds 30%.
					for (int i = 0; i < activeVessel.bouyancyCompartments.Length; i++)
						{activeVessel.bouyancyCompartments[i].compartmentMaximumDamage+=activeVessel.bouyancyCompartments[i].compartmentMaximumDamage*(0.1f*plusout);
						}
					}
				}
			}
		}
	
	void OnTriggerEnter (Collider otherObject)
	{if (isdestroyed==true)
		{return;}
	// Set for any contact, even ones that go on to do nothing.
	activeVessel.damageTakenThisCombat=true;	
		
	//IS THE INCOMING A USN ASROC OR USN DEPTHCHARGE?
	if ((otherObject.name=="allies_hedgehog")&&(this.compartmentType==0))
		{ObjectPoolManager.CreatePooled(activeVessel.uifunctions.database.depthcharge[0],this.transform.position,Quaternion.identity);
		ObjectPoolManager.CreatePooled(activeVessel.uifunctions.database.depthcharge[1],new Vector3(this.transform.position.x,1000f+0.03f,this.transform.position.z),Quaternion.identity);
		
		// Deeper means more damage: at y 998 the range is 250 to 450 before dividing by volume,
		// and a surfaced target takes a fifteenth of it.
		float hedgehogDamageValue = Random.Range(200f,400f)+50f*((1000f-otherObject.transform.position.y)/2f);
		hedgehogDamageValue/=activeVessel.compartmentvolume;
		if (activeVessel.submerged==false)
			{hedgehogDamageValue/=15f;} //We have to account for water damping above a certain point or it becomes OP.
		
		compartmentCurrentDamage+=hedgehogDamageValue;
		activeVessel.vesselTotalDamage+=hedgehogDamageValue;
		activeVessel.vesselTotalFlooding+=hedgehogDamageValue;
		
		this.CheckSubmergedDamage(this.compartmentType, this.name, this.compartmentCurrentDamage);

		// A submerged boat sinks once total damage passes a random 0.2 to 0.5.
		if (activeVessel.submerged==true)
			{if (activeVessel.vesselTotalDamage>Random.Range(0.2f,0.5f))
				{SinkShip(activeVessel,false);
				}
			}
		else
			{activeVessel.WakeVessel(15f);
			}
			
		// Deactivated so the same charge can't hit again.
		otherObject.gameObject.SetActive(false);
		
		// Picks the nearest decal within 10 of a point just behind the projectile, index 0 when
		// none is that close; an active decal is not replayed.
		if (decals.Length>0)
			{float search = 10f;
			float closest = 10f;
			int whichwas = 0;
			for (int i=0;i<decals.Length;i++)
				{search=Vector3.Distance(otherObject.transform.TransformPoint(Vector3.forward*-0.06f),decals[i].transform.position);
				if (search<closest)
					{closest=search;
					whichwas=i;
					}
				}
			if (decals[whichwas].gameObject.activeSelf==false)
				{decals[whichwas].gameObject.SetActive(true);
				decals[whichwas].transform.rotation = Quaternion.Euler(decals[whichwas].transform.eulerAngles.x,decals[whichwas].transform.eulerAngles.y,Random.Range(0f,360f));
				decals[whichwas].PlayAnim(Random.Range(0,6));
				}
			}
		return;
		}
    else if (otherObject.name=="dcblastzone")
		{if (this.compartmentType!=0)
			{return;}
		Blastzone dcblasthitscript = otherObject.GetComponent<Blastzone>();
		// Damage is applied only at explodeSprite 10; other contacts are ignored.
		if (dcblasthitscript.parentdcprojectile.explodeSprite!=10)
			{return;}
		float dcDamageRadius = dcblasthitscript.collisionvolume.radius;
		// Deeper blasts and heavier charges reach farther: calibre 40 at y 999 gives a divisor of
		// 1/1.2, turning radius 0.5 into 0.6.
		float distyAdjustment = ((1000f-otherObject.transform.position.y)/5f)+1f;
		float calibreAdjustment = ((dcblasthitscript.projectileCalibre/40f)/distyAdjustment);
		dcDamageRadius/=calibreAdjustment;

		// Beyond a scaled radius of 1 the blast is spent without damage.
		if (dcDamageRadius>1f)
			{otherObject.gameObject.SetActive(false);
			return;
			}

		float dcDamageValue = Random.Range(200f,400f)+50f*((1000f-otherObject.transform.position.y)/2f);
		dcDamageValue*=(1f-dcDamageRadius);
		dcDamageValue/=activeVessel.compartmentvolume;
		if (activeVessel.submerged==false)
			{dcDamageValue/=15f;} //We have to account for water damping above a certain point or it becomes OP.

		compartmentCurrentDamage+=dcDamageValue;
		CheckSubmergedDamage(this.compartmentType, this.name, compartmentCurrentDamage);
		activeVessel.vesselTotalDamage+=dcDamageValue;
		activeVessel.vesselTotalFlooding+=dcDamageValue;
		
		if (activeVessel.submerged==true)
			{if (activeVessel.vesselTotalDamage>0.5f)
				{SinkShip(activeVessel,false);
				}
			}
		else
			{activeVessel.WakeVessel(15f);
			}

		if (decals.Length>0)
			{float search = 10f;
			float closest = 10f;
			int whichwas = 0;
			for (int i=0;i<decals.Length;i++)
				{search=Vector3.Distance(otherObject.transform.TransformPoint(Vector3.forward*-0.06f),decals[i].transform.position);
				if (search<closest)
					{closest=search;
					whichwas=i;
					}
				}
			if (decals[whichwas].gameObject.activeSelf==false)
				{decals[whichwas].gameObject.SetActive(true);
				decals[whichwas].transform.rotation = Quaternion.Euler(decals[whichwas].transform.eulerAngles.x,decals[whichwas].transform.eulerAngles.y,Random.Range(0f,360f));
				decals[whichwas].PlayAnim(Random.Range(0,6));
				}
			}
		otherObject.gameObject.SetActive(false);
		}
	
	//IS THE INCOMING OBJECT A HANDLE TAG? THAT MEANS WE'RE BEING RAMMED BY SOMEONE
    if (otherObject.name=="Select Handle")
	{if (this.compartmentType!=0)
		{return;}
	// Rams count only while this vessel moves ahead with aheadtimer under 450; the sound plays for
	// every such contact.
	if ((activeVessel.moveAhead==true)&&(activeVessel.aheadtimer<450f))
		{activeVessel.damagesystem.screechSound.PlayOneShot(activeVessel.damagesystem.screeches[Random.Range(0,9)],GameDataManager.currentvolume);
		// A pair already joined by collidedVessel takes no further ram damage.
		if (!(activeVessel.shipData.collidedVessel == null))
			{return;}
		Vessel boaty = otherObject.transform.parent.GetComponent<Vessel>();
		float vesseloneSpeed = activeVessel.shipSpeed.z;
		float vesseltwoSpeed = boaty.shipSpeed.z;
		activeVessel.shipSpeed.z=0f;
		boaty.shipSpeed.z=0f;
		//Don't want it to apply to submarines if one of them has rammed us, that's silly.
		if ((activeVessel.submerged==false)&&(boaty.submerged==false))
			{if (!boaty.isSubmarine&&!boaty.isSinking)
				{activeVessel.shipData.collidedVessel=boaty;
				boaty.shipData.collidedVessel=activeVessel;
				activeVessel.shipSpeed.z=0f;
				boaty.shipSpeed.z=0f;
				}
			}
		else
			{if (activeVessel.submerged)
				{activeVessel.aheadtimer=500f;
				activeVessel.shipSpeed.z=0f;
				}
			else if (boaty.submerged)
				{boaty.aheadtimer=500f;
				boaty.shipSpeed.z=0f;
				}
			}
		float sumAngle = Vector3.Angle(boaty.transform.forward, this.activeVessel.transform.forward);
		if (vesseloneSpeed<0f)
			{vesseloneSpeed *= -1f;} //Canceling out the negative.
		// The other ship's speed is weighted by the angle between headings: 0 degrees gives -1, 90
		// about 0, 180 about +1.
		vesseltwoSpeed *= (0.0111f*sumAngle)-1f;
		vesseloneSpeed+=vesseltwoSpeed;
		if (vesseloneSpeed<0f)
			{vesseloneSpeed *= -1f;} //Canceling out the negative.
		vesseloneSpeed*=10f; //Making it a bit easier to work out the damage amount.
		// Head-on at speeds 2 and 3 gives 50; equal volumes of 80 then give damageResult 0.625,
		// times compartmentMaximumDamage.
		float damageCalculation = ((boaty.compartmentvolume/80f)*(vesseloneSpeed));
		float damageResult = damageCalculation/activeVessel.compartmentvolume;
		if (boaty.submerged==false)
			{this.compartmentCurrentDamage+=(damageResult*compartmentMaximumDamage);
			activeVessel.vesselTotalDamage+=(damageResult*compartmentMaximumDamage);
			}
		else
			{this.compartmentCurrentDamage+=(damageResult/2f)*compartmentMaximumDamage;
			activeVessel.vesselTotalDamage+=(damageResult/2f)*compartmentMaximumDamage;
			}
		// Raised so current damage never exceeds the maximum after a ram.
		if (compartmentCurrentDamage>compartmentMaximumDamage)
			{compartmentMaximumDamage=compartmentCurrentDamage;}
		sinkRate=0.25f;
		if (activeVessel.submerged==false)
			{activeVessel.WakeVessel(20f);
			}
		else
			{activeVessel.vesselTotalFlooding+=(damageResult*compartmentMaximumDamage);
			if ((activeVessel.vesselTotalFlooding>0.75f)&&(Random.value*2f<activeVessel.vesselTotalFlooding))
				{SinkShip(activeVessel,false);
				}
			}
		activeVessel.AdjustProps(0f);
		canflood=true;
		//WE HAVE ALREADY ACCOUNTED FOR MY DAMAGE, WE NEED TO WORK OUT HIS DAMAGE
		damageCalculation = ((activeVessel.compartmentvolume/80f)*(vesseloneSpeed));
		damageResult = damageCalculation/boaty.compartmentvolume;
		
		// The bearing from the other ship to this one picks its compartment: within 8 degrees 0 or
		// 1, then 32, 148 and 172, beyond that 8 or 9; negative bearings take even indexes, and
		// exactly 0 stays 0.
		float tocheck = activeVessel.uifunctions.GetBearingToVessel(boaty,activeVessel);
		int sendto = 0;
		if ((tocheck<0f)&&(tocheck>-8f))
			{sendto=0;
			}
		else if ((tocheck>0f)&&(tocheck<8f))
			{sendto=1;
			}
		else if ((tocheck<0f)&&(tocheck>-32f))
			{sendto=2;
			}
		else if ((tocheck>0f)&&(tocheck<32f))
			{sendto=3;
			}
		else if ((tocheck<0f)&&(tocheck>-148f))
			{sendto=4;
			}
		else if ((tocheck>0f)&&(tocheck<148f))
			{sendto=5;
			}
		else if ((tocheck<0f)&&(tocheck>-172f))
			{sendto=6;
			}
		else if ((tocheck>0f)&&(tocheck<172f))
			{sendto=7;
			}
		else if (tocheck<0f)
			{sendto=8;
			}
		else if (tocheck>0f)
			{sendto=9;
			}
		
		// The other ship needs ten bouyancyCompartments.
		Compartment boatySection = boaty.bouyancyCompartments[sendto];
		if (boaty.submerged)
			{damageResult*=4f;} //When your ship is submerged, some minor crunching need not affect you, so I'm giving them a bit of a buffer.
		if (activeVessel.submerged==false)
			{boatySection.compartmentCurrentDamage+=(damageResult*boatySection.compartmentMaximumDamage);
			boaty.vesselTotalDamage+=(damageResult*boatySection.compartmentMaximumDamage);
			}
		else
			{boatySection.compartmentCurrentDamage+=(damageResult/2f)*boatySection.compartmentMaximumDamage;
			boaty.vesselTotalDamage+=(damageResult/2f)*boatySection.compartmentMaximumDamage;
			}
		if (boatySection.compartmentCurrentDamage>boatySection.compartmentMaximumDamage)
			{boatySection.compartmentMaximumDamage=boatySection.compartmentCurrentDamage;}
		boatySection.sinkRate=0.25f;
		boatySection.canflood=true;
		boaty.AdjustProps(0f);
		if (boaty.submerged==false)
			{boaty.WakeVessel(20f);
			}
		else
			{boaty.vesselTotalFlooding+=(damageResult*boatySection.compartmentMaximumDamage);
			if ((boaty.vesselTotalFlooding>0.75f)&&(Random.value*2f<boaty.vesselTotalFlooding))
				{SinkShip(boaty,false);
				}
			// A submerged rammer that survives is told to disengage.
			if (!boaty.isSinking)
				{boaty.shipData.disengage=true;}
			}
		}
	return;}


	//Some initial stuff to get setup.
	bool submergedandsubmarine=false;
	float projectileDamageValue = 0f;
	Transform projectilelocation = otherObject.transform;
	//Cutting this class off early. Basically this bit checks to see whether this is a
	//bomb or a torpedo and a few other things but doesn't move on with the code cause that's dumb.
	//We return early since the code in this class should be related to shelling only.
	activeVessel.uifunctions.combatai.engaged=true;
	// Matched by the pooled clones' names; a weapon whose name is not listed here does no shell
	// damage.
	if ((otherObject.name=="allies_torpedo(Clone)")||(otherObject.name=="axis_torpedo(Clone)")||(otherObject.name=="usn_bomb(Clone)")||otherObject.name=="usn_heavy_bomb(Clone)"||otherObject.name=="allies_250lb(Clone)"||otherObject.name=="allies_500lb(Clone)"||otherObject.name=="allies_2000lb(Clone)"||(otherObject.name=="axis_500lb(Clone)")||(otherObject.name=="axis_50lb(Clone)")||otherObject.name=="axis_250lb(Clone)"||(otherObject.name=="allies_grandslam(Clone)")||(otherObject.name=="allies_aerialtorpedo(Clone)")||(otherObject.name=="axis_aerialtorpedo(Clone)")||(otherObject.name=="allies_projectile(Clone)")||(otherObject.name=="axis_projectile(Clone)")||(otherObject.name=="allies_HVAR(Clone)")||(otherObject.name=="axis_hs293(Clone)")||(otherObject.name=="axis_fritzx(Clone)")||(otherObject.name=="allies_strafe(Clone)"))
			{
			Projectile projectilehitscript = otherObject.GetComponent<Projectile>();
			int sendingnavy = projectilehitscript.whichNavy;
				// The deck only records its armour on the projectile, which later waterline hits
				// use as projectileThroughDeck.
				if (compartmentType==4)
					{projectilehitscript.projectileThroughDeck=compartmentArmor;
					return;}
				if ((projectilehitscript.weaponType==1))
					{projectilehitscript.firingVessel.gunSource.lastShotHit[projectilehitscript.firingVessel.gunSource.shotsfired]=true;
					//Implementing dud rounds.
					if (activeVessel.uifunctions.gamedatamanager.optionsSettings[0]==true&&Random.value<0.05f)
						{projectilehitscript.projectileCalibre/=10f;
						projectilehitscript.blastzone.projectileCalibre/=10f;
						}
					}
				else
				if ((projectilehitscript.weaponType==0)) {
					float dudpercentage = 0f;
					if (activeVessel.uifunctions.gamedatamanager.optionsSettings[0]==true)
						{dudpercentage=0.04f;}
					bool dudchance=false;
					// Only the first contact (alreadyHit 0) rolls for a dud.
					if (Random.value<dudpercentage&&(projectilehitscript.alreadyHit==0))
						{dudchance=true;
						GameDataManager.playermessage="Dud Torpedo";
						}
					// Ship-launched torpedoes within 3.32 of the firer never arm.
					if (!projectilehitscript.isLandBased&&Vector3.Distance(projectilehitscript.firingVessel.transform.position,this.transform.position)<3.32f)
						{dudchance=true;
						GameDataManager.playermessage="Torpedo Failed to Arm";
						}
					if (dudchance)
						{projectilehitscript.alreadyHit=10;
						projectilehitscript.explodeSprite=100;
						projectilehitscript.waterHit=true;
						projectilehitscript.torpedoTotalRunTime=0f;
						projectilehitscript.timerProjectile=0.5f;
						return;}
					//I'm going to lower the area where torpedoes will detonate so that torps only
					//blow up the part above water.	
					lowestYValue = -0.07f;
					canflood=true;
				}
				else
					{if (activeVessel.uifunctions.gamedatamanager.optionsSettings[0]==true&&Random.value<0.04f)
						{projectilehitscript.projectileCalibre/=10f;
						projectilehitscript.blastzone.projectileCalibre/=10f;
						}
					}
				//This bit checks to see whether it is going to be counted as a hit or a miss for the purposes
				//of the gun accuracy tracker.
				if ((sendingnavy!=GameDataManager.playerNavy)&&(projectilehitscript.weaponType==1))
					{projectilehitscript.firingVessel.lastShotHit=true;}
				// Counted on every contact; the blastzone path treats explodeSprite 1 as the first
				// blast, which may start a fire.
				projectilehitscript.alreadyHit++;
				projectilehitscript.explodeSprite++;
				}
			else
				if ((otherObject.name=="ijn_kamikaze(Clone)")||(otherObject.name=="ijn_okha(Clone)")||otherObject.name=="ijn_aircraft bomb(Clone)"||otherObject.name=="ijn_aircraft torpedo(Clone)"||otherObject.name=="usn_aircraft bomb(Clone)"||otherObject.name=="usn_aircraft torpedo(Clone)"||otherObject.name=="usn_aircraft2 bomb(Clone)"||otherObject.name=="usn_aircraft2 torpedo(Clone)")
					{//AIRCRAFT HIT THIS! Find out if it's in the flight deck, otherwise who cares really.
					Aircraft aircraftscript = otherObject.GetComponent<Aircraft>();
					int sendingnavy = aircraftscript.whichNavy;
					if (this.compartmentType==4)
						{aircraftscript.projectile.projectileThroughDeck=compartmentArmor;
						return;}
					// Only the first contact destroys the aircraft and spawns the explosion.
					if (aircraftscript.projectile.explodeSprite==0)
						{aircraftscript.KillAircraft();
						aircraftscript.projectile.alreadyHit++;
						aircraftscript.projectile.explodeSprite++;
						GameObject explosion = ObjectPoolManager.CreatePooled(aircraftscript.projectile.Explosion[0],aircraftscript.transform.position,Quaternion.identity);
						explosion.transform.rotation=Quaternion.Slerp(explosion.transform.rotation,Quaternion.Euler(0f, aircraftscript.gameObject.transform.eulerAngles.y, 0f),1.0f);
						}
					return;
					}
		Blastzone blasthitscript = otherObject.GetComponent<Blastzone>();
		float projectileDamageRadius=0f;
		bool enemyHit = false;
		bool itHarmed = false;
		float armorThrough = 0f;
		bool castSleeping=false;
		// Past here only blastzone objects do damage; every other name returns.
		if (otherObject.name=="blastzone")
			{if (blasthitscript.expand==false)
				{return;} //No need to go any further.
			projectileDamageRadius = blasthitscript.collisionvolume.radius;
			if (blasthitscript.parentprojectile.waterHit==false)
				{enemyHit=true;} //When it's a waterHit the enemy is in the water, and can't suffer from shell fire (naturally)
			else
				{blasthitscript.damagedealt=true;}
			//AN ADDITION SO THAT WE CAN SEE WHEN A FIRE HAS BEEN SPAWNED.
			if ((blasthitscript.parentprojectile.waterHit==false)&&(blasthitscript.parentprojectile.explodeSprite==1))
				{castSleeping=true;}
			//OKAY, NEXT TEST IS TO SEE WHETHER THIS IS A DANGER TO OUR CURRENT BOUYANCY COMPARTMENT
			if (blasthitscript.parentprojectile.whichNavy!=GameDataManager.playerNavy&&blasthitscript.parentprojectile.weaponType==1)
				{blasthitscript.parentprojectile.firingVessel.lastShotHit=true;}
			// One waterline and one superstructure compartment take damage per blast: the first
			// one below its maximum claims the flag.
			if (this.compartmentType==0)
				{if (blasthitscript.bouyancyhit==true)
					{return;}
				if (this.compartmentCurrentDamage!=this.compartmentMaximumDamage)
					{blasthitscript.bouyancyhit=true;
					}
				}
			else if (this.compartmentType==3)
				{if (blasthitscript.superstructurehit==true)
					{return;}
				if (this.compartmentCurrentDamage!=this.compartmentMaximumDamage)
					{blasthitscript.superstructurehit=true;
					}
				}
			else if (this.compartmentType==4)
				{return;}
			// Calibre 15 with modifier 1 gives 150 before armour and volume.
			projectileDamageValue=blasthitscript.parentprojectile.projectileCalibre*10f*blasthitscript.parentprojectile.projectileDamageModifier;
			//Implementing a vessel destruction offset for the gun hits. These will be needed
			//because guns are more accurate on large ships and the blastzone is bigger, leading to
			//5 hit destruction but no damage.
			float gunOffset = blasthitscript.parentprojectile.projectileCalibre/25f;
			projectileDamageRadius/=gunOffset;
			} //End of blastzone jobby
		else {return;}

		//CHECK TO SEE IF WE'RE DEALING WITH A GUN OR A TORPEDO, EACH NECESSITATES A CLOSER LOOK.
		if (blasthitscript.parentprojectile.weaponType==1)
			{//GUNS HIT THIS
			//OKAY WE'RE GOING TO BE A BIT DIFFERENT IN THIS RESPECT, WHAM INTO THE ARMOR FUNCTION.
			if ((this.compartmentArmor==0f))
				{//0 ARMOR COMPARTMENTS LIKE THE WATER-LINE.
				itHarmed=true;
				}
			else
				{float sendingAngle = ((blasthitscript.transform.eulerAngles.x));
				// A curve in the blast's pitch, about 0 at 0 degrees, 0.86 at 30 and peaking near
				// 51. At 30 degrees deck penetration is 7.75*0.86-1 = 5.7 and belt 24-24*0.86 =
				// 3.3, both times calibre/140.
				float angleFactor = -0.0004f*(sendingAngle*sendingAngle)+(0.041f*sendingAngle)-0.0055f;
				if ((blasthitscript.parentprojectile.projectileThroughDeck!=0f)&&(this.compartmentType==0))
					{
					//Usually angled so it firsts hits the deck... like long lanky THINGS. Ones with 0 armor we don't want to hit like the water-line.
					armorThrough = ((7.75f*angleFactor)-1f);
					armorThrough*=(blasthitscript.parentprojectile.projectileCalibre/14f)/10f;
					
					if (blasthitscript.parentprojectile.projectileDamageModifier!=1f) //Precision guns
						{armorThrough/=2f;}

					// Only an enemyHit, not a water hit, can penetrate.
					if ((armorThrough>=blasthitscript.parentprojectile.projectileThroughDeck)&&(enemyHit))
						{itHarmed=true;
						}
					else
						{itHarmed=false;
						}
					}
				else
					{armorThrough = ((-24f*angleFactor)+24f);
					armorThrough*=(blasthitscript.parentprojectile.projectileCalibre/14f)/10f;

					if (blasthitscript.parentprojectile.projectileDamageModifier!=1f) //Precision guns
						{armorThrough/=2f;}

					if ((armorThrough>=this.compartmentArmor)&&(enemyHit))
						{itHarmed=true;
						}
					else
						{itHarmed=false;
						}
					}
				}
			if (itHarmed==false)
				{projectileDamageValue*=0.1f;
				}
			}
		else if (blasthitscript.parentprojectile.weaponType==0)
			{//100% hit, unless there's an anti-torpedo belt yo
			float preventTinyDamage = 1f;
			if (this.compartmentTorpDefense>0f)
				{if (Random.value<this.compartmentTorpDefense*0.7f)
					{preventTinyDamage = Random.Range(0.1f,0.3f);}
				}
			projectileDamageValue*=Random.Range(0.5f,1.5f);
			projectileDamageValue*=preventTinyDamage;
			if (blasthitscript.parentprojectile.whichNavy==GameDataManager.playerNavy&&!blasthitscript.parentprojectile.isLandBased)
				{blasthitscript.parentprojectile.firingVessel.detected=true;} //PLAYERS TORPS DETECTED.
			}
		else
			{ //BOMBS, aimed only at overhead, as such, a chance of hitting decidicated.
			float trueArmor = this.compartmentArmor;
			if ((blasthitscript.parentprojectile.projectileThroughDeck!=0f)&&(this.compartmentType==0))
				{trueArmor=blasthitscript.parentprojectile.projectileThroughDeck;
				}
			if ((blasthitscript.parentprojectile.projectileDamageModifier!=1f)&&(blasthitscript.projectileArmorPiercing!=1f)) //Precision bombs
				{trueArmor*=2f;}

			// Bombs lose 50 per point of armour: 200 against armour 2 leaves 100; below zero
			// nothing happens.
			projectileDamageValue-=trueArmor*50f;
			if (projectileDamageValue<0f)
				{return;}
			}
			
		//Next, let's see whether this effects the compartment.
		if ((projectileDamageRadius>0.03f)&&(blasthitscript.damagedealt==true))
			{projectileDamageValue*=(1f-projectileDamageRadius);
			}
			
		//A bit of stuff in here that messes with it.
		if ((blasthitscript.parentprojectile.weaponType==1)||(blasthitscript.parentprojectile.weaponType==5))
			{float sendingArmor = this.compartmentArmor*10f; //We want it to be larger than the shell calibre before we start plopping in the bonus.
			float armorExcess = sendingArmor-blasthitscript.parentprojectile.projectileCalibre;
			if (armorExcess>3)
				{armorExcess-=3; //Plenty of gun hits = enough to kill.
				if (armorExcess>=1)
					{projectileDamageValue*=1f/armorExcess;}
				}
			}
		// Torpedoes do half on types other than 0 and 6, and none on sensors.
		if (blasthitscript.parentprojectile.weaponType==0)
			{if ((this.compartmentType!=0)&&(this.compartmentType!=6))
				{projectileDamageValue/=2f;}
			else
				{if (this.compartmentType==6)
					{return;} //Sensors don't get torped
				}
			}

		//If the projectileDamageValue is less than 0.1, then it never got into the thing, other than that though, success.
		if (blasthitscript.parentprojectile.whichNavy!=GameDataManager.playerNavy&&blasthitscript.parentprojectile.weaponType==1)
			{if (projectileDamageValue<0.1f)
				{blasthitscript.parentprojectile.firingVessel.lastShotHit=false;}
			else
				{blasthitscript.parentprojectile.firingVessel.lastShotHit=true;}
			}
			
		//NOW WE FIND OUT IF SUBMERGED. IMPORTANT
		if (activeVessel.submerged==true)
				{submergedandsubmarine=true;}
		float percentagechance = 0.75f+Random.Range(0f,0.25f);
		projectileDamageValue*=percentagechance; //I'd rather there not be so many torps through the bottom, possibly to do some thinking with the hull beds to deal with this.
		
		//IMPORTANT NOTE, CHECK THIS FOR PLAYER SHIPS!. JUST TO STOP NANS
		if(activeVessel.compartmentvolume!=0)
				{projectileDamageValue/=activeVessel.compartmentvolume;
				}
		if (projectileDamageValue<=0)
			{return;} //Really?
		// Above 1 the hit is capped: waterline and superstructure 0.7 to 1, others 0.3 to 0.6.
		if (projectileDamageValue>1f)
			{if ((this.compartmentType==0)||(this.compartmentType==3))
				{if (UnityEngine.Random.value<0.5f)
					{projectileDamageValue=0.7f+(UnityEngine.Random.value*0.3f);
					}
				else
					{projectileDamageValue=1f;
					}
				}
			else
				{projectileDamageValue=0.3f+(UnityEngine.Random.value*0.3f);
				}
			if (blasthitscript.parentprojectile.weaponType==0)
				{UIFunctions.autoNextTimer=5f;}
			}
		//OKAY. PROJECTILE DAMAGE VALUE NOW DICTATES HOW MUCH DAMAGE THIS COMPARTMENT SHOULD TAKE.
		float projectileDamageValueTwo=(projectileDamageValue*this.compartmentMaximumDamage);
		//ANOTHER ADDITION THAT CALCULATES DAMAGE ON WHICHEVER NAVY DID THIS AND ACCOUNTS FOR IT IN XP.
		if (activeVessel.whichNavy==GameDataManager.playerNavy)
			{projectileDamageValueTwo-=(projectileDamageValueTwo/10f)*(activeVessel.shipData.shipXPRank);} //Comment this out to make getting hit more radical.
		float maxP = 0.2f; //Flood this chance up if bigger shell, and reduce it if this is just a grazing hit with no damage.
		float angledAffect = (projectileDamageValueTwo/compartmentMaximumDamage);
		// Under 1% of the maximum the fire chance drops to 2%.
		if (angledAffect < 0.01f)
				{maxP/=10;}
		//ADD THE DAMAGE TO THE COMPARTMENT STRING
		
		if (!blasthitscript.decalApplied&&enemyHit==true&&projectileDamageValue>0.01f)
			{if (this.compartmentType==0)
				{if (blasthitscript.projectileThroughDeck==0&&activeVessel.damagesystem.damageSprites.Length>0)
					{RaycastHit hit;
					int layer_mask = 32768; // 1 << 15 for the 15th layer
					activeVessel.damagesystem.damageSprites[activeVessel.damagesystem.spriteNumber].transform.position = otherObject.transform.position;
					activeVessel.damagesystem.damageSprites[activeVessel.damagesystem.spriteNumber].transform.rotation = otherObject.transform.rotation;
					activeVessel.damagesystem.damageSprites[activeVessel.damagesystem.spriteNumber].transform.Translate(Vector3.forward*-1);
					// Casts 2.3 from one unit behind the hit, on layer 15 only.
					if (Physics.Raycast(activeVessel.damagesystem.damageSprites[activeVessel.damagesystem.spriteNumber].transform.position,activeVessel.damagesystem.damageSprites[activeVessel.damagesystem.spriteNumber].transform.forward,out hit,2.3f,layer_mask))
						{activeVessel.damagesystem.DrawDamageDecal(hit);
						blasthitscript.decalApplied=true;
						}
					else
						{activeVessel.damagesystem.damageSprites[activeVessel.damagesystem.spriteNumber].transform.localPosition=Vector3.zero; //Just in case.
						}
					}
				}
			if (this.compartmentType==0||this.compartmentType==3)
				{if ((blasthitscript.decalApplied==false)&&(decals.Length>0))
					{float search = 10f;
					float closest = 10f;
					int whichwas = 0;
					for (int i=0;i<decals.Length;i++)
						{search=Vector3.Distance(otherObject.transform.TransformPoint(Vector3.forward*-0.06f),decals[i].transform.position);
						if (search<closest)
							{closest=search;
							whichwas=i;
							}
						}
					decals[whichwas].gameObject.SetActive(true);
					decals[whichwas].transform.rotation = Quaternion.Euler(decals[whichwas].transform.eulerAngles.x,decals[whichwas].transform.eulerAngles.y,Random.Range(0f,360f));
					decals[whichwas].PlayAnim(Random.Range(0,6));
					blasthitscript.decalApplied=true;
					}
				}
			}
		if (this.compartmentType==0) //Virtually anything hit in the water-line triggers this
			{if (activeVessel.submerged)
				{}
			else
				{activeVessel.WakeVessel (20f);
				this.isSleeping=false;
				}
			bool wetsplash = false;
			compartmentCurrentDamage+=projectileDamageValueTwo;
			activeVessel.vesselTotalDamage+=projectileDamageValueTwo;
			activeVessel.vesselTotalFlooding+=projectileDamageValueTwo;
			wetsplash=true; //VISCERAL HIT
			if ((activeVessel.submerged==true)&&(activeVessel.vesselTotalFlooding>0.5f))
				{SinkShip(activeVessel,false);
				}
			// 5% of hits outside "11" and "12" are heavy: 50 to 75% more damage and four times the
			// fire chance.
			if (Random.value<0.05f && projectileDamageValueTwo>0.01f&&(this.name!="11")&&(this.name!="12"))
				{CreateHitEffect(new Vector3(this.transform.position.x,1000f,this.transform.position.z), false);
				
				if (submergedandsubmarine==false)
					{SetAblaze(projectilelocation, enemyHit, blasthitscript.parentprojectile.projectileCalibre);}
				float superDamageRandom = Random.Range(0.5f,0.75f);
				compartmentCurrentDamage+=(projectileDamageValueTwo)*superDamageRandom;
				activeVessel.vesselTotalDamage+=(projectileDamageValueTwo)*superDamageRandom;
				activeVessel.vesselTotalFlooding+=(projectileDamageValueTwo)*superDamageRandom;
				maxP*=4;
				}
			if (Random.value<maxP&&(submergedandsubmarine==false))
				{SetAblaze(projectilelocation, enemyHit, blasthitscript.parentprojectile.projectileCalibre);
				}
			// Flooding is capped at 1 after each waterline hit.
			if (activeVessel.vesselTotalFlooding>1f)
				{activeVessel.vesselTotalFlooding=1f;}

			if (wetsplash==true&&this.compartmentType==0) //DECREMENT THEIR DRIFT BY 1/5th OF IT.
				{float moving = 1f-activeVessel.vesselTotalFlooding;
				if (moving<0f)
					{moving=0f;}
				// shipSpeed.x 20 at flooding 0.25 gives 1.5.
				activeVessel.shipSpeed.y=(activeVessel.shipSpeed.x/10f)*moving;
				}

			if ((this.name=="51")||(this.name=="52")) // The Hangar.
				{if ((this.activeVessel.shipData.isEscort==true)&&(this.activeVessel.damagesystem.damageArrayValues[26]!=-10f))
					{if ((compartmentCurrentDamage/compartmentMaximumDamage)>=UnityEngine.Random.value)
						{int plusout = UnityEngine.Random.Range(2,4);
						activeVessel.damagesystem.damageArrayValues[26]+=plusout;}
					}
				if (blasthitscript.parentprojectile.weaponType!=0)
					{if ((compartmentCurrentDamage/compartmentMaximumDamage)>=(UnityEngine.Random.value/2f))
						{int plusout = UnityEngine.Random.Range(2,4);
						activeVessel.damagesystem.damageArrayValues[0]+=plusout;}
					if ((compartmentCurrentDamage/compartmentMaximumDamage)>=(UnityEngine.Random.value/2f))
						{int plusout = UnityEngine.Random.Range(2,4);
						activeVessel.damagesystem.damageArrayValues[1]+=plusout;}
					}
				else
					{if ((compartmentCurrentDamage/compartmentMaximumDamage)>=(UnityEngine.Random.value))
						{int plusout = UnityEngine.Random.Range(2,4);
						activeVessel.damagesystem.damageArrayValues[0]+=plusout;}
					if ((compartmentCurrentDamage/compartmentMaximumDamage)>=(UnityEngine.Random.value))
						{int plusout = UnityEngine.Random.Range(2,4);
						activeVessel.damagesystem.damageArrayValues[1]+=plusout;}
					}
				}		
			else if ((this.name=="31")||(this.name=="32")) //The Bow
				{//BOW HITS CAUSE BOW TO TAKE ON WATER INCREASING COMPARTMENTS AND LIKELIHOOD OF FIRE.
				if (compartmentCurrentDamage>=Random.value)
					{int plusout = Random.Range(2,4);
					activeVessel.damagesystem.damageArrayValues[0]+=plusout;}
				if ((compartmentCurrentDamage*1.5f)>=Random.value&&angledAffect>0.05f)
					{int plusout = Random.Range(2,4);
					activeVessel.damagesystem.damageArrayValues[2]+=plusout;
					// The same 10% per point rise as in CheckSubmergedDamage.
					for (int i = 0; i < activeVessel.bouyancyCompartments.Length; i++)
						{activeVessel.bouyancyCompartments[i].compartmentMaximumDamage+=activeVessel.bouyancyCompartments[i].compartmentMaximumDamage*(0.1f*plusout);
						}
					}
				}
			else if ((this.name=="21")||(this.name=="22")) //Radars
				{if ((activeVessel.shipData.hasSonar==true)&&(activeVessel.damagesystem.damageArrayValues[9]!=-10f))
					{if ((compartmentCurrentDamage/compartmentMaximumDamage)>=Random.value)
						{int plusout = Random.Range(2,4);
						activeVessel.damagesystem.damageArrayValues[9]+=plusout;}
					}
				}	
			if (this.linkedSecondary!=0)
				{if ((compartmentCurrentDamage/compartmentMaximumDamage)>=Random.value)
					{int plusout = Random.Range(2,4);
					// linkedSecondary and linkedTorp of 0 mean none; otherwise offsets 19 and 21
					// pick the entry.
					activeVessel.damagesystem.damageArrayValues[linkedSecondary+19]+=plusout;}
				}
			if (this.linkedTorp!=0)
				{if ((compartmentCurrentDamage/compartmentMaximumDamage)>=Random.value)
					{int plusout = Random.Range(2,4);
					activeVessel.damagesystem.damageArrayValues[linkedTorp+21]+=plusout;}
				}
			// A torpedo always sinks an "SS" and a "DC" (chance 2); "DD", "MS" and "TB" go 30% of
			// the time, half of them split in two.
			if (blasthitscript.parentprojectile.weaponType==0)
				{if (activeVessel.shipData.shipDesignation=="SS")
					{SinkShip(activeVessel,false);
					}
				if (activeVessel.shipData.shipDesignation=="DC"||activeVessel.shipData.shipDesignation=="DD"||activeVessel.shipData.shipDesignation=="MS"||activeVessel.shipData.shipDesignation=="TB")
					{float chanceSwitch = 0.3f;
					if (activeVessel.shipData.shipDesignation=="DC")
						{chanceSwitch=2f;}
					bool splitInTwo = false;
					if (Random.value<0.5f)
						{splitInTwo=true;}
					if (Random.value<chanceSwitch)
						{SinkShip(activeVessel,splitInTwo);}
					}
				}
			} //End of this.compartmentType==0 jobby jobby.
		else if (this.compartmentType==1) //The magazine is the abs(1) of your boat, this what happens when it gets hit.
			{
			//This bit handles hits to the magazines, bear with me, their s-tuuuupid complicated.
			compartmentCurrentDamage+=projectileDamageValueTwo;
			
			// armorThrough is computed only for gun hits, so other weapons pass only an unarmoured
			// magazine.
			if (armorThrough>=(this.compartmentArmor*0.5f))
				{bool detonateMaybe = false;

				if ((enemyHit)&&!isdestroyed)
					{detonateMaybe=true;
					// Each XP rank gives a 10% chance of no blow-up; ships with air wings never
					// blow up here.
					if (UnityEngine.Random.value<(activeVessel.shipData.shipXPRank/10f))
						{detonateMaybe=false;
						}
					if (activeVessel.hasAirWings)
						{detonateMaybe=false;} //Carriers with active flight decks have safety measures in place, got to get our birds off.
					}
				// Also needs a close blast (radius under 0.25), a hit over 5% of the maximum and a
				// surface ship; even at full damage the last roll passes one time in eight.
				if ((detonateMaybe)&&(!isdestroyed)&&(projectileDamageRadius<0.25f)&&(angledAffect>0.05f)&&(!activeVessel.shipData.isSubmarine)&&((UnityEngine.Random.value*8f)<(compartmentCurrentDamage/compartmentMaximumDamage)))
					{if (UnityEngine.Random.value<0.5f)
						{linkedCompartment1.compartmentMaximumDamage*=2.2f;
						linkedCompartment1.compartmentCurrentDamage+=linkedCompartment1.compartmentMaximumDamage;
						linkedCompartment1.sinkRate*=Random.Range(1f,1.5f);
						}
					else
						{linkedCompartment2.compartmentMaximumDamage*=2.2f;
						linkedCompartment2.compartmentCurrentDamage+=linkedCompartment2.compartmentMaximumDamage;
						linkedCompartment2.sinkRate*=Random.Range(1f,1.5f);
						}
					float explosionHeight = this.transform.position.y;
					if (this.isdestructible)
						{explosionHeight=1000f;
						this.compartmentCurrentDamage=this.compartmentMaximumDamage;} //To make sure it's not a hole cause that's wrong. So much yummm
					ObjectPoolManager.CreatePooled(activeVessel.uifunctions.database.magazineExplosions[UnityEngine.Random.Range(0,3)],new Vector3(this.transform.position.x,1000f,this.transform.position.z),Quaternion.identity);
					UIFunctions.autoNextTimer=8f;
					activeVessel.bouyancymodifier= 0.08f;
					SinkShip(activeVessel,false);
					}
				// The gun is lost with chance current damage/2, only while its reload status is
				// not negative.
				if ((compartmentCurrentDamage>=(Random.value*2f))&&(activeVessel.gunSource.gunsReloadStatus[this.linkedGun]>=0))
					{isdestroyed=true;
					activeVessel.damagesystem.DestroyGun(this.linkedGun);
					if (decals.Length>0)
						{decals[0].gameObject.SetActive(true);
						decals[0].PlayAnim(Random.Range(2,6));
						}
					if (!activeVessel.submerged)
						{ObjectPoolManager.CreatePooled(activeVessel.uifunctions.database.secondaryExplosions[0], new Vector3(this.transform.position.x,1000f,this.transform.position.z), Quaternion.identity);
						}
					}
				// Random.value/0.5 runs from 0 to 2.
				if (!isdestroyed&&(compartmentCurrentDamage>=(Random.value/0.5f)))
					{int plusout = Random.Range(2,4);
					activeVessel.damagesystem.damageArrayValues[12+this.linkedGun]+=plusout;
					}
				}
			}
		else if (this.compartmentType==2) //Engines don't do shit at the moment.
			{
			}
		else if (this.compartmentType==3) //Superstructure
			{if (blasthitscript.parentprojectile.weaponType==0)
				{return;} //Completely pointless to get hit by a torp here
			compartmentCurrentDamage+=projectileDamageValueTwo;
			activeVessel.vesselTotalDamage+=projectileDamageValueTwo;
			activeVessel.vesselTotalSuperstructureDamage+=projectileDamageValueTwo;
			// Base 10 at rank 2 gives 12, and 25% superstructure damage leaves 9.
			activeVessel.shipData.antiAircraftValues.z=(activeVessel.shipData.antiAircraftValues.x+activeVessel.shipData.antiAircraftValues.x/10f*activeVessel.shipData.shipXPRank)*(1f-activeVessel.vesselTotalSuperstructureDamage);
			if (activeVessel.shipData.antiAircraftValues.z<0f)
				{activeVessel.shipData.antiAircraftValues.z=0f;}
			if (Random.value<0.05f && projectileDamageValueTwo>0.02f)
				{CreateHitEffect(new Vector3(this.transform.position.x,1000f,this.transform.position.z), false);
				if (submergedandsubmarine==false)
					{SetAblaze(projectilelocation, enemyHit, blasthitscript.parentprojectile.projectileCalibre);}
				float superDamageRandom = Random.Range(0.5f,0.75f);
				compartmentCurrentDamage+=(projectileDamageValueTwo)*superDamageRandom;
				activeVessel.vesselTotalDamage+=(projectileDamageValueTwo)*superDamageRandom;
				activeVessel.vesselTotalFlooding+=(projectileDamageValueTwo)*superDamageRandom;
				maxP*=4;
				}
				// Carriers lose the deck with a chance equal to flooding.
				if (activeVessel.hasAirWings && UnityEngine.Random.value<activeVessel.vesselTotalFlooding)
					{int plusout = UnityEngine.Random.Range(2,4);
					activeVessel.damagesystem.damageArrayValues[11]=plusout;
					ClearFlightDeck(activeVessel);}
			if (Random.value<maxP&&(submergedandsubmarine==false))
				{SetAblaze(projectilelocation, enemyHit, blasthitscript.parentprojectile.projectileCalibre);
				}
			}
		else if (this.compartmentType==4) //Deck, gets ignored pretty much all the time.
			{return;
			}
		else if (this.compartmentType==5) //Same as above, since stern turrets are most elevated usually.
			{}
		else if (this.compartmentType==6) //sensors
			{//SINCE WE GET A HIT HERE ABOUT 4 TIMES PER BLAST ZONE, IDEALLY WE'D LIKE TO HALVE OUR CHANCE FOR EACH
			//OF THESE HITS, BUT THIS WILL HAVE TO DO..
			if (blasthitscript.collisionvolume.radius<0.075f)
				{if (blasthitscript.damagedealt==false)
					{compartmentCurrentDamage = this.compartmentMaximumDamage;} //OVERKILL?
				else
					{compartmentCurrentDamage+=projectileDamageValue;} //We don't want the damage to overkill on these.
				// Destroyed once damage plus up to 0.05 passes 0.35.
				if ((compartmentCurrentDamage+(Random.value/20))>0.35f&&isdestroyed==false)
					{isdestroyed=true;
					activeVessel.damagesystem.DestroySensor(linkedGun);
					}
				if (isdestroyed==false)
					{int plusout = Random.Range(2,4);
					if (plusout>activeVessel.damagesystem.damageArrayValues[3+linkedGun])
						{activeVessel.damagesystem.damageArrayValues[3+this.linkedGun]=plusout;}
					plusout = Random.Range(2,4);
					if (plusout>activeVessel.damagesystem.damageArrayValues[6+linkedGun]&&activeVessel.damagesystem.damageArrayValues[6+this.linkedGun]!=-10f)
						{activeVessel.damagesystem.damageArrayValues[6+linkedGun]=plusout;}
					if (plusout>6)
						{activeVessel.damagesystem.damageArrayValues[6+linkedGun]=-10;
						}
					}
				}
			}
			
		// Non-torpedo damage is capped at the maximum. An escort hit by a torpedo past its maximum
		// by at least the hit has that maximum tripled.
		if (compartmentCurrentDamage>compartmentMaximumDamage)
			{if (blasthitscript.parentprojectile.weaponType!=0)
				{compartmentCurrentDamage=compartmentMaximumDamage;}
			else
				{if (activeVessel.shipData.isEscort&&compartmentCurrentDamage>=compartmentMaximumDamage+projectileDamageValue)
					{compartmentMaximumDamage*=3f; //Boosted damage capacity, for rangered up naval crew protection.
					compartmentCurrentDamage=compartmentMaximumDamage;}
				}
			}
		// The damaged meshes switch in once total damage passes 2.
		if ((activeVessel.vesselTotalDamage>2f)&&(!activeVessel.damagesystem.destroyedMesh))
			{activeVessel.damagesystem.SetMeshes(1);
			UIFunctions.autoNextTimer=8f;
			}
		// optionsSettings[9] enables withdrawal: navy 0 at flooding above 0.35, the other at 0.2
		// or damage above 1; aggressive blocks it.
		if (activeVessel.uifunctions.gamedatamanager.optionsSettings[9]==true&&activeVessel.uifunctions.combatai.aggressive==false)
			{if (whichNavy==0)
				{if (activeVessel.vesselTotalFlooding>0.35f)
					{activeVessel.shipData.disengage=true;}
				}
			else
				{if (activeVessel.vesselTotalFlooding>0.2f)
					{activeVessel.shipData.disengage=true;}
				if (activeVessel.vesselTotalDamage>1f)
					{activeVessel.shipData.disengage=true;}
				}
			}
		if (activeVessel.shipSpeed.y<0f)
			{activeVessel.shipSpeed.y=0f;}
		if ((activeVessel.vesselTotalDamage>1f)&&(activeVessel.vesselTotalFlooding>1f)&&(Random.Range(0.9f,2f)<activeVessel.vesselTotalFlooding))
			{SinkShip(activeVessel,false);
			}
		if (activeVessel.shipData.isCarrier&&activeVessel.vesselTotalFlooding>0.3f)
			{activeVessel.damagesystem.damageArrayValues[11]=-10;
			if (activeVessel.airwingsource.wingOnDeck!=-1)
				{activeVessel.airwingsource.ClearAirwing();}
			}
		// Marks the blast, so later compartments take distance-scaled damage.
		blasthitscript.damagedealt=true;
	}
	
	public void CreateHitEffect(Vector3 hitPosition, bool epic)
		{if (activeVessel.submerged)
			{return;}
		if (epic)
			{activeVessel.uifunctions.database.CreateSecondaryEffect(hitPosition, activeVessel.shipData.shipDesignation, true);}
		else
			{activeVessel.uifunctions.database.CreateSecondaryEffect(hitPosition, activeVessel.shipData.shipDesignation, false);}
		}
		
	/// <summary>
	/// Only areas "21"/"22", "31"/"32" and "41"/"42" catch fire, as fires 0, 1 and 2, and any fire
	/// lifts total damage to at least 0.75; a submarine below depth 0 never burns.
	/// </summary>
	void SetAblaze(Transform projectilelocation, bool directhit, float projectileCalibre)
		{if ((activeVessel.isSubmarine==true) && 
			(activeVessel.submarineFunctions.currentDepth!=0))
			{return;}
		bool fireset = false;
		if ((this.name=="21")||(this.name=="22"))
			{activeVessel.damagesystem.SetFire(0, true);
			activeVessel.damagesystem.firesBurning[0]=true;
			activeVessel.damagesystem.isBurning = true;
			fireset=true;
			}
		else if ((this.name=="31")||(this.name=="32"))
			{activeVessel.damagesystem.SetFire(1, true);
			activeVessel.damagesystem.firesBurning[1]=true;
			activeVessel.damagesystem.isBurning = true;
			fireset=true;
			}
		else if ((this.name=="41")||(this.name=="42"))
			{activeVessel.damagesystem.SetFire(2, true);
			activeVessel.damagesystem.firesBurning[2]=true;
			activeVessel.damagesystem.isBurning = true;
			fireset=true;
			}
		if (fireset==true)
			{
			if (activeVessel.hasAirWings)
				{ClearFlightDeck(activeVessel);}
			if (activeVessel.vesselTotalDamage<0.75f)
				{activeVessel.vesselTotalDamage = 0.75f;}
			}
		}

	void ClearFlightDeck (Vessel activeVessel)
		{
		activeVessel.airwingsource.HideAirwing();
		activeVessel.airwingsource.wingOnDeck=-1;
		// The deck-cleared state: action 15 on, 16 and 18 off.
		if (activeVessel.playercontrolled && 
			activeVessel.capableactions[16])
			{activeVessel.capableactions[15]=true;
			activeVessel.capableactions[16]=false;
			activeVessel.capableactions[18]=false; //Can't unallot
			activeVessel.lastActionTaken=23;
			}
		if (activeVessel.airwingsource.airWingStatus[0]==1)
			{activeVessel.airwingsource.airWingStatus[0]=0;}
		if (activeVessel.airwingsource.airWingStatus[1]==1)
			{activeVessel.airwingsource.airWingStatus[1]=0;}
		}
		
	/// <summary>
	/// Returns at once for a ship already sinking or capsizing, so each loss is counted once.
	/// </summary>
	public void SinkShip(Vessel vesselToSink,bool explosion)
		{
		if ((vesselToSink.isSinking)||vesselToSink.isCapsizing)
			{return;}
		if (vesselToSink.whichNavy!=GameDataManager.playerNavy)
			{GameDataManager.enemysunk++;}
		else
			{GameDataManager.playersunk++;}

		vesselToSink.detected=false; //No longer detected as we're fucked.
		if (vesselToSink.isSubmarine==false&&vesselToSink.shipData.isMerchant==false&&vesselToSink.damagesystem.smoke.isPlaying==true)
			{vesselToSink.damagesystem.smoke.Stop();
			vesselToSink.damagesystem.isSmoking=false;
			}
		vesselToSink.damagesystem.RemoveCrew(); //This does kill all the crew.
		vesselToSink.isSinking=true;
		vesselToSink.takenaction=2; //2, cause lolz
		
		vesselToSink.damagesystem.sinkingBubbles.Play();
		
		// 30% of sinkings capsize, slowing every compartment to 10 to 25% of its sink rate.
		if (UnityEngine.Random.value<0.3f)
			{vesselToSink.isCapsizing=true;
			for (int i=0; i < vesselToSink.bouyancyCompartments.Length; i++)
				{vesselToSink.bouyancyCompartments[i].sinkRate*=Random.Range(0.1f,0.25f);
				}
			}
		
		// Once no enemy "MS" is left in combat, fleetFactor decides: a weak fleet may order all
		// surface ships to disengage (only with optionsSettings[9]), a strong one turns aggressive
		// and recalls ships under 0.2 flooding.
		if (this.activeVessel.uifunctions.combatai.aggressive==false)
			{int mscount = 0;
			for (int i=0; i < GameDataManager.enemyvesselsonlevel.Length; i++)
				{if (GameDataManager.enemyvesselsonlevel[i].shipData.shipDesignation=="MS")
					{if (activeVessel.uifunctions.combatai.IsVesselInCombat(GameDataManager.enemyvesselsonlevel[i]))
						{mscount+=1;
						}
					}
				}
			if (mscount==0) //Not got any MS left.
				{float fleetfactor = activeVessel.uifunctions.combatai.fleetFactor();
				if (fleetfactor < UnityEngine.Random.Range(0.5f,1f))
					{if (Random.value/1.5f>fleetfactor)
						{
						for (int i=0; i < GameDataManager.enemyvesselsonlevel.Length; i++)
							{if (!GameDataManager.enemyvesselsonlevel[i].isSubmarine && activeVessel.uifunctions.gamedatamanager.optionsSettings[9]==true)
								{GameDataManager.enemyvesselsonlevel[i].shipData.disengage=true;
								}
							}
						}
					}
				else if (fleetfactor>UnityEngine.Random.Range(1f,1.4f))
					{this.activeVessel.uifunctions.combatai.aggressive=true;
					for (int i=0; i < GameDataManager.enemyvesselsonlevel.Length; i++)
						{if (!GameDataManager.enemyvesselsonlevel[i].isSubmarine && GameDataManager.enemyvesselsonlevel[i].vesselTotalFlooding<0.2f)
							{GameDataManager.enemyvesselsonlevel[i].shipData.disengage=false;
							}
						}
					}
				}
			}


		vesselToSink.shipSpeed.y=0f;
		vesselToSink.shipSpeed.z=0f;
		vesselToSink.AdjustProps(0f);
		vesselToSink.wakeMoving=true;
		if (vesselToSink.moveAhead==true)
			{vesselToSink.aheadtimer=1000f;}
		float compartmentDamage = 0f;
		float biggestDamage = 0f;
		// The most damaged compartment; the first when none is damaged.
		Compartment biggestCompartment = vesselToSink.bouyancyCompartments[0];
		foreach (Compartment comp in vesselToSink.bouyancyCompartments) //We need the largest compartment to explode from.
			{compartmentDamage=comp.compartmentCurrentDamage;
			if (compartmentDamage>biggestDamage)
				{biggestDamage=compartmentDamage;
				biggestCompartment=comp;
				}
			}

		// Scuttled ships neither explode nor switch meshes here.
		if (!vesselToSink.shipData.scuttled)
			{if (explosion || !vesselToSink.damagesystem.destroyedMesh)
				{vesselToSink.uifunctions.database.CreateMagazineExplosion(biggestCompartment.transform.position,vesselToSink.shipData.shipDesignation,vesselToSink.shipData.shipclass);
				if (!vesselToSink.damagesystem.destroyedMesh)
					{vesselToSink.damagesystem.SetMeshes(1);}
				}
			}
			
		biggestCompartment.isSinking=true; //First pass at knowing this.
		biggestCompartment.canflood=true;
		
		// Cleared because FixedUpdate does nothing while the vessel is submerged, so flooding can
		// now run.
		if (vesselToSink.submerged)
			{vesselToSink.submerged=false;
			vesselToSink.waterLevel=vesselToSink.transform.position.y;
			sinkRate=Random.value*0.05f+0.05f;
			}
		vesselToSink.WakeVessel(20f);
		vesselToSink.uifunctions.USNactionTextlocal.Text = vesselToSink.shipData.shipname+" Sinking";
		
		// Slick by kind: 0 for submarines and scuttled ships, 1 for "DD"/"DC", 3 for large ships,
		// 2 otherwise; turned to smokeAngle+180.
		GameObject oillet = vesselToSink.uifunctions.database.oilSlicks[2];
		if (vesselToSink.isSubmarine || vesselToSink.shipData.scuttled)
			{oillet = vesselToSink.uifunctions.database.oilSlicks[0];
			}
		else if (vesselToSink.shipData.shipDesignation=="DD" || vesselToSink.shipData.shipDesignation=="DC")
			{oillet = vesselToSink.uifunctions.database.oilSlicks[1];
			}
		else if (vesselToSink.shipData.shipDesignation=="BB" || vesselToSink.shipData.shipDesignation=="BC" || vesselToSink.shipData.shipDesignation=="CV" || vesselToSink.shipData.shipDesignation=="CA" || vesselToSink.shipData.shipDesignation=="CL")
			{oillet = vesselToSink.uifunctions.database.oilSlicks[3];
			}
		ObjectPoolManager.CreatePooled(oillet, new Vector3(vesselToSink.transform.position.x,1000f,vesselToSink.transform.position.z), Quaternion.Euler(0,(GameDataManager.smokeAngle+180f),0));
		
		}
}
