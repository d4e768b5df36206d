/// <summary>
/// Records a display object with the position it had at construction, truncated to ints, plus a
/// fixed offset; ResolutionManager places the object at that start position plus the offset.
/// </summary>
[System.Serializable]
public class ResolutionObject
{
	private DisplayObject _displayObj;
	private int _startX;
	private int _startY;
	private int _offsetX;
	private int _offsetY;
	
	public ResolutionObject(DisplayObject d, int x, int y)
	{
		_displayObj = d;
		_startX = (int)d.x;
		_startY = (int)d.y;
		_offsetX = x;
		_offsetY = y;
	}
	
	public virtual DisplayObject displayObj { get { return _displayObj; } }
	public virtual int startX { get { return _startX; } }
	public virtual int startY { get { return _startY; } }
	public virtual int offsetX { get { return _offsetX; } }
	public virtual int offsetY { get { return _offsetY; } }
}
