/*
 * Holds a rectangular grid of Field cells and places them on screen, in a flat layout or an
 * isometric one chosen by the sprite template holder's 2D/3D mode. Fields are inserted one by one.
 * RegisterDrawOrder then numbers them and registers their sprites with the sprites manager, and
 * repositionFields turns the board offset into screen coordinates for every field. Scrolling goes
 * through ChangeBoardDeltas, which clamps the offset, lays the fields out again and shifts
 * registered moving effects and caller-given sprites by the same amount. AdjustBoardDeltas and
 * CenterScreenOnRobot compute that scroll from the robot field's screen position.
 */
using System.Collections.Generic;
using System;
using System.IO;
using UnityEngine;
using UndSpritLibrary;
using com.torvevio.gameUtils;
using Sprite = com.torvevio.gameUtils.Sprite;
namespace com.torvevio.TQ.engine
{
	public class Room
	{
		/// <summary>
		/// Indexed [row][column]. Cells stay null until InsertField fills them, and ChangeRoomSize,
		/// FindTeleportOut, FindLasers, set3DMode and renderScreenshot read every cell without a
		/// null check.
		/// </summary>
		private Field[][] _fields;
		private int _rows;
		private int _cols;
		/// <summary>
		/// Static, so every Room shares them; each calculateFieldData call overwrites them with the
		/// current holder's unscaled tile size.
		/// </summary>
		private static int FIELD_WIDTH;
		private static int FIELD_HEIGHT;
		/// <summary>
		/// Board scroll offset in screen pixels, added to every field's position in both layouts.
		/// </summary>
		private float _onScreenBoardDeltaX;
		private float _onScreenBoardDeltaY;
		/// <summary>
		/// Percentage applied to the tile size. It is assigned only in the constructor (75 in
		/// isometric mode, 100 in flat), so a later mode switch keeps the first value.
		/// </summary>
		private int _scale;
		private int _actualFieldWidth;
		private int _actualFieldHeight;
		
		private SpritesManager _spritesManager;
		private SpriteTemplatesHolder _spritesHolder;
		
		private List<SpriteEffect> _movingObjects;
		
		/// <summary>
		/// Mode seen at the last set3DMode call, so fields are converted only when the mode has
		/// really changed.
		/// </summary>
		private bool _last3DMode;
		/// <summary>
		/// Remaining queued scroll steps from AdjustBoardDeltas; each step moves the board by
		/// stepDeltaX and stepDeltaY.
		/// </summary>
		private int adjustSteps;
		private float stepDeltaX, stepDeltaY;
		
		public Room(SpriteTemplatesHolder sprites, int aRows, int aCols)
		{
			_rows = aRows;
			_cols = aCols;
			_spritesHolder = sprites;
			adjustSteps = 0;
			
			_fields = new Field[_rows][];
			for (int i=0; i < _rows; i++) {
				_fields [i] = new Field[_cols];
			}
			
			_onScreenBoardDeltaX = 0;
			_onScreenBoardDeltaY = 0;
			_last3DMode = _spritesHolder.Get2d3dMode ();
			if (_last3DMode)
				_scale = 75;
			else
				_scale = 100;
			_movingObjects = new List<SpriteEffect> ();
			
			// Needs _scale and _spritesHolder set above, since it derives the scaled tile size
			// from them.
			calculateFieldData();

		}
		
		static int ROBOTSCREENMARGIN=20;   // - procentowa ramka wokół ekranu
		
		public virtual int RowsNum
		{
			get {return _rows;}
		}
		public virtual int ColsNum
		{
			get {return _cols;}
		}
		public virtual int Scale
		{
			get {return _scale;}
		}
		public virtual int ActualFieldWidth
		{
			get {return _actualFieldWidth;}
		}
		public virtual int ActualFieldHeight
		{
			get {return _actualFieldHeight;}
		}
		
		static int MINSCALE=80;
		static int MAXSCALE=250;
		public virtual Field InsertField(SpritesManager sprMan, FieldDefinition aFieldDef, FieldDefinition aGroundDef, int currRow, int currCol, Field.FieldType ft, sbyte animnum, Field.FieldGroundType gt, sbyte animnumGround)
		{
			// The manager is kept even when the coordinates are rejected. RegisterDrawOrder,
			// ChangeRoomSize and set3DMode use it later, so at least one InsertField call must
			// come before them.
			_spritesManager = sprMan;
			if(currRow < 0 || currRow >= _rows || currCol < 0 || currCol >= _cols)
				return null;
			_fields[currRow][currCol] = new Field(sprMan, aFieldDef, aGroundDef, _spritesHolder, ft, animnum, gt, animnumGround, currRow, currCol);
			return _fields[currRow][currCol];
		}
		public virtual Field getField(int row, int col)
		{
			if(row < 0 || row >= _rows || col < 0 || col >= _cols)
				return null;
			return _fields[row][col];
		}
		/// <summary>
		/// Clamps the new offset. With a 1000-pixel-wide screen it can reach at most 700. On a 10x8
		/// board with 48-pixel tiles it can go no lower than -(10*48*0.9) = -432. Effects and
		/// sprites then move by the clamped change, not the requested x and y, so they stay aligned
		/// with the board.
		/// </summary>
		public virtual void ChangeBoardDeltas(List<Sprite> shouldMoveSprites, int screenWidth, int screenHeight, float x, float y)
		{
			float stareX = _onScreenBoardDeltaX;
			float stareY = _onScreenBoardDeltaY;
			
			_onScreenBoardDeltaX += x;
			_onScreenBoardDeltaY += y;
			
			// A zero screen dimension skips all clamping.
			if(screenHeight!=0 && screenWidth!=0)
			{
				int okX = (int)((_cols>_rows ? _cols : _rows) * _actualFieldWidth * 0.9);
				int okY = (_cols>_rows ? _cols : _rows) * _actualFieldHeight;
				
				if(_onScreenBoardDeltaX > (int)(screenWidth*0.7))
					_onScreenBoardDeltaX = (int)(screenWidth*0.7);
				
				if(_onScreenBoardDeltaX < -okX)
					_onScreenBoardDeltaX = -okX;
				
				if(_onScreenBoardDeltaY > (int)(screenHeight*0.7))
					_onScreenBoardDeltaY = (int)(screenHeight*0.7);
				
				if(_onScreenBoardDeltaY < -(int)(okY * 1.4))
					_onScreenBoardDeltaY = -(int)(okY * 1.4);
				
			}
			
			repositionFields();
			
			float deltaX = _onScreenBoardDeltaX - stareX;
			float deltaY = _onScreenBoardDeltaY - stareY;
			// Uses the same lock as registerMovingObject and unregisterMovingObject, so the list
			// cannot change while it is walked.
			lock(_movingObjects)
			{
				foreach(SpriteEffect spr in _movingObjects)
				{
					// Only movingEffect instances are shifted; other registered effects keep their
					// screen position.
					if(typeof(SpriteEffect.movingEffect).IsInstanceOfType(spr))
						((SpriteEffect.movingEffect)spr).adjustPosition(deltaX, deltaY);
				}
				if(shouldMoveSprites!=null)
				{
					foreach(Sprite mov in shouldMoveSprites)
					{
						mov.SetPosition(mov.XPos + deltaX, mov.YPos + deltaY);
					}
				}
			}
		}
		public virtual float ScreenBoardDeltaX
		{
			get {return _onScreenBoardDeltaX;}
		}
		public virtual float ScreenBoardDeltaY
		{
			get {return _onScreenBoardDeltaY;}
		}
		public virtual void unregisterSprites(SpritesManager sprMan)
		{
			for(int r=0; r<_rows; r++)
			{
				for(int c=0; c<_cols; c++)
				{
					if(_fields[r][c] != null)
						_fields[r][c].unregisterSprites(sprMan);
				}
			}
		}
		/// <summary>
		/// Scrolls when the robot's field enters the outer 20% band of the screen, aiming to bring
		/// it back to the centre. With a 1000-pixel width the band is x &lt; 200 or x &gt; 800, and
		/// a robot at x = 150 gives xDelta = 350. If the scroll is not immediate, it is split into
		/// six steps of about 58.3 applied by the next six calls, and those calls return false.
		/// True is returned only when a new scroll is applied or queued.
		/// </summary>
		public virtual bool AdjustBoardDeltas(List<Sprite> shouldMoveSprites, int screenWidth, int screenHeight, Field robotField, bool immediate)
		{
			if(robotField != null)
			{
				// Immediate calls skip any pending steps and measure the position again.
				if(!immediate && adjustSteps > 0)
				{
					ChangeBoardDeltas(shouldMoveSprites, screenWidth, screenHeight, stepDeltaX, stepDeltaY);
					adjustSteps--;
				}
				else
				{
					// The arithmetic is done in integers before the float conversion, so the band
					// width is truncated to whole pixels.
					float xBound  = screenWidth*ROBOTSCREENMARGIN/100;
					float yBound = screenHeight*ROBOTSCREENMARGIN/100;
					float xInBound  = screenWidth - xBound;
					float yInBound = screenHeight - yBound;
					float xGoal = screenWidth*0.5f;
					float xInGoal = screenWidth*0.5f;
					float yGoal = screenHeight*0.5f;
					float yInGoal = screenHeight*0.5f;
					float xDelta = 0;
					float yDelta = 0;
					
					
					if(robotField.MainXPosition < xBound)
					{
						xDelta = xGoal - robotField.MainXPosition;
					}
					if(robotField.MainYPosition < yBound)
					{
						yDelta = yGoal - robotField.MainYPosition;
					}
					
					
					if(robotField.MainXPosition > xInBound)
					{
						xDelta = xInGoal - robotField.MainXPosition;
					}
					if(robotField.MainYPosition > yInBound)
					{
						yDelta = yInGoal - robotField.MainYPosition;
					}
					if(xDelta != 0 || yDelta != 0)
					{
						if(immediate)
						{
							ChangeBoardDeltas(shouldMoveSprites, screenWidth, screenHeight, xDelta, yDelta);
						}
						else
						{
							stepDeltaX = xDelta / 6;
							stepDeltaY = yDelta / 6;
							adjustSteps = 6;
						}
						return true;
					}
				}
			}
			return false;	
		}

		
		/// <summary>
		/// Moves the board so the robot's field lands at the screen centre. ChangeBoardDeltas may
		/// clamp the offset, so near board edges the field can end up off-centre. Returns true
		/// unless the robot field is null or already exactly centred.
		/// </summary>
		public virtual bool CenterScreenOnRobot(List<Sprite> shouldMoveSprites, int screenWidth, int screenHeight, Field robotField)
		{
			if(robotField != null)
			{
				int xGoal = (int)(screenWidth*0.5);
				int ygoal = (int)(screenHeight*0.5);
				
				float deltaX = 0;
				float deltaY = 0;
				
				deltaX = xGoal - robotField.MainXPosition;
				
				deltaY = ygoal - robotField.MainYPosition;
				
				
				if(deltaX != 0 || deltaY != 0)
				{
					ChangeBoardDeltas(shouldMoveSprites, screenWidth, screenHeight, deltaX, deltaY);
					return true;
				}
			}
			return false;	
		}
		
		public virtual void RegisterDrawOrder()
		{
			if(_spritesHolder.Get2d3dMode())
				RegisterDrawOrderIzo();
			else
				RegisterDrawOrder2D();
				
		}
		public virtual void repositionFields()
		{
			if(_spritesHolder.Get2d3dMode())
				repositionFieldsIzo();
			else
				repositionFields2D();
		}
		/// <summary>
		/// The first full pass sets draw order and ground sprites and the second registers field
		/// sprites, so every ground sprite is registered before any field sprite.
		/// </summary>
		private void RegisterDrawOrderIzo()
		{
			RegisterDrawOrderIzoInternal(false);
			RegisterDrawOrderIzoInternal(true);
			repositionFieldsIzo();
		}
		/// <summary>
		/// Walks the grid diagonal by diagonal, starting at row 0 and the last column and moving
		/// down-right along each diagonal. The start point then moves left along row 0, then down
		/// column 0. On a 2x2 grid the order is (0,1), (0,0), (1,1), (1,0), and the visit index C
		/// becomes the draw order.
		/// </summary>
		private void RegisterDrawOrderIzoInternal(bool regField)
		{
			Field[] groundFieldsRow = new Field[3];
			int fieldsRow = 0;
			int C = 0;
			int r = 0;
			int c = _cols-1;
			int corner = _cols-1;
			int diagonal = 0;
			for(int i=_rows*_cols; C < i; C++)
			{
				if(_fields[r][c] != null)
				{
					if(regField)
						_fields[r][c].registerSpritesField(_spritesManager);
					else
					{
						_fields[r][c].DrawOrder = C;
						// Four consecutive cells on one diagonal with Puste ground are merged. The
						// first three were registered one by one as they came, so on the fourth
						// the second and third ground sprites are removed and the first becomes a
						// quad. The fourth cell's own ground is never registered.
						if(fieldsRow == 3 && _fields[r][c].GroundType == Field.FieldGroundType.Puste)
						{	
							groundFieldsRow[1].unregisterGroundSprite(_spritesManager);
							groundFieldsRow[2].unregisterGroundSprite(_spritesManager);
							groundFieldsRow[0].changeGroundToQuad(_spritesManager);
						}
						else
							_fields[r][c].registerSpritesGround(_spritesManager);
					}
				}
				// The run counter restarts on a null cell, on a non-Puste ground, right after a
				// merge (counter at 3) and at every new diagonal.
				if(!regField && fieldsRow <3 && _fields[r][c] != null && _fields[r][c].GroundType == Field.FieldGroundType.Puste)
				{
					groundFieldsRow[fieldsRow] = _fields[r][c];
					fieldsRow++;
				}
				else
					fieldsRow = 0;
				r++;
				c++;
				if(c >= _cols || r >= _rows)
				{
					r = 0;
					corner--;
					c = corner;
					fieldsRow = 0;
				}
				if(c < 0 || r >= _rows)
				{
					c = 0;
					diagonal++;
					r = diagonal;
					fieldsRow = 0;
				}
			}
			
			repositionFieldsIzo();
			
		}
		/// <summary>
		/// Uses the same diagonal walk as the draw order. Each step along a diagonal moves one full
		/// tile right. Each new diagonal moves one tile height down and restarts at the offset plus
		/// half a tile times (row + column). With 48-pixel tiles on a 2x2 board, (0,1) sits at
		/// offsetX + 24, (0,0) one row lower at offsetX, and (1,1) beside it at offsetX + 48.
		/// </summary>
		private void repositionFieldsIzo()
		{
			_actualFieldWidth = (FIELD_WIDTH*_scale/100);
			_actualFieldHeight = FIELD_HEIGHT*_scale/100;
			int halfFieldWidth = (int)System.Math.Round(0.5*_actualFieldWidth);
			int C = 0;
			int r = 0;
			int c = _cols-1;
			int corner = _cols-1;
			int diagonal = 0;
			int iloscPol = _rows * _cols;
			float qX = _onScreenBoardDeltaX + halfFieldWidth * c;
			float qY = _onScreenBoardDeltaY;
			// The ground offset is scaled by _scale here, unlike in the flat layout.
			int groundMove = _spritesHolder.Get2d3dMode() ? 2*_spritesHolder.ActualMovePoint*_scale/100 : 0;
			bool newl = false;
			for(; C<iloscPol; C++)
			{
				newl = false;
				if(_fields[r][c] != null)
				{
					_fields[r][c].SetScreenPosition((int)(qX),(int)qY, groundMove);
					
					_fields[r][c].SetDrawingScale(_scale);
				}
				r++;
				c++;
				qX += _actualFieldWidth;
				if(c >= _cols || r >= _rows)
				{
					r = 0;
					corner--;
					c = corner;
					newl = true;
				}
				if(c < 0 || r >= _rows)
				{
					c = 0;
					diagonal++;
					r = diagonal;
					newl = true;
				}
				if(newl)
				{
					qY += _actualFieldHeight;
					qX = _onScreenBoardDeltaX + halfFieldWidth*c + halfFieldWidth*r;
				}
			}
			
		}
		/// <summary>
		/// Visits columns from last to first and rows top to bottom, registering each cell's ground
		/// and field sprites together.
		/// </summary>
		private void RegisterDrawOrder2D()
		{
			int order = 0;
			for(int c=_cols-1; c>=0; c--)
			{
				for(int r=0; r<_rows; r++)
				{
					if(_fields[r][c] != null)
					{
						_fields[r][c].DrawOrder = order++;
						_fields[r][c].registerSprites(_spritesManager);
					}
				}
			}
				repositionFields2D();
		}
		
		private void repositionFields2D()
		{
			_actualFieldWidth = (FIELD_WIDTH*_scale/100);
			_actualFieldHeight = FIELD_HEIGHT*_scale/100;
			int groundMove = _spritesHolder.Get2d3dMode() ? 2*_spritesHolder.ActualMovePoint : 0;
			for(int c=_cols-1; c>=0; c--)
			{
				for(int r=0; r<_rows; r++)
				{
					if(_fields[r][c] != null)
					{
						// Rows run along x. Column cols-1 gets y = offset + one tile height and
						// column 0 gets offset + cols tile heights.
						_fields[r][c].SetScreenPosition((int)(_onScreenBoardDeltaX + r*_actualFieldWidth), (int)(_onScreenBoardDeltaY + (_cols-c)*_actualFieldHeight), groundMove);
						_fields[r][c].SetDrawingScale(_scale);
					}
				}
			}		
			
		}
		
		/// <summary>
		/// Keeps cells that fit both sizes and drops those beyond the new size. New cells copy the
		/// [0][0] field's definitions and types, with animation numbers 0. All old sprites are
		/// unregistered and none are registered again here, so RegisterDrawOrder is needed
		/// afterwards. Every old cell must be non-null.
		/// </summary>
		public virtual void ChangeRoomSize(int rows, int cols)
		{
			Field f = _fields[0][0];
			Field[][] oldFields = new Field[_rows][];
			for(int i=0; i<_rows; i++)
				oldFields [i] = new Field[_cols];
			
			for(int r=0; r<_rows; r++)
			{
				for(int c=0; c<_cols; c++)
				{
					oldFields[r][c] = _fields[r][c];
					_fields[r][c].unregisterSprites(_spritesManager);
				}
			}
			
			_fields = new Field[rows][];
			for(int i=0; i<rows; i++)
				_fields [i] = new Field[cols];
			
			for(int r=0; r<rows; r++)
			{
				for(int c=0; c<cols; c++)
				{
					if(r>=_rows || c>=_cols)
						_fields[r][c] = new Field(_spritesManager, f.FieldDef ,f.GroundDef,
						                          _spritesHolder, f.Type, 0, f.GroundType, 0, r, c);
					else
						_fields[r][c] = oldFields[r][c];
				
				}
			}
			
			// Updated last because the loops above index the old array with the old sizes.
			_rows = rows;
			_cols = cols;
		}
		
		/// <summary>
		/// Scans column by column and returns the first TeleportOut whose animation number matches.
		/// Returns null if the argument is not a TeleportIn or nothing matches.
		/// </summary>
		public virtual Field FindTeleportOut(Field teleportIn)
		{
			if(teleportIn.Type != Field.FieldType.TeleportIn)
				return null;
			
			for(int c=0; c<_cols; c++)
			{
				for(int r=0; r<_rows; r++)
				{
					if(_fields[r][c].Type == Field.FieldType.TeleportOut && _fields[r][c].FieldAnimNum == teleportIn.FieldAnimNum)
						return _fields[r][c];
				}
			}
			return null;
		}
		public virtual List<Field> FindLasers()
		{
			List<Field> laserFields = new List<Field>();
			for(int c=0; c<_cols; c++)
			{
				for(int r=0; r<_rows; r++)
				{
					if(_fields[r][c].Laser)
						laserFields.Add(_fields[r][c]);
				}
			}
			return laserFields;
		}

		
		/// <summary>
		/// Fields are converted only if the holder's mode differs from the last one seen; sizes and
		/// positions are recomputed on every call.
		/// </summary>
		public virtual void set3DMode(bool b)
		{
			if(_last3DMode != _spritesHolder.Get2d3dMode())
			{
				for(int c=0; c<_cols; c++)
				{
					for(int r=0; r<_rows; r++)
					{
						_fields[r][c].set3DMode(_spritesManager, _spritesHolder);
					}
				}
			}
			calculateFieldData();
			repositionFields();
			_last3DMode = _spritesHolder.Get2d3dMode();
		}
		
		/// <summary>
		/// In isometric mode the tile height is the holder's move-point height instead of the
		/// bitmap height.
		/// </summary>
		private void calculateFieldData()
		{
			FIELD_WIDTH = _spritesHolder.ActualBitmapWidth;
			if(_spritesHolder.Get2d3dMode())
				FIELD_HEIGHT = _spritesHolder.ActualMovePoint;
			else
				FIELD_HEIGHT =_spritesHolder.ActualBitmapHeight;
			_actualFieldWidth = (FIELD_WIDTH*_scale/100);
			_actualFieldHeight = FIELD_HEIGHT*_scale/100;
			
		}
		
		/// <summary>
		/// Registering the same effect twice leaves a single entry.
		/// </summary>
		public virtual void registerMovingObject(SpriteEffect aSpr)
		{
			lock(_movingObjects)
			{
				if(!_movingObjects.Contains(aSpr))
					_movingObjects.Add(aSpr);
			}
		}
		public virtual void unregisterMovingObject(SpriteEffect aSpr)
		{
			lock(_movingObjects)
			{
				if(_movingObjects.Contains(aSpr))
					_movingObjects.Remove(aSpr);
			}
		}
		public virtual void hideMovingObjects()
		{
			lock(_movingObjects)
			{
				foreach(SpriteEffect spr in _movingObjects)
				{
					spr.hideSprite();
				}
			}
		}

		/// <summary>
		/// Draws each cell, ground then field, on a grid with rows along x and columns along y,
		/// into a texture of rows*tileWidth by cols*tileHeight. It then scales the image to 637
		/// pixels wide if it is wider than tall, otherwise to 358 pixels tall, keeping the aspect
		/// ratio; 640x480 becomes 637x477. The texture is destroyed after JPEG encoding, before the
		/// file is written.
		/// </summary>
		public void renderScreenshot(string fileName){
			int w = _rows * _actualFieldWidth, h = _cols * _actualFieldHeight;
			Texture2D img = new Texture2D(w, h, TextureFormat.RGBA32, false);
			for(int r=0; r<_rows; r++) {
				for(int c=0; c<_cols; c++) {
					_fields[r][c].GroundSprite.DrawToBitmap(img, r * _actualFieldWidth, c * _actualFieldHeight);
					_fields[r][c].FieldSprite.DrawToBitmap(img, r * _actualFieldWidth, c * _actualFieldHeight);
				}
			}
			img.Apply();
			int nw, nh;
			if(w > h) {
				nw = 637;
				nh = (int) (h * ((float) nw / w));
			}
			else {
				nh = 358;
				nw = (int) (w * ((float) nh / h));
			}
			
			TextureScale.Bilinear(img, nw, nh);
			
			byte[] bytes = img.EncodeToJPG();
			UnityEngine.Object.Destroy(img);
			File.WriteAllBytes(fileName, bytes);
		}
	}
}
