/*
 * Each test gets a fresh host from Play.Start and changes campaign or chain state held on the
 * scene's DynamicCampaign and MissionManager or in GameDataManager statics. It then saves through
 * DynamicCampaignData, overwrites or regenerates that state, loads it again and checks that the
 * saved values came back. The file's existence under Application.persistentDataPath shows which
 * save a call wrote. The last test checks that Load rejects a file holding a serialized object of
 * another type.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using Xunit;

// Campaign, chain and completion data written under persistentDataPath and read back
[Collection("scene")]
public class SaveTests
{
	/// <summary>
	/// Values of several kinds are set: ints, a float and entries in three arrays. Camp4 and the
	/// zeroed fields then overwrite them, so the asserts after Load can pass only if the values
	/// were read from the save.
	/// </summary>
	[Fact]
	public void CampaignSavedAndLoadedBack() {
		Host host = Play.Start();
		DynamicCampaign campaign = host.scene.Get<DynamicCampaign>();
		DynamicCampaignData saves = host.scene.Get<DynamicCampaignData>();
		campaign.Camp1();
		campaign.campaignTurn = 7;
		campaign.currentRenown = 1234;
		campaign.eMerchantTons = 9000;
		campaign.playerXP[0] = 1.5f;
		campaign.p3d[2] = 55;
		campaign.e39d[29] = 80;
		// The array is cloned, so the expected values are a snapshot and not the live array that
		// later calls could change in place.
		int[] classes = (int[])campaign.playerShipClasses.Clone();
		saves.Save();

		campaign.Camp4();
		campaign.campaignTurn = 0;
		campaign.currentRenown = 0;
		campaign.eMerchantTons = 0;
		DynamicCampaign.campaignPlaying = 0;
		saves.Load();
		Assert.Equal(7, campaign.campaignTurn);
		Assert.Equal(1234, campaign.currentRenown);
		Assert.Equal(9000, campaign.eMerchantTons);
		Assert.Equal(1.5f, campaign.playerXP[0]);
		Assert.Equal(55, campaign.p3d[2]);
		Assert.Equal(80, campaign.e39d[29]);
		Assert.Equal(classes, campaign.playerShipClasses);
	}

	// Chosen from the campaign screen: each navy has its own save; without one a new campaign starts and is saved
	[Fact]
	public void EachNavyKeepsItsOwnCampaign() {
		Host host = Play.Start();
		DynamicCampaign campaign = host.scene.Get<DynamicCampaign>();
		GameDataManager.playerNavy = 0;
		campaign.VerifyCampaign();
		Assert.Equal(0, campaign.campaignTurn);
		campaign.campaignTurn = 5;
		host.scene.Get<DynamicCampaignData>().Save();
		// Saving with navy 0 writes no kmcampaignInfo.dat. The file appearing after the switch to
		// navy 1 therefore shows that VerifyCampaign created and saved it.
		Assert.False(File.Exists(Application.persistentDataPath + "/kmcampaignInfo.dat"));

		GameDataManager.playerNavy = 1;
		campaign.VerifyCampaign();
		Assert.True(File.Exists(Application.persistentDataPath + "/kmcampaignInfo.dat"));
		int kmTurn = campaign.campaignTurn;
		Assert.True(kmTurn > 5);	// January 1941

		// Switching back and forth shows that each navy's turn is read from its own save, not kept
		// from the last campaign in memory.
		GameDataManager.playerNavy = 0;
		campaign.VerifyCampaign();
		Assert.Equal(5, campaign.campaignTurn);
		GameDataManager.playerNavy = 1;
		campaign.VerifyCampaign();
		Assert.Equal(kmTurn, campaign.campaignTurn);
		Assert.Empty(Engine.Errors);
	}

	// The first chain starts new and is saved; a saved chain comes back with its fleet in the roster
	[Fact]
	public void ChainSavedAndLoadedBack() {
		Host host = Play.Start();
		DynamicCampaign campaign = host.scene.Get<DynamicCampaign>();
		MissionManager missions = host.scene.Get<MissionManager>();
		DynamicCampaignData saves = host.scene.Get<DynamicCampaignData>();
		GameDataManager.playerNavy = 0;
		// With no chain saved yet for navy 0, LoadChain starts a new chain and writes rnc.dat.
		saves.LoadChain();
		Assert.True(File.Exists(Application.persistentDataPath + "/rnc.dat"));
		campaign.playerShipClasses[0] = 1;
		campaign.playerShipInstances[0] = 1;
		campaign.playerXP[0] = 2.5f;
		campaign.playerChainScores[3] = 1200f;
		campaign.currentRenown = 4000;
		int[] zones = missions.chainZones;
		string[] times = missions.chainTimes;
		saves.SaveChain();

		// GenerateChainData runs before the reload, so the chain data that LoadChain returns
		// replaces freshly generated data.
		missions.GenerateChainData();
		saves.LoadChain();
		Assert.Equal(1, campaign.playerShipClasses[0]);
		Assert.Equal(2.5f, campaign.playerXP[0]);
		Assert.Equal(1200f, campaign.playerChainScores[3]);
		Assert.Equal(4000, campaign.currentRenown);
		Assert.Equal(zones, missions.chainZones);
		Assert.Equal(times, missions.chainTimes);
		// Class 1 and instance 1, set above, pick a database entry. The first roster object's
		// shown name must match it, which shows the roster was rebuilt from the saved arrays.
		Assert.Equal(host.scene.Get<Database>().rnDatabaseShipData[1].instancesInClass[1], missions.activeRosterChainRNObjects[0].shipName.Text);

		GameDataManager.playerNavy = 1;
		saves.LoadChain();
		Assert.Equal(999999999, campaign.currentRenown);	// the Kriegsmarine's chain is new
		Assert.True(File.Exists(Application.persistentDataPath + "/kmc.dat"));
	}

	// The completion flags are saved, then read as the program starts (UIFunctions.Start)
	[Fact]
	public void CompletionFlagsReadWhenTheProgramStarts() {
		Host host = Play.Start();
		GameDataManager.rnChainComplete = true;
		GameDataManager.kmCampaignComplete = true;
		host.scene.Get<DynamicCampaignData>().SaveCompleteData();
		// Restart builds a new Host on the same saves. The two flags set true before saving must
		// read true, and the two left unset must read false.
		Play.Restart();
		Assert.True(GameDataManager.rnChainComplete);
		Assert.False(GameDataManager.kmChainComplete);
		Assert.False(GameDataManager.rnCampaignComplete);
		Assert.True(GameDataManager.kmCampaignComplete);
	}

	/// <summary>
	/// This is a serializable type with a campaignTurn field. It is written into the campaign file,
	/// so Load meets a valid stream of the wrong type.
	/// </summary>
	[Serializable]
	class Foreign { public int campaignTurn = 3; }

	[Fact]
	public void SaveHoldingAnotherTypeIsRefused() {
		Host host = Play.Start();
		using (FileStream file = File.Create(Application.persistentDataPath + "/rncampaignInfo.dat"))
			new BinaryFormatter().Serialize(file, new Foreign());
		DynamicCampaign.campaignPlaying = 0;
		// Load must throw, and its message must name the type it found.
		SerializationException e = Assert.Throws<SerializationException>(() => host.scene.Get<DynamicCampaignData>().Load());
		Assert.Contains("Foreign", e.Message);
	}
}
