using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The engine and the game's statics are process-wide: every test class is in the one collection "scene", run in turn.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

[CollectionDefinition("scene")]
public class SceneCollection { }

public static class Play
{
	/// <summary>
	/// The data folder is found once per process, by walking up from the test binary to
	/// Game.csproj.
	/// </summary>
	static readonly string data = FindData();
	static string saves;

	// The program as it starts, its saves in a fresh temporary folder: the scene from data/ and its first frame
	public static Host Start() {
		// The previous test's saves are deleted here, not at its end, so a failed test's files
		// stay until the next Start.
		if (saves != null && Directory.Exists(saves)) Directory.Delete(saves, true);
		saves = Path.Combine(Path.GetTempPath(), "naval-tests-" + Guid.NewGuid().ToString("N"));
		// This is set before Restart so the host made there sees it.
		System.Environment.SetEnvironmentVariable("NAVAL_DATA_PATH", saves);
		// Battle.Mission seeds again after this with its own seed.
		UnityEngine.Random.InitState(0);	// each test plays the same whatever ran before it
		return Restart();
	}

	// The program started again on the same saves
	public static Host Restart() {
		// Each host gets a fresh writer, so Shown and Do read only this host's output.
		return new Host(data, new StringWriter());
	}

	// Lines pressed in turn, as a player types them; none may end in an error, in the host or in the game's loop
	public static void Do(Host host, params string[] lines) {
		StringWriter output = (StringWriter)host.output;
		foreach (string line in lines) {
			// Only the output this line produced is checked, from where it began.
			int from = output.GetStringBuilder().Length;
			host.Do(line);
			// The "\n" in front lets an error at the very start of that output match "\n! " as
			// well.
			Assert.DoesNotContain("\n! ", "\n" + output.ToString().Substring(from));
		}
		Assert.Empty(Engine.Errors);
	}

	// Degrees between two rotations, and the shortest turn from one heading to another (-180 to 180)
	public static float Angle(Quaternion a, Quaternion b) {
		// The absolute value is taken because q and -q are the same rotation. The clamp keeps Acos
		// from seeing more than 1 after rounding.
		float d = Math.Min(Math.Abs(a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w), 1f);
		// The result is 2·acos(d) in degrees: a 90° turn gives d = 0.7071, acos 45°, result 90.
		// Near 1 it returns 0 rather than rounding noise.
		return d > 0.999999f ? 0f : (float)(Math.Acos(d) * 360.0 / Math.PI);
	}

	/// <summary>
	/// C#'s % keeps the sign, hence the +540. From 350 to 10: -340 % 360 = -340, +540 = 200, % 360
	/// = 200, -180 = 20.
	/// </summary>
	public static float Delta(float from, float to) { return ((to - from) % 360f + 540f) % 360f - 180f; }

	// Whether the screen has shown that text
	public static bool Shown(Host host, string text) { return host.output.ToString().Contains(text); }

	// The root object that a call brought into play, new or taken from its pool
	public static GameObject Spawned(Action call) {
		HashSet<GameObject> before = new HashSet<GameObject>(Engine.Objects.Where(g => g.activeInHierarchy));
		call();
		// Single fails on none or on more than one. Pooled objects count, since they were inactive
		// before the call.
		return Engine.Objects.Single(g => g.activeInHierarchy && g.transform.parent == null && !before.Contains(g));
	}

	static string FindData() {
		for (DirectoryInfo d = new DirectoryInfo(AppContext.BaseDirectory); d != null; d = d.Parent)
			if (File.Exists(Path.Combine(d.FullName, "Game.csproj"))) return Path.Combine(d.FullName, "data");
		throw new DirectoryNotFoundException("data/ beside Game.csproj");
	}
}
