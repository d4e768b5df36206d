// The program's start and its main clip: FlashManager builds the stage with DM_Main on it, and
// MainGame is the base that DM_Main fills in.
using UnityEngine;

// The component of the "FlashManager" prefab that InitGame loads: it starts the program and runs
// it every frame.
public class FlashManager : MonoBehaviour
{
	public MovieClip stage;
	private DM_Main _main;
	private DisplayObjectRenderer _renderer;

	public void Start()
	{
		stage = new MovieClip();
		_main = new DM_Main();
		stage.addChild(_main);
		_renderer = gameObject.AddComponent<DisplayObjectRenderer>();
		_renderer.displayObject = stage;
		_main.Init();
	}

	public void Update()
	{
		_main.Update();
		_renderer.Draw();
	}
}

[System.Serializable]
public class MainGame : MovieClip
{
	protected Game _game;
	protected AnimationManager _animMgr;
	protected Jukebox _jukeBox;
	protected ScreenManager _screenMgr;
	protected PhysicManager _physicMgr;
	protected GameManagers _gameManagers;
	protected MetaGame _metaGame;

	protected virtual void CreateManagers()
	{
	}

	// FileManager, made with the managers, reads the saved progress as it is made.
	public virtual void Init()
	{
		CreateManagers();
		afterSavedFiledRetreived();
	}

	public virtual void Update()
	{
		_game.Update();
	}

	public virtual void onConnect() { }
	public virtual void onScoreReceived() { }
	public virtual void FailTransaction() { }
	public virtual void OnLoadEntitlements(string[] a) { }
	protected virtual void onItemPurchasedSuccess() { }
	public virtual void AfterIntro() { }
	protected virtual void afterSavedFiledRetreived() { }
	public virtual void LaunchGame(MetaLevel metaLevel) { }
	public virtual void LevelLoaded(bool createHero) { }

	public void ClearAllCaches()
	{
		PrefabManager.getInstance().ClearCache();
	}

	public virtual void Destroy()
	{
		ClearAllCaches();
		if (parent != null)
			parent.removeChild(this);
	}
}
