// The start program: boots the game on the stand-in engine, then plays the commands read from standard input.
using System;
using UnityEngine;

namespace GameStart
{
	public static class Program
	{
		public static void Main(string[] args)
		{
			Game.Boot(args);
			string line;
			while (!EngineHost.HasQuit && (line = Console.ReadLine()) != null)
				Console.Write(Game.Execute(line));
			Console.Write(Game.Execute("quit"));
		}
	}
}
