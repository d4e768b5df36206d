// The game's own small pieces that every file uses: callbacks, the callables made from methods,
// Flash-style helpers and the build's settings.
using System;

[System.Serializable]
public class Callback
{
	private Boo.Lang.ICallable _callable;
	private object _owner;
	private UnityScript.Lang.Array _args;

	public Callback(Boo.Lang.ICallable callable, object owner, UnityScript.Lang.Array args)
	{
		_callable = callable;
		_owner = owner;
		_args = args;
	}

	// Calls the callable with the arguments given at construction (none when they were null).
	public virtual object DoCallback()
	{
		object[] args = new object[_args == null ? 0 : _args.length];
		for (int i = 0; i < args.Length; i++)
			args[i] = _args[i];
		return _callable.Call(args);
	}
}

namespace CompilerGenerated
{
	// Callables made from a method, as the compiler made them for `new Callback(method, ...)`.
	public sealed class VoidCallable : Boo.Lang.ICallable
	{
		private readonly Action _method;
		public VoidCallable(Action method) { _method = method; }
		public object Call(object[] args) { _method(); return null; }
	}

	public sealed class BoolCallable : Boo.Lang.ICallable
	{
		private readonly Action<bool> _method;
		public BoolCallable(Action<bool> method) { _method = method; }
		public object Call(object[] args) { _method((bool)args[0]); return null; }
	}

	public sealed class MetaLevelCallable : Boo.Lang.ICallable
	{
		private readonly Action<global::MetaLevel> _method;
		public MetaLevelCallable(Action<global::MetaLevel> method) { _method = method; }
		public object Call(object[] args) { _method((global::MetaLevel)args[0]); return null; }
	}
}

// What a clicked button hands to its handler; the handlers here do not read it.
public class FlashEvent
{
}

public class FlashUtils
{
	public static UnityScript.Lang.Array mySplit(string text, string separator)
	{
		return new UnityScript.Lang.Array(text.Split(new string[] { separator }, StringSplitOptions.None));
	}
}

// Flash's Math, which the scripts call in place of System.Math.
public class Math
{
	public const double PI = System.Math.PI;
	public static double floor(double v) { return System.Math.Floor(v); }
	// Flash rounds halves up: round(-2.5) is -2.
	public static double round(double v) { return System.Math.Floor(v + 0.5); }
}

public class Keyboard
{
	public const int BACKSPACE = 8;
	public const int ENTER = 13;
	public const int SPACE = 32;
}

public class VersionInfo
{
	public static float resolutionResizeTexture = 1f;
	public static string defaultLanguage = "en";
	// When set, the texts load in defaultLanguage even if the device speaks another one.
	public static bool defaultLanguageForcedOnLoad = false;
}

public class DM_VersionInfo
{
	public const int MARKET_AMAZON = 1;
	public const int MARKET_GOOGLE_PLAY = 2;
	// The store this build is for; any other value is neither.
	public static int marketTarget = MARKET_GOOGLE_PLAY;
}
