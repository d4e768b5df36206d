/*
 * Static helpers map a fixed design resolution onto the current screen, computing letterbox
 * offsets, stretch factors and fit scales from Screen.width and Screen.height. The offset
 * shortcuts and the background stretch assume a 1024 by 768 layout. Each instance also keeps a
 * list of display objects that have been moved by an offset from where they started.
 */
using System;
using UnityEngine;

[System.Serializable]
public class ResolutionManager
{
	[System.NonSerialized]
	private static int X_OFFSET_LEFT_iPhone5 = -88;
	[System.NonSerialized]
	private static int X_OFFSET_RIGHT_iPhone5 = 88;
	[System.NonSerialized]
	private static int Y_OFFSET_UP_iPad = -40;
	[System.NonSerialized]
	private static int Y_OFFSET_PANEL_iPad = -10;
	[System.NonSerialized]
	private static int Y_OFFSET_DOWN_iPad = 40;
	
	//Used to manage position of certain elements after the DisplayObjectContainer is scaled
	private UnityScript.Lang.Array _displayObjectsToOffset;
	
	public ResolutionManager()
	{
		_displayObjectsToOffset = new UnityScript.Lang.Array();
	}
	
	//Will move a DisplayObject after all modifications reached the values given.
	//If X/Y was at 100,0 and we pass 0,50 we move it to 100,50
	public virtual void MoveDisplayObjectOf(DisplayObject d, int x, int y)
	{
		ResolutionObject o = new ResolutionObject(d,x,y);
		_displayObjectsToOffset.push(o);
		o.displayObj.x = o.startX + o.offsetX;
		o.displayObj.y = o.startY + o.offsetY;
	}

	public static float GetScaleX(int w,int h)
	{
		float stageWidth = Screen.width;
		float stageHeight = Screen.height;
		float stageRatio = stageWidth / stageHeight;
		// Fits the design height to the screen height. For 1024 by 768 on a 1136 by 640 screen,
		// the scale is 0.833, the viewport width is 853, the letterbox is 283, and the result is
		// about 1.276.
		float viewportScaleInitial = stageHeight / h;
		int viewportWidth = (int)(w * viewportScaleInitial);
		int orthogonalSizeLetterboxWidth = (int)(stageWidth - viewportWidth);
		
		return 1 + (orthogonalSizeLetterboxWidth+0f)/(w+0f);
	}
	
	public static int GetXOffset(int w,int h)
	{
		float stageWidth = Screen.width;
		float stageHeight = Screen.height;
		float stageRatio = stageWidth / stageHeight;
		float viewportScaleInitial = stageHeight / h;
		
		// Half the leftover screen width, converted back to design units: for 1024 by 768 on 1136
		// by 640, (1136 - 853.3) times 0.6 gives 169.
		float offsetX = ( ( stageWidth - w*viewportScaleInitial ) * (0.5f/viewportScaleInitial) );
		
		return (int)offsetX;
	}
	
	public static int GetYOffset(int w,int h)
	{
		float stageWidth = Screen.width;
		float stageHeight = Screen.height;
		float stageRatio = stageWidth / stageHeight;
		float viewportScaleInitial = stageHeight / h;
		
		// Because the scale comes from the height, h times that scale equals the screen height, so
		// this comes to zero up to float rounding.
		float offsetY = ( ( stageHeight - h*viewportScaleInitial ) * (0.5f/viewportScaleInitial) );
				
		return (int)offsetY;
	}
	
	public static float GetLowestScale(int w, int h)
	{
			float ratio;
			if(Screen.width > 1900){ratio = 1.2f;}
			else if(Screen.width < 500){ratio = 1;}
			else
			{
				float ratioOfWidth = (Screen.width+0f)/(w+0f);
				float ratioOfHeight = (Screen.height+0f)/(h+0f);
				// Takes the smaller axis ratio so the whole design fits: for 960 by 640 on 1136 by
				// 640, min(1.183, 1.0) gives 1.0. Widths above 1900 give 1.2 and widths below 500
				// give 1.
				ratio = ratioOfWidth >= ratioOfHeight ? ratioOfHeight : ratioOfWidth;
			}
			return ratio;
	}
	
	//Used to get size of elements that need to be resized along with the DOContainer
	public static float GetHighestScale(int w, int h)
	{
			float ratio;
			if(Screen.width > 1900){ratio = 1.2f;}
			else if(Screen.width < 500){ratio = 1;}
			else
			{
				float ratioOfWidth = (Screen.width+0f)/(w+0f);
				float ratioOfHeight = (Screen.height+0f)/(h+0f);
				// Takes the larger ratio so the design covers the screen; the same example gives
				// 1.183.
				ratio = ratioOfWidth <= ratioOfHeight ? ratioOfHeight : ratioOfWidth;
			}
			return ratio;
	}

	public virtual void Update()
	{
		
	}
	
	public static bool isIPad()
	{
		bool b = Screen.width == 1024;
		
		if(!b)
			b = Screen.width == 2048;
			
		return b;
	}
	
	public static bool isIPhone5()
	{
		return Screen.width == 1136;
	}
	
	public static int GetXOffsetLeft()
	{
		return - GetXOffset(1024, 768);
	}
	
	public static int GetXOffsetRight()
	{
		return GetXOffset(1024, 768);
	}
	
	
	public static int GetYOffsetUp()
	{
		return - GetYOffset(1024, 768);
	}
	
	public static int GetYOffsetPanel()
	{
		return 0;
	}
	
	public static int GetYOffsetDown()
	{
		return GetYOffset(1024, 768);
	}

	//Gets the x and y size using the offset above and resizes the DO accordingly
	public static void SetBackgroundScale(DisplayObject d)
	{
		// Offsets are doubled to cover both sides: with 169, the x scale is 1362/1024, about 1.33,
		// and the object then shifts 169 left.
		int xOffset = ResolutionManager.GetXOffsetRight()*2;
		int yOffset = ResolutionManager.GetYOffsetDown()*2;
		
		float xScale = (1024f+xOffset)/1024f;
		float yScale = (768f+yOffset)/768f;
		d.scaleX = xScale;
		d.scaleY = yScale;
		
		d.x += ResolutionManager.GetXOffsetLeft();
		d.y += ResolutionManager.GetYOffsetUp();
	}
	
	public static float GetHighestRatio()
	{
			float ratio;
			if(Screen.width > 1900){ratio = 1.2f;}
			else if(Screen.width < 500){ratio = 1;}
			else
			{
				float ratioOfWidth = (Screen.width)/960f;
				float ratioOfHeight = (Screen.height)/640f;
				ratio = ratioOfWidth <= ratioOfHeight ? ratioOfHeight : ratioOfWidth;
			}
			return ratio;
	}
}
