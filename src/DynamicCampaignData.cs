/*
 * Saves and restores three kinds of game state as BinaryFormatter files under
 * Application.persistentDataPath: a running campaign, a combat chain, and flags for completed
 * chains and campaigns. Each save method copies fields from the linked DynamicCampaign, its
 * mission manager or GameDataManager statics into a plain serializable holder and writes that
 * holder. Each load method reads a holder back through CampaignDataBinder and copies its fields
 * onto the live objects. Campaign and chain files come in two navy-specific names. When a campaign
 * or chain file is missing, the load method builds fresh state instead, and LoadChain writes the
 * new chain straight away.
 */
using UnityEngine;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;

public class DynamicCampaignData : MonoBehaviour {

	/// <summary>
	/// Source and target of every campaign and chain field; it must be assigned before any Save or
	/// Load call, since every one of those calls reaches through it.
	/// </summary>
	public DynamicCampaign dynamicCampaign;

	/// <summary>
	/// Writes the whole running campaign to one file, overwriting any earlier save for the same
	/// navy, because File.Create truncates an existing file.
	/// </summary>
	public void Save()
	{
		// The file is chosen by GameDataManager.playerNavy: 1 picks the km file, and any other
		// value picks the rn file.
		string saveFile="/rncampaignInfo.dat";
		if(GameDataManager.playerNavy==1){
			saveFile="/kmcampaignInfo.dat";
		}
		
		// Set before the formatter is built and used, so Mono's serializer sees it when it starts
		// work; this tells Mono to take its reflection-based path.
		System.Environment.SetEnvironmentVariable("MONO_REFLECTION_SERIALIZER", "yes");
		BinaryFormatter bf=new BinaryFormatter();
		FileStream file=File.Create(Application.persistentDataPath+saveFile);
		
		// A fresh holder each time, so fields not copied below keep their defaults in the file.
		CampaignSaveData csd=new CampaignSaveData();
		// Recorded with every campaign save.
		csd.gameVersion=dynamicCampaign.uifunctions.gamedatamanager.gameVersion;

		// Arrays in the block below are copied by reference, not cloned, so the file holds their
		// contents as they stand when Serialize runs.
		csd.campaignTurn=dynamicCampaign.campaignTurn;
		csd.campaignOver=dynamicCampaign.campaignOver;
		// currentRenown is an int on the campaign but a float in the holder; Load casts it back
		// with (int), which drops any fraction, so 12.7 would come back as 12.
		csd.currentRenown=dynamicCampaign.currentRenown;
		
		csd.zoneWeather=dynamicCampaign.zoneWeather;
		// These eight tallies are also stored as floats, which hold whole numbers exactly only up
		// to 16,777,216; above that a value such as 16,777,217 is written as 16,777,216.
		csd.pShipsSunk=dynamicCampaign.pShipsSunk;
		csd.pShipTons=dynamicCampaign.pShipTons;
		csd.eShipsSunk=dynamicCampaign.eShipsSunk;
		csd.eShipTons=dynamicCampaign.eShipTons;
		csd.pMerchantsSunk=dynamicCampaign.pMerchantsSunk;
		csd.pMerchantTons=dynamicCampaign.pMerchantTons;
		csd.eMerchantsSunk=dynamicCampaign.eMerchantsSunk;
		csd.eMerchantTons=dynamicCampaign.eMerchantTons;
		
		csd.encounterInZonesDone=dynamicCampaign.encounterInZonesDone;
		csd.encounterReport=dynamicCampaign.encounterReport;
		
		csd.playerShipClasses=dynamicCampaign.playerShipClasses;
		csd.playerShipInstances=dynamicCampaign.playerShipInstances;
		csd.playerXP=dynamicCampaign.playerXP;
		csd.playerShipClassesSunk=dynamicCampaign.playerShipClassesSunk;
		csd.playerShipInstancesSunk=dynamicCampaign.playerShipInstancesSunk;
		csd.playerShipLocations=dynamicCampaign.playerShipLocations;
		csd.playerShipMoves=dynamicCampaign.playerShipMoves;
		csd.playerShipStatus=dynamicCampaign.playerShipStatus;
		csd.playerShipRepairTime=dynamicCampaign.playerShipRepairTime;
		csd.playerPrimaryAmmo=dynamicCampaign.playerPrimaryAmmo;
		csd.playerSecondaryAmmo=dynamicCampaign.playerSecondaryAmmo;
		csd.playerTorpedoAmmo=dynamicCampaign.playerTorpedoAmmo;
		
		// Forty per-index arrays, p0d to p39d, copied one by one; adding or removing one means
		// changing Save, Load and CampaignSaveData in step.
		csd.p0d=dynamicCampaign.p0d;
		csd.p1d=dynamicCampaign.p1d;
		csd.p2d=dynamicCampaign.p2d;
		csd.p3d=dynamicCampaign.p3d;
		csd.p4d=dynamicCampaign.p4d;
		csd.p5d=dynamicCampaign.p5d;
		csd.p6d=dynamicCampaign.p6d;
		csd.p7d=dynamicCampaign.p7d;
		csd.p8d=dynamicCampaign.p8d;
		csd.p9d=dynamicCampaign.p9d;
		csd.p10d=dynamicCampaign.p10d;
		csd.p11d=dynamicCampaign.p11d;
		csd.p12d=dynamicCampaign.p12d;
		csd.p13d=dynamicCampaign.p13d;
		csd.p14d=dynamicCampaign.p14d;
		csd.p15d=dynamicCampaign.p15d;
		csd.p16d=dynamicCampaign.p16d;
		csd.p17d=dynamicCampaign.p17d;
		csd.p18d=dynamicCampaign.p18d;
		csd.p19d=dynamicCampaign.p19d;
		csd.p20d=dynamicCampaign.p20d;
		csd.p21d=dynamicCampaign.p21d;
		csd.p22d=dynamicCampaign.p22d;
		csd.p23d=dynamicCampaign.p23d;
		csd.p24d=dynamicCampaign.p24d;
		csd.p25d=dynamicCampaign.p25d;
		csd.p26d=dynamicCampaign.p26d;
		csd.p27d=dynamicCampaign.p27d;
		csd.p28d=dynamicCampaign.p28d;
		csd.p29d=dynamicCampaign.p29d;
		csd.p30d=dynamicCampaign.p30d;
		csd.p31d=dynamicCampaign.p31d;
		csd.p32d=dynamicCampaign.p32d;
		csd.p33d=dynamicCampaign.p33d;
		csd.p34d=dynamicCampaign.p34d;
		csd.p35d=dynamicCampaign.p35d;
		csd.p36d=dynamicCampaign.p36d;
		csd.p37d=dynamicCampaign.p37d;
		csd.p38d=dynamicCampaign.p38d;
		csd.p39d=dynamicCampaign.p39d;
		
		csd.enemyShipClasses=dynamicCampaign.enemyShipClasses;
		csd.enemyShipInstances=dynamicCampaign.enemyShipInstances;
		csd.enemyShipClassesSunk=dynamicCampaign.enemyShipClassesSunk;
		csd.enemyShipInstancesSunk=dynamicCampaign.enemyShipInstancesSunk;
		csd.enemyShipLocations=dynamicCampaign.enemyShipLocations;
		csd.enemyShipStatus=dynamicCampaign.enemyShipStatus;
		csd.enemyShipRepairTime=dynamicCampaign.enemyShipRepairTime;
		csd.enemyInFormationWith=dynamicCampaign.enemyInFormationWith;
		csd.enemyPrimaryAmmo=dynamicCampaign.enemyPrimaryAmmo;
		csd.enemySecondaryAmmo=dynamicCampaign.enemySecondaryAmmo;
		csd.enemyTorpedoAmmo=dynamicCampaign.enemyTorpedoAmmo;
		csd.enemyLastDisturbed=dynamicCampaign.enemyLastDisturbed;
		
		// The enemy set mirrors the player block: forty arrays, e0d to e39d, each with a matching
		// field and a matching line in Load.
		csd.e0d=dynamicCampaign.e0d;
		csd.e1d=dynamicCampaign.e1d;
		csd.e2d=dynamicCampaign.e2d;
		csd.e3d=dynamicCampaign.e3d;
		csd.e4d=dynamicCampaign.e4d;
		csd.e5d=dynamicCampaign.e5d;
		csd.e6d=dynamicCampaign.e6d;
		csd.e7d=dynamicCampaign.e7d;
		csd.e8d=dynamicCampaign.e8d;
		csd.e9d=dynamicCampaign.e9d;
		csd.e10d=dynamicCampaign.e10d;
		csd.e11d=dynamicCampaign.e11d;
		csd.e12d=dynamicCampaign.e12d;
		csd.e13d=dynamicCampaign.e13d;
		csd.e14d=dynamicCampaign.e14d;
		csd.e15d=dynamicCampaign.e15d;
		csd.e16d=dynamicCampaign.e16d;
		csd.e17d=dynamicCampaign.e17d;
		csd.e18d=dynamicCampaign.e18d;
		csd.e19d=dynamicCampaign.e19d;
		csd.e20d=dynamicCampaign.e20d;
		csd.e21d=dynamicCampaign.e21d;
		csd.e22d=dynamicCampaign.e22d;
		csd.e23d=dynamicCampaign.e23d;
		csd.e24d=dynamicCampaign.e24d;
		csd.e25d=dynamicCampaign.e25d;
		csd.e26d=dynamicCampaign.e26d;
		csd.e27d=dynamicCampaign.e27d;
		csd.e28d=dynamicCampaign.e28d;
		csd.e29d=dynamicCampaign.e29d;
		csd.e30d=dynamicCampaign.e30d;
		csd.e31d=dynamicCampaign.e31d;
		csd.e32d=dynamicCampaign.e32d;
		csd.e33d=dynamicCampaign.e33d;
		csd.e34d=dynamicCampaign.e34d;
		csd.e35d=dynamicCampaign.e35d;
		csd.e36d=dynamicCampaign.e36d;
		csd.e37d=dynamicCampaign.e37d;
		csd.e38d=dynamicCampaign.e38d;
		csd.e39d=dynamicCampaign.e39d;
		
		// Spare slots are written as empty arrays rather than left null.
		csd.spareDynamic1=new float[0];
		csd.spareDynamic2=new float[0];
		csd.spareDynamic3=new float[0];
		csd.spareDynamic4=new float[0];

		// Writes the entire object graph in one call; the stream is closed only after Serialize
		// returns.
		bf.Serialize(file,csd);
		file.Close();	
	}
	
	/// <summary>
	/// Restores a campaign from its file if one exists, otherwise starts a new campaign; either way
	/// the DynamicCampaign ends up holding a playable state.
	/// </summary>
	public void Load()
	{
		// Here the file is chosen by DynamicCampaign.campaignPlaying: only the value 3 picks the
		// km file, and every other value picks the rn file.
		string saveFile="/rncampaignInfo.dat";
		if(DynamicCampaign.campaignPlaying==3){
			saveFile="/kmcampaignInfo.dat";
		}
		
		if(File.Exists(Application.persistentDataPath+saveFile))
		{
			System.Environment.SetEnvironmentVariable("MONO_REFLECTION_SERIALIZER", "yes");
			BinaryFormatter bf=new BinaryFormatter();
			// The binder limits which type names this formatter will map, so a stream naming any
			// other type fails during Deserialize.
			bf.Binder=new CampaignDataBinder();
			FileStream file=File.Open(Application.persistentDataPath+saveFile,FileMode.Open);
			
			CampaignSaveData csd;
			// The finally block closes the file even if Deserialize or the cast throws; the
			// exception still leaves Load, and no campaign field has been changed by then.
			try{
				// The binder also accepts ChainSaveData and CampaignCompletedData, so a file whose
				// root is one of those passes the binder but throws InvalidCastException here.
				csd=(CampaignSaveData)bf.Deserialize(file);
			}
			finally{
				file.Close();
			}
						
			dynamicCampaign.campaignTurn=csd.campaignTurn;
			dynamicCampaign.campaignOver=csd.campaignOver;
			// Casts from float back to int truncate toward zero, as described in Save.
			dynamicCampaign.currentRenown=(int)csd.currentRenown;
						
			dynamicCampaign.zoneWeather=csd.zoneWeather;
			dynamicCampaign.pShipsSunk=(int)csd.pShipsSunk;
			dynamicCampaign.pShipTons=(int)csd.pShipTons;
			dynamicCampaign.eShipsSunk=(int)csd.eShipsSunk;
			dynamicCampaign.eShipTons=(int)csd.eShipTons;
			dynamicCampaign.pMerchantsSunk=(int)csd.pMerchantsSunk;
			dynamicCampaign.pMerchantTons=(int)csd.pMerchantTons;
			dynamicCampaign.eMerchantsSunk=(int)csd.eMerchantsSunk;
			dynamicCampaign.eMerchantTons=(int)csd.eMerchantTons;
			
			// Arrays from the file replace the campaign's arrays outright, so their lengths are
			// whatever the save held.
			dynamicCampaign.encounterInZonesDone=csd.encounterInZonesDone;
			dynamicCampaign.encounterReport=csd.encounterReport;
			
			dynamicCampaign.playerShipClasses=csd.playerShipClasses;
			dynamicCampaign.playerShipInstances=csd.playerShipInstances;
			dynamicCampaign.playerXP=csd.playerXP;
			dynamicCampaign.playerShipClassesSunk=csd.playerShipClassesSunk;
			dynamicCampaign.playerShipInstancesSunk=csd.playerShipInstancesSunk;
			dynamicCampaign.playerShipLocations=csd.playerShipLocations;
			dynamicCampaign.playerShipMoves=csd.playerShipMoves;
			dynamicCampaign.playerShipStatus=csd.playerShipStatus;
			dynamicCampaign.playerShipRepairTime=csd.playerShipRepairTime;
			dynamicCampaign.playerPrimaryAmmo=csd.playerPrimaryAmmo;
			dynamicCampaign.playerSecondaryAmmo=csd.playerSecondaryAmmo;
			dynamicCampaign.playerTorpedoAmmo=csd.playerTorpedoAmmo;
			
			dynamicCampaign.p0d=csd.p0d;
			dynamicCampaign.p1d=csd.p1d;
			dynamicCampaign.p2d=csd.p2d;
			dynamicCampaign.p3d=csd.p3d;
			dynamicCampaign.p4d=csd.p4d;
			dynamicCampaign.p5d=csd.p5d;
			dynamicCampaign.p6d=csd.p6d;
			dynamicCampaign.p7d=csd.p7d;
			dynamicCampaign.p8d=csd.p8d;
			dynamicCampaign.p9d=csd.p9d;
			dynamicCampaign.p10d=csd.p10d;
			dynamicCampaign.p11d=csd.p11d;
			dynamicCampaign.p12d=csd.p12d;
			dynamicCampaign.p13d=csd.p13d;
			dynamicCampaign.p14d=csd.p14d;
			dynamicCampaign.p15d=csd.p15d;
			dynamicCampaign.p16d=csd.p16d;
			dynamicCampaign.p17d=csd.p17d;
			dynamicCampaign.p18d=csd.p18d;
			dynamicCampaign.p19d=csd.p19d;
			dynamicCampaign.p20d=csd.p20d;
			dynamicCampaign.p21d=csd.p21d;
			dynamicCampaign.p22d=csd.p22d;
			dynamicCampaign.p23d=csd.p23d;
			dynamicCampaign.p24d=csd.p24d;
			dynamicCampaign.p25d=csd.p25d;
			dynamicCampaign.p26d=csd.p26d;
			dynamicCampaign.p27d=csd.p27d;
			dynamicCampaign.p28d=csd.p28d;
			dynamicCampaign.p29d=csd.p29d;
			dynamicCampaign.p30d=csd.p30d;
			dynamicCampaign.p31d=csd.p31d;
			dynamicCampaign.p32d=csd.p32d;
			dynamicCampaign.p33d=csd.p33d;
			dynamicCampaign.p34d=csd.p34d;
			dynamicCampaign.p35d=csd.p35d;
			dynamicCampaign.p36d=csd.p36d;
			dynamicCampaign.p37d=csd.p37d;
			dynamicCampaign.p38d=csd.p38d;
			dynamicCampaign.p39d=csd.p39d;
			
			dynamicCampaign.enemyShipClasses=csd.enemyShipClasses;
			dynamicCampaign.enemyShipInstances=csd.enemyShipInstances;
			dynamicCampaign.enemyShipClassesSunk=csd.enemyShipClassesSunk;
			dynamicCampaign.enemyShipInstancesSunk=csd.enemyShipInstancesSunk;
			dynamicCampaign.enemyShipLocations=csd.enemyShipLocations;
			dynamicCampaign.enemyShipStatus=csd.enemyShipStatus;
			dynamicCampaign.enemyShipRepairTime=csd.enemyShipRepairTime;
			dynamicCampaign.enemyInFormationWith=csd.enemyInFormationWith;
			dynamicCampaign.enemyPrimaryAmmo=csd.enemyPrimaryAmmo;
			dynamicCampaign.enemySecondaryAmmo=csd.enemySecondaryAmmo;
			dynamicCampaign.enemyTorpedoAmmo=csd.enemyTorpedoAmmo;
			dynamicCampaign.enemyLastDisturbed=csd.enemyLastDisturbed;
			
			dynamicCampaign.e0d=csd.e0d;
			dynamicCampaign.e1d=csd.e1d;
			dynamicCampaign.e2d=csd.e2d;
			dynamicCampaign.e3d=csd.e3d;
			dynamicCampaign.e4d=csd.e4d;
			dynamicCampaign.e5d=csd.e5d;
			dynamicCampaign.e6d=csd.e6d;
			dynamicCampaign.e7d=csd.e7d;
			dynamicCampaign.e8d=csd.e8d;
			dynamicCampaign.e9d=csd.e9d;
			dynamicCampaign.e10d=csd.e10d;
			dynamicCampaign.e11d=csd.e11d;
			dynamicCampaign.e12d=csd.e12d;
			dynamicCampaign.e13d=csd.e13d;
			dynamicCampaign.e14d=csd.e14d;
			dynamicCampaign.e15d=csd.e15d;
			dynamicCampaign.e16d=csd.e16d;
			dynamicCampaign.e17d=csd.e17d;
			dynamicCampaign.e18d=csd.e18d;
			dynamicCampaign.e19d=csd.e19d;
			dynamicCampaign.e20d=csd.e20d;
			dynamicCampaign.e21d=csd.e21d;
			dynamicCampaign.e22d=csd.e22d;
			dynamicCampaign.e23d=csd.e23d;
			dynamicCampaign.e24d=csd.e24d;
			dynamicCampaign.e25d=csd.e25d;
			dynamicCampaign.e26d=csd.e26d;
			dynamicCampaign.e27d=csd.e27d;
			dynamicCampaign.e28d=csd.e28d;
			dynamicCampaign.e29d=csd.e29d;
			dynamicCampaign.e30d=csd.e30d;
			dynamicCampaign.e31d=csd.e31d;
			dynamicCampaign.e32d=csd.e32d;
			dynamicCampaign.e33d=csd.e33d;
			dynamicCampaign.e34d=csd.e34d;
			dynamicCampaign.e35d=csd.e35d;
			dynamicCampaign.e36d=csd.e36d;
			dynamicCampaign.e37d=csd.e37d;
			dynamicCampaign.e38d=csd.e38d;
			dynamicCampaign.e39d=csd.e39d;

		}
		else{
			// With no saved file, only campaignPlaying 0 builds the first campaign through Camp1;
			// any other value goes to Camp4.
			if(DynamicCampaign.campaignPlaying==0){
				dynamicCampaign.Camp1();
			}
			else{
				dynamicCampaign.Camp4();
			}
			// Runs after the setup call in both branches, on the freshly built state.
			dynamicCampaign.CampaignVerifyYES();
		}	
	}
	
	/// <summary>
	/// Restores the combat chain for the current navy, or creates and saves a new chain when no
	/// file exists.
	/// </summary>
	public void LoadChain()
	{
		// The chain file uses GameDataManager.playerNavy, like Save and SaveChain: 1 gives the km
		// file, anything else the rn file.
		string saveFile="/rnc.dat";
		if(GameDataManager.playerNavy==1){
			saveFile="/kmc.dat";
		}

		if(File.Exists(Application.persistentDataPath+saveFile))
		{
			System.Environment.SetEnvironmentVariable("MONO_REFLECTION_SERIALIZER", "yes");
			BinaryFormatter bf=new BinaryFormatter();
			bf.Binder=new CampaignDataBinder();
			FileStream file=File.Open(Application.persistentDataPath+saveFile,FileMode.Open);

			ChainSaveData csd;
			try{
				csd=(ChainSaveData)bf.Deserialize(file);
			}
			finally{
				file.Close();
			}
						
			// Only renown, the player fleet arrays, chain scores and the four mission-manager
			// chain arrays are restored; other campaign fields stay as they were.
			dynamicCampaign.currentRenown=(int)csd.currentRenown;

			dynamicCampaign.playerShipClasses=csd.playerShipClasses;
			dynamicCampaign.playerShipInstances=csd.playerShipInstances;
			dynamicCampaign.playerXP=csd.playerXP;
			dynamicCampaign.playerChainScores=csd.chainScores;
			
			// The chain layout lives on the mission manager rather than on the campaign, so it is
			// written there directly.
			dynamicCampaign.uifunctions.missionmanager.chainWeathers=csd.chainWeathers;
			dynamicCampaign.uifunctions.missionmanager.chainInitiatives=csd.chainInitiatives;
			dynamicCampaign.uifunctions.missionmanager.chainZones=csd.chainZones;
			dynamicCampaign.uifunctions.missionmanager.chainTimes=csd.chainTimes;

			// Called only after the fleet arrays above are replaced, so it works from the restored
			// data.
			dynamicCampaign.GenerateShipIndexOrder(GameDataManager.playerNavy);
			// Navy 0 fills the chain with RN ships; any other value uses the KM list.
			if(GameDataManager.playerNavy==0){
				dynamicCampaign.uifunctions.missionmanager.PopulateCombatChainRNShips();
			}
			else{
				dynamicCampaign.uifunctions.missionmanager.PopulateCombatChainKMShips();
			}
		}
		else{
			// Builds a new chain, then saves it at once so a later LoadChain reads the same chain
			// from disk rather than generating another.
			dynamicCampaign.uifunctions.missionmanager.GenerateChainData();
			SaveChain();
			// Runs only on this new-chain path, not when a saved chain is loaded.
			dynamicCampaign.uifunctions.SwitchMusicTrack(2);
		}	
	}
	
	/// <summary>
	/// Writes the fields that LoadChain reads back, plus the game version and two spare slots,
	/// overwriting any earlier chain file for the same navy.
	/// </summary>
	public void SaveChain()
	{
		string saveFile="/rnc.dat";
		if(GameDataManager.playerNavy==1){
			saveFile="/kmc.dat";
		}

		System.Environment.SetEnvironmentVariable("MONO_REFLECTION_SERIALIZER", "yes");
		BinaryFormatter bf=new BinaryFormatter();
		FileStream file=File.Create(Application.persistentDataPath+saveFile);
		
		ChainSaveData csd=new ChainSaveData();
		csd.gameVersion=dynamicCampaign.uifunctions.gamedatamanager.gameVersion;

		csd.currentRenown=dynamicCampaign.currentRenown;
		
		csd.playerShipClasses=dynamicCampaign.playerShipClasses;
		csd.playerShipInstances=dynamicCampaign.playerShipInstances;
		csd.playerXP=dynamicCampaign.playerXP;
		// chainScores on the holder maps to playerChainScores on the campaign; LoadChain reverses
		// this pairing.
		csd.chainScores=dynamicCampaign.playerChainScores;
		
		csd.chainWeathers=dynamicCampaign.uifunctions.missionmanager.chainWeathers;
		csd.chainInitiatives=dynamicCampaign.uifunctions.missionmanager.chainInitiatives;
		csd.chainZones=dynamicCampaign.uifunctions.missionmanager.chainZones;
		csd.chainTimes=dynamicCampaign.uifunctions.missionmanager.chainTimes;

		// Spare slots go out as empty arrays, as in Save.
		csd.spareChain1=new float[0];
		csd.spareChain2=new float[0];

		bf.Serialize(file,csd);
		file.Close();	
	}

	/// <summary>
	/// Reads the four completion flags shared by both navies from one file; if the file is missing,
	/// the static flags keep whatever values they already had.
	/// </summary>
	public void LoadCompleteData()
	{	
		string saveFile="/cc.dat";

		if(File.Exists(Application.persistentDataPath+saveFile))
		{
			System.Environment.SetEnvironmentVariable("MONO_REFLECTION_SERIALIZER", "yes");
			BinaryFormatter bf=new BinaryFormatter();
			bf.Binder=new CampaignDataBinder();
			FileStream file=File.Open(Application.persistentDataPath+saveFile,FileMode.Open);
			
			CampaignCompletedData ccd;
			try{
				// As in Load, a failure here closes the file and propagates, and the static flags
				// are left untouched.
				ccd=(CampaignCompletedData)bf.Deserialize(file);
			}
			finally{
				file.Close();
			}

			// These are static fields, so the loaded values are seen by every part of the game
			// reading GameDataManager, not only by this component.
			GameDataManager.rnChainComplete=ccd.rnChainComplete;
			GameDataManager.kmChainComplete=ccd.kmChainComplete;
			GameDataManager.rnCampaignComplete=ccd.rnCampaignComplete;
			GameDataManager.kmCampaignComplete=ccd.kmCampaignComplete;
		}
	}

	/// <summary>
	/// Writes all four completion flags together, so changing one navy's flag still rewrites the
	/// other navy's flags from their current static values.
	/// </summary>
	public void SaveCompleteData()
	{
		string saveFile="/cc.dat";
		
		System.Environment.SetEnvironmentVariable("MONO_REFLECTION_SERIALIZER", "yes");
		BinaryFormatter bf=new BinaryFormatter();
		FileStream file=File.Create(Application.persistentDataPath+saveFile);
		
		CampaignCompletedData ccd=new CampaignCompletedData();
		ccd.rnChainComplete=GameDataManager.rnChainComplete;
		ccd.kmChainComplete=GameDataManager.kmChainComplete;
		ccd.rnCampaignComplete=GameDataManager.rnCampaignComplete;
		ccd.kmCampaignComplete=GameDataManager.kmCampaignComplete;
		
		bf.Serialize(file,ccd);
		file.Close();	
	}
}

/// <summary>
/// Maps type names found in a save stream to the three holder classes, comparing only the full type
/// name and ignoring the assembly name, so a file written under a different assembly name still
/// maps; any other name throws SerializationException and aborts the Deserialize call in progress.
/// </summary>
sealed class CampaignDataBinder : SerializationBinder
{
	public override System.Type BindToType(string assemblyName, string typeName)
	{
		if(typeName==typeof(CampaignSaveData).FullName){
			return typeof(CampaignSaveData);
		}
		if(typeName==typeof(ChainSaveData).FullName){
			return typeof(ChainSaveData);
		}
		if(typeName==typeof(CampaignCompletedData).FullName){
			return typeof(CampaignCompletedData);
		}
		throw new SerializationException("Unexpected type in save file: "+typeName);
	}
}

/// <summary>
/// Holder for a combat chain; BinaryFormatter stores its fields by name, so renaming or retyping
/// one changes what older chain files can be read into.
/// </summary>
[System.Serializable]
class ChainSaveData
{
	public float gameVersion;
	public int[] playerShipClasses;	
	public int[] playerShipInstances;
	public float[] playerXP;
	/// <summary>
	/// Read back into playerChainScores on the campaign, not a field of the same name.
	/// </summary>
	public float[] chainScores;

	public float currentRenown;

	public int[] chainWeathers;
	public int[] chainInitiatives;
	public int[] chainZones;
	/// <summary>
	/// Kept in step with the mission manager's chainTimes array, which is copied in and out by
	/// reference.
	/// </summary>
	public string[] chainTimes;

	//FUTURE PROOFING
	public float[] spareChain1;
	public float[] spareChain2;
}

/// <summary>
/// Holder for the four completion flags, shared by both navies in a single file.
/// </summary>
[System.Serializable]
class CampaignCompletedData
{
	/// <summary>
	/// Left at its default of 0 by SaveCompleteData, which does not assign it.
	/// </summary>
	public float gameVersion;
	public bool rnChainComplete;
	public bool kmChainComplete;
	public bool rnCampaignComplete;
	public bool kmCampaignComplete;
}

/// <summary>
/// Holder for a full campaign; its field names and types define the file format, so changes here
/// affect whether existing campaign files can still be loaded.
/// </summary>
[System.Serializable]
class CampaignSaveData
{
	public float gameVersion;
	public int campaignTurn;
	public bool campaignOver;
	/// <summary>
	/// Stored as float though the campaign uses an int, and cast back with (int) on load.
	/// </summary>
	public float currentRenown;
	
	public int[] zoneWeather;
	/// <summary>
	/// The sunk counts and tonnages are floats here but ints on the campaign, with the same
	/// exact-integer limit noted in Save.
	/// </summary>
	public float pShipsSunk;
	public float pShipTons;
	public float eShipsSunk;
	public float eShipTons;
	public float pMerchantsSunk;
	public float pMerchantTons;
	public float eMerchantsSunk;
	public float eMerchantTons;
	
	public int[] encounterInZonesDone;
	public int[] encounterReport;
	
	public int[] playerShipClasses;
	public int[] playerShipInstances;
	public float[] playerXP;
	public int[] playerShipClassesSunk;
	public int[] playerShipInstancesSunk;
	public int[] playerShipLocations;
	public int[] playerShipMoves;
	public int[] playerShipStatus;
	public int[] playerShipRepairTime;
	public int[] playerPrimaryAmmo;
	public int[] playerSecondaryAmmo;
	public int[] playerTorpedoAmmo;
	
	/// <summary>
	/// One field for each of the forty p arrays on the campaign, in the same order that Save and
	/// Load copy them.
	/// </summary>
	public int[] p0d;
	public int[] p1d;
	public int[] p2d;
	public int[] p3d;
	public int[] p4d;
	public int[] p5d;
	public int[] p6d;
	public int[] p7d;
	public int[] p8d;
	public int[] p9d;
	public int[] p10d;
	public int[] p11d;
	public int[] p12d;
	public int[] p13d;
	public int[] p14d;
	public int[] p15d;
	public int[] p16d;
	public int[] p17d;
	public int[] p18d;
	public int[] p19d;
	public int[] p20d;
	public int[] p21d;
	public int[] p22d;
	public int[] p23d;
	public int[] p24d;
	public int[] p25d;
	public int[] p26d;
	public int[] p27d;
	public int[] p28d;
	public int[] p29d;
	public int[] p30d;
	public int[] p31d;
	public int[] p32d;
	public int[] p33d;
	public int[] p34d;
	public int[] p35d;
	public int[] p36d;
	public int[] p37d;
	public int[] p38d;
	public int[] p39d;
	
	public int[] enemyShipClasses;
	public int[] enemyShipInstances;
	public int[] enemyShipClassesSunk;
	public int[] enemyShipInstancesSunk;
	public int[] enemyShipLocations;
	public int[] enemyShipStatus;
	public int[] enemyShipRepairTime;
	public int[] enemyInFormationWith;
	public int[] enemyPrimaryAmmo;
	public int[] enemySecondaryAmmo;
	public int[] enemyTorpedoAmmo;
	public int[] enemyLastDisturbed;
	
	/// <summary>
	/// Mirror of the p block for the enemy side: forty e arrays, each copied both ways.
	/// </summary>
	public int[] e0d;
	public int[] e1d;
	public int[] e2d;
	public int[] e3d;
	public int[] e4d;
	public int[] e5d;
	public int[] e6d;
	public int[] e7d;
	public int[] e8d;
	public int[] e9d;
	public int[] e10d;
	public int[] e11d;
	public int[] e12d;
	public int[] e13d;
	public int[] e14d;
	public int[] e15d;
	public int[] e16d;
	public int[] e17d;
	public int[] e18d;
	public int[] e19d;
	public int[] e20d;
	public int[] e21d;
	public int[] e22d;
	public int[] e23d;
	public int[] e24d;
	public int[] e25d;
	public int[] e26d;
	public int[] e27d;
	public int[] e28d;
	public int[] e29d;
	public int[] e30d;
	public int[] e31d;
	public int[] e32d;
	public int[] e33d;
	public int[] e34d;
	public int[] e35d;
	public int[] e36d;
	public int[] e37d;
	public int[] e38d;
	public int[] e39d;

	//FUTURE PROOFING
	public float[] spareDynamic1;
	/// <summary>
	/// Like spareDynamic1, each spare is written as an empty array by Save, and Load does not read
	/// it back.
	/// </summary>
	public float[] spareDynamic2;
	public float[] spareDynamic3;
	public float[] spareDynamic4;
}
