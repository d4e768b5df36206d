// Shared by the tests: each test starts from a fresh engine, fresh outside services and a new
// save folder, and reads what the game logged.
using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class Harness
{
	public static StringWriter log;

	public static void Reset(int width = 1024, int height = 768)
	{
		Player.Reset();
		Screen.width = width;
		Screen.height = height;
		Input.mousePosition = Vector3.zero;
		Application.platform = RuntimePlatform.Android;
		Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString());
		DM_VersionInfo.marketTarget = DM_VersionInfo.MARKET_GOOGLE_PLAY;
		VersionInfo.defaultLanguage = "en";
		VersionInfo.defaultLanguageForcedOnLoad = false;
		// A new process: the vendor plug-ins' events have no listeners left from an earlier game.
		foreach (Type t in typeof(Prime31.AmazonIAP).Assembly.GetTypes())
			if (t.Namespace == "Prime31")
				foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
					if (typeof(Delegate).IsAssignableFrom(f.FieldType))
						f.SetValue(null, null);
		FlurryAndroid.events.Clear();
		log = new StringWriter();
		Console.SetOut(log);
	}

	// Starts the program as its scene does (InitGame) and runs the first frame.
	public static DM_Main Start(int width = 1024, int height = 768)
	{
		Reset(width, height);
		return StartScene();
	}

	// The scene's InitGame and the first frame, on the engine as it is set.
	public static DM_Main StartScene()
	{
		new GameObject("Scene").AddComponent<InitGame>();
		Player.Frame();
		return DM_Main.getinstance();
	}

	public static FlashScreen Top()
	{
		ScreenManager m = ScreenManager.getinstance();
		return (FlashScreen)m.activeFactoryObjects[m.numActive - 1];
	}
}
