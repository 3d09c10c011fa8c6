using System;
using System.Globalization;

// Feeds the scene from stdin: each line is "SECONDS X Y [down|up]"
public static class Program
{
	public static void Main()
	{
		SnowGlobeScene scene = new SnowGlobeScene();
		string line;
		while((line = Console.ReadLine()) != null)
		{
			string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
			if(words.Length >= 3)
			{
				scene.Run(float.Parse(words[0], CultureInfo.InvariantCulture), float.Parse(words[1], CultureInfo.InvariantCulture), float.Parse(words[2], CultureInfo.InvariantCulture), words.Length > 3 ? words[3] : "");
				Console.WriteLine(scene.State());
			}
		}
	}
}
