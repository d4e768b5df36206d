// The game's data: levels, dialogs, the player's progress and the file it is saved in, trophies.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using UnityEngine;

public class MetaGame
{
	public bool debug;
	/// <summary>
	/// Not set by the constructor; Game.Init needs it set.
	/// </summary>
	public GameManagers gameManagers;
	public int width;
	public int height;

	public MetaGame(int width, int height)
	{
		this.width = width;
		this.height = height;
	}
}

public class MetaLevel
{
	public int id;
	public int levelEventId;

	public MetaLevel(int id, int levelEventId)
	{
		this.id = id;
		this.levelEventId = levelEventId;
	}
}

public class DM_MetaLevel : MetaLevel
{
	public DM_MetaLevel(int id, int levelEventId) : base(id, levelEventId) { }
}

public class AllMetaLevels
{
	// The level played behind the title screen; its level event 1 keeps the hero hidden.
	public static DM_MetaLevel LevelScreen;
	/// <summary>
	/// Here the index matches the level id: LevelScreen is 0, and level 1 uses event 2.
	/// </summary>
	public static UnityScript.Lang.Array levels;

	public static void Init(Game game)
	{
		// Each Init makes new level objects and a new array.
		LevelScreen = new DM_MetaLevel(0, 1);
		levels = new UnityScript.Lang.Array();
		levels.push(LevelScreen);
		levels.push(new DM_MetaLevel(1, 2));
	}
}

public class MetaDialog
{
	public int[] textIds;

	public MetaDialog(params int[] textIds)
	{
		this.textIds = textIds;
	}
}

public class MetaDialogEnum
{
	public static MetaDialog INTRO;

	public static void Init()
	{
		// INTRO stays null until this runs.
		INTRO = new MetaDialog(DM_TextFactory.ID_DIALOG_INTRO_1, DM_TextFactory.ID_DIALOG_INTRO_2);
	}
}

// An actor to be made: which one, from what meta, and where.
public class MetaMKActor
{
	public int id;
	public MetaHero metaHero;
	public float x;
	public float y;

	public MetaMKActor(int id, MetaHero metaHero, float x, float y)
	{
		this.id = id;
		this.metaHero = metaHero;
		this.x = x;
		this.y = y;
	}
}

/// <summary>
/// Saved and loaded as JSON by FileManager, public fields included.
/// </summary>
public class MetaGameProgress
{
	public int cash;
	public int kills;
	public MetaStory metaStory = new MetaStory();
	public MetaHero metaHero = new MetaHero();
	/// <summary>
	/// Trophy ids, kept free of duplicates by BestowAchievement.
	/// </summary>
	public List<int> trophies = new List<int>();
}

public class MetaStory
{
	public int numComboRank;
	public int numHeadShotRank;
}

public class MetaHero
{
	public MetaPerso metaPerso = new MetaPerso();
}

public class MetaPerso
{
	public MetaInventory metaInventory = new MetaInventory();
}

public class MetaInventory
{
	public MetaItem equippedCargo = new MetaItem();
}

public class MetaItem
{
	public int id;
}

public class GameProgress
{
	public MetaGameProgress metaProgress = new MetaGameProgress();
}

public class DM_GameProgress : GameProgress
{
	public static DM_GameProgress getgameProgess()
	{
		// The cast needs the selected slot to come from DM_GameProgressFactory. With no slot
		// selected, it returns null.
		return (DM_GameProgress)FileManager.getinstance().selectedProgress;
	}
}

public class GameProgressFactory
{
	public virtual GameProgress Create()
	{
		return new GameProgress();
	}
}

public class DM_GameProgressFactory : GameProgressFactory
{
	public override GameProgress Create()
	{
		return new DM_GameProgress();
	}
}

// The progress slots, read from the save files when made and written by SaveToExternalAPI.
public class FileManager
{
	private static FileManager _instance;
	/// <summary>
	/// System.Text.Json skips fields unless IncludeFields is set, and these classes keep their data
	/// in public fields.
	/// </summary>
	private static JsonSerializerOptions _json = new JsonSerializerOptions { IncludeFields = true };
	private string _name;
	private GameProgress[] _slots;
	public GameProgress selectedProgress;

	public FileManager(MainGame main, GameProgressFactory factory, int numSlots, string name)
	{
		_instance = this;
		_name = name;
		_slots = new GameProgress[numSlots];
		for (int i = 0; i < numSlots; i++)
		{
			// The slot is made by the factory, and only its metaProgress is replaced from the
			// file, so the slot keeps the factory's type. A missing file leaves default progress;
			// malformed JSON throws from this constructor.
			_slots[i] = factory.Create();
			if (File.Exists(GetPath(i)))
				_slots[i].metaProgress = JsonSerializer.Deserialize<MetaGameProgress>(File.ReadAllText(GetPath(i)), _json);
		}
	}

	public static FileManager getinstance()
	{
		return _instance;
	}

	public GameProgress GetGameProgress(int slot)
	{
		// A slot index out of range throws.
		return _slots[slot];
	}

	public void SelectGameProgress(GameProgress progress)
	{
		// Stored by reference; AchievementManager and DM_GameProgress read it.
		selectedProgress = progress;
	}

	public void SaveToExternalAPI()
	{
		// Does nothing when the folder already exists.
		Directory.CreateDirectory(Application.persistentDataPath);
		// Writes every slot, not only the selected one.
		for (int i = 0; i < _slots.Length; i++)
			File.WriteAllText(GetPath(i), JsonSerializer.Serialize(_slots[i].metaProgress, _json));
	}

	private string GetPath(int slot)
	{
		// For example, name "save" and slot 2 give "save2.json" in the persistent data folder.
		return Path.Combine(Application.persistentDataPath, _name + slot + ".json");
	}
}

public class MetaTrophy
{
	public int id;

	public MetaTrophy(int id)
	{
		this.id = id;
	}
}

public class MetaTrophyEnum
{
	public static MetaTrophy TROPHY_14 = new MetaTrophy(14);
	public static MetaTrophy TROPHY_15 = new MetaTrophy(15);
	public static MetaTrophy TROPHY_16 = new MetaTrophy(16);
	public static MetaTrophy TROPHY_17 = new MetaTrophy(17);
	public static MetaTrophy TROPHY_18 = new MetaTrophy(18);
}

public class AchievementManager
{
	private static AchievementManager _instance;

	public static AchievementManager getinstance()
	{
		if (_instance == null)
			_instance = new AchievementManager();
		return _instance;
	}

	// A trophy is bestowed once; it is kept in the selected progress.
	public void BestowAchievement(MetaTrophy trophy)
	{
		// A progress must be selected, or this throws.
		List<int> trophies = FileManager.getinstance().selectedProgress.metaProgress.trophies;
		// A trophy already held returns early, without the log line.
		if (trophies.Contains(trophy.id))
			return;
		trophies.Add(trophy.id);
		Debug.Log("Achievement " + trophy.id);
	}
}

public class GameConstants
{
	// The share of cash added by each cargo, by cargo id.
	private static float[] CASH_MODIFIERS = { 0f, 0.1f, 0.25f, 0.5f };

	public static float GetCashModifier(int cargoId)
	{
		// For example, cargo 2 gives 0.25; ids out of range, such as -1 or 4, give 0.
		return cargoId >= 0 && cargoId < CASH_MODIFIERS.Length ? CASH_MODIFIERS[cargoId] : 0f;
	}
}
