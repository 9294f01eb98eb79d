// The host's text screen: launches the Android head's MainActivity and reads commands from standard input.
using System;

namespace AndroidHost
{
	public static class Program
	{
		public static void Main(string[] args)
		{
			var screen = Screen.Launch(typeof(BeldaRo.Droid.MainActivity));
			Console.WriteLine(screen.Render());
			string line;
			while (!screen.Quitting && (line = Console.ReadLine()) != null)
			{
				if (line.Trim() == "quit")
				{
					break;
				}
				try
				{
					screen.Execute(line);
				}
				catch (InvalidOperationException ex)
				{
					Console.WriteLine("! " + ex.Message);
				}
				Console.WriteLine(screen.Render());
			}
		}
	}
}
