// Test helper: starts the game the way the start does (its scene building and input commands), on a
// fresh engine and a fresh saved-data file. The engine is one per process, so tests run one at a time.
using System;
using System.IO;
using Boot;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class Game
{
	public static MagiTech Start(string p_scene, bool p_multi = false)
	{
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
}
