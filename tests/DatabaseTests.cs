/*
 * Checks the Database component on a freshly started scene: how designations expand, how class
 * instances get their names, how roster damage is looked up and how effects are drawn from their
 * pools. Rename gives each prefab a name that carries its index, so the name of a spawned clone
 * shows which array entry was chosen. Seen repeats a call under a seeded random and collects every
 * prefab it produced.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// The ship database (names, designations, roster damage, effects)
[Collection("scene")]
public class DatabaseTests
{
	/// <summary>
	/// The thirteen short forms map in order to their long forms, and XX maps to an empty string;
	/// every class of both navies must expand to something non-empty.
	/// </summary>
	[Fact]
	public void FullDesignationOfEachDesignationAndOfEveryClass() {
		Database db = Play.Start().scene.Get<Database>();
		string[] shorts = { "SS", "DD", "CL", "CVE", "CA", "BB", "CV", "BC", "MS", "TB", "HK", "DC", "XX" };
		string[] longs = { "Submarine", "Destroyer", "Light Cruiser", "Escort Carrier", "Heavy Cruiser", "Battleship",
			"Aircraft Carrier", "Battlecruiser", "Merchant", "Torpedo Boat", "Auxiliary Cruiser", "Corvette", "" };
		Assert.Equal(longs, shorts.Select(db.GetFullDesignation));
		foreach (DatabaseShipData c in db.rnDatabaseShipData.Concat(db.kmDatabaseShipData))
			Assert.True(db.GetFullDesignation(c.shipDesignation) != "", c.shipclass + ": " + c.shipDesignation);
	}

	// Every class of both navies names its ships from its own list (classID is the class's place in the array)
	[Fact]
	public void InitialiseClassInstanceNamesEveryShipOfBothNavies() {
		Database db = Play.Start().scene.Get<Database>();
		ShipData ship = new GameObject("ship").AddComponent<ShipData>();
		DatabaseShipData[][] navies = { db.rnDatabaseShipData, db.kmDatabaseShipData };
		for (int navy = 0; navy < navies.Length; navy++) {
			Assert.NotEmpty(navies[navy]);
			foreach (DatabaseShipData c in navies[navy]) {
				Assert.NotEmpty(c.instancesInClass);
				for (int i = 0; i < c.instancesInClass.Length; i++) {
					// One ShipData is reused for every instance, so classID is reset before each
					// call to match the class under test.
					ship.classID = c.classID;
					db.InitialiseClassInstance(ship, navy, c.shipclass, i);
					Assert.Equal(c.instancesInClass[i], ship.shipname);
				}
			}
		}
	}

	// Each of the 40 slots of each side reads its own damage array; no slot beyond
	[Fact]
	public void RosterShipDamageOfEverySlot() {
		Host host = Play.Start();
		Database db = host.scene.Get<Database>();
		DynamicCampaign campaign = host.scene.Get<DynamicCampaign>();
		foreach (string side in new[] { "p", "e" })
			for (int i = 0; i < 40; i++) {
				int[] damage = { i, 29 };
				// The fields are found by name, such as p0d or e39d; Assert.Same requires the very
				// array stored here to come back, not a copy.
				typeof(DynamicCampaign).GetField(side + i + "d").SetValue(campaign, damage);
				Assert.Same(damage, db.GetRosterShipDamage(i, side == "p" ? "player" : "enemy"));
			}
		// Index 40 is one past the last slot and gives an empty array.
		Assert.Empty(db.GetRosterShipDamage(40, "player"));
	}

	// Splashes by calibre (a bound takes the smaller effect), secondary explosions by designation, magazine
	// explosions by designation and class; the explosions sit at sea level, turned with the smoke
	[Fact]
	public void EffectsTakenFromThePoolByCalibreAndDesignation() {
		Host host = Play.Start();
		Database db = host.scene.Get<Database>();
		Rename(db.impactEffects, "impact");
		Rename(db.secondaryExplosions, "secondary");
		Rename(db.magazineExplosions, "magazine");
		GameDataManager.smokeAngle = 30f;
		Vector3 at = new Vector3(100f, 1003f, 200f);
		float[] calibres = { 18.5f, 18f, 12f, 7f, 5f };
		// A calibre of 18.5 draws from the magazine explosions, while exactly 18, a bound, still
		// gives impact3.
		string[] splashes = { "magazine1", "impact3", "impact2", "impact1", "impact0" };
		Assert.Equal(splashes, calibres.Select(c => Play.Spawned(() => db.CreateImpactEffect(c, at)).name.Replace("(Clone)", "")));

		GameObject blast = Play.Spawned(() => db.CreateMagazineExplosion(at, "BB", "King George V"));
		// Asked for at y 1003, the blast is put at sea level, y 1000.
		Assert.Equal(new Vector3(100f, 1000f, 200f), blast.transform.position);
		// Its yaw follows smokeAngle, set to 30 above.
		Assert.True(Play.Angle(Quaternion.Euler(0f, 30f, 0f), blast.transform.rotation) < 0.01f);

		// Seeding makes the 30 draws in each Seen call repeatable.
		UnityEngine.Random.InitState(7);
		Assert.Equal(new[] { "secondary0", "secondary1" }, Seen(() => db.CreateSecondaryEffect(at, "SS", false)));
		Assert.Equal(new[] { "secondary1", "secondary2" }, Seen(() => db.CreateSecondaryEffect(at, "DD", false)));
		Assert.Equal(new[] { "secondary2", "secondary3" }, Seen(() => db.CreateSecondaryEffect(at, "CA", false)));
		Assert.Equal(new[] { "magazine0", "magazine1", "magazine2" }, Seen(() => db.CreateMagazineExplosion(at, "BC", "Scharnhorst")));
		Assert.Equal(new[] { "magazine3" }, Seen(() => db.CreateMagazineExplosion(at, "MS", "T2 Tanker")));
		// A destroyer's magazine explosion draws from the same secondary effects as a destroyer's
		// secondary effect.
		Assert.Equal(new[] { "secondary1", "secondary2" }, Seen(() => db.CreateMagazineExplosion(at, "DD", "Tribal")));
	}

	static void Rename(GameObject[] prefabs, string kind) {
		for (int i = 0; i < prefabs.Length; i++) prefabs[i].name = kind + i;
	}

	// The effects that 30 calls bring into play, by prefab
	static string[] Seen(Action call) {
		// The sorted set removes duplicates and orders the names, so the result can be compared
		// with a fixed array.
		SortedSet<string> seen = new SortedSet<string>();
		for (int i = 0; i < 30; i++) seen.Add(Play.Spawned(call).name.Replace("(Clone)", ""));
		return seen.ToArray();
	}
}
