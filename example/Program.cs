// The host: plays the engine's part for one scene object and runs the engine's frames.
//   dotnet run --project example -- [--frames N] [--screen WxH] [--scene InitGame|HB_FullInit]
//       [--platform NAME] [--src PLAYER_FILE] [--url PAGE_URL]
using System;
using UnityEngine;

public static class Program
{
	public static int Main(string[] args)
	{
		string scene = "InitGame";
		int frames = 300;
		for (int i = 0; i + 1 < args.Length; i += 2)
		{
			string value = args[i + 1];
			switch (args[i])
			{
				case "--frames": frames = int.Parse(value); break;
				case "--screen": Screen.width = int.Parse(value.Split('x')[0]); Screen.height = int.Parse(value.Split('x')[1]); break;
				case "--scene": scene = value; break;
				case "--platform": Application.platform = (RuntimePlatform)Enum.Parse(typeof(RuntimePlatform), value); break;
				case "--src": Application.srcValue = value; break;
				case "--url": Application.absoluteURL = value; break;
				default: Console.Error.WriteLine("unknown option " + args[i]); return 2;
			}
		}
		GameObject go = new GameObject(scene);
		if (scene == "HB_FullInit")
			go.AddComponent<HB_FullInit>().texture = new GameObject("Background").AddComponent<GUITexture>();
		else
			go.AddComponent<InitGame>();
		int ran = Player.Run(frames);
		Console.WriteLine("Ran " + ran + " frames" + (Player.hasQuit ? "; the player quit" : ""));
		return 0;
	}
}
