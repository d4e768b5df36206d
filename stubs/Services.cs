// Stand-in for the other vendor plug-ins: Flurry analytics, Heyzap ads, the DGPlugin
// (entitlements, more games) and the packed-sprite / sprite-text renderer components. Only the
// members the game calls; services keep what they were asked, nothing leaves this machine.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class FlurryAndroid
{
	public static string sessionApiKey;
	public static bool sessionActive;
	public static List<string> events = new List<string>();

	public static void onStartSession(string apiKey, bool option1, bool option2)
	{
		sessionApiKey = apiKey;
		sessionActive = true;
	}

	public static void logEvent(string eventName, bool timed)
	{
		events.Add(eventName);
	}

	public static void onEndSession()
	{
		sessionActive = false;
	}
}

public static class HeyzapLib
{
	public static bool loaded;
	public static bool adsEnabled;
	public static int interstitialsShown;

	public static void load(bool option)
	{
		loaded = true;
	}

	public static void enableAds()
	{
		adsEnabled = true;
	}

	public static void showInterstitialAd()
	{
		interstitialsShown++;
	}
}

public delegate void DGPluginEntitlementEvent(string[] entitlements);

public class DGPlugin : MonoBehaviour
{
	public event DGPluginEntitlementEvent OnEntitlementsLoaded;
	// No entitlements on this machine.
	public string[] entitlements = new string[0];
	public static int moreGamesShown;

	public void LoadEntitlements()
	{
		if (OnEntitlementsLoaded != null)
			OnEntitlementsLoaded(entitlements);
	}

	public void ShowMoreGames()
	{
		UnityEngine.Debug.Log("More games");
		moreGamesShown++;
	}
}

public class PackedSprite : MonoBehaviour
{
	public Color color = Color.white;

	public void SetColor(Color c)
	{
		color = c;
	}
}

public class LitePackedSprite : MonoBehaviour
{
	public Color color = Color.white;

	public void SetColor(Color c)
	{
		color = c;
	}
}

// Measures its text as laid out: glyphs 0.5 * characterSize wide, lines characterSize high,
// each '\n' line word-wrapped greedily at maxWidth (no wrapping when maxWidth <= 0).
public class SpriteText : MonoBehaviour
{
	public enum Anchor_Pos
	{
		Upper_Left,
		Upper_Center,
		Upper_Right,
		Middle_Left,
		Middle_Center,
		Middle_Right,
		Lower_Left,
		Lower_Center,
		Lower_Right
	}

	public enum Alignment_Type
	{
		Left,
		Center,
		Right
	}

	public string Text;
	public float maxWidth;
	public Anchor_Pos anchor;
	public Alignment_Type alignment;
	public float characterSize;
	public Color color = Color.white;

	public void SetCharacterSize(float size)
	{
		characterSize = size;
	}

	public void SetColor(Color c)
	{
		color = c;
	}

	public Vector3 TopLeft
	{
		get { return new Vector3(0, 0, 0); }
	}

	public Vector3 BottomRight
	{
		get
		{
			List<string> lines = Lines();
			float widest = 0;
			foreach (string line in lines)
				widest = System.Math.Max(widest, Width(line));
			return new Vector3(widest, -(lines.Count * characterSize), 0);
		}
	}

	private float Width(string line)
	{
		return line.Length * 0.5f * characterSize;
	}

	// A word longer than a line stands alone on its line.
	private List<string> Lines()
	{
		List<string> lines = new List<string>();
		foreach (string paragraph in (Text ?? "").Split('\n'))
		{
			string rest = paragraph.TrimEnd('\r');
			if (maxWidth <= 0)
			{
				lines.Add(rest);
				continue;
			}
			string current = null;
			foreach (string word in rest.Split(' '))
			{
				if (current == null)
					current = word;
				else if (Width(current + " " + word) <= maxWidth)
					current = current + " " + word;
				else
				{
					lines.Add(current);
					current = word;
				}
			}
			lines.Add(current);
		}
		return lines;
	}
}
