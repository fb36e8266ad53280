// Test helper: starts the game the way the start does (its scene building and input commands), on a
// fresh engine and a fresh saved-data file. The engine is one per process, so tests run one at a time.
// A test fails when the game threw during its run (the engine logs it and goes on).
using System;
using System.IO;
using System.Reflection;
using System.Threading;
using Boot;
using UnityEngine;
using Xunit;
using Xunit.Sdk;

[assembly: CollectionBehavior(DisableTestParallelization = true)]
[assembly: Game.FailOnCaught]

public static class Game
{
	public static MagiTech Start(string p_scene, bool p_multi = false)
	{
		// As the start reaches a scene: the replies to the test before are dropped with its scene, and
		// the singleton view is one of a scene gone (the splash loads the first).
		while (BestHTTP.HTTPRequest.Pending > 0) Thread.Sleep(10);
		GameSingletonView._instance = new GameObject("singleton").AddComponent<GameSingletonView>();
		Host.Reset();
		Host.PrefsPath = Path.Combine(Path.GetTempPath(), "magitech-" + Guid.NewGuid() + ".json");
		ServerController.isMultiMode = p_multi;
		Scenes.Install();
		Host.BuildScene(p_scene);
		Host.Tick();
		return Scenes.app;
	}

	/// <summary>Runs input commands as the start reads them.</summary>
	public static MagiTech Run(params string[] p_commands)
	{
		foreach (string command in p_commands)
			Commands.Run(command);
		return Scenes.app;
	}

	[AttributeUsage(AttributeTargets.Assembly)]
	public class FailOnCaught : BeforeAfterTestAttribute
	{
		public override void Before(MethodInfo p_test) { Host.caught = null; }
		public override void After(MethodInfo p_test) { if (Host.caught != null) Assert.Fail("The game threw: " + Host.caught); }
	}
}
