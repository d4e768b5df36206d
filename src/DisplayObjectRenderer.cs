/*
 * Renders a tree of display objects into Unity meshes: DrawRecur2 walks the tree depth first from
 * displayObject, passes each container's matrix and colour down to its children, and hands each
 * visible leaf to DrawBitmap, DrawShape or DrawTextField, which place a quad or text object in
 * world space. The draw helpers share the static _depth counter, which is lowered per drawn item
 * to set z, so Draw and DrawCoRoute reset it before each walk. Text fields inside a batch region
 * are queued in _txtField and drawn grouped by font. Start sets the root matrix and must run
 * before the first walk.
 */
using UnityEngine;
using System.Collections;



#pragma warning disable 0219
#pragma warning disable 0162
using System;
using UnityScript.Lang;

public class DisplayObjectRenderer : MonoBehaviour {
	public DisplayObject displayObject;
	
	
	/// <summary>
	/// Scratch corners reused by AddMouseCollider so no vector is created per call; both are
	/// overwritten on every call.
	/// </summary>
	static private Vector3 _tempVecSE = new Vector3( 0 , 0 , 0 );
	static private Vector3 _tempVecNW = new Vector3( 0 , 0 , 0 );
	
	/// <summary>
	/// Queue of text fields waiting for DrawTextFieldBatch, fixed at 150 slots; _txtFieldIndex is
	/// the last filled slot, so -1 means empty.
	/// </summary>
	static private TextField[] _txtField = new TextField[150];
	static private int _txtFieldIndex = -1;
	
	static private ShapeObjectArray _allShapes = new ShapeObjectArray();
	static private ShapeObjectArray _allShapesToStopDepth = new ShapeObjectArray();
	
	/// <summary>
	/// Root transform copied into displayObject at the top of each walk; every concatenated matrix
	/// in the tree is built on it.
	/// </summary>
	[System.NonSerialized]
	
	static private Matrix4x4 _startMatrix;
	[System.NonSerialized]
	
	static private Color _startColor;
	/// <summary>
	/// Z counter shared by the draw helpers: each item lowers it first and then uses the new value,
	/// so the first item drawn gets -1, the next -2, and so on.
	/// </summary>
	[System.NonSerialized]
	
	static private int _depth = 0;
	
	[System.NonSerialized]
	
	static private   bool _hasShapeToDrawOnTexture = false;
	
	
	public virtual   void  Start (   ) {
		// change this start transform to some offsetted camera position and the enitre render will shift
		DisplayObjectRenderer._startMatrix = Matrix4x4.identity;
		DisplayObjectRenderer._startColor = Color.white;
		// Column 3 holds the translation, so the root's local point (0, 0) lands at (-480, 320).
		Vector4 column = DisplayObjectRenderer._startMatrix.GetColumn( 3 );
		column.x = -480;  column.y = 320;
		DisplayObjectRenderer._startMatrix.SetColumn( 3 , column );
	}
	
	/// <summary>
	/// Redraws the whole tree once per frame forever, resetting the depth counter first so z values
	/// restart at -1 each frame.
	/// </summary>
	public virtual   IEnumerator  DrawCoRoute (   ) {
		while( true ) {
			DisplayObjectRenderer._depth = 0;
			DrawRecur2 (  );
			yield return null;
		}
	}
	
	
	public virtual   void  Draw (   ) {
		DisplayObjectRenderer._depth = 0;
		DrawRecur2 (  );
	}
	
	/// <summary>
	/// Depth-first walk with no recursion: stackTop is the top of the pending stack, tempNext links
	/// each pushed child to the entry below it.
	/// </summary>
	public virtual   void  DrawRecur2 (   ) {
		// The root matrix is reseeded on each walk; every other node gets its matrix from its
		// parent in the container branch.
		this.displayObject.transform.concatenedMatrix = DisplayObjectRenderer._startMatrix;
		
		int len = 0;
		// pendingCount covers the node being handled plus every entry still linked below stackTop.
		// The root's first pushed child links back to the root, so the final pop lands on the root
		// with the count at zero and ends the loop without drawing it again.
		int pendingCount = 1;
		DisplayObject stackTop = displayObject;
		DisplayObject s = stackTop;
		
		bool hasTextField = false;
		
		DisplayObjectRenderer._txtFieldIndex = -1;
		
		while( pendingCount > 0 ) {
			// A hidden node is popped but not drawn, and since its children are never pushed, its
			// whole subtree is skipped.
			if( s.visible ){
				// The end check runs before the start check, so one node can close a batch and
				// open the next.
				if( s.endTextFieldBatch ){
					this.DrawTextFieldBatch (  );
					hasTextField = false;
				}
				if( s.startTextFieldBatch ){
					hasTextField = true;
					// Marks the next pending entry, reached once this node's subtree is walked, so
					// the batch is flushed there.
					if( stackTop != null) stackTop.endTextFieldBatch = true;
				}
				
				// The collider is placed before this node's own draw lowers the depth counter.
				if( s.hasMouseEvent && s.mouseEnabled)
					AddMouseCollider( s , s.transform.concatenedMatrix );
				
				if( s.isBitmap ){
					Bitmap b = s as Bitmap;
					
					DrawBitmap( b , b.transform.concatenedMatrix , b.transform.colorTransform );
				}
				else if( s.isShapeObject ){
					ShapeObject shp = s as ShapeObject;
					
					
					DrawShape( shp , shp.transform.concatenedMatrix , shp.transform.colorTransform );
				}
				else if( s.isTextField ){
					TextField txt = s as TextField;
					
					if( hasTextField ){
						// add to textfield array, drawn later with the batch
						DisplayObjectRenderer._txtFieldIndex++;
						DisplayObjectRenderer._txtField[ DisplayObjectRenderer._txtFieldIndex ] = txt;
					}
					else{
						this.DrawTextField( txt , txt.transform.concatenedMatrix , txt.transform.colorTransform );
					}
					
					// onEnterFrame runs for text fields and containers, but not for bitmaps or
					// shapes.
					txt.onEnterFrame();
				}
				else{
					// ---------------------------------------------------- NESTED STEP | N.S.---------------------------
					s.onEnterFrame();
					
					// Any node that is not a bitmap, shape or text field is handled as a
					// container.
					DisplayObjectContainer cont = s as DisplayObjectContainer;
					
					len = cont.numChildren;
					
					Transform2D trans = s.transform;
					
					bool parentConcatDirty = trans.mustUpdateConcatened;
					
					// Children are pushed from lastChild back through prevSibling, so the first
					// child ends up on top; with children A, B and C, the draw order is A, B, C,
					// and each subtree is finished before the next child is drawn.
					DisplayObject child = cont.lastChild;
					
					while( len > 0 ) {
						pendingCount++;
						child.tempNext = stackTop;
						stackTop = child;
						
						Transform2D childTrans = child.transform;
						// ------------------------------------------------NESTED FOR LOOP (N.F.L.)--------------------------------------
						
						if( parentConcatDirty || childTrans.mustUpdateConcatened ){
							// The matrix is rebuilt only when the parent or the child is marked:
							// the local matrix is recomputed if dirty and then concatenated as
							// parent × local, and the rotations add, so 30 and 15 give 45. Colour,
							// by contrast, is concatenated for every child on every walk.
							if( childTrans._isDirty ) childTrans.CalcMatrix();
							childTrans.concatenedMatrix = trans.concatenedMatrix * childTrans._matrix;
							
							childTrans.concatenedRot = trans.concatenedRot + childTrans.rotation;
							// Marking the child carries the update down to its own children and
							// tells DrawShape and DrawTextField to reposition.
							childTrans.mustUpdateConcatened = true;
						}
						
						// apply the colortransform
						childTrans.colorTransform.Concat( trans.colorTransform );
						
						len--;
						child = child.prevSibling;
						
						// ---------------------------------------------------END N.F.L---------------------------------------
					}
					// Cleared only after every child has read it; leaf nodes keep their flag for
					// their own draw call.
					trans.mustUpdateConcatened = false;
					
					
				}
				
				// ---------------------------------------------------- END NESTED STEP | END N.S.---------------------------
			}
			
			// pop the displayobject.
			
			s = stackTop;
			
			// tempNext is cleared so that a node pushed on a later walk starts with no stale link.
			stackTop = s.tempNext;
			s.tempNext = null;
			
			pendingCount--;
		}
		
		// Flushes any fields still queued when the walk ends, for example when no later node
		// closes the batch.
		this.DrawTextFieldBatch();
	}
	
	
	
	
	/// <summary>
	/// Each outer pass takes the font of the first remaining field, draws every queued field with
	/// that font in queue order, and clears those slots. i falls once per field drawn, so every
	/// slot up to _txtFieldIndex must hold a field. For A and C in one font and B in another, the
	/// first pass draws A and C, and the second draws B.
	/// </summary>
	public virtual   void  DrawTextFieldBatch (   ) {
		TextField txt = null;
		string fontUsed = null;
		bool initializedBatch = false;
		
		// find all text of the same font and batch them
		for( int i=DisplayObjectRenderer._txtFieldIndex; i >= 0; ){
			initializedBatch = false;
			for( int j=0; j <= DisplayObjectRenderer._txtFieldIndex; j++){
				txt = DisplayObjectRenderer._txtField[ j ];
				
				if( txt != null ){
					if( !initializedBatch ){
						fontUsed = txt.fontNameUsed;
						
						initializedBatch = true;
					}
					
					if( txt.fontNameUsed == fontUsed ){
						DrawTextField( txt , txt.transform.concatenedMatrix , txt.transform.colorTransform );
						
						DisplayObjectRenderer._txtField[ j ] = null;
						
						
						i--;
					}
					
				}
				
			}
		}
		
		DisplayObjectRenderer._txtFieldIndex = -1;
	}
	
	
	
	
	
	/// <summary>
	/// The hit rectangle is built in local units from the registration point, with y falling
	/// downward, and its corners are transformed by matrix. Size and centre come from those
	/// corners, and the size is truncated to whole units. With regX 10, regY 5 and a 20 by 10 hit
	/// area at (0, 0) under an identity matrix, the corners are (-10, 5) and (10, -5), the size is
	/// 20 by 10 and the centre is (0, 0).
	/// </summary>
	public virtual   void  AddMouseCollider ( DisplayObject d , Matrix4x4 matrix ) {
		ColliderListener listener = ColliderListener.GetColliderListener( d );
		
		float offX = -d.regX + d.hitArea.x;
		float offY = d.regY - d.hitArea.y;
		// The depth counter is scaled down for the collider z, so a depth of -30 gives -0.3.
		float zIndex = DisplayObjectRenderer._depth * 0.01f;
		
		float textureWidth = d.hitArea.width;
		float textureHeight = d.hitArea.height;
		
		// concat matrix and convert to world
		DisplayObjectRenderer._tempVecNW.x = offX;
		DisplayObjectRenderer._tempVecNW.y = offY;
		DisplayObjectRenderer._tempVecSE.x = offX+textureWidth;
		DisplayObjectRenderer._tempVecSE.y = offY-textureHeight; 
		
		// calc matrix
		DisplayObjectRenderer._tempVecSE = matrix.MultiplyPoint3x4( DisplayObjectRenderer._tempVecSE );
		DisplayObjectRenderer._tempVecNW = matrix.MultiplyPoint3x4( DisplayObjectRenderer._tempVecNW );
		
		int width = (int)(DisplayObjectRenderer._tempVecSE.x - DisplayObjectRenderer._tempVecNW.x);
		int height = (int)(DisplayObjectRenderer._tempVecNW.y - DisplayObjectRenderer._tempVecSE.y);
		
		Vector3 vee = listener.boxCollider.size;
		vee.x = width;
		vee.y = height;
		listener.boxCollider.size = vee;
		
		vee = listener.boxCollider.center;
		vee.x = DisplayObjectRenderer._tempVecSE.x - width * 0.5f;
		vee.y = DisplayObjectRenderer._tempVecSE.y + height * 0.5f;
		vee.z = zIndex;
		listener.boxCollider.center = vee;
	}
	
	/// <summary>
	/// The quad starts at the origin with corners (0, 0), (0, -h), (w, -h) and (w, 0), and each
	/// corner is transformed by the matrix. A 64 by 32 bitmap under the root matrix alone spans x
	/// -480 to -416 and y 320 to 288. The tint is applied only when it differs from the sprite's
	/// current colour.
	/// </summary>
	public virtual   void  DrawBitmap ( Bitmap s , Matrix4x4 matrix , ColorTransform color ) {
		DisplayObjectRenderer._depth--;
		
		PackedSprite pack = (PackedSprite)s.go.GetComponent( typeof( PackedSprite ) );
		
		Color tint = color.concatColor;
		
		int zIndex = DisplayObjectRenderer._depth;
		
		Vector3 toSetPos = s.go.transform.position;
		toSetPos.z = zIndex;
		s.go.transform.position = toSetPos;
		
		if( pack.color.r != tint.r || pack.color.g != tint.g || pack.color.b != tint.b || pack.color.a != tint.a )
			pack.SetColor( tint );
		
		float textureWidth = s.width;
		float textureHeight = -s.height;
		
		MeshFilter meshfilter = (MeshFilter)s.go.GetComponent( typeof(MeshFilter) );
		Vector3[] verts = meshfilter.mesh.vertices;
		
		
		
		// make the verts at 0,0,0 so I can add my nested sprite matrix to them
		verts[0].x = verts[0].y = verts[0].z = verts[1].x = verts[1].z = verts[2].z = verts[3].y = verts[3].z = 0;
		verts[1].y = verts[2].y = textureHeight;
		verts[2].x = verts[3].x = textureWidth;
		
		
		// concat matrix and convert to world
		verts[0] = matrix.MultiplyPoint3x4( verts[0] );
		verts[1] = matrix.MultiplyPoint3x4( verts[1] );
		verts[2] = matrix.MultiplyPoint3x4( verts[2] );
		verts[3] = matrix.MultiplyPoint3x4( verts[3] );
		
		// The edited array is assigned back so that the mesh takes the new corners.
		meshfilter.mesh.vertices = verts;
	}
	
	
	
	/// <summary>
	/// On the first draw per cache, this sets the text, alignment and colour and shrinks the
	/// character size until the text fits; later draws update colour and text only when needed.
	/// Position, rotation and scale change only when the transform is marked, but z is set on every
	/// call.
	/// </summary>
	public virtual   void  DrawTextField ( TextField txt , Matrix4x4 matrix , ColorTransform color ) {
		DisplayObjectRenderer._depth--;
		
		MetaCachedGO cacheGo = PrefabManager.getInstance().GetPrefabByTextField( txt );
		
		SpriteText stxt = cacheGo.packedSprite as SpriteText;
		// --------------------------------------------------------first draw per cache----------------------------------------
		
		if( cacheGo.firstDrawPerCache ){
			stxt.Text = txt.GetText();
			
			int widthMargin = 0;
			int extraSize = 0;
			int minSize = 10;
			txt.yOffset = 0;
			// ADJUST FONT SIZE HERE
			string font = txt.fontNameUsed;
			// This one font gets a size boost of 2 when resolutionResizeTexture is 0.5 and 10
			// otherwise, plus a yOffset of 8.
			if( font == "annie use your telescope" ){
				if( VersionInfo.resolutionResizeTexture == 0.5f) extraSize = 2;
				else
					extraSize = 10;
				txt.yOffset = 8;
			}
			stxt.maxWidth = txt.width + widthMargin;
			int maxHeight = 0;
			string align = txt.align;
			
			// An align value other than "l", "c" or "r" leaves the anchor and alignment as they
			// were.
			if( align == "l" ){
				stxt.anchor = SpriteText.Anchor_Pos.Upper_Left;
				stxt.alignment = SpriteText.Alignment_Type.Left;
			}
			else if( align == "c" ){
				stxt.anchor = SpriteText.Anchor_Pos.Upper_Center;
				stxt.alignment = SpriteText.Alignment_Type.Center;
			}
			else if( align == "r" ){
				stxt.anchor = SpriteText.Anchor_Pos.Upper_Right;
				stxt.alignment = SpriteText.Alignment_Type.Right;
			}
			
			// get the requested fontsize
			int requestedFontSize = (int)( txt.size + extraSize );
			int loopWhile = requestedFontSize;
			
			bool hasntScaled = true;
			// hasntScaled forces one pass; after that the size drops by one while the measured
			// height exceeds txt.height and the size is still above minSize. With 24 requested and
			// a box 20 high, sizes 24, 23 and so on are tried until one measures 20 or less or
			// size 11 has been tried.
			while( ( txt.height < maxHeight && loopWhile > minSize ) || hasntScaled ) {
				hasntScaled = false;
				stxt.SetCharacterSize( loopWhile );
				stxt.SetColor(  txt.color  );
				maxHeight = (int) ( stxt.TopLeft.y - stxt.BottomRight.y );
				--loopWhile;
			}
			
			// Centres the measured text in the box, so a height of 40 with 20 measured gives an
			// offset of 10.
			if(  txt.centerInY ) txt.yOffset = (int)( txt.height / 2 - maxHeight + ( maxHeight / 2 ) );
			cacheGo.firstDrawPerCache = false;
		}
		// --------------------------------END-------------------first draw per cache---------------------------------------
		else{
			// A non-zero concatenated alpha overrides the field's colour; with alpha zero the
			// field's own colour is restored once, and textColorUsed stops it being reapplied
			// every frame.
			if( color.concatColor.a != 0 ){
				stxt.SetColor(  color.concatColor  );
				txt.textColorUsed = false;
			}
			// set the color back to txt.color
			else if( !txt.textColorUsed ){
				stxt.SetColor(  txt.color  );
				txt.textColorUsed = true;
			}
			
			if( txt.textDirty ){
				stxt.Text = txt.GetText();
				txt.textDirty = false;
			}
		}
		
		Vector3 toSetPos = cacheGo.transform.position;
		
		if( txt.transform.mustUpdateConcatened ){
		
			// Only the matrix translation is used, shifted by fixed offsets and the field's own
			// offsets.
			toSetPos.x = 240 + matrix.m03 + txt.xOffset;
			toSetPos.y = -160 + matrix.m13 - txt.yOffset;
			
			// The rotation is written straight into the quaternion's z component rather than built
			// from an angle.
			float thisRot = (float) ( ( txt.transform.concatenedRot / -540 ) *  Math.PI );
			
			Quaternion rot = cacheGo.transform.localRotation;
			rot.z = thisRot;
			cacheGo.transform.localRotation = rot;
			
			float thisScaleX = txt.transform.scaleXFromMatrix;
			Vector3 scaleTo = cacheGo.transform.localScale;
			scaleTo.x = thisScaleX;
			cacheGo.transform.localScale = scaleTo;
			
			float thisScaleY = txt.transform.scaleYFromMatrix;
			scaleTo = cacheGo.transform.localScale;
			scaleTo.y = thisScaleY;
			cacheGo.transform.localScale = scaleTo;
		}
		
		
		toSetPos.z = DisplayObjectRenderer._depth;
		cacheGo.transform.position = toSetPos;
	}
	
	/// <summary>
	/// Depth is lowered only when addDepth is set, so a shape without it shares z with the previous
	/// item. The first call only hides the renderer and marks the transform. Later calls reapply
	/// colour on the first draw per cache or on a tint change, and rebuild the quad only when the
	/// transform is marked; otherwise they return early and leave the previous vertices in place.
	/// </summary>
	public virtual   void  DrawShape ( ShapeObject s , Matrix4x4 matrix , ColorTransform color ) {
		
		if( s.addDepth )
			DisplayObjectRenderer._depth--;
		
		MetaCachedGO cacheGo = PrefabManager.getInstance ().GetPrefabByShapeObject( s );
		
		LitePackedSprite pack = cacheGo.packedSprite as LitePackedSprite;
		
		Color tint = color.concatColor;
		// A layer of -1 keeps the object's current layer.
		if( s.layerGO != -1 ) cacheGo.go.layer = s.layerGO;
		
		int zIndex = DisplayObjectRenderer._depth;
		
		Vector3 toSetPos = cacheGo.transform.position;
		toSetPos.z = zIndex;
		cacheGo.transform.position = toSetPos;
		
		// if meshrenderer is not turned of turn off else it is already turned off
		if( cacheGo.firstDraw ){
			cacheGo.firstDraw = false;
			cacheGo.renderer.enabled = false;
			s.transform.mustUpdateConcatened = true;
		}
		else{
			if( cacheGo.firstDrawPerCache ) {
				pack.SetColor( tint );
				cacheGo.firstDrawPerCache = false;
				s.transform.mustUpdateConcatened = true;
				
			}
			else if( pack.color.r != tint.r || pack.color.g != tint.g || pack.color.b != tint.b || pack.color.a != tint.a ){
				pack.SetColor( tint );
				s.transform.mustUpdateConcatened = true;
			}
			
			if( !s.transform.mustUpdateConcatened ) return;
			
			
			float textureWidth = s.textureWidth;
			
			float textureHeight = -s.textureHeight;
			
			if( s.transform.mustUpdateConcatened  ){
				 // Clearing the flag here means the next walk skips the rebuild unless the parent
				 // pass marks the shape again.
				 s.transform.mustUpdateConcatened = false;
				// The cached vertex array is refilled in place, using the same quad layout as
				// DrawBitmap, and then assigned to the mesh.
				Vector3[] verts = cacheGo.meshVertices;
				
				// make the verts at 0,0,0 so I can add my nested sprite matrix to them
				verts[0].x = verts[0].y = verts[0].z = verts[1].x = verts[1].z = verts[2].z = verts[3].y = verts[3].z = 0;
				verts[1].y = verts[2].y = textureHeight;
				verts[2].x = verts[3].x = textureWidth;
				
				// concat matrix and convert to world
				verts[0] = matrix.MultiplyPoint3x4( verts[0] );
				verts[1] = matrix.MultiplyPoint3x4( verts[1] );
				verts[2] = matrix.MultiplyPoint3x4( verts[2] );
				verts[3] = matrix.MultiplyPoint3x4( verts[3] );
				
				
				cacheGo.mesh.vertices = verts;
			}
		}
	}
	
	public virtual   void  DrawAllShapeOnTexture ( DisplayObjectContainer d ) {
		d.GetAllShapeRecursively( DisplayObjectRenderer._allShapes );
		DisplayObjectRenderer._hasShapeToDrawOnTexture = true;
		
	}
	
	public virtual   void  AfterDraw ( GameObject prefab ) {
	}
}
