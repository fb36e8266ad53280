// The start: plays the engine's part for a headless run. It builds the scene "splash" (and the next
// scenes when the game loads them), runs the frame loop on the simulated clock and reads input
// commands from standard input, one a line, until the input ends. See Commands for the commands.
using System;
using UnityEngine;

namespace Boot
{
	public static class Program
	{
		public static void Main(string[] p_args)
		{
			Scenes.Install();
			Host.BuildScene("splash");
			Host.Tick();
			string line;
			while ((line = Console.ReadLine()) != null)
			{
				try
				{
					Commands.Run(line);
				}
				catch (Exception e)
				{
					Console.WriteLine("! " + line + ": " + (e.InnerException ?? e).Message);
				}
			}
			Commands.Quit();
		}
	}
}
