/*
 * Represents one board cell as two sprites: a ground layer and an object layer, each built from
 * the template for its type and kept with the XML definition that set its animation options.
 * createSpriteField and createSpriteGround build a sprite, carry over the previous scale, position
 * it with SetScreenPosition, and swap it for the old one in the sprite manager. The Transform
 * methods and set3DMode rebuild through these, keeping the current frame. A robot is drawn lifted
 * above the cell, less when the ground is Kladka. Sprites built in the constructor are not
 * registered until registerSprites is called.
 */
using System;
using com.torvevio.gameUtils;

namespace com.torvevio.TQ.engine
{
	public class Field
	{
		public enum FieldGroundType
		{
		  Puste,
		  Woda,
		  Lawa,
		  Kladka,
		  NoField
		}

		public enum FieldType
		{
		  Puste,
		  Kontener1,
		  Kontener2,
		  Kontener3,
		  Kontener4,
		  Kontener5,
		  Kontener6,
		  Kontener7,
		  Kontener8,
		  Kontener9,
		  Kontener10,
		  Robot,
		  Mur1,
		  Mur2,
		  Exit,
		  CofnRuch,
		  BonusZegar,
		  BonusMoneta,
		  BonusSave,
		  BonusZnikacz,
		  Drzwi,
		  Klucz,
		  Skrzynia1,
		  Skrzynia2,
		  Skrzynia3,
		  Skrzynia4,
		  BonusOgien,
		  Bomba,
		  NiszczonePudlo,
		  Wybuch,
		  SrodekWybuchu,
		  RuchomyOgien,
		  ZapalonaBomba,
		  BonusLoad,
		  NoField,
		  LaserPG,
		  LaserLG,
		  LaserPD,
		  LaserLD,
		  LaserButton,
		  TeleportIn,
		  TeleportOut,
		  KontenerWildcard,
		  // obj-powers (fields5) constants
		  StrzalLasera1,
		  StrzalLasera2,
		  ZapalonyDynamit // it's a bomb which is not a premium field - use expl. only
		};
 
		private FieldGroundType _ground;
		private FieldType _type;
		private Sprite _spriteField , _spriteGround;

		/// <summary>
		/// Definitions saved by the create methods; getFieldDefAttr and getGroundDefAttr read from
		/// them.
		/// </summary>
		FieldDefinition _fieldDef , _groundDef;

		private int _drawOrder; // sprite creation order
		private int _indexRow, _indexCol;
		private int _mainXPosition , _mainYPosition;
		private int _groundMove;
		internal SpriteTemplatesHolder _spritesHolder;

		/// <summary>
		/// The ground is built before the field; SetScreenPosition skips the field while it is
		/// still null. Both sprites start at position 0 with the given frames.
		/// </summary>
		public Field( SpritesManager _sprMan , FieldDefinition aFieldDef , FieldDefinition aGroundDef , SpriteTemplatesHolder sprites , FieldType ft , sbyte animnum , FieldGroundType gt , sbyte animnumGround , int indRow , int indCol )
		{
		  _ground = gt;
		  _type = ft;
		  _spriteField = null;
		  _spriteGround = null;
		  _drawOrder = -1;
		  _indexCol = indCol;
		  _indexRow = indRow;
		  _mainXPosition = _mainYPosition = _groundMove = 0;

		  _spritesHolder = sprites;

		  createSpriteGround( _sprMan , aGroundDef , gt , animnumGround );
		  createSpriteField( _sprMan , aFieldDef , ft , animnum );
		}

		public virtual FieldType Type
		{
			get
			{
				return _type;
			}
		}

		public virtual FieldGroundType GroundType
		{
			get
			{
				return _ground;
			}
		}

		public virtual int DrawOrder
		{
			get
			{
				return _drawOrder;
			}
			set
			{
				_drawOrder = value;
			}
		}

		public virtual int IndexCol
		{
			get
			{
				return _indexCol;
			}
		}

		public virtual int IndexRow
		{
			get
			{
				return _indexRow;
			}
		}

		public virtual FieldDefinition FieldDef
		{
			get
			{
				return _fieldDef;
			}
		}

		public virtual FieldDefinition GroundDef
		{
			get
			{
				return _groundDef;
			}
		}

		/// <summary>
		/// The ground is drawn groundMove pixels lower than the main position, and a robot is
		/// lifted by setRobotPosition.
		/// </summary>
		public virtual void SetScreenPosition( int x , int y , int groundMove )
		{
		  _mainXPosition = x;
		  _mainYPosition = y;
		  _groundMove = groundMove;

		  // move ground
		  if( _spriteGround != null )
		     _spriteGround.SetPosition( _mainXPosition , _mainYPosition + _groundMove );

		  if( _type == FieldType.Robot )
		     setRobotPosition( _mainXPosition , _mainYPosition );
		  else if( _spriteField != null )
		     _spriteField.SetPosition( _mainXPosition , _mainYPosition );

		}

		public virtual void SetDrawingScale( int aScale )
		{
		  _spriteGround.Scale = aScale;
		  _spriteField.Scale = aScale;
		}

		public virtual string getFieldDefAttr( string Attr )
		{
		  return _fieldDef.getDefAttr( Attr );
		}

		public virtual string getGroundDefAttr( string Attr )
		{
		  return _groundDef.getDefAttr( Attr );
		}

		/// <summary>
		/// Does nothing when the type is unchanged; otherwise the new sprite starts at the old
		/// sprite's current frame.
		/// </summary>
		public virtual void TransformField( SpritesManager _sprMan , FieldDefinition aFieldDef , FieldType ft )
		{
          if( ft != _type )
          {
            _type = ft;
            int AnimNum = _spriteField.CurrFrame;
            createSpriteField( _sprMan , aFieldDef , ft , (sbyte) AnimNum );

            if( _type == FieldType.Robot && _spriteField != null )
              setRobotPosition( _mainXPosition , _mainYPosition );
          }
		}
		
		public virtual void TransformGround( SpritesManager _sprMan , FieldDefinition aGroundDef , SpriteTemplatesHolder sprites , FieldGroundType gt )
		{
		  if( gt != _ground )
		  {
			_ground = gt;
			int AnimNum = _spriteGround.CurrFrame;
			createSpriteGround( _sprMan , aGroundDef , gt , (sbyte) AnimNum );
		   }
		}

		public virtual float MainXPosition
		{
			get
			{
			  return _mainXPosition;
			}
		}

		public virtual float MainYPosition
		{
			get
			{
			  return _mainYPosition;
			}
		}

		public virtual float CenterXPosition
		{
			get
			{
				// Adds half of the scaled bitmap width: a 64-wide bitmap at scale 150 gives XPos +
				// 48.
				return _spriteField.XPos + _spritesHolder.ActualBitmapWidth * 0.5f * _spriteField.Scale / 100.0f;
			}
		}

		public virtual float CenterYPosition
		{
			get
			{
				return _spriteField.YPos + _spritesHolder.ActualBitmapHeight * 0.5f * _spriteField.Scale / 100.0f;
			}
		}

		public virtual float RobotXPosition
		{
			get
			{
				return _mainXPosition;
			}
		}

		public virtual float RobotYPosition
		{
			get
			{
			  // The lift is 20% of the scaled bitmap height, or 5% on Kladka ground; with 64 at
			  // scale 100 that is 12.8 here but 12 in setRobotPosition, which truncates to int.
			  if( _ground != FieldGroundType.Kladka )
				return _mainYPosition - _spritesHolder.ActualBitmapHeight * 0.2f * _spriteField.Scale / 100.0f;
			  else
			    return _mainYPosition - _spritesHolder.ActualBitmapHeight * 0.05f * _spriteField.Scale / 100.0f;
			}
		}

		public virtual int FieldAnimNum
		{
			get
			{
				return _spriteField.CurrFrame;
			}
		}

		public virtual int GroundAnimNum
		{
			get
			{
				return _spriteGround.CurrFrame;
			}
		}

		public virtual void unregisterSprites( SpritesManager sprMan)
		{
		  sprMan.unregisterSprite( _spriteField  );
		  sprMan.unregisterSprite( _spriteGround  );
		}

		public virtual Sprite FieldSprite
		{
			get
			{
				return _spriteField;
			}
		}

		public virtual Sprite GroundSprite
		{
			get
			{
				return _spriteGround;
			}
		}

		private void createSpriteField( SpritesManager _sprMan , FieldDefinition aFieldDef, FieldType ft , sbyte animnum )
		{
		  // The definition is stored first because the attribute reads below go through it.
		  _fieldDef = aFieldDef;

		  SpriteTemplate spTempl = _spritesHolder.GetTemplateField( ft );

		  // A first build uses scale 100; a rebuild keeps the scale of the sprite it replaces.
		  int AnimationLastScale = 100;
		  Sprite OldSprite = null;
		  if( _spriteField != null )
		  {
		    AnimationLastScale = _spriteField.Scale;
		    OldSprite = _spriteField;
		  }
		  // different treatment for fields without animation
		  if( spTempl.FramesNum == 1 && ft != FieldType.Robot )
		    _spriteField = new SpriteNotAnimated( spTempl );
		  else
		    _spriteField = new Sprite( spTempl );

		  _spriteField.ForceAnimationFrame( animnum );

		  // autoAnim must be exactly "true"; animFlash, when present, is parsed with
		  // Convert.ToInt32, which throws on text that is not a number.
		  _spriteField.AnimationEnabled = getFieldDefAttr("autoAnim").Equals("true");
		  if( !getFieldDefAttr("animFlash").Equals( string.Empty ) )
		      _spriteField.AnimationFlash = Convert.ToInt32( getFieldDefAttr("animFlash") );

		  _spriteField.Scale = AnimationLastScale;

		  SetScreenPosition( _mainXPosition , _mainYPosition, _groundMove);

		  if( OldSprite != null )
		  {
		    // A rebuild swaps the sprite in the manager; a first build leaves it unregistered.
		    _sprMan.replaceSprite( OldSprite , _spriteField);
		  }

		  // set 2d or 3d mode
		  if( _spritesHolder.Get2d3dMode() )
		  {
			if( ft == FieldType.Puste || ft == FieldType.NoField )
				_spriteField.Visible = false;
		    else
		      _spriteField.Visible = true;
		  }
		  else
		  _spriteField.Visible = true;
		}

		private void createSpriteGround( SpritesManager _sprMan , FieldDefinition aGroundDef , FieldGroundType gt , sbyte animnumGround )
		{
		  _groundDef = aGroundDef;

		  SpriteTemplate spTempl = _spritesHolder.GetTemplateFieldGround( gt );

		  int AnimationLastScale = 100;
		  Sprite OldSprite = null;
		  if( _spriteGround != null )
		  {
		    AnimationLastScale = _spriteGround.Scale;
		    OldSprite = _spriteGround;
		  }

		  // different treatment for fields without animation
		  if( spTempl.FramesNum == 1 )
		    _spriteGround = new SpriteNotAnimated( spTempl );
		  else
		    _spriteGround = new Sprite( spTempl );

		  _spriteGround.ForceAnimationFrame( animnumGround );

		  _spriteGround.AnimationEnabled = getGroundDefAttr("autoAnim").Equals("true");
		if( !getGroundDefAttr("animFlash").Equals( string.Empty ) )
		  _spriteGround.AnimationFlash = Convert.ToInt32( getGroundDefAttr("animFlash") );

		  _spriteGround.Scale = AnimationLastScale;

		  SetScreenPosition( _mainXPosition , _mainYPosition , _groundMove );

		  if( OldSprite != null )
		  {
		    _sprMan.replaceSprite( OldSprite , _spriteGround);
		  }

		  // set 2d or 3d mode
		  if( _spritesHolder.Get2d3dMode() && gt == FieldGroundType.NoField )
		      _spriteGround.Visible = false;
		  else
		      _spriteGround.Visible = true;

		}

		/// <summary>
		/// Ground is registered before the field; the last argument is true only when the
		/// definition's immutable attribute is exactly "true".
		/// </summary>
		public virtual void registerSprites(SpritesManager sprMan)
		{
			registerSpritesGround( sprMan );
			registerSpritesField( sprMan );
		}

		public virtual void registerSpritesField(SpritesManager sprMan)
		{
			sprMan.registerSprite( _spriteField , true , getFieldDefAttr("immutable").Equals("true") );
		}

		public virtual void registerSpritesGround(SpritesManager sprMan)
		{
			sprMan.registerSprite(_spriteGround, true, getGroundDefAttr("immutable").Equals("true"));
		}
 

		// return true for fireballs etc.
		public static bool isPremiumFieldType( FieldType ft )
		{
			// Ten types count as premium: the four lasers, the laser button, the wildcard
			// container, both teleports, Bomba and BonusOgien.
			if( ft == FieldType.LaserPG || ft == FieldType.LaserLG || ft == FieldType.LaserPD || ft == FieldType.LaserLD || ft == FieldType.LaserButton || 
				ft == FieldType.KontenerWildcard || ft == FieldType.TeleportIn || ft == FieldType.TeleportOut || ft == FieldType.Bomba || ft == FieldType.BonusOgien)
				return true;
			return false;
		}
 

		public virtual bool Laser
		{
			get
			{
				return _type == FieldType.LaserPG || _type == FieldType.LaserLG || _type == FieldType.LaserPD || _type == FieldType.LaserLD;
			}
		}

	  /// <summary>
	  /// Rebuilds both sprites so the 2d3d visibility rules apply again; both are given the field
	  /// sprite's current frame.
	  /// </summary>
	  public virtual void  set3DMode( SpritesManager _sprMan , SpriteTemplatesHolder sprites)
	  {
		int currFrame = 0;

		// set animation numbers before "untouchability"
		currFrame = _spriteField.CurrFrame;
		createSpriteField( _sprMan , _fieldDef , _type , (sbyte) currFrame );

		createSpriteGround( _sprMan , _groundDef , _ground , (sbyte) currFrame );
	  }

	  private void  setRobotPosition( int X , int Y )
	  {
		if( _spriteField != null )
		{
		  if( _ground != FieldGroundType.Kladka )
			_spriteField.SetPosition( X , Y - (int)(0.2 * _spritesHolder.ActualBitmapHeight * _spriteField.Scale / 100.0) );
		  else
			_spriteField.SetPosition( X , Y - (int)(0.05 * _spritesHolder.ActualBitmapHeight * _spriteField.Scale / 100.0) );
		}
	  }

		public virtual void unregisterGroundSprite(SpritesManager _sprMan)
		{
	      if( _spriteGround != null)
	    	  _sprMan.unregisterSprite(_spriteGround);
		}

		// replace ground sprite with new, quadrupled size sprite
		public virtual void changeGroundToQuad(SpritesManager _sprMan)
		{
		SpriteTemplate spTempl = _spritesHolder.GetTemplateByID("grapodlogaquadruple");

		  int AnimationLastScale = 100;
		  Sprite OldSprite = null;
		  if( _spriteGround != null )
		  {
		    AnimationLastScale = _spriteGround.Scale;
		    OldSprite = _spriteGround;
		  }
 
    	  _spriteGround = new SpriteNotAnimated( spTempl );

		  SetScreenPosition( _mainXPosition , _mainYPosition , _groundMove );

		  _spriteGround.Scale = AnimationLastScale;
		  if( OldSprite != null )
		  {
		    _sprMan.replaceSprite( OldSprite , _spriteGround);
		  }
		  _spriteGround.Visible = true;
		}
	}
}
