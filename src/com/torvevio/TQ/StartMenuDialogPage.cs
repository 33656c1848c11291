/*
 * Builds the start menu page. loadData takes the sprite templates, the main font from the parent
 * GameManager and a font size scaled to the window height. loadGraphics needs those fields; it
 * holds a lock on the sprites manager while it registers a background, a centred column of large
 * buttons with matching labels, a robot image, exit and mute toggles and a bottom logo. Clicks go
 * to nested ClickEvent classes that raise the GameManager's _eventClick with a MainActivity code,
 * quit, or flip the saved mute key and the audio volume. onMouseOver dims the sprite under the
 * pointer, and onSizeChanged rebuilds the page.
 */
using UnityEngine;
namespace com.torvevio.TQ {
public class StartMenuDialogPage:com.torvevio.gameUtils.DialogPage {
			
		private com.torvevio.gameUtils.SpriteNotAnimated _backgroundSpr;
		/// <summary>
		/// Label font size, set in loadData from the window height.
		/// </summary>
		private int FONT_SIZE;
		
		internal com.torvevio.gameUtils.SpriteNotAnimated sprRobot;
		internal com.torvevio.TQ.engine.SpriteTemplatesHolder _spritesTemplates;
		private Font _theFont;
		private com.torvevio.gameUtils.Sprite _muteOnTexture;
		private com.torvevio.gameUtils.Sprite _muteOffTexture;
		private com.torvevio.gameUtils.Sprite _exitTexture;
		private com.torvevio.gameUtils.Sprite _logoTexture;
		private com.torvevio.gameUtils.SpriteNotAnimated sprInstrukcja;
		private com.torvevio.gameUtils.SpriteNotAnimated sprGraj;
		private com.torvevio.gameUtils.SpriteNotAnimated sprSettings;
		private com.torvevio.gameUtils.SpriteNotAnimated sprEditor;
		
		public StartMenuDialogPage(MonoBehaviour aParentActivity, com.torvevio.gameUtils.SpritesManager aGSP, int aWidth, int aHeight):base (aParentActivity, aGSP, aWidth, aHeight) {
			
		}
		
		public override void  loadData() {
			// Cleared so the next loadBackground call builds a new background; loadBackground only
			// creates one while this field is null.
			_backgroundSpr = null;
			_spritesTemplates = com.torvevio.TQ.engine.SpriteTemplatesHolder.getObj(null, _parent);
			// The parent must be a GameManager; any other type makes this cast throw
			// InvalidCastException.
			_theFont = ((GameManager) _parent).getGUIManager().getMainFont();
			// Font grows with the window: 2 plus 3% of the height, truncated, so a height of 800
			// gives 2 + 24 = 26 and a height of 480 gives 2 + 14 = 16.
			FONT_SIZE = 2 + (int) (WINDOW_HEIGHT * 0.03);
		}
		
		public override void  refreshContent() {

			// Only restores the background; because loadBackground skips work when _backgroundSpr
			// is already set, this adds nothing after a normal loadGraphics.
			loadBackground();
		}
		public override void  loadGraphics() {
			// All sprite creation and registration happens under the manager's lock, the same lock
			// onSizeChanged takes around its rebuild.
			lock (_spritesManager) {
				
				// The background is added first, before any button is registered.
				loadBackground();
			
				sprGraj = _spritesTemplates.CreateSpriteByTemplateByID("buttonlarge");
				// Centred horizontally, with the top edge at 2.5% of the height: a 480x800 window
				// and a 300-pixel button give x = 90, y = 20.
				sprGraj.SetPosition((WINDOW_WIDTH - sprGraj.Width) / 2, (int) ((WINDOW_HEIGHT * 0.025)));
					
				sprGraj.set_onClick(new PlayClickEvent(this));
				_spritesManager.registerSprite(sprGraj, false, true);
				
				com.torvevio.gameUtils.SpriteText txtGraj = new com.torvevio.gameUtils.SpriteText(AndroidStringsReader.GetString("menu_graj"), Color.black, _theFont, FONT_SIZE);
				// The label is centred in the button: for a button at (90, 20) sized 300x80 and
				// text measuring 100x30, the label lands at (190, 45).
				txtGraj.SetPosition(sprGraj.XPos + (sprGraj.Width - txtGraj.TextSize.x) / 2, sprGraj.YPos + (sprGraj.Height - txtGraj.TextSize.y) / 2);
				// The label reuses the button's handler, so a click on the text does the same as a
				// click on the button.
				txtGraj.set_onClick(sprGraj.get_onClick());
				_spritesManager.registerSprite(txtGraj, false, true);
			
				sprInstrukcja = _spritesTemplates.CreateSpriteByTemplateByID("buttonlarge");
				// Each further button sits below the previous one with a gap of 2.5% of the
				// height: with the numbers above, y = 20 + 20 + 80 = 120.
				sprInstrukcja.SetPosition((WINDOW_WIDTH - sprInstrukcja.Width) / 2, (int) (WINDOW_HEIGHT * 0.025) + sprGraj.YPos + sprGraj.Height);
				
				sprInstrukcja.set_onClick(new InstructionsClickEvent(this));
				_spritesManager.registerSprite(sprInstrukcja, false, true);
				
				com.torvevio.gameUtils.SpriteText txtInstrukcja = new com.torvevio.gameUtils.SpriteText(AndroidStringsReader.GetString("menu_instrukcja"), Color.black, _theFont, FONT_SIZE);
				txtInstrukcja.SetPosition(sprInstrukcja.XPos + (sprInstrukcja.Width - txtInstrukcja.TextSize.x) / 2, sprInstrukcja.YPos + (sprInstrukcja.Height - txtInstrukcja.TextSize.y) / 2);
				txtInstrukcja.set_onClick(sprInstrukcja.get_onClick());
				_spritesManager.registerSprite(txtInstrukcja, false, true);
				
				sprRobot = _spritesTemplates.CreateSpriteByTemplateByID("robotmenu");
				// The robot is not part of the button column; its top edge is fixed at 60% of the
				// height and it gets no click handler.
				sprRobot.SetPosition((WINDOW_WIDTH - sprRobot.Width) / 2, (int) ((WINDOW_HEIGHT * 0.6)));

				_spritesManager.registerSprite(sprRobot, false, true);
				
				
				sprSettings = _spritesTemplates.CreateSpriteByTemplateByID("buttonlarge");
				sprSettings.SetPosition((WINDOW_WIDTH - sprSettings.Width) / 2, (int) (WINDOW_HEIGHT * 0.025) + sprInstrukcja.YPos + sprInstrukcja.Height);
				
				sprSettings.set_onClick(new SettingsClickEvent(this));
				_spritesManager.registerSprite(sprSettings, false, true);
				
				com.torvevio.gameUtils.SpriteText txtSettings = new com.torvevio.gameUtils.SpriteText(AndroidStringsReader.GetString("menu_settings"), Color.black, _theFont, FONT_SIZE);
				txtSettings.SetPosition(sprSettings.XPos + (sprSettings.Width - txtSettings.TextSize.x) / 2, sprSettings.YPos + (sprSettings.Height - txtSettings.TextSize.y) / 2);
				txtSettings.set_onClick(sprSettings.get_onClick());
				_spritesManager.registerSprite(txtSettings, false, true); 

	
				sprEditor = _spritesTemplates.CreateSpriteByTemplateByID("buttonlarge");
				sprEditor.SetPosition((WINDOW_WIDTH - sprEditor.Width) / 2, (int) (WINDOW_HEIGHT * 0.025) + sprSettings.YPos + sprEditor.Height);
				
				sprEditor.set_onClick(new EditorClickEvent(this));

				com.torvevio.gameUtils.SpriteText txtEditor = new com.torvevio.gameUtils.SpriteText(AndroidStringsReader.GetString("menu_editor"), Color.black, _theFont, FONT_SIZE);
				txtEditor.SetPosition(sprEditor.XPos + (sprEditor.Width - txtEditor.TextSize.x) / 2, sprEditor.YPos + (sprEditor.Height - txtEditor.TextSize.y) / 2);
				txtEditor.set_onClick(sprEditor.get_onClick());
				
                // The editor button and label are always built, so onMouseOver can test sprEditor,
                // but they are only registered with the manager in editor mode.
                if (MainConsts.EDITOR_MODE)
                {
                    _spritesManager.registerSprite(sprEditor, false, true);
                    _spritesManager.registerSprite(txtEditor, false, true);
                }

				_exitTexture = _spritesTemplates.CreateSpriteByTemplateByID("exitGame");
				// Exit sits in the top-right corner with a 5-pixel margin.
				_exitTexture.SetPosition(WINDOW_WIDTH - _exitTexture.Width - 5, 5);
				_exitTexture.set_onClick(new ExitGameClickEvent(this));
				_spritesManager.registerSprite(_exitTexture, false, true);
				
				
				_muteOnTexture = _spritesTemplates.CreateSpriteByTemplateByID("muteOn");
				// The mute toggle goes 5 pixels to the left of the exit button.
				_muteOnTexture.SetPosition(_exitTexture._posX - _muteOnTexture.Width - 5, 5);
				_muteOnTexture.set_onClick(new MuteClickEvent(this));
				_spritesManager.registerSprite(_muteOnTexture, false, true);
				

				_muteOffTexture = _spritesTemplates.CreateSpriteByTemplateByID("muteOff");
				// Placed using _muteOnTexture's width, so both mute sprites share one spot and the
				// visibility switch below decides which one shows.
				_muteOffTexture.SetPosition(_exitTexture._posX - _muteOnTexture.Width - 5, 5);
				_muteOffTexture.set_onClick(new UnmuteClickEvent(this));
				_spritesManager.registerSprite(_muteOffTexture, false, true);

				
				// A saved value of "OFF" means sound is muted, so the unmute sprite is shown; any
				// other value shows the mute sprite.
				if (SaveManager.getInstance().getStringKey("mute") != "OFF")
				{
                    _muteOnTexture.Visible = true;
                    _muteOffTexture.Visible = false;
				}
				else
				{
                    _muteOnTexture.Visible = false;
                    _muteOffTexture.Visible = true;
				}
				
				_logoTexture = _spritesTemplates.CreateSpriteByTemplateByID("logo");
				// The logo is centred at the bottom, raised by the font's fontSize.
				_logoTexture.SetPosition((WINDOW_WIDTH - _logoTexture.Width) / 2, WINDOW_HEIGHT - _logoTexture.Height - _theFont.fontSize);
				_spritesManager.registerSprite(_logoTexture, false, true);
			}
		}
		
		/// <summary>
		/// Each sprite is tested on its own: the one under (x, y) gets
		/// MainConsts.HIGHLIGHTED_GUI_ALPHA and the others go back to 255. Every sprite field must
		/// exist, so this needs loadGraphics to have run; hidden sprites, and sprEditor outside
		/// editor mode, are tested as well.
		/// </summary>
		public override void  onMouseOver(int x, int y) {
			
			if (sprInstrukcja.contains(x, y))
			{
				sprInstrukcja.Alpha = MainConsts.HIGHLIGHTED_GUI_ALPHA;
			}
			else
			{
				sprInstrukcja.Alpha = 255;
			}
			
			if (sprGraj.contains(x, y))
			{
				sprGraj.Alpha = MainConsts.HIGHLIGHTED_GUI_ALPHA;
			}
			else
			{
				sprGraj.Alpha = 255;
			}
			
			if (sprSettings.contains(x, y))
			{
				sprSettings.Alpha = MainConsts.HIGHLIGHTED_GUI_ALPHA;
			}
			else
			{
				sprSettings.Alpha = 255;
			}

			if (sprEditor.contains(x, y))
			{
				sprEditor.Alpha = MainConsts.HIGHLIGHTED_GUI_ALPHA;
			}
			else
			{
				sprEditor.Alpha = 255;
			}

			
			if (_exitTexture.contains(x, y))
			{
				_exitTexture.Alpha = MainConsts.HIGHLIGHTED_GUI_ALPHA;
			}
			else
			{
				_exitTexture.Alpha = 255;
			}
			
			if (_muteOnTexture.contains(x, y))
			{
				_muteOnTexture.Alpha = MainConsts.HIGHLIGHTED_GUI_ALPHA;
			}
			else
			{
				_muteOnTexture.Alpha = 255;
			}
			
			if (_muteOffTexture.contains(x, y))
			{
				_muteOffTexture.Alpha = MainConsts.HIGHLIGHTED_GUI_ALPHA;
			}
			else
			{
				_muteOffTexture.Alpha = 255;
			}
		}
		
		
		private void  loadBackground() {
			if (_backgroundSpr == null)
			{
				// Built once from the backblue template while the field is null.
				_backgroundSpr = new com.torvevio.gameUtils.SpriteNotAnimated(_spritesTemplates.GetTemplateByID("backblue"));
				// Registered at index 0, ahead of the sprites added later in loadGraphics, then
				// stretched to the full window size.
				_spritesManager.registerSpriteAtIndex(_backgroundSpr, 0, true);
				
				_backgroundSpr.rescale(WINDOW_WIDTH, WINDOW_HEIGHT);
			}
		}
		
		
        public override void  unloadGraphics() {
			// Removes every registered sprite, the background included, but leaves the sprite
			// fields set; loadData is where _backgroundSpr goes back to null.
			_spritesManager.unregisterAllSprites();
		}
		
		public override void  onSizeChanged(int w, int h, int oldw, int oldh) {
			// Base handling runs first; the page is then torn down and built again under the
			// manager's lock.
			base.onSizeChanged(w, h, oldw, oldh);
			
			lock (_spritesManager) {
				unloadAll();
				loadAll();
			}
		}
		
		private class InstructionsClickEvent:com.torvevio.gameUtils.Sprite.ClickEvent {
			public InstructionsClickEvent(StartMenuDialogPage outerInstance)
			{
				this.outerInstance = outerInstance;
			}
			
			private StartMenuDialogPage outerInstance;
			
			public  void  onClick(com.torvevio.gameUtils.Sprite aSprite) {
				// Plays a step sound, then raises START_INSTRUCTION; with no _eventClick handler
				// attached the click only plays the sound.
				com.torvevio.TQ.engine.SoundEffectsManager.getObj().playSound(com.torvevio.TQ.engine.SoundEffectsManager.KROK02);
				if (((GameManager) outerInstance._parent)._eventClick != null)
					((GameManager) outerInstance._parent)._eventClick.Invoke(MainActivity.START_INSTRUCTION, null);
			}
		}
		
		private class PlayClickEvent:com.torvevio.gameUtils.Sprite.ClickEvent {
			public PlayClickEvent(StartMenuDialogPage outerInstance)
			{
				this.outerInstance = outerInstance;
			}
			
			private StartMenuDialogPage outerInstance;
			public  void  onClick(com.torvevio.gameUtils.Sprite aSprite) {
				// Same pattern as the instructions handler, but raises START_LEVELS.
				com.torvevio.TQ.engine.SoundEffectsManager.getObj().playSound(com.torvevio.TQ.engine.SoundEffectsManager.KROK02);
				if (((GameManager) outerInstance._parent)._eventClick != null)
					((GameManager) outerInstance._parent)._eventClick.Invoke(MainActivity.START_LEVELS, null);
			}
		}
		
		private class EmptyClickEvent:com.torvevio.gameUtils.Sprite.ClickEvent {
			public EmptyClickEvent(StartMenuDialogPage outerInstance)
			{
				this.outerInstance = outerInstance;
			}
			
			private StartMenuDialogPage outerInstance;
			public  void  onClick(com.torvevio.gameUtils.Sprite aSprite) {
				
			}
		}
		
		private class ExitGameClickEvent:com.torvevio.gameUtils.Sprite.ClickEvent {
			public ExitGameClickEvent(StartMenuDialogPage outerInstance)
			{
				this.outerInstance = outerInstance;
			}
			
			private StartMenuDialogPage outerInstance;
			public  void  onClick(com.torvevio.gameUtils.Sprite aSprite) {
                // Ends the application; Unity ignores this call while running in the editor.
                Application.Quit();
			}
		}
		
		private class MuteClickEvent:com.torvevio.gameUtils.Sprite.ClickEvent {
			public MuteClickEvent(StartMenuDialogPage outerInstance)
			{
				this.outerInstance = outerInstance;
			}
			
			private StartMenuDialogPage outerInstance;
			public  void  onClick(com.torvevio.gameUtils.Sprite aSprite) {
				// "OFF" is the muted marker that loadGraphics reads; saving right away keeps the
				// choice for the next start.
				SaveManager.getInstance().setStringKey("mute", "OFF");
				SaveManager.getInstance().SaveGame();
                // Volume 0 silences all audio heard through the listener; the toggle then swaps to
                // the unmute sprite.
                AudioListener.volume = 0.0f;
				outerInstance._muteOnTexture.Visible = false;
				outerInstance._muteOffTexture.Visible = true;
			}
		}
		
		private class UnmuteClickEvent:com.torvevio.gameUtils.Sprite.ClickEvent {
			public UnmuteClickEvent(StartMenuDialogPage outerInstance)
			{
				this.outerInstance = outerInstance;
			}
			
			private StartMenuDialogPage outerInstance;
			public  void  onClick(com.torvevio.gameUtils.Sprite aSprite) {
				// Storing a value other than "OFF" makes loadGraphics show the mute sprite the
				// next time the menu is built.
				SaveManager.getInstance().setStringKey("mute", string.Empty);
				SaveManager.getInstance().SaveGame();
                AudioListener.volume = 1.0f;
				outerInstance._muteOnTexture.Visible = true;
				outerInstance._muteOffTexture.Visible = false;
			}
		}
		
		private class SettingsClickEvent:com.torvevio.gameUtils.Sprite.ClickEvent {
			public SettingsClickEvent(StartMenuDialogPage outerInstance)
			{
				this.outerInstance = outerInstance;
			}
			
			private StartMenuDialogPage outerInstance;
			public  void  onClick(com.torvevio.gameUtils.Sprite aSprite) {
				// Plays the step sound, then raises START_SETTINGS only if a handler is attached.
				com.torvevio.TQ.engine.SoundEffectsManager.getObj().playSound(com.torvevio.TQ.engine.SoundEffectsManager.KROK02);
				if (((GameManager) outerInstance._parent)._eventClick != null)
					((GameManager) outerInstance._parent)._eventClick.Invoke(MainActivity.START_SETTINGS, null);
			}
		}
		
		private class EditorClickEvent:com.torvevio.gameUtils.Sprite.ClickEvent {
			public EditorClickEvent(StartMenuDialogPage outerInstance)
			{
				this.outerInstance = outerInstance;
			}
			
			private StartMenuDialogPage outerInstance;
			public  void  onClick(com.torvevio.gameUtils.Sprite aSprite) {
				// Raises EDITOR_START; this handler is reached only through sprEditor and its
				// label.
				com.torvevio.TQ.engine.SoundEffectsManager.getObj().playSound(com.torvevio.TQ.engine.SoundEffectsManager.KROK02);
				if (((GameManager) outerInstance._parent)._eventClick != null)
					((GameManager) outerInstance._parent)._eventClick.Invoke(MainActivity.EDITOR_START, null);
			}
		}
	}
}
