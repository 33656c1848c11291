/*
 * Lays out a scrollable story panel: each interpreteNextEntry call turns one story entry into
 * text, image, button or checkbox sprites stacked downward from a running Y cursor. Show must
 * follow the last entry, because it sizes the window and its tiled frame from that cursor, then
 * registers the background, frame, content and any scroll arrows with the sprite manager and
 * attaches the arrow handlers. Scrolling moves only the content sprites by a shared offset, which
 * the nested arrow handlers change in steps of a fifth of the window height. unload unregisters
 * everything Show registered.
 */
using System;
using System.Collections.Generic;
using com.torvevio.TQ.engine;
using UnityEngine;
using static com.torvevio.TQ.engine.SoundEffectsManager;


namespace com.torvevio.gameUtils
{
    public class StorySpriteBuilder
    {
        private Font _font;
        private Color _fontColor;
        private Color _backColor;
        private int _innerWindowWidth;
        private int _innerWindowHeight;
        /// <summary>
        /// Total content height, set by initBorderSprites from the layout cursor plus top and
        /// bottom inner margins; the down arrow stops scrolling near its end.
        /// </summary>
        private int _allcontentHeight;

        /// <summary>
        /// Every content sprite, captions included; these are the sprites that scroll, get clipped
        /// to the window and are unregistered on unload.
        /// </summary>
        private List<Sprite> _sprites;
        /// <summary>
        /// Button and checkbox sprites only, without their captions; onMouseOver highlights these.
        /// </summary>
        private List<Sprite> _buttons;
        /// <summary>
        /// Corner and edge pieces of the frame, built by initBorderSprites.
        /// </summary>
        private List<Sprite> _frameSprites;
        private StoryState _storyState;

        private SpritePrimitive _sprBack;
        /// <summary>
        /// Layout cursor: starts at the inner window's top and grows as each entry is placed, so
        /// its final value includes that top offset.
        /// </summary>
        private int _currentYPos;
        private int _innerPosX;
        private int _innerPosY;
        private int _outerPosX;
        private int _outerPosY;
        private int _lineMargin;
        private int _innerMargin;

        private TQ.engine.SpriteTemplatesHolder _holder;
        /// <summary>
        /// Horizontal edge pieces per side, fixed by the screen width in the constructor.
        /// </summary>
        private int _pozchunks;
        /// <summary>
        /// Vertical edge pieces per side, derived from the window height in initBorderSprites.
        /// </summary>
        private int _pionchunks;
        private int _screenHeight;
        /// <summary>
        /// Scroll arrows are created only when the content is taller than the space available, and
        /// stay null otherwise.
        /// </summary>
        private SpriteNotAnimated _arrowUp;
        private SpriteNotAnimated _arrowDown;
        /// <summary>
        /// Current scroll offset in pixels; content sprites sit this far above their laid-out
        /// positions.
        /// </summary>
        private int _deltaY;
        private SpritesManager _sprManager;

        /// <summary>
        /// Measures the frame templates to fix the horizontal piece count, and sets the inner
        /// window to 90% of the screen width, centred, 2% of the screen height from the top; its
        /// height waits for Show.
        /// </summary>
        public StorySpriteBuilder(SpritesManager sprManager, StoryState stState, 
            TQ.engine.SpriteTemplatesHolder holder,
                                  Font font, Color fontColor, Color backColor,
                                  int screenWidth, int screenHeight,
                                  int lineMargin, int innerMargin)
        {
            _font = font;
            _fontColor = fontColor;
            _backColor = backColor;
            _holder = holder;
            _sprites = new List<Sprite>();
            _buttons = new List<Sprite>();
            _frameSprites = new List<Sprite>();
            _innerMargin = innerMargin;
            _lineMargin = lineMargin;
            _sprBack = null;
            _storyState = stState;
            _sprManager = sprManager;
            // These template sprites are only measured here; they are neither placed nor
            // registered.
            var fLG = _holder.CreateSpriteByTemplateByID("framelg");
            var fPG = _holder.CreateSpriteByTemplateByID("framepg");
            var fPP = _holder.CreateSpriteByTemplateByID("framepionp");
            var fPL = _holder.CreateSpriteByTemplateByID("framepionl");
            var fPZ = _holder.CreateSpriteByTemplateByID("framepoziom");
            var widthForHoriz = screenWidth - fPP.Width - fPL.Width - fPZ.Width;

            // The terms reduce to (screenWidth - fLG.Width - fPG.Width - 2 * fPZ.Width) /
            // fPZ.Width, rounded up. For example, screen 1000, corners 50 each and piece width 40
            // give 820 / 40 = 20.5, so 21 pieces.
            _pozchunks = (int)Math.Ceiling((1f * (widthForHoriz - fLG.Width - fPG.Width + fPP.Width + fPL.Width - fPZ.Width) / fPZ.Width));

            _innerWindowWidth = (int)(screenWidth * 0.9f);
            _innerWindowHeight = 0; //calculated
            _allcontentHeight = 0; //calculated
            // For example, screen width 1000 gives a 900-wide window starting at X 50.
            _outerPosX = (screenWidth - _innerWindowWidth) / 2;
            _outerPosY = (int)(screenHeight * 0.02f);

            _innerPosX = _outerPosX;
            _innerPosY = _outerPosY;

            _screenHeight = screenHeight;
            _arrowDown = null;
            _arrowUp = null;

            _currentYPos = _innerPosY;
            _deltaY = 0;


        }


        /// <summary>
        /// Must run after every interpreteNextEntry call, since initBorderSprites reads the final
        /// cursor; the arrows must exist before registration and before their handlers are
        /// attached, which fixes this order.
        /// </summary>
        public virtual void Show()
        {
            initBorderSprites();
            registerAllSprites();
            spriteEvents();
            // Starts unscrolled; with the offset already zero the following call moves nothing.
            _deltaY = 0;
            changeSpritePositions(0);
        }


        /// <summary>
        /// Builds the sprites for one entry, places them at the cursor and advances the cursor.
        /// Entries that yield no sprite, such as an image without a resource source, leave the
        /// cursor unchanged.
        /// </summary>
        public virtual void interpreteNextEntry(StoryState state, StoryEntry entry, Sprite.ClickEvent evButton, Sprite.ClickEvent evCheckbox)
        {
            Sprite sprite = null;
            SpriteText subsprite = null;
            // A gated entry is skipped entirely when its variable is missing or "0" in the passed
            // state; any other value shows it.
            if (entry.get_showVariable() != null)
            {
                if ((state.getVariable(entry.get_showVariable()) == null) || state.getVariable(entry.get_showVariable()).Equals("0"))
                    return;
            }
            if (entry.get_type() == StoryEntry.StoryEntryType.Text)
            {
                // Text wraps to the window width less both inner margins, with line height of font
                // size plus line margin.
                sprite = new SpriteText(entry.get_content(), _fontColor, _font, entry.get_fontSize());
                ((SpriteText)sprite).set_MaxWidth(_innerWindowWidth - 2 * _innerMargin);
                ((SpriteText)sprite).set_LineHeight(entry.get_fontSize() + _lineMargin);
            }
            else if (entry.get_type() == StoryEntry.StoryEntryType.Image)
            {
                if (entry.get_resSrc() != null)
                {
                    sprite = new Sprite(_holder.GetTemplateByNameID(entry.get_resSrc(), entry.get_frames()));
                    sprite.AnimationEnabled = entry.get_autoAnim();
                    sprite.Scale = entry.get_scale();
                    if (sprite.Width > _innerWindowWidth)
                    {
                        // An over-wide image is shrunk to fit. For example, window 900 and sprite
                        // width 1200 at Scale 100 give Scale 75.
                        sprite.Scale = (int)Math.Floor((1f * sprite.Scale * _innerWindowWidth / sprite.Width));
                    }
                }
            }
            else if (entry.get_type() == StoryEntry.StoryEntryType.Button)
            {
                // Caption font size is a quarter of the button's height, read before the scale is
                // cut to 75%.
                sprite = _holder.CreateSpriteByTemplateByID("buttonsmall");
                subsprite = new SpriteText(entry.get_content(), Color.black, _font, (int)(sprite.Height * 0.25));
                sprite.onClick = evButton;
                sprite.Scale = (int)(sprite.Scale * 0.75f);
            }
            else if (entry.get_type() == StoryEntry.StoryEntryType.Checkbox)
            {
                sprite = _holder.CreateSpriteByTemplateByID("buttonmediumcheck");
                // Checkbox captions use 19% of the height; both the box and its caption route
                // clicks to evCheckbox.
                subsprite = new SpriteText(entry.get_content(), Color.black, _font, (int)(sprite.Height * 0.19));
                sprite.onClick = evCheckbox;
                sprite.Scale = (int)(sprite.Scale * 0.75f);
                subsprite.onClick = evCheckbox;

                sprite.AnimationEnabled = false;


                // Seeds the checkbox variable with the entry's value only when the builder's own
                // _storyState has none, so an existing value wins over the default. This reads
                // _storyState, not the state argument.
                if ((entry.get_changeVariable() != null) && (entry.get_value() != null) && (_storyState.getVariable(entry.get_changeVariable())==null))
                    _storyState.setVariable(entry.get_changeVariable(), entry.get_value());

                // A value of "0" selects frame 1 and any other value frame 0; with no variable the
                // box also shows frame 1, the same as "0".
                if ((entry.get_changeVariable() != null) && (_storyState.getVariable(entry.get_changeVariable())!=null))
                    sprite.ForceAnimationFrame((_storyState.getVariable(entry.get_changeVariable()).Equals("0")) ? 1 : 0);
                else
                    sprite.ForceAnimationFrame(1);

            }


            if (sprite!=null)
            {
                // Images, buttons and checkboxes are centred horizontally; text starts at the left
                // inner margin and is lowered by half its font size.
                if (entry.get_type() == StoryEntry.StoryEntryType.Image)
                    sprite.SetPosition(_innerPosX + (_innerWindowWidth - sprite.Width) / 2, _currentYPos + _innerMargin);
                else if (entry.get_type() == StoryEntry.StoryEntryType.Text)
                    sprite.SetPosition(_innerPosX + _innerMargin, _currentYPos + entry.get_fontSize()/2+ _innerMargin);
                else
                {
                    // Only buttons and checkboxes join _buttons, so only they get hover
                    // highlighting.
                    if (entry.get_type() == StoryEntry.StoryEntryType.Button || entry.get_type() == StoryEntry.StoryEntryType.Checkbox)
                        _buttons.Add(sprite);
                    sprite.SetPosition(_innerPosX + (_innerWindowWidth - sprite.Width) / 2, _currentYPos + _innerMargin);
                }
                _sprites.Add(sprite);

                // For example, fontSize 20 and lineMargin 4 give a LineHeight of 24. A LinesNumber
                // of 3 then advances 72 + 12 = 84.
                if (entry.get_type() == StoryEntry.StoryEntryType.Text)
                    _currentYPos += ((SpriteText)sprite).LinesNumber * ((SpriteText)sprite).get_LineHeight() + (int)(0.5f * ((SpriteText)sprite).get_LineHeight());
                else
                    _currentYPos += sprite.Height + _lineMargin;
                // Links the entry to its main sprite so code holding the entry can reach it.
                entry.set_mainSprite(sprite);
            }

            // Captions are placed after the main sprite because their position comes from its
            // final XPos, YPos and size; they scroll with the content but do not move the cursor.
            if (subsprite!=null)
            {
                // A checkbox caption is centred in the box's right 94%, skipping the left 6%, at
                // 36% down; a button caption is centred across the whole button at 33% down.
                if (entry.get_type() == StoryEntry.StoryEntryType.Checkbox)
                    subsprite.SetPosition(sprite.XPos +  sprite.Width * 0.06f + (sprite.Width * 0.94f - subsprite.TextSize.x) /2, sprite.YPos + sprite.Height* 0.36f);
                else if (entry.get_type() == StoryEntry.StoryEntryType.Button)
                    subsprite.SetPosition(sprite.XPos + (sprite.Width - subsprite.TextSize.x) / 2, sprite.YPos + sprite.Height * 0.33f);
                else
                    subsprite.SetPosition(sprite.XPos + (sprite.Width - subsprite.TextSize.x) / 2, sprite.YPos + sprite.Height * 0.45f);
                _sprites.Add(subsprite);
                entry.set_additionalSprite(subsprite);
            }
        }

        /// <summary>
        /// Sizes the window height from the content, creates scroll arrows when the content does
        /// not fit, and tiles the frame clockwise from the top-left corner.
        /// </summary>
        private void initBorderSprites()
        {
            int posX = _outerPosX;
            int posY = _outerPosY;

            // For example, a cursor ending at 880 with inner margin 10 gives 900.
            _allcontentHeight = _currentYPos + 2*_innerMargin;

            var fLG = _holder.CreateSpriteByTemplateByID("framelg");
            var fLD = _holder.CreateSpriteByTemplateByID("frameld");
            var fPG = _holder.CreateSpriteByTemplateByID("framepg");
            var fPD = _holder.CreateSpriteByTemplateByID("framepd");
            var fPP = _holder.CreateSpriteByTemplateByID("framepionp");
            var fPL = _holder.CreateSpriteByTemplateByID("framepionl");
            var fPZ = _holder.CreateSpriteByTemplateByID("framepoziom");

            // Vertical space left after two horizontal edge heights and one vertical piece height.
            int heightForVert = _screenHeight - 2 * fPZ.Height - fPL.Height;

            //if there is hidden content, leave some space for scroll arrows
            if (_allcontentHeight > heightForVert)
            {
                _innerWindowHeight = heightForVert;
                _arrowUp = _holder.CreateSpriteByTemplateByID("pg2d");
                _arrowDown = _holder.CreateSpriteByTemplateByID("ld2d");
            }
            else
                _innerWindowHeight = _allcontentHeight;

            // The window height is rounded up to whole vertical pieces. For example, height 500,
            // corners 60 tall, horizontal edge 20 and vertical piece 45 give (500 - 120 + 40) / 45
            // = 9.33, so 10 pieces and a height of 120 - 40 + 450 = 530.
            _pionchunks = (int)Math.Ceiling((1f * (_innerWindowHeight - fLG.Height - fLD.Height + 2 * fPZ.Height) / fPL.Height));

            _innerWindowHeight = fLG.Height + fLD.Height - 2 * fPZ.Height + fPL.Height * _pionchunks;


            if (_arrowUp != null)
            {
                // The arrows sit at one third and two thirds of the free width, their bottoms one
                // inner margin above the window's bottom; both use the up arrow's height.
                _arrowUp.SetPosition(_innerPosX + (_innerWindowWidth - _arrowUp.Width) / 3, _innerPosY + _innerWindowHeight - _innerMargin - _arrowUp.Height);
                _arrowDown.SetPosition(_innerPosX + 2 * (_innerWindowWidth - _arrowDown.Width) / 3, _innerPosY + _innerWindowHeight - _innerMargin - _arrowUp.Height);
            }


            // Top edge, left to right: corner, horizontal pieces, corner.
            fLG.SetPosition(posX, posY);
            _frameSprites.Add(fLG);
            posX += fLG.Width;
            for (int i = 0; i < _pozchunks; i++)
            {
                var frame = _holder.CreateSpriteByTemplateByID("framepoziom");
                frame.SetPosition(posX, posY);
                _frameSprites.Add(frame);
                posX += fPZ.Width;
            }
            fPG.SetPosition(posX, posY);
            _frameSprites.Add(fPG);
            // Steps back one vertical piece width so the right-side pieces line up with the
            // top-right corner's right edge, then runs downward.
            posX += fPG.Width - fPP.Width;
            posY += fPG.Height;
            for (int i = 0; i < _pionchunks; i++)
            {
                var frame = _holder.CreateSpriteByTemplateByID("framepionp");
                frame.SetPosition(posX, posY);
                _frameSprites.Add(frame);
                posY += fPP.Height;
            }
            // The bottom-right corner is right-aligned with the vertical pieces; the bottom edge
            // then runs leftward from one piece width to its left, aligned with the corner's
            // bottom.
            posX += fPP.Width - fPD.Width;
            fPD.SetPosition(posX, posY);
            _frameSprites.Add(fPD);
            posX -= fPZ.Width;
            posY += fPD.Height - fPZ.Height;
            for (int i = 0; i < _pozchunks; i++)
            {
                var frame = _holder.CreateSpriteByTemplateByID("framepoziom");
                frame.SetPosition(posX, posY);
                _frameSprites.Add(frame);
                posX -= fPZ.Width;
            }
            // The bottom-left corner's right edge meets the last bottom piece and its bottom
            // matches theirs; the left pieces then run upward from just above it.
            posX += fPZ.Width - fLD.Width;
            posY += fPZ.Height - fLD.Height;
            fLD.SetPosition(posX, posY);
            _frameSprites.Add(fLD);
            posY -= fPL.Height;
            for (int i = 0; i < _pionchunks; i++)
            {
                var frame = _holder.CreateSpriteByTemplateByID("framepionl");
                frame.SetPosition(posX, posY);
                _frameSprites.Add(frame);
                posY -= fPP.Height;
            }
        }

        /// <summary>
        /// Unregisters everything Show registered; button sprites are covered through _sprites,
        /// which also holds them.
        /// </summary>
        public virtual void unload()
        {
            if (_arrowDown!=null)
                _sprManager.unregisterSprite(_arrowDown);
            if (_arrowUp != null)
                _sprManager.unregisterSprite(_arrowUp);
            foreach (var sprite in _frameSprites)
                _sprManager.unregisterSprite(sprite);
            foreach (var sprite in _sprites)
                _sprManager.unregisterSprite(sprite);
            if (_sprBack != null)
                _sprManager.unregisterSprite(_sprBack);
        }

        /// <summary>
        /// Creates the background over the inner window, registers all sprites, then clips each
        /// content sprite so scrolled content stays inside the window.
        /// </summary>
        private void registerAllSprites()
        {
            _sprBack = new SpritePrimitive(_backColor, 224);
            _sprBack.Rect = new Rect(_innerPosX, _innerPosY, _innerWindowWidth, _innerWindowHeight);
            // The background is registered first, then the frame, the content and the arrows.
            _sprManager.registerSprite(_sprBack, false, true);

            foreach (var spr in _frameSprites)
                _sprManager.registerSprite(spr, false, true);

            foreach (var spr in _sprites)
                _sprManager.registerSprite(spr, false, false);

            if (_arrowDown != null)
                _sprManager.registerSprite(_arrowDown, false, true);
            if (_arrowUp != null)
                _sprManager.registerSprite(_arrowUp, false, true);

            // With arrows present the clip ends above the arrow row, arrow height plus inner
            // margin from the bottom, so content does not draw over them.
            foreach (var spr in _sprites)
            {
                if (_arrowUp != null)
                    spr.ClipRect = new Rect(_innerPosX, _innerPosY, _innerPosX + _innerWindowWidth, _innerPosY + _innerWindowHeight - _arrowUp.Height -_innerMargin);
                else
                    spr.ClipRect = new Rect(_innerPosX, _innerPosY, _innerPosX + _innerWindowWidth, _innerPosY + _innerWindowHeight);
            }
        }

        /// <summary>
        /// Moves content sprites by the change in offset, not the offset itself, since their
        /// positions already include the old one. For example, going from 106 to 212 lifts each by
        /// 106. The background, frame and arrows stay put.
        /// </summary>
        private void changeSpritePositions(int newDelta)
        {
            if (newDelta != _deltaY)
            {
                var diff = newDelta - _deltaY;

                foreach (var spr in _sprites)
                    spr.SetPosition(spr.XPos, spr.YPos - diff);

                _deltaY = newDelta;
            }

        }



        /// <summary>
        /// Scroll handlers are attached only when initBorderSprites created the arrows.
        /// </summary>
        private void spriteEvents()
        {
            if (_arrowUp != null) _arrowUp.onClick = new ArrowUpClickEvent(this);

            if (_arrowDown != null) _arrowDown.onClick = new ArrowDownClickEvent(this);

        }

        /// <summary>
        /// Gives each button or checkbox the highlighted alpha when the point lies inside it and
        /// full opacity otherwise; captions are left unchanged.
        /// </summary>
        public void onMouseOver(int x, int y)
        {
            foreach (var sprite in _buttons)
            {
                if (sprite.contains(x, y))
                    sprite.Alpha = MainConsts.HIGHLIGHTED_GUI_ALPHA;
                else
                    sprite.Alpha = 255;
            }
           
        }

        /// <summary>
        /// Scrolls up by a fifth of the window height, and only while some offset remains.
        /// </summary>
        private class ArrowUpClickEvent : Sprite.ClickEvent
        {
            private readonly StorySpriteBuilder outerInstance;

            public ArrowUpClickEvent(StorySpriteBuilder outerInstance)
            {
                this.outerInstance = outerInstance;
            }

            public void onClick(Sprite aSprite)
            {
                SoundEffectsManager.getObj().playSound(SoundEffectsManager.KROK02);
                // For example, window 530 and offset 212 give 212 - 106 = 106.
                if (outerInstance._deltaY > 0)
                    outerInstance.changeSpritePositions((int)(outerInstance._deltaY - 0.2*outerInstance._innerWindowHeight));
            }
        }

        /// <summary>
        /// Scrolls down by a fifth of the window height while the offset stays below the hidden
        /// content height plus the down arrow's height.
        /// </summary>
        private class ArrowDownClickEvent : Sprite.ClickEvent
        {
            private readonly StorySpriteBuilder outerInstance;

            public ArrowDownClickEvent(StorySpriteBuilder outerInstance)
            {
                this.outerInstance = outerInstance;
            }

            public void onClick(Sprite aSprite)
            {
                com.torvevio.TQ.engine.SoundEffectsManager.getObj().playSound(SoundEffectsManager.KROK02);
                // For example, content 900, window 530 and arrow 40 give a limit of 410: clicks
                // move 0, 106, 212, 318, 424, and the next is refused since 424 is not below 410.
                if (outerInstance._deltaY < ((outerInstance._allcontentHeight - outerInstance._innerWindowHeight) + outerInstance._arrowDown.Height))
                    outerInstance.changeSpritePositions((int)(outerInstance._deltaY + 0.2 * outerInstance._innerWindowHeight));
            }
        }
    }

}
