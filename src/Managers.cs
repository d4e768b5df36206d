// The managers that make the game's objects through their factories and keep the active ones.
using UnityEngine;

public class Factory
{
	/// <summary>
	/// The base factory returns null for every id; subclasses override it.
	/// </summary>
	public virtual object Create(int id)
	{
		return null;
	}
}

/// <summary>
/// Keeps two parallel arrays: the object and the id it was made with share an index. Create, Remove
/// and RemoveAll keep them in step.
/// </summary>
public class FactoryObjectManager
{
	protected Game _game;
	protected Factory _factory;
	/// <summary>
	/// Public, but adding or removing through it directly leaves _activeIds out of step.
	/// </summary>
	public UnityScript.Lang.Array activeFactoryObjects = new UnityScript.Lang.Array();
	private UnityScript.Lang.Array _activeIds = new UnityScript.Lang.Array();

	public FactoryObjectManager(Game game, Factory factory)
	{
		_game = game;
		_factory = factory;
	}

	public int numActive { get { return activeFactoryObjects.length; } }

	public object Create(int id)
	{
		// The result is listed even when it is null.
		object o = _factory.Create(id);
		activeFactoryObjects.push(o);
		_activeIds.push(id);
		return o;
	}

	public void Remove(object o)
	{
		// Matches by reference and removes only the first match. An object that is not listed is
		// ignored.
		for (int i = 0; i < activeFactoryObjects.length; i++)
		{
			if (activeFactoryObjects[i] == o)
			{
				activeFactoryObjects.RemoveAt(i);
				_activeIds.RemoveAt(i);
				return;
			}
		}
	}

	public void RemoveAll()
	{
		// Only empties the lists; the objects are not detached from the display tree here.
		activeFactoryObjects.Clear();
		_activeIds.Clear();
	}

	public object GetActiveById(int id)
	{
		// Returns the earliest still-active object made with this id, or null if there is none.
		for (int i = 0; i < _activeIds.length; i++)
			if ((int)_activeIds[i] == id)
				return activeFactoryObjects[i];
		return null;
	}

	public int GetNbActiveById(int id)
	{
		// For example, active ids [0, 0, 1] give 2 for id 0.
		int n = 0;
		foreach (int activeId in _activeIds)
			if (activeId == id)
				n++;
		return n;
	}
}

public class AnimationManager : FactoryObjectManager
{
	private static AnimationManager _instance;

	/// <summary>
	/// Has no game. The last one constructed becomes the instance.
	/// </summary>
	public AnimationManager(AnimationFactory factory) : base(null, factory)
	{
		_instance = this;
	}

	public static AnimationManager getinstance()
	{
		return _instance;
	}
}

public class AnimationFactory : Factory
{
}

public class DM_AnimationFactory : AnimationFactory
{
	public const int ID_CURSOR_CROSSHAIR = 0;

	// The art is not here: each animation is an empty clip standing in for it.
	public override object Create(int id)
	{
		// Every id gives a new clip, and Create lists it as active until it is removed.
		return new MovieClip();
	}
}

public class Jukebox : FactoryObjectManager
{
	/// <summary>
	/// DM_SfxFactory does not override Create, so its objects come out null.
	/// </summary>
	public Jukebox(SfxFactory factory) : base(null, factory) { }
}

public class SfxFactory : Factory { }
public class DM_SfxFactory : SfxFactory { }

public class AmmoManager : FactoryObjectManager
{
	public AmmoManager(Game game, Factory factory) : base(game, factory) { }
}

public class DM_AmmoManager : AmmoManager
{
	public DM_AmmoManager(Game game, DM_AmmoFactory factory) : base(game, factory) { }
}

public class DM_AmmoFactory : Factory
{
	public const int ID_MISSILE_AMMO = 0;
	public const int ID_COCKTAIL_AMMO = 1;

	public override object Create(int id)
	{
		// Returns an Actor whatever the id.
		return new Actor();
	}
}

public class EnemyManager : FactoryObjectManager
{
	public EnemyManager(Game game, Factory factory) : base(game, factory) { }
}

public class DM_EnemyManager : EnemyManager
{
	public DM_EnemyManager(Game game, DM_EnemyFactory factory) : base(game, factory) { }

	public int numEnemies { get { return numActive; } }

	// A wave of five thugs coming in from the right, on the hero's floor.
	public void CreateThugs5()
	{
		// For i from 0 to 4, px is 600, 680, 760, 840 and 920. Player 1 must exist, or reading its
		// py throws. Each thug is listed under ID_THUG, so GetNbActiveById(ID_THUG) counts them.
		for (int i = 0; i < 5; i++)
		{
			Actor thug = (Actor)Create(DM_EnemyFactory.ID_THUG);
			thug.px = 600 + i * 80;
			thug.py = _game.GetPlayer1().py;
			_game.actionLayer.addChild(thug.animationContainer);
		}
	}

	public void KillAll()
	{
		// Containers are detached before RemoveAll drops the references to their actors.
		foreach (Actor enemy in activeFactoryObjects)
		{
			if (enemy.animationContainer.parent != null)
				enemy.animationContainer.parent.removeChild(enemy.animationContainer);
		}
		RemoveAll();
	}
}

public class DM_EnemyFactory : Factory
{
	public const int ID_THUG = 0;

	public override object Create(int id)
	{
		return new Actor();
	}
}

public class HeroManager : FactoryObjectManager
{
	public HeroManager(Game game, Factory factory) : base(game, factory) { }
}

public class DM_HeroManager : HeroManager
{
	public DM_HeroManager(Game game, DM_HeroFactory factory) : base(game, factory) { }

	/// <summary>
	/// Only describes the hero; Game.AddPlayerFromMeta makes it.
	/// </summary>
	public MetaMKActor CreateMetaHero(MetaHero metaHero, float x, float y)
	{
		return new MetaMKActor(DM_HeroFactory.ID_HERO, metaHero, x, y);
	}
}

public class DM_HeroFactory : Factory
{
	public const int ID_HERO = 0;

	public override object Create(int id)
	{
		// Returns a Hero, so the cast in Game.AddPlayerFromMeta holds.
		return new Hero();
	}
}

public class BehaviorManager : FactoryObjectManager
{
	public BehaviorManager(Game game, Factory factory) : base(game, factory) { }
}

public class DM_BehaviorManager : BehaviorManager
{
	public DM_BehaviorManager(Game game, DM_BehaviorFactory factory) : base(game, factory) { }
}

/// <summary>
/// No override, so Create returns null for every id.
/// </summary>
public class DM_BehaviorFactory : Factory { }

public class GameEffectManager : FactoryObjectManager
{
	public GameEffectManager(Game game, Factory factory) : base(game, factory) { }
}

public class DM_GameEffectManager : GameEffectManager
{
	public DM_GameEffectManager(Game game, DM_GameEffectFactory factory) : base(game, factory) { }
}

public class DM_GameEffectFactory : Factory { }

public class ItemManager : FactoryObjectManager
{
	public ItemManager(Game game, Factory factory) : base(game, factory) { }
}

public class DM_ItemManager : ItemManager
{
	public DM_ItemManager(Game game, DM_ItemFactory factory) : base(game, factory) { }
}

public class DM_ItemFactory : Factory { }

public class WeaponManager : FactoryObjectManager
{
	public WeaponManager(Game game, Factory factory) : base(game, factory) { }
}

public class SK_WeaponManager : WeaponManager
{
	public SK_WeaponManager(Game game, SK_WeaponFactory factory) : base(game, factory) { }
}

public class SK_WeaponFactory : Factory { }

public class SpeedManager { }

public class TeamFactory { }

public class MetaManager : FactoryObjectManager
{
	private static MetaManager _instance;

	public MetaManager(Game game, Factory factory) : base(game, factory)
	{
		// The last one constructed becomes the instance.
		_instance = this;
	}

	public static MetaManager getinstance()
	{
		return _instance;
	}

	public MetaGame CreateMetaGame(int width, int height)
	{
		// gameManagers is left null; it must be set before Game.Init reads it.
		return new MetaGame(width, height);
	}
}

public class DM_MetaManager : MetaManager
{
	public DM_MetaManager(Game game, DM_MetaFactory factory) : base(game, factory) { }
}

public class DM_MetaFactory : Factory { }

public class GameManagers
{
	public AmmoManager ammoManager;
	public BehaviorManager behaviorManager;
	public GameEffectManager gameEffectManager;
	public EnemyManager enemyManager;
	public LevelEventManager levelEventManager;
	public HeroManager heroManager;
	public ItemManager itemManager;
	public MetaManager metaManager;
	public SpeedManager speedManager;
	public WeaponManager weaponManager;
	public TeamFactory teamFactory;

	/// <summary>
	/// Game.Init copies the ammo, enemy, level event and hero managers from here.
	/// </summary>
	public GameManagers(AmmoManager ammo, BehaviorManager behavior, GameEffectManager effect, EnemyManager enemy, LevelEventManager levelEvent, HeroManager hero, ItemManager item, MetaManager meta, SpeedManager speed, WeaponManager weapon, TeamFactory teamFactory)
	{
		ammoManager = ammo;
		behaviorManager = behavior;
		gameEffectManager = effect;
		enemyManager = enemy;
		levelEventManager = levelEvent;
		heroManager = hero;
		itemManager = item;
		metaManager = meta;
		speedManager = speed;
		weaponManager = weapon;
		this.teamFactory = teamFactory;
	}
}

// The crosshair that follows the mouse over the stage.
public class CursorManager
{
	private DisplayObjectContainer _stage;
	private MovieClip _cursor;
	public int defaultAnimId;

	public CursorManager(DisplayObjectContainer stage)
	{
		_stage = stage;
	}

	public void SwitchToDefault()
	{
		// The old clip leaves the stage, but it stays in AnimationManager's active list.
		if (_cursor != null)
			_stage.removeChild(_cursor);
		// An AnimationManager must exist first, and its factory must return a MovieClip.
		_cursor = (MovieClip)AnimationManager.getinstance().Create(defaultAnimId);
		_stage.addChild(_cursor);
	}

	// Screen y grows upward and stage y downward. The cursor is hidden while the game is paused.
	public void Update(Game game)
	{
		// SwitchToDefault must have run first. For example, with Screen.height 768, a mouse y of
		// 700 puts the cursor at stage y 68.
		_cursor.x = Input.mousePosition.x;
		_cursor.y = Screen.height - Input.mousePosition.y;
		_cursor.visible = !game.paused;
	}
}

public class DM_Debug
{
	/// <summary>
	/// Null until Init runs.
	/// </summary>
	public static Game game;

	// Keeps the game for the debug tools.
	public static void Init(Game g)
	{
		game = g;
	}
}
