/*
 * Shows one numbered story frame. It loads that frame's XML asset, turns each child node into a
 * StoryEntry and hands it to a sprite builder with the click handlers, then shows the built
 * sprites. A button click either ends the frame with the entry's value through FrameFinishedEvent
 * or switches to another frame. A checkbox click toggles a story variable and may do the same.
 * Switching, resizing and finishing all unload the builder and save story state first. Switching
 * and resizing then rebuild everything.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using com.torvevio.TQ;
using com.torvevio.TQ.engine;

namespace com.torvevio.gameUtils {

	public class StoryFrame {
		private int _id;

		private StoryState _storyState;

		private StorySpriteBuilder _spritesBuilder;
		private List<StoryEntry> _entries; 
		private SpritesManager _sprManager;
		private SpriteTemplatesHolder _sprHolder;
		private Sprite.ClickEvent evButton;
		private Sprite.ClickEvent evCheckbox;
		private int _screenWidth;
		private int _screenHeight;
		private FrameFinishedEvent _theResultEvent;
		private GameManager _gm;

		public StoryFrame(SpriteTemplatesHolder sprHolder, GameManager aGM, FrameFinishedEvent finishEvent, int id, int screenWidth, int screenHeight) {
			_gm = aGM;
			_storyState = aGM.StoryState;
			_sprManager = aGM.getSpritesManager();
			_sprHolder = sprHolder;
			_screenHeight = screenHeight;
			_screenWidth = screenWidth;
			_theResultEvent = finishEvent;
			initFrame(id);
		}

		/// <summary>
		/// The field is static, so it is shared by all frames and both handlers. Clicks within 300
		/// ms of the last handled click are ignored.
		/// </summary>
		private static long clickDelay = 0;

		private void loadFrameXmlFile() {
			string xml = LevelManager.LoadXmlAssetFile("assets/Story/fr" + _id);
			XmlDocument doc = new XmlDocument();
			// With no resolver, external resources named in the document are not fetched.
			doc.XmlResolver = null;
			doc.LoadXml(xml);
			// Without a root element named frame this is null, and reading FirstChild throws a
			// NullReferenceException.
			XmlNode frameContent = doc.SelectSingleNode("/frame");
			// Every child node becomes an entry, including text and comment nodes, which end up as
			// Text entries.
			for (XmlNode currNode = frameContent.FirstChild; currNode != null; currNode = currNode.NextSibling) {
				StoryEntry currEntry = new StoryEntry(currNode);
				_entries.Add(currEntry);
				_spritesBuilder.interpreteNextEntry(_storyState, currEntry, evButton, evCheckbox);
			}
			_spritesBuilder.Show();
		}

		public virtual void unload() {
			_spritesBuilder.unload();
			_storyState.SaveState();
		}

		public virtual void resize(int windowWidth, int windowHeight) {
			_screenHeight = windowHeight;
			_screenWidth = windowWidth;
			// The same frame is rebuilt with the new dimensions.
			loadOtherFrame(_id);
		}


		private void createEvents() {
			evButton = new ButtonClickEvent(this);

			evCheckbox = new CheckboxClickEvent(this);
		}

		private class ButtonClickEvent : Sprite.ClickEvent {
			private readonly StoryFrame outerInstance;

			public ButtonClickEvent(StoryFrame outerInstance) {
				this.outerInstance = outerInstance;
			}

			public void onClick(Sprite aSprite) {
				if (DateTimeHelperClass.CurrentUnixTimeMillis() > clickDelay) {
					foreach (StoryEntry aEntry in outerInstance._entries) {
						if (aEntry.get_mainSprite() == aSprite) {
							SoundEffectsManager.getObj().playSound(SoundEffectsManager.KROK02);
							if (aEntry.get_actionResult()) {
								outerInstance.finishWithResult(aEntry.get_value());
							} else if (aEntry.get_actionFrame() != -1) {
								outerInstance.loadOtherFrame(aEntry.get_actionFrame());
							}
						}
					}
					// The delay restarts on every click that passes the check, whether or not an
					// entry matched.
					clickDelay = DateTimeHelperClass.CurrentUnixTimeMillis() + 300;
				}
			}
		}

		private class CheckboxClickEvent : Sprite.ClickEvent {
			private readonly StoryFrame outerInstance;

			public CheckboxClickEvent(StoryFrame outerInstance) {
				this.outerInstance = outerInstance;
			}

			public void onClick(Sprite aSprite) {
				if (DateTimeHelperClass.CurrentUnixTimeMillis() > clickDelay) {
					foreach (StoryEntry aEntry in outerInstance._entries) {
						if (aEntry.get_mainSprite() == aSprite) {
							SoundEffectsManager.getObj().playSound(SoundEffectsManager.KROK02);
							// Sprite frame 0 stands for "1" and frame 1 for "0". A stored variable
							// overrides the sprite and is flipped: a stored "0" becomes "1", and
							// the sprite shows frame 0.
							string newState = (aSprite.CurrFrame == 0) ? "0" : "1";
							if (aEntry.get_changeVariable() != null && outerInstance._storyState.getVariable(aEntry.get_changeVariable())!=null) {
								newState = outerInstance._storyState.getVariable(aEntry.get_changeVariable()).Equals("0") ? "1" : "0";
							}
							aSprite.ForceAnimationFrame(newState.Equals("0") ? 1 : 0);
							if (aEntry.get_changeVariable() != null) {
								outerInstance._storyState.setVariable(aEntry.get_changeVariable(), newState);
							}
							if (aEntry.get_actionResult()) {
								outerInstance.finishWithResult(newState);
							} else if (aEntry.get_actionFrame() != -1) {
								outerInstance.loadOtherFrame(aEntry.get_actionFrame());
							}
						}
					}
					clickDelay = DateTimeHelperClass.CurrentUnixTimeMillis() + 300;
				}
			}
		}

		private void initFrame(int anID) {
			_id = anID;
			// A new builder is created each time a frame is loaded, so no sprites carry over
			// between frames.
			_spritesBuilder = new StorySpriteBuilder(_sprManager, _storyState, _sprHolder, _gm.getGUIManager().getMainFont(), UnityEngine.Color.white, new UnityEngine.Color(0.125f,0.5f,0.9375f), _screenWidth, _screenHeight, 5, 8);
			_entries = new List<StoryEntry>();
			createEvents();
			loadFrameXmlFile();
		}


		private void loadOtherFrame(int anID) {
			// Unloading first saves the story state before the new frame reads it.
			unload();
			initFrame(anID);
		}

		private void finishWithResult(string result) {
			// Sprites are unloaded and state is saved before the result callback runs.
			unload();
			if (_theResultEvent != null) {
				_theResultEvent.onResult(result);
			}
		}

		public interface FrameFinishedEvent {
			void onResult(string aResult);
		}

		public void onMouseOver(int x, int y) {
			_spritesBuilder.onMouseOver(x, y);
		}
	}
}
