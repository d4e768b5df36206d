// The game's play field: Game (the level, its layers, actors and camera) that DM_Game fills in,
// with its lines, actors and level events.
using UnityEngine;

[System.Serializable]
public abstract class Game : MovieClip
{
	public bool paused;
	// True while a level is loaded.
	public bool isInit;
	public bool levelEditorMode;
	public MetaLevel metaLevel;
	public MetaGame metaGame;
	public GameCamera camera = new GameCamera();
	public LevelManager levelManager;
	public AmmoManager ammoManager;
	public EnemyManager enemyManager;
	public LevelEventManager levelEventManager;
	public HeroManager heroManager;
	private Actor _player1;
	private bool _destroyAfterUpdate;

	/// <summary>
	/// Forwards to the level manager. It is null before a level loads and after Destroy. Reading it
	/// before Init throws, because levelManager is still null.
	/// </summary>
	public ActionLayer actionLayer { get { return levelManager.actionLayer; } }

	/// <summary>
	/// Must run before LoadLevel. metaGame.gameManagers must already be set, since four managers
	/// are copied from it. The LevelManager is bound to this game.
	/// </summary>
	public virtual void Init(MetaGame metaGame)
	{
		this.metaGame = metaGame;
		GameManagers managers = metaGame.gameManagers;
		ammoManager = managers.ammoManager;
		enemyManager = managers.enemyManager;
		levelEventManager = managers.levelEventManager;
		heroManager = managers.heroManager;
		levelManager = new LevelManager(this);
	}

	// Makes the level's layers and its level event, then calls LevelLoaded with the callback.
	public virtual void LoadLevel(MetaLevel metaLevel, Callback callback, object options)
	{
		this.metaLevel = metaLevel;
		// The layers are made first, so actionLayer exists. The level event manager then drops the
		// previous event and makes the one for levelEventId.
		levelManager.Load(metaLevel);
		levelEventManager.Load(metaLevel.levelEventId);
		// isInit is set before LevelLoaded, so the callback sees a loaded game.
		isInit = true;
		LevelLoaded(callback);
	}

	protected virtual void LevelLoaded(Callback c)
	{
		if (c != null)
			c.DoCallback();
	}

	public virtual void Update()
	{
		// Does nothing until a level is loaded.
		if (!isInit)
			return;
		if (_player1 != null)
		{
			// The camera eases toward the player, and the game clip is shifted by the negated
			// camera position. For example, a camera at (100, 50) puts the game at (-100, -50), so
			// a child at (100, 50) shows at the clip's origin.
			camera.Update(_player1.px, _player1.py);
			x = -camera.x;
			y = -camera.y;
		}
		// Destroying last lets the rest of this update run on an intact level.
		if (_destroyAfterUpdate)
		{
			_destroyAfterUpdate = false;
			Destroy();
		}
	}

	// The level is destroyed at the end of the next Update.
	public void DestroyAfterUpdate()
	{
		_destroyAfterUpdate = true;
	}

	/// <summary>
	/// Clears the actor lists, then removes the layers from the game. The actors' animation
	/// containers leave the tree together with the action layer that holds them.
	/// </summary>
	protected virtual void Destroy()
	{
		isInit = false;
		heroManager.RemoveAll();
		enemyManager.RemoveAll();
		ammoManager.RemoveAll();
		levelManager.Unload();
		metaLevel = null;
		_player1 = null;
	}

	public Actor GetPlayer1()
	{
		return _player1;
	}

	/// <summary>
	/// The hero is made through heroManager, so it is listed as active and UpdateAllActorColision
	/// covers it. The cast throws if the factory returns a type other than Hero. A level must be
	/// loaded, or actionLayer is null.
	/// </summary>
	public Actor AddPlayerFromMeta(MetaMKActor meta, bool isPlayer1)
	{
		Hero hero = (Hero)heroManager.Create(meta.id);
		hero.metaHero = meta.metaHero;
		hero.px = meta.x;
		hero.py = meta.y;
		actionLayer.addChild(hero.animationContainer);
		// Only player 1 becomes the camera target in Update.
		if (isPlayer1)
			_player1 = hero;
		return hero;
	}

	/// <summary>
	/// Heroes are tested first, then enemies, each against every line of the action layer. Ammo is
	/// not tested.
	/// </summary>
	public void UpdateAllActorColision()
	{
		foreach (Actor a in heroManager.activeFactoryObjects)
			a.UpdateColision(actionLayer.lines);
		foreach (Actor a in enemyManager.activeFactoryObjects)
			a.UpdateColision(actionLayer.lines);
	}

	public abstract void CreateInGame();
	public abstract void CreateDelay5();
	public abstract void ShowTuto();
	public abstract void HideTuto();
	public abstract void CloseAllScreen();
	public abstract void AddCash(double n);
	public abstract void AddKill();
	public abstract int numComboRank { get; }
	public abstract int numHeadShotRank { get; }
	public abstract void DestroyAndCall(Callback c);
	public abstract void PauseGame();
	public abstract void RefreshQuality();
	public abstract void Add2ndFloor();
	public abstract void remove2ndFloor();
	public abstract void AddRicochetFloor();
	public abstract void RemoveRicochetFloor();
	public abstract void StartLevel();
	public abstract bool AllEnemyDead();
	public abstract void FinishLevel();
	public abstract void GameOverLevel();
	public abstract void AbortLevel();
	public abstract void ShowDialog(MetaDialog metaDialog, Callback callback);
	public abstract int enemyActive { get; }
	public abstract int enemyAmmoActive { get; }
	public abstract bool isDialogActive { get; }
	public abstract MetaGameProgress metaGameProgess { get; }
	public abstract DM_Main main { get; }
	public abstract bool started { get; }
	public abstract bool completed { get; }
	public abstract IngameScreen ingame { get; }
	public abstract Line floorLine { get; }
	public abstract LineArray floorArray { get; }
	public abstract Line floorLine2 { get; set; }
	public abstract DM_MetaLevel DMMetaLevel { get; }
}

public class GameCamera
{
	public float x;
	public float y;
	public float easeX = 1;
	public float easeY = 1;
	public float easeZoom = 1;

	public void SetEase(float easeX, float easeY, float easeZoom)
	{
		this.easeX = easeX;
		this.easeY = easeY;
		this.easeZoom = easeZoom;
	}

	// Goes the ease's share of the way to the target on each update.
	public void Update(float targetX, float targetY)
	{
		// Ease is the share of the remaining distance covered per call. For example, with x = 0,
		// target 100 and ease 0.25, x becomes 25, then 43.75. An ease of 1 jumps straight to the
		// target; an ease of 0 never moves.
		x += (targetX - x) * easeX;
		y += (targetY - y) * easeY;
	}
}

public class LevelManager
{
	private Game _game;
	/// <summary>
	/// Index 0 is the background layer, which DM_LevelEvent.PlaceGradient relies on.
	/// </summary>
	private UnityScript.Lang.Array _layers = new UnityScript.Lang.Array();
	public ActionLayer actionLayer;

	public LevelManager(Game game)
	{
		_game = game;
	}

	// The level's layers, back to front: background, action, foreground.
	public void Load(MetaLevel metaLevel)
	{
		// Unloading first keeps a reload from stacking a second set of layers.
		Unload();
		actionLayer = new ActionLayer();
		_layers.push(new MovieClip());
		_layers.push(actionLayer);
		_layers.push(new MovieClip());
		// The layers are appended after any children the game already has, in list order.
		foreach (DisplayObject layer in _layers)
			_game.addChild(layer);
	}

	public void Unload()
	{
		// removeChild ignores a layer that is not a child, so calling Unload twice is harmless.
		foreach (DisplayObject layer in _layers)
			_game.removeChild(layer);
		_layers.Clear();
		actionLayer = null;
	}

	/// <summary>
	/// Returns the live array, not a copy.
	/// </summary>
	public UnityScript.Lang.Array GetAllLayers()
	{
		return _layers;
	}
}

// The layer the actors play in, with the lines they stand on.
public class ActionLayer : MovieClip
{
	public LineArray lines = new LineArray();

	public void AddLine(Line line)
	{
		// Removing before pushing prevents duplicates. Re-adding a line moves it to the end, which
		// decides ties in Actor.UpdateColision.
		lines.RemoveObject(line);
		lines.push(line);
	}

	public void RemoveLine(Line line)
	{
		lines.RemoveObject(line);
	}
}

public class Line
{
	public float x1;
	public float x2;
	public float y1;
	public float y2;
	private float _slope;

	/// <summary>
	/// Note the argument order: both x values come first, then both y values.
	/// </summary>
	public Line(float x1, float x2, float y1, float y2)
	{
		this.x1 = x1;
		this.x2 = x2;
		this.y1 = y1;
		this.y2 = y2;
		ReInit();
	}

	// Recomputes what the ends give; called after they move.
	public void ReInit()
	{
		// A vertical line gets slope 0, so GetYAt returns y1 everywhere.
		_slope = x2 == x1 ? 0 : (y2 - y1) / (x2 - x1);
	}

	public float GetYAt(float x)
	{
		// For example, a line with x1 = 0, x2 = 100, y1 = 10 and y2 = 30 has slope 0.2, so
		// GetYAt(50) = 20. GetYAt does not clamp: it extrapolates past the ends.
		return y1 + (x - x1) * _slope;
	}
}

public class LineArray : UnityScript.Lang.Array
{
}

public class PhysicManager
{
	private static PhysicManager _instance;

	/// <summary>
	/// The last PhysicManager constructed becomes the instance; getinstance returns null before any
	/// is made.
	/// </summary>
	public PhysicManager(Game game, PhysicFactory factory)
	{
		_instance = this;
	}

	public static PhysicManager getinstance()
	{
		return _instance;
	}

	public Line CreateLine(float x1, float x2, float y1, float y2, bool isWall, bool isOneWay)
	{
		return new Line(x1, x2, y1, y2);
	}
}

public class PhysicFactory
{
}

public class Actor
{
	public float px;
	public float py;
	public MovieClip animationContainer = new MovieClip();
	public Line floor;

	// Stands on the nearest line under its feet; of lines at the same height, the last added.
	public void UpdateColision(LineArray lines)
	{
		// Reset on each call, so an actor with no line under it ends with a null floor.
		floor = null;
		foreach (Line l in lines)
		{
			// A line counts only when px lies within [x1, x2], ends included, and its y at px is
			// not below py. A line stored with x1 greater than x2 never matches.
			if (px < l.x1 || px > l.x2 || l.GetYAt(px) < py)
				continue;
			// Keeps the smallest y, and <= lets a later line win a tie. For example, with py = 100
			// and lines at 120 and 150, the floor is 120. A line at 90 was already skipped.
			if (floor == null || l.GetYAt(px) <= floor.GetYAt(px))
				floor = l;
		}
	}
}

public class Hero : Actor
{
	public MetaHero metaHero;
}

public class LevelEvent
{
	public Game game;
}

public class DM_LevelEvent : LevelEvent
{
	private ShapeObject _gradient;

	// Keeps the background gradient in view: it goes where the camera looks.
	public virtual void PlaceGradient()
	{
		// Made once, on the first call, in the background layer (layer 0). This needs game to be
		// set and a level to be loaded.
		if (_gradient == null)
		{
			_gradient = new ShapeObject(1024, 768);
			((DisplayObjectContainer)game.levelManager.GetAllLayers()[0]).addChild(_gradient);
		}
		// Cancels the game clip's -camera shift from Game.Update, so the gradient stays at the
		// same place relative to the game's parent.
		_gradient.x = game.camera.x;
		_gradient.y = game.camera.y;
	}
}

public class LevelEventManager : FactoryObjectManager
{
	private LevelEvent _current;

	public LevelEventManager(Game game, LevelEventFactory factory) : base(game, factory)
	{
	}

	/// <summary>
	/// Only one event is tracked: RemoveAll drops the previous one. If the factory returns null,
	/// setting game throws. DM_LevelEventFactory returns a DM_LevelEvent for any id.
	/// </summary>
	public void Load(int levelEventId)
	{
		RemoveAll();
		_current = (LevelEvent)Create(levelEventId);
		_current.game = _game;
	}

	public LevelEvent GetCurrentLevelEvent()
	{
		return _current;
	}
}

public class LevelEventFactory : Factory
{
}

public class DM_LevelEventFactory : LevelEventFactory
{
	public override object Create(int id)
	{
		return new DM_LevelEvent();
	}
}
