// The Flash-style display tree that DisplayObjectRenderer draws: display objects, their 2D
// transforms and colour transforms, and the cached GameObjects that show shapes and texts.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A node of the display tree. Setting x, y, scaleX or scaleY through the properties flags the
/// Transform2D, so both its local matrix and its concatenated matrix are marked for recomputing.
/// </summary>
public class DisplayObject
{
	private float _x;
	private float _y;
	/// <summary>
	/// Scales start at 1, so CalcMatrix gives a new object its natural size.
	/// </summary>
	private float _scaleX = 1;
	private float _scaleY = 1;
	public bool visible = true;
	public float regX;
	public float regY;
	public Rect hitArea;
	public bool hasMouseEvent;
	public bool mouseEnabled = true;
	public bool startTextFieldBatch;
	public bool endTextFieldBatch;
	public DisplayObject tempNext;
	public DisplayObjectContainer parent;
	public Transform2D transform;

	public DisplayObject()
	{
		// The transform keeps a reference back to this object, because CalcMatrix reads x, y,
		// scaleX and scaleY from it.
		transform = new Transform2D(this);
	}

	public float x { get { return _x; } set { _x = value; Moved(); } }
	public float y { get { return _y; } set { _y = value; Moved(); } }
	public float scaleX { get { return _scaleX; } set { _scaleX = value; Moved(); } }
	public float scaleY { get { return _scaleY; } set { _scaleY = value; Moved(); } }

	/// <summary>
	/// Sets two flags: _isDirty because the local matrix must be rebuilt, and mustUpdateConcatened
	/// because the world matrix depends on the local one.
	/// </summary>
	private void Moved()
	{
		transform._isDirty = true;
		transform.mustUpdateConcatened = true;
	}

	/// <summary>
	/// Subclasses override these type flags, so callers can test the kind of an object without a
	/// cast. GetAllShapeRecursively relies on isShapeObject.
	/// </summary>
	public virtual bool isBitmap { get { return false; } }
	public virtual bool isShapeObject { get { return false; } }
	public virtual bool isTextField { get { return false; } }

	// The child before this one in its parent, or null.
	public DisplayObject prevSibling
	{
		// GetChildBefore searches the parent's list, so the cost grows with the number of
		// siblings.
		get { return parent == null ? null : parent.GetChildBefore(this); }
	}

	// The root of the tree this object is in; null when it has no parent.
	public DisplayObjectContainer stage
	{
		get
		{
			// Climbs to the topmost ancestor. For example, in the chain object → A → B, where B
			// has no parent, the result is B. A top-level container is not its own stage.
			DisplayObjectContainer root = parent;
			while (root != null && root.parent != null)
				root = root.parent;
			return root;
		}
	}

	public virtual void onEnterFrame()
	{
	}
}

public class DisplayObjectContainer : DisplayObject
{
	/// <summary>
	/// Children are kept in insertion order. addChild appends, so lastChild is the most recently
	/// appended child.
	/// </summary>
	private List<DisplayObject> _children = new List<DisplayObject>();

	public int numChildren { get { return _children.Count; } }
	public DisplayObject lastChild { get { return _children.Count == 0 ? null : _children[_children.Count - 1]; } }

	public DisplayObject addChild(DisplayObject child)
	{
		// int.MaxValue is clamped to the list's count in addChildAt, so the child goes to the end.
		return addChildAt(child, int.MaxValue);
	}

	// A child that already has a parent is taken from it first.
	public DisplayObject addChildAt(DisplayObject child, int index)
	{
		// Re-adding a child to its own parent removes it first, so the child moves. For example,
		// [a, b, c] followed by addChild(a) gives [b, c, a]. The index then applies to the list
		// after that removal.
		if (child.parent != null)
			child.parent.removeChild(child);
		// Large indexes are clamped to the end. A negative index is not clamped, and List.Insert
		// throws on it.
		_children.Insert(System.Math.Min(index, _children.Count), child);
		child.parent = this;
		// The new parent changes the world matrix, so it must be recomputed.
		child.transform.mustUpdateConcatened = true;
		return child;
	}

	public DisplayObject removeChild(DisplayObject child)
	{
		// If the child is not in this list, its parent is left as it is. The child is returned
		// either way.
		if (_children.Remove(child))
			child.parent = null;
		return child;
	}

	public DisplayObject GetChildBefore(DisplayObject child)
	{
		int i = _children.IndexOf(child);
		// An index of -1 (not found) and an index of 0 (first child) both give null.
		return i > 0 ? _children[i - 1] : null;
	}

	/// <summary>
	/// Walks depth-first in child order and collects only ShapeObjects. Containers are searched but
	/// not pushed; bitmaps and text fields are skipped.
	/// </summary>
	public void GetAllShapeRecursively(ShapeObjectArray shapes)
	{
		foreach (DisplayObject child in _children)
		{
			if (child.isShapeObject)
				shapes.push(child);
			else if (child is DisplayObjectContainer)
				((DisplayObjectContainer)child).GetAllShapeRecursively(shapes);
		}
	}
}

public class MovieClip : DisplayObjectContainer
{
}

/// <summary>
/// Holds the local matrix, built from the owner's fields, and the world-level values
/// concatenedMatrix and concatenedRot. This class does not compute those two; the two scale getters
/// read them.
/// </summary>
public class Transform2D
{
	private DisplayObject _owner;
	private float _rotation;
	public Matrix4x4 _matrix = Matrix4x4.identity;
	/// <summary>
	/// Starts dirty, so the first use builds the matrix.
	/// </summary>
	public bool _isDirty = true;
	public Matrix4x4 concatenedMatrix = Matrix4x4.identity;
	public float concatenedRot;
	public bool mustUpdateConcatened = true;
	public ColorTransform colorTransform = new ColorTransform();

	public Transform2D(DisplayObject owner)
	{
		_owner = owner;
	}

	// Degrees, clockwise on the stage.
	public float rotation
	{
		get { return _rotation; }
		// Flags the matrices the same way DisplayObject.Moved does.
		set { _rotation = value; _isDirty = true; mustUpdateConcatened = true; }
	}

	// Stage y grows downward and world y upward, so y and the clockwise rotation are negated.
	public void CalcMatrix()
	{
		// For example, rotation 90 gives rad = -π/2, cos = 0 and sin = -1. With scale 1, this
		// gives m00 = 0, m01 = 1, m10 = -1 and m11 = 0. The local point (1, 0) then maps to world
		// (0, -1), which is down on the stage.
		double rad = -_rotation * System.Math.PI / 180;
		float cos = (float)System.Math.Cos(rad);
		float sin = (float)System.Math.Sin(rad);
		_matrix = Matrix4x4.identity;
		_matrix.m00 = cos * _owner.scaleX;
		_matrix.m01 = -sin * _owner.scaleY;
		_matrix.m10 = sin * _owner.scaleX;
		_matrix.m11 = cos * _owner.scaleY;
		_matrix.m03 = _owner.x;
		_matrix.m13 = -_owner.y;
		_isDirty = false;
	}

	public float scaleXFromMatrix
	{
		// The length of the first column of the concatenated matrix, so rotation does not affect
		// it. For example, scale 2 at 30° gives sqrt((2cos)² + (2sin)²) = 2. The sign is lost: a
		// negative scale reads as positive.
		get { return (float)System.Math.Sqrt(concatenedMatrix.m00 * concatenedMatrix.m00 + concatenedMatrix.m10 * concatenedMatrix.m10); }
	}

	public float scaleYFromMatrix
	{
		get { return (float)System.Math.Sqrt(concatenedMatrix.m01 * concatenedMatrix.m01 + concatenedMatrix.m11 * concatenedMatrix.m11); }
	}
}

public class ColorTransform
{
	// This object's own tint, and the tint after its parents' ones.
	public Color color = Color.white;
	public Color concatColor = Color.white;

	public void Concat(ColorTransform parent)
	{
		// Multiplies component by component. For example, a parent concatColor of (0.5, 1, 1, 1)
		// with a white own colour gives (0.5, 1, 1, 1). The parent must be concatenated first, or
		// its stale value is used.
		concatColor = color * parent.concatColor;
	}
}

public class Bitmap : DisplayObject
{
	public GameObject go;
	public float width;
	public float height;

	/// <summary>
	/// Makes the GameObject at construction, with a PackedSprite and a mesh of four zeroed vertices
	/// for a quad.
	/// </summary>
	public Bitmap(float width, float height)
	{
		this.width = width;
		this.height = height;
		go = new GameObject("Bitmap");
		go.AddComponent<PackedSprite>();
		go.AddComponent<MeshFilter>().mesh.vertices = new Vector3[4];
	}

	public override bool isBitmap { get { return true; } }
}

public class ShapeObject : DisplayObject
{
	public bool addDepth = true;
	// The GameObject layer to draw on; -1 keeps the current one.
	public int layerGO = -1;
	public float textureWidth;
	public float textureHeight;

	public ShapeObject(float width, float height)
	{
		textureWidth = width;
		textureHeight = height;
	}

	public override bool isShapeObject { get { return true; } }
}

public class TextField : DisplayObject
{
	private string _text = "";
	/// <summary>
	/// Set by the text setter. Nothing in this class clears it.
	/// </summary>
	public bool textDirty;
	public string fontNameUsed = "arial";
	// "l", "c" or "r".
	public string align = "l";
	public float size = 12;
	public Color color = Color.black;
	public float width;
	public float height;
	public bool centerInY;
	public float xOffset;
	public float yOffset;
	public bool textColorUsed;

	public TextField(float width, float height)
	{
		this.width = width;
		this.height = height;
	}

	/// <summary>
	/// Assigning text marks it dirty even when the value does not change.
	/// </summary>
	public string text { get { return _text; } set { _text = value; textDirty = true; } }

	public string GetText()
	{
		return _text;
	}

	public override bool isTextField { get { return true; } }
}

/// <summary>
/// The array type that GetAllShapeRecursively pushes shapes into.
/// </summary>
public class ShapeObjectArray : UnityScript.Lang.Array
{
}

// The collider that catches the mouse over a display object.
public class ColliderListener : MonoBehaviour
{
	/// <summary>
	/// One listener per display object, keyed by reference. Nothing here removes an entry, so each
	/// object keeps its listener and GameObject.
	/// </summary>
	private static Dictionary<DisplayObject, ColliderListener> _listeners = new Dictionary<DisplayObject, ColliderListener>();
	public DisplayObject displayObject;
	public BoxCollider boxCollider;

	public static ColliderListener GetColliderListener(DisplayObject d)
	{
		ColliderListener listener;
		// Made lazily on first request; later calls return the same listener.
		if (!_listeners.TryGetValue(d, out listener))
		{
			GameObject go = new GameObject("ColliderListener");
			listener = go.AddComponent<ColliderListener>();
			listener.displayObject = d;
			listener.boxCollider = go.AddComponent<BoxCollider>();
			_listeners[d] = listener;
		}
		return listener;
	}
}

// One cached GameObject for each shape or text that has been drawn.
public class PrefabManager
{
	private static PrefabManager _instance;
	/// <summary>
	/// Keyed by the display object's reference, so each shape or text has its own GameObject.
	/// </summary>
	private Dictionary<DisplayObject, MetaCachedGO> _cache = new Dictionary<DisplayObject, MetaCachedGO>();

	public static PrefabManager getInstance()
	{
		if (_instance == null)
			_instance = new PrefabManager();
		return _instance;
	}

	public MetaCachedGO GetPrefabByTextField(TextField t)
	{
		// Texts get a SpriteText component; shapes get a LitePackedSprite.
		return GetPrefab(t, typeof(SpriteText));
	}

	public MetaCachedGO GetPrefabByShapeObject(ShapeObject s)
	{
		return GetPrefab(s, typeof(LitePackedSprite));
	}

	private MetaCachedGO GetPrefab(DisplayObject d, System.Type spriteType)
	{
		MetaCachedGO cached;
		// The first call for an object makes its GameObject; later calls return the cached one.
		if (!_cache.TryGetValue(d, out cached))
		{
			cached = new MetaCachedGO(spriteType);
			_cache[d] = cached;
		}
		return cached;
	}

	// Destroys every cached GameObject; the next draw of each shape or text makes a new one.
	public void ClearCache()
	{
		// Unity defers Object.Destroy to the end of the frame. Any MetaCachedGO still held
		// elsewhere then points at a destroyed GameObject.
		foreach (MetaCachedGO cached in _cache.Values)
			Object.Destroy(cached.go);
		_cache.Clear();
	}
}

/// <summary>
/// Keeps the GameObject together with its transform, renderer, sprite component and mesh, so each
/// is reached directly.
/// </summary>
public class MetaCachedGO
{
	public GameObject go;
	public Transform transform;
	public Renderer renderer;
	public MonoBehaviour packedSprite;
	public Mesh mesh;
	/// <summary>
	/// Four vertices for a quad. Assigning Mesh.vertices copies the array, so edits to meshVertices
	/// only reach the mesh when it is assigned again.
	/// </summary>
	public Vector3[] meshVertices = new Vector3[4];
	public bool firstDraw = true;
	public bool firstDrawPerCache = true;

	public MetaCachedGO(System.Type spriteType)
	{
		go = new GameObject(spriteType.Name);
		transform = go.transform;
		// AddComponent(Type) is cast to MonoBehaviour, so the type passed in must be a
		// MonoBehaviour.
		packedSprite = (MonoBehaviour)go.AddComponent(spriteType);
		renderer = go.AddComponent<MeshRenderer>();
		mesh = go.AddComponent<MeshFilter>().mesh;
		mesh.vertices = meshVertices;
	}
}
