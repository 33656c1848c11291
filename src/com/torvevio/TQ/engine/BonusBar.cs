/*
 * Shows collected bonuses as a row of slot sprites between a left and a right end piece, with a
 * key shortcut label on each slot, and keeps the matching list of bonus sprites and types.
 * CreateNewSprites lays the row out from the screen width and the room scale. addBonus flies a new
 * bonus sprite to the bar through a move effect whose arrival callback files it, while
 * addBonusStatic files it at once. Only _barsnum slots are drawn, so _barShift picks which run of
 * _bonuses is visible, and each change to the list or the shift ends in RepositionBonuses. Clicks
 * and number keys select a bonus, clicks on the end pieces scroll, and ConsumeSelectedBonus
 * removes the selected bonus.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using com.torvevio.gameUtils;
using System.Linq;
using Sprite = com.torvevio.gameUtils.Sprite;

namespace com.torvevio.TQ.engine
{
	public class BonusBar
	{
	  private SpriteTemplatesHolder _spritesTemplates;
	  private SpriteNotAnimated _barLeftSprite;
	  private SpriteNotAnimated _barRightSprite;
	  /// <summary>
	  /// Slot background sprites, one per visible slot; _barSpritesTxt runs parallel to it with the
	  /// same length and holds each slot's shortcut label.
	  /// </summary>
	  private Sprite[] _barSprites;
	  private SpriteText[] _barSpritesTxt;
	  /// <summary>
	  /// Collected bonuses in the order they were filed; slot a shows entry a + _barShift when that
	  /// index exists.
	  /// </summary>
	  private List<BonusBarItem> _bonuses;
	  /// <summary>
	  /// Number of visible slots; it stays 0 when the screen is too narrow, which makes every slot
	  /// loop in this class do nothing.
	  /// </summary>
	  private int _barsnum;
	  // if there is a shift in bars (when we have more boxes we can show)
	  private int _barShift;
	  private SpritesManager _spritesManager;
	  /// <summary>
	  /// _selectedBonus holds the sprite of the chosen bonus and is matched by reference in
	  /// ConsumeSelectedBonus; _selectionSprite is the highlight placed around it.
	  /// </summary>
	  private Sprite _selectedBonus,_selectionSprite;

	  /// <summary>
	  /// X of slot 0, directly right of the left end piece; slot a starts at _firstBarXPos + a *
	  /// _singleBarWidth.
	  /// </summary>
	  private int _firstBarXPos;
	  private int _spritesYPos;
	  private int _singleBarWidth;
	  private int _singleBarHeight;

	  private InternalGameManager _gm;
	  private UnityEngine.Font _Font;

	public static int BONUSBAR_BOTTOM_MARGIN = 10;

	  public BonusBar( UnityEngine.Font mFont, InternalGameManager agm , SpritesManager sprMan , SpriteTemplatesHolder templates , int screenWidth , int screenHeight )
	  {
		_gm = agm;
		_spritesTemplates = templates;
		_spritesManager = sprMan;

		// The end-piece and selection fields are null before the first build, so unRegisterSprites
		// has nothing to remove; _barsnum is still 0, so its slot loop is skipped too.
		_barShift = 0;

		_selectedBonus = null;

		_barLeftSprite = null;
		_barRightSprite = null;
		_selectionSprite = null;

		_Font = mFont;
		CreateNewSprites( _Font, null, screenWidth , screenHeight );

		_bonuses = new List<BonusBarItem>();

	  }

	  private void CreateNewSprites( UnityEngine.Font mFont, Resources res , int screenWidth , int screenHeight )
	  {
		// Removes the previous layout using the old _barsnum and arrays, so a rebuild on rescale
		// doesn't leave old slots registered.
		unRegisterSprites();

		_barLeftSprite = new SpriteNotAnimated(  _spritesTemplates.GetTemplateByID("barleft") );
		_barLeftSprite.Scale = _gm.GameState.Room.Scale;
		_barRightSprite = new SpriteNotAnimated(  _spritesTemplates.GetTemplateByID("barright") );
		_barRightSprite.Scale = _gm.GameState.Room.Scale;

		_spritesManager.registerSprite( _barLeftSprite , false , true );
		_spritesManager.registerSprite( _barRightSprite , false , true );		

		_selectionSprite = new Sprite( _spritesTemplates.GetTemplateByID("select" ) );
		_selectionSprite.Scale = _gm.GameState.Room.Scale;
		_selectionSprite.Visible = false;

		// Scale is a percentage, so 150 gives a ratio of 1.5 for the slot size.
		float ratio = _barLeftSprite.Scale / 100.0f;

		// calculate bar size
		SpriteTemplate barSp = _spritesTemplates.GetTemplateByID( "bar" );
		_singleBarWidth = (int)(barSp.Width * ratio);
		_singleBarHeight = (int)(barSp.Height * ratio);

		_barsnum = 0;
		int freeWidth = screenWidth - _barLeftSprite.Width - _barRightSprite.Width;

		// This test uses the unscaled template width; on failure no slots are built, the old
		// arrays are kept, and only the selection sprite is registered.
		if( freeWidth < barSp.Width )
		{
		  GlobalSettings.GlobalLog("Can't show bonus bar - to little screen width");
		  _spritesManager.registerSprite( _selectionSprite , false , true );
		  return;
		}
		// Example: screen 800 with end pieces 40 wide each leaves 720; with 64-wide slots that
		// gives 11 slots and 16 pixels spare.
		_barsnum = freeWidth / _singleBarWidth;

		_barSprites = new Sprite[ _barsnum ];
		_barSpritesTxt = new SpriteText[ _barsnum ];

		// center bar on the screen
		int startXPos = (int)((freeWidth - _barsnum * _singleBarWidth ) / 2.0);
		_spritesYPos = BONUSBAR_BOTTOM_MARGIN;

		_barLeftSprite.SetPosition( startXPos , _spritesYPos );
		_firstBarXPos = startXPos + (_barLeftSprite.Width);
		_barRightSprite.SetPosition( _firstBarXPos + _singleBarWidth * _barsnum , _spritesYPos );

		for( int a=0;a<_barsnum;a++ )
		{
		  _barSprites[a] = new Sprite( barSp );
		  _barSprites[a].Scale = _gm.GameState.Room.Scale;
		  _barSprites[a].SetPosition( _firstBarXPos + _singleBarWidth * a , _spritesYPos );
		  _spritesManager.registerSprite( _barSprites[a] , false , false );
		  // Each label starts empty; its last argument is a tenth of the slot sprite width, and
		  // the label sits 7% in from the slot's left edge and 82% of its height down.
		  _barSpritesTxt[a] = new SpriteText( string.Empty ,  UnityEngine.Color.white , mFont , _barSprites[a].Width / 10 );
		  _barSpritesTxt[a].SetPosition( _firstBarXPos + _singleBarWidth * a + _barSprites[a].Width * 0.07f , _spritesYPos + _barSprites[a].Height * 0.82f );
		  _spritesManager.registerSprite( _barSpritesTxt[a] , false , false );	
		}

		_spritesManager.registerSprite( _selectionSprite , false , true );	

	  }
 
	  private void unRegisterSprites()
	  {
		if( _barLeftSprite != null )
		  _spritesManager.unregisterSprite( _barLeftSprite );
		if( _barRightSprite != null )
		  _spritesManager.unregisterSprite( _barRightSprite );
		for( int a=0;a<_barsnum;a++ )
		{
		  _spritesManager.unregisterSprite( _barSprites[a] );
		  _spritesManager.unregisterSprite( _barSpritesTxt[a] );
		}
		if( _selectionSprite != null )
		  _spritesManager.unregisterSprite( _selectionSprite );
	  }
 
	  /// <summary>
	  /// Fills the nearest free slot when there is one, otherwise the last slot, and moves the new
	  /// sprite there from the given start point; the bonus only joins _bonuses when the effect's
	  /// arrival event fires.
	  /// </summary>
	  public virtual void addBonus( float startX , float startY , Field.FieldType bonusType )
	  {
		Sprite bonusSprite = createBonusSprite( bonusType );

		bonusSprite.SetPosition( startX , startY );
		_spritesManager.registerSprite( bonusSprite , false , false );

		// Example with 5 slots: 2 bonuses held gives target slot 2, while 4 or more give slot 4,
		// the last one.
		int finalPlace = _barsnum-1;

		if( _bonuses.Count < (_barsnum-1) )
		  finalPlace = _bonuses.Count;

		_spritesManager.registerEffect( new MoveToPointEffect( bonusSprite , bonusType , new BonusArrivedEvent(this) , _firstBarXPos + _singleBarWidth * finalPlace  , _barLeftSprite.YPos  , 7 ) );
	  }

	/// <summary>
	/// Arrival callback for the move effect: files the moved sprite on the bar and then removes the
	/// effect from the sprite manager so it runs no further.
	/// </summary>
	private class BonusArrivedEvent : SpriteEffect.EffectEvent
	{
		private readonly BonusBar outerInstance;

		public BonusArrivedEvent(BonusBar outerInstance)
		{
			this.outerInstance = outerInstance;
		}

		public void @event(SpriteEffect thisEffect, Sprite aSprite, object aTag)
		{
			// The tag is cast through int back to a field type before the sprite is filed.
			outerInstance.addBonusToTheInternalBar(aSprite, (Field.FieldType)(int)aTag);
			outerInstance._spritesManager.unregisterEffect(thisEffect);
		}
	}

		/// <summary>
		/// Files a bonus without animation; EnsureBonusesNumber uses this to top up counts.
		/// </summary>
		public virtual void addBonusStatic(Field.FieldType bonusType)
	  {
		Sprite bonusSprite = createBonusSprite( bonusType );

		_spritesManager.registerSprite( bonusSprite , false , false);

		addBonusToTheInternalBar( bonusSprite , bonusType );
	  }

	  private Sprite createBonusSprite( Field.FieldType bonusType )
	  {
			SpriteTemplate spTempl = _spritesTemplates.GetTemplateField(bonusType);

			Sprite newSprite;

			if (spTempl.FramesNum == 1)
			{
				newSprite = new SpriteNotAnimated(spTempl);
			}
			else
			{
				newSprite = new Sprite(spTempl);
			}
			newSprite.Scale = _gm.GameState.Room.Scale;	
			newSprite.AnimationEnabled = false;
			return newSprite;
	  }

	  void addBonusToTheInternalBar( Sprite aSprite , Field.FieldType bonusType)
	  {
		// we have to switch off 2d3d mode temporarily
		bool _old2d3dMode = _spritesTemplates.Get2d3dMode();
		_spritesTemplates.Set2d3dMode(true);

		aSprite.ChangeTemplate( _spritesTemplates.GetTemplateField( bonusType ) );
		_spritesTemplates.Set2d3dMode( _old2d3dMode );

		_bonuses.Add( new BonusBarItem( aSprite , bonusType ) );

		// shift bar by one place to keep last boxes at last place (end bar)
		if( _bonuses.Count > _barsnum )
		  _barShift = _bonuses.Count - _barsnum;
		else
		  _barShift = 0;

		RepositionBonuses();
	  }


	  /// <summary>
	  /// Brings the count of one bonus type to exactly the given number by filing static copies or
	  /// by deleting the first matches one at a time. Example: 1 held and 3 wanted gives two
	  /// addBonusStatic calls.
	  /// </summary>
	  public virtual void  EnsureBonusesNumber( Field.FieldType bonusType , int number )
	  {
		  int currBonusNum = 0;
		  for( int a=0;a<_bonuses.Count;a++ )
		  {
			  if( _bonuses[a].type == bonusType )
				  currBonusNum++;
		  }

		  // get more of them if we need to
		  while( currBonusNum < number )
		  {
			  addBonusStatic( bonusType );
			  currBonusNum++;
		  }

		  // remove bonuses of this type
		  while( currBonusNum > number )
		  {
			  deleteBonus( bonusType );
			  currBonusNum--;
		  }
	  }

	  /// <summary>
	  /// Removes only the first bonus of the type, unregistering its sprite; it does nothing when
	  /// no bonus of that type is held.
	  /// </summary>
	  public virtual void deleteBonus( Field.FieldType bonusType )
	  {
		  bool done = false;
		  // find sprite with matched bonus type
		  for( int x=0;x<_bonuses.Count && !done;x++ )
		  {
			  if( _bonuses[x].type == bonusType )
			  {
				  _spritesManager.unregisterSprite( _bonuses[x].sprite );
				  _bonuses.RemoveAt( x );
				  // shift bar by one place to keep last boxes at last place (end bar)
				  if( _barShift > 0 && ( _barShift + _barsnum ) > _bonuses.Count )
				     _barShift --;
				  RepositionBonuses();
				  done = true;
			  }
		  }
	  }

	  void RepositionBonuses()
	  {
		  // hide this
		  for( int a=0;a<_bonuses.Count;a++ )
			  _bonuses[a].sprite.Visible = false;
		  
		  // Offsets that centre a scaled bitmap in a slot, for example (80 - 64 * 100 / 100) / 2 =
		  // 8 pixels.
		  int SpriteCorX = (int)((_singleBarWidth - _spritesTemplates.ActualBitmapWidth * _gm.GameState.Room.Scale / 100.0f) / 2.0f);
		  int SpriteCorY = (int)((_singleBarHeight - _spritesTemplates.ActualBitmapHeight * _gm.GameState.Room.Scale / 100.0f) / 2.0f );

		  for( int a=0;a<_barsnum;a++ )
		  {
			int boxNum = a + _barShift;
			if( boxNum < _bonuses.Count )
			{
			  _bonuses[boxNum].sprite.SetPosition( _firstBarXPos + _singleBarWidth * a + SpriteCorX , _spritesYPos + SpriteCorY );
			  _bonuses[boxNum].sprite.Visible = true;
			  // Slots without a bonus get an empty label, so labels for removed entries are
			  // cleared.
			  _barSpritesTxt[a].Text = getShortcutByBonusType( _bonuses[boxNum].type );
			}
			else
			  _barSpritesTxt[a].Text = string.Empty;
		  }

	  }

	  /// <summary>
	  /// The selected bonus is found by comparing sprite references; after removal the highlight is
	  /// hidden, the selection is cleared and the shift is pulled back by the same rule as
	  /// deleteBonus.
	  /// </summary>
	  public virtual void ConsumeSelectedBonus()
	  {
		  if( _selectedBonus != null )
		  {
			// find and delete sprite
			BonusBarItem itemToDelete = null;
			for( int a=0;a<_bonuses.Count;a++ )
			{
				if( _bonuses[a].sprite == _selectedBonus )
					itemToDelete = _bonuses[a];
			}
			if( _selectedBonus != null )
			{
				_bonuses.Remove( itemToDelete );
				_selectionSprite.Visible = false;
				_spritesManager.unregisterSprite( _selectedBonus );
				_selectedBonus = null;
				if( _barShift > 0 && ( _barShift + _barsnum ) > _bonuses.Count )
				   _barShift --;
				RepositionBonuses();
			}
		  }
	  }

	  public virtual void unselectSelectedBonus()
	  {
		  if( _selectedBonus != null )
		  {
			_selectedBonus = null;
			_selectionSprite.Visible = false;
		  }
	  }

	  /// <summary>
	  /// Sets the first bonus of the type as selected without showing the highlight or scrolling,
	  /// and returns whether one was found.
	  /// </summary>
	  public virtual bool selectBonus( Field.FieldType ft )
	  {
		  bool found = false;
		  for( int a=0;a<_bonuses.Count && !found;a++ )
		  {
			  if( _bonuses[a].type == ft )
		      {
			    _selectedBonus = _bonuses[a].sprite;
				found = true;
			  }
		  }
		  return found;
	  }

	  /// <summary>
	  /// Hit-tests the visible slots first; a hit selects that slot's bonus, moves the highlight to
	  /// it and returns its type.
	  /// </summary>
	  public virtual Field.FieldType isBonusSelected( int x , int y )
	  {
		for( int a=0;a<_barsnum;a++ )
		{
		  int boxNum = a + _barShift;

		  if( (boxNum < _bonuses.Count) && _barSprites[a].contains( x , y) )
		  {
		    Field.FieldType selectedBonus = _bonuses[boxNum].type;

		    // show selection effect
				int delta = (int)(_spritesTemplates.ActualBitmapWidth * 0.05);
				_selectionSprite.SetPosition( _bonuses[boxNum].sprite.XPos - delta , _bonuses[boxNum].sprite.YPos - delta );
		    _selectedBonus = _bonuses[boxNum].sprite;
				_spritesManager.unregisterSprite( _selectionSprite );
		    _spritesManager.registerSprite( _selectionSprite , false , true );
		    _selectionSprite.Visible = true;
		    
		    return selectedBonus;
		  }
		}

		// handle movement "right"
		if( _barRightSprite.contains( x , y ) && _bonuses.Count > (_barsnum+_barShift) )
		{
		  _barShift++;
		  RepositionBonuses();
		}

		// handle movement "left"
		if( _barLeftSprite.contains( x , y ) && _barShift > 0 )
		{
		  _barShift--;
		  RepositionBonuses();
		}

		// Puste is returned for misses and for scroll clicks alike.
		return Field.FieldType.Puste;
	  }
 
	  /// <summary>
	  /// Rebuilds the whole bar for a new screen size with the shift reset to 0; the bonus list
	  /// itself is kept.
	  /// </summary>
	  public virtual void rescale( int screenWidth , int screenHeight )
	  {
		// cut this
		_barShift = 0;

		// recompute bars
		CreateNewSprites( _Font, null, screenWidth , screenHeight );

		// reposition them
		RepositionBonuses();

		// move sprites in order to show them
		for( int a=0;a<_bonuses.Count;a++ )
		{
		  bool visible = _bonuses[a].sprite.Visible;
		  _spritesManager.unregisterSprite( _bonuses[a].sprite );
		  _spritesManager.registerSprite( _bonuses[a].sprite , false , false );
		  _bonuses[a].sprite.Visible = visible;
		}

	  }

	  public virtual int Height
	  {
		  get
		  {
			  // Uses the left end piece's height as the bar height.
			  return _barLeftSprite.Height;
		  }
	  }

	  /// <summary>
	  /// Maps a key to a bonus type and selects the first bonus of that type in the visible window.
	  /// </summary>
	  public Field.FieldType onKeyClick(string key)
	  {
		Field.FieldType bonusType = getBonusTypeByShortcut( key );

		  if( bonusType == Field.FieldType.Puste )
			  return Field.FieldType.Puste;

		// Only slots in the visible window are searched, so a type that is scrolled out of view
		// returns Puste.
		for( int a=0;a<_barsnum;a++ )
		{
		  int boxNum = a + _barShift;

		  if( (boxNum < _bonuses.Count) && _bonuses[boxNum].type == bonusType )
		  {
		    // show selection effect
			int delta = (int)(_spritesTemplates.ActualBitmapWidth * 0.05);
			_selectionSprite.SetPosition( _bonuses[boxNum].sprite.XPos - delta , _bonuses[boxNum].sprite.YPos - delta );
			_selectedBonus = _bonuses[boxNum].sprite;
			_spritesManager.unregisterSprite( _selectionSprite );
			_spritesManager.registerSprite( _selectionSprite , false , true );
			_selectionSprite.Visible = true;

			// move bar to bring a selected item to the screen
			RepositionBonuses();
			return bonusType;
		  }
		}

	return Field.FieldType.Puste;

	  }

	 /// <summary>
	 /// Shortcut labels "0" to "4" for five bonus types; getBonusTypeByShortcut is its inverse, and
	 /// every other type gets no label.
	 /// </summary>
	 private string getShortcutByBonusType (  Field.FieldType type )
	 {
		if( type == Field.FieldType.BonusLoad  )
			return "0";
		if( type == Field.FieldType.BonusSave )
   		   return "1";
		if( type == Field.FieldType.BonusOgien )
		   return "2";			
		if( type == Field.FieldType.BonusZnikacz )
		   return "3";
		if( type ==  Field.FieldType.CofnRuch)
			return "4";
		return string.Empty;
	}

	private Field.FieldType getBonusTypeByShortcut ( string sc )
	{
		if( sc == "0" )
			return Field.FieldType.BonusLoad;
		if( sc == "1" )
			return Field.FieldType.BonusSave;
		if( sc == "2" )
			return Field.FieldType.BonusOgien;
		if( sc == "3" )
			return Field.FieldType.BonusZnikacz;
		if( sc == "4" )
			return Field.FieldType.CofnRuch;
	   return Field.FieldType.Puste;
	}

	}

// ********************************************
// Also stores an information what type of bonus is stored in the sprite (It connect image and business logic).
// Does nothing really , only joins both thinks in the collection
// ********************************************
public class BonusBarItem
{
  public Sprite sprite;
  public Field.FieldType type;
  public BonusBarItem( Sprite aSpr , Field.FieldType atype )
  {
    sprite = aSpr;
    type = atype;
  }
}

}
