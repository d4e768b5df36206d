// The screens over the game: FlashScreen and each screen the game shows, made by id through
// DM_ScreenFactory and kept by ScreenManager.
using System;

public class FlashScreen : MovieClip
{
	public const int STATE_IN = 0;
	public const int STATE_IDLE = 1;
	public const int STATE_OUT = 2;
	// How many frames a screen takes to come in or go out.
	public static int TRANSITION_FRAMES = 10;
	public int state = STATE_IDLE;
	private int _frames;

	public virtual void Open(bool transition)
	{
		state = transition ? STATE_IN : STATE_IDLE;
		_frames = TRANSITION_FRAMES;
	}

	public virtual void Close(bool transition)
	{
		if (!transition)
		{
			ScreenManager.getinstance().RemoveScreen(this);
			return;
		}
		state = STATE_OUT;
		_frames = TRANSITION_FRAMES;
	}

	// Runs once a frame while the screen is drawn: it ends a transition that is over.
	public override void onEnterFrame()
	{
		if (state == STATE_IDLE || --_frames > 0)
			return;
		if (state == STATE_IN)
			state = STATE_IDLE;
		else
			ScreenManager.getinstance().RemoveScreen(this);
	}

	public virtual void Refresh() { }
	public virtual void OnRemoved() { }

	public virtual void onClickBack(FlashEvent e)
	{
		Close(true);
	}
}

public class ScreenManager : FactoryObjectManager
{
	private static ScreenManager _instance;
	private DisplayObjectContainer _container;

	public ScreenManager(MainGame main, DisplayObjectContainer container, ScreenFactory factory, Game game) : base(game, factory)
	{
		_instance = this;
		_container = container;
	}

	public static ScreenManager getinstance()
	{
		return _instance;
	}

	public FlashScreen ShowScreen(int id)
	{
		return ShowScreen(id, false, true);
	}

	// unique: an active screen of that id is given back instead of a second one.
	// transition: the screen comes in before it is idle.
	public FlashScreen ShowScreen(int id, bool unique, bool transition)
	{
		FlashScreen screen = unique ? (FlashScreen)GetActiveById(id) : null;
		if (screen != null)
			return screen;
		screen = (FlashScreen)Create(id);
		screen.Open(transition);
		_container.addChild(screen);
		return screen;
	}

	public void RemoveScreen(FlashScreen screen)
	{
		Remove(screen);
		_container.removeChild(screen);
		screen.OnRemoved();
	}

	public void RefreshAll()
	{
		foreach (FlashScreen s in activeFactoryObjects)
			s.Refresh();
	}
}

public class ScreenFactory : Factory
{
}

public class DM_ScreenFactory : ScreenFactory
{
	public const int ID_TITLE_SCREEN = 0;
	public const int ID_MSGBOX_SCREEN = 1;
	public const int ID_INGAME_SCREEN = 2;
	public const int ID_TUTO_SCREEN = 3;
	public const int ID_PAUSE_SCREEN = 4;
	public const int ID_MISSIONCOMPLETED_SCREEN = 5;
	public const int ID_MISSIONFAILED_SCREEN = 6;
	public const int ID_MENUBOTTOM_SCREEN = 7;
	public const int ID_DIALOG_SCREEN = 8;
	public const int ID_MENUTOP_SCREEN = 9;
	public const int ID_CREDIT_SCREEN = 10;
	public const int ID_MISSION_SCREEN = 11;
	public const int ID_ACHIEVEMENT_SCREEN = 12;
	public const int ID_ABORTPOP_SCREEN = 13;
	public const int ID_DELIVERYPOINT_SCREEN = 14;

	// By id.
	private static Type[] SCREENS = {
		typeof(TitleScreen), typeof(QuestionBoxScreen), typeof(IngameScreen), typeof(TutoScreen),
		typeof(PauseScreen), typeof(MissionCompletedScreen), typeof(MissionFailedScreen), typeof(MenuBottomScreen),
		typeof(DialogScreen), typeof(MenuTopScreen), typeof(CreditScreen), typeof(MissionScreen),
		typeof(AchievementScreen), typeof(AbortPopScreen), typeof(DeliveryPointScreen)
	};

	public override object Create(int id)
	{
		return Activator.CreateInstance(SCREENS[id]);
	}
}

public class TitleScreen : FlashScreen
{
	public void Idle()
	{
		state = STATE_IDLE;
	}
}

public class QuestionBoxScreen : FlashScreen
{
	// Shows the buttons that the callbacks given call for.
	public const int TYPE_AUTO = 0;
	public TextField message = new TextField(600, 200);
	private Callback _yes;
	private Callback _no;

	public QuestionBoxScreen()
	{
		message.align = "c";
		addChild(message);
	}

	public void InitMsgBox(int msgId, Callback yes, Callback no, int size, int type)
	{
		InitMsgBoxWithString(TextFactory.getinstance().GetText(msgId), yes, no);
		message.size = size;
	}

	public void InitMsgBoxWithString(string text, Callback yes, Callback no)
	{
		message.text = text;
		_yes = yes;
		_no = no;
	}

	public void onYes(FlashEvent e)
	{
		Close(true);
		if (_yes != null)
			_yes.DoCallback();
	}

	public void onNo(FlashEvent e)
	{
		Close(true);
		if (_no != null)
			_no.DoCallback();
	}
}

public class DialogScreen : FlashScreen
{
	// The dialog shown; null once it has ended.
	public MetaDialog metaInfo;
	public TextField line = new TextField(800, 120);
	private Callback _callback;
	private int _line;

	public DialogScreen()
	{
		addChild(line);
	}

	public void SetDialog(MetaDialog metaDialog, Callback callback)
	{
		metaInfo = metaDialog;
		_callback = callback;
		_line = 0;
		line.text = TextFactory.getinstance().GetText(metaDialog.textIds[0]);
	}

	// Shows the next line; after the last one the dialog ends and calls its callback.
	public void onClickNext(FlashEvent e)
	{
		if (++_line < metaInfo.textIds.Length)
		{
			line.text = TextFactory.getinstance().GetText(metaInfo.textIds[_line]);
			return;
		}
		metaInfo = null;
		Close(true);
		if (_callback != null)
			_callback.DoCallback();
	}
}

public class IngameScreen : FlashScreen
{
	public int nbComboPoint;
	public TextField cash = new TextField(200, 40);

	public IngameScreen()
	{
		addChild(cash);
	}

	public override void Refresh()
	{
		cash.text = DM_GameProgress.getgameProgess().metaProgress.cash.ToString();
	}

	public void onClickPause(FlashEvent e)
	{
		DM_Game.instance.PauseGame();
	}
}

// The game stays paused while this screen is up.
public class PauseScreen : FlashScreen
{
	public override void Open(bool transition)
	{
		base.Open(transition);
		DM_Game.instance.paused = true;
	}

	public override void OnRemoved()
	{
		DM_Game.instance.paused = false;
	}
}

public class MenuTopScreen : FlashScreen
{
	// Leaves the menu for the title screen.
	public void onClickQuit(FlashEvent e)
	{
		Close(true);
		ScreenManager.getinstance().ShowScreen(DM_ScreenFactory.ID_TITLE_SCREEN);
	}
}

public class AbortPopScreen : FlashScreen
{
	public void onAbort(FlashEvent e)
	{
		Close(true);
		DM_Game.instance.AbortLevel();
	}
}

public class DeliveryPointScreen : FlashScreen
{
	public void onBack(FlashEvent e)
	{
		Close(true);
	}
}

public class TutoScreen : FlashScreen { }
public class MenuBottomScreen : FlashScreen { }
public class CreditScreen : FlashScreen { }
public class MissionScreen : FlashScreen { }
public class AchievementScreen : FlashScreen { }
public class MissionFailedScreen : FlashScreen { }
public class MissionCompletedScreen : FlashScreen { }
