/*
 * Keeps an ordered draw list of sprites, a second list of sprites that get animation and physics
 * updates, and a list of effects. onDraw and onTouch walk the draw list in order, so lower indices
 * are drawn first. Indices 0 to _lastPrioritySprite form a priority block at the front, and
 * priority registrations go just after it. While CheckIfAnimate or physicsTick walks a list, a
 * flag is set so that registrations and unregistrations made from callbacks are queued.
 * HandleLateRegisters applies the queue after the loops. Most public methods lock on the instance.
 */
using System.Collections.Generic;
using com.torvevio.TQ;
using UnityEngine;

namespace com.torvevio.gameUtils {

	public class SpritesManager {
		private List<Sprite> _registeredSprites;
		private List<Sprite> _physAnimSprites;
		private List<SpriteEffect> _registeredEffects;

		private bool _stopRegisteringEffects;
		private bool _stopRegisteringSprites;

		private List<SpriteEffect> _effectsToLateRegister;
		private List<SpriteEffect> _effectsToLateUnregister;
		private List<SpriteWithIndex> _spritesToLateRegister;
		private List<Sprite> _spritesToLateUnregister;

		private List<Sprite> _activeClicks;

		/// <summary>
		/// This is the index of the last sprite in the priority block, and -1 when the block is
		/// empty.
		/// </summary>
		private int _lastPrioritySprite;

		public SpritesManager() {
			_stopRegisteringEffects = false;
			_stopRegisteringSprites = false;
			_registeredSprites = new List<Sprite>();
			_physAnimSprites = new List<Sprite>();
			_registeredEffects = new List<SpriteEffect>();
			_effectsToLateRegister = new List<SpriteEffect>();
			_effectsToLateUnregister = new List<SpriteEffect>();
			_spritesToLateRegister = new List<SpriteWithIndex>();
			_spritesToLateUnregister = new List<Sprite>();
			_activeClicks = new List<Sprite>();
			_lastPrioritySprite = -1;
		}

		public virtual void registerSprite(Sprite aSprite, bool drawingPriority, bool immutable) {
			lock (this) {
				int index = 0;
				// With two priority sprites (last index 1), the new one is inserted at 2, ahead of
				// every ordinary sprite. An ordinary sprite is appended at the end.
				if (drawingPriority) {
					index = _lastPrioritySprite + 1;
				} else {
					index = _registeredSprites.Count;
				}
				if (_stopRegisteringSprites) {
					SpriteWithIndex aWrapper = new SpriteWithIndex(this);
					aWrapper.sprite = aSprite;
					aWrapper.index = index;
					aWrapper.immutable = immutable;
					_spritesToLateRegister.Add(aWrapper);
				} else {
					int count = _registeredSprites.Count;
					RegisterSpriteInternal(aSprite, index, immutable);
					// The counter grows only if the insert happened. A sprite that is already
					// present is not added again.
					if (drawingPriority && _registeredSprites.Count > count) {
						//New priority sprite added...
						_lastPrioritySprite++;
					}
				}
			}
		}


		public virtual void registerSpriteAtIndex(Sprite sprite, int index, bool immutable) {
			lock (this) {
				if (_stopRegisteringSprites) {
					SpriteWithIndex aWrapper = new SpriteWithIndex(this);
					aWrapper.sprite = sprite;
					aWrapper.index = index;
					aWrapper.immutable = immutable;
					_spritesToLateRegister.Add(aWrapper);
				} else {
					RegisterSpriteInternal(sprite, index, immutable);
				}
			}
		}

		public virtual int getSpriteIndex(Sprite sprite) {
			lock (this){
				if (_registeredSprites.Contains(sprite))
				{
					return _registeredSprites.IndexOf(sprite);
				}
				return -1;
			}
		}


		public virtual void CheckIfAnimate(long currTime) {
			lock (this) {
				// The update list must not change while it is walked, so sprite changes requested
				// by these callbacks are queued. The flag is cleared before the effect loop, which
				// walks no sprite list.
				_stopRegisteringSprites = true;
				foreach (Sprite aSprite in _physAnimSprites) {
					aSprite.CheckIfAnimate(currTime);
				}
				_stopRegisteringSprites = false;
				
				_stopRegisteringEffects = true;
				foreach (SpriteEffect aEffect in _registeredEffects) {
					aEffect.CheckIfAnimate(currTime);
				}
				_stopRegisteringEffects = false;
				
				// Queued changes are applied only once both loops are done, so every queued change
				// from this tick lands together.
				CheckFinishedEffects();
				HandleLateRegisters();
			}
		}

		public virtual void onDraw(GUIManager gui, int screenWidth, int screenHeight) {
			lock (this) {
				foreach (Sprite aSprite in _registeredSprites) {
					aSprite.Draw(gui, screenWidth, screenHeight);
				}
			}
		}

		public virtual void physicsTick() {
			lock (this) {
				_stopRegisteringSprites = true;
				foreach (Sprite aSprite in _physAnimSprites) {
					aSprite.PhysicsTick();
				}
				_stopRegisteringSprites = false;
				
				_stopRegisteringEffects = true;
				foreach (SpriteEffect aEffect in _registeredEffects) {
					aEffect.physicsTick();
				}
				CheckFinishedEffects();
				_stopRegisteringEffects = false;
				HandleLateRegisters();
			}
		}


		public virtual void unregisterSprite(Sprite spr) {
			lock (this) {
				if (_stopRegisteringSprites) {
					_spritesToLateUnregister.Add(spr);
				} else {
					unregisterSpriteInternal(spr);
				}
			}
		}
	
	
		public virtual void unregisterSpriteInternal(Sprite spr) {
			lock (this) {
				if (_stopRegisteringSprites) {
					// This only logs and then goes on to remove the sprite anyway.
					GlobalSettings.GlobalLog("illegal sprite unregistering");
				}
				if (_registeredSprites.Contains(spr)) {
					spr.Visible = false;
					int spriteIndex = getSpriteIndex(spr);
					// Removing a sprite inside or at the end of the priority block shrinks the
					// block. With the last index at 2, removing index 1 leaves it at 1.
					if (spriteIndex <= _lastPrioritySprite) {
						_lastPrioritySprite--;
					}
					_registeredSprites.Remove(spr);
				}
				if (_physAnimSprites.Contains(spr)) {
					_physAnimSprites.Remove(spr);
				}
			}
		
		}
	
		public virtual void replaceSprite(Sprite from, Sprite to) {
			lock (this) {
				if (_stopRegisteringSprites) {
					GlobalSettings.GlobalLog("illegal sprite replace");
				}
				// The new sprite takes the old one's index. The swap is skipped if the new sprite
				// is already listed, so no list gets a duplicate. The priority count is left
				// unchanged.
				if (_registeredSprites.Contains(from) && !_registeredSprites.Contains(to)) {
					_registeredSprites[_registeredSprites.IndexOf(from)] = to;
				}
				if (_physAnimSprites.Contains(from) && !_physAnimSprites.Contains(to)) {
					_physAnimSprites[_physAnimSprites.IndexOf(from)] = to;
				}
			}
		}


		public virtual void registerEffect(SpriteEffect effect) {
			lock (this)
			{
				// Effects are queued while the effect loop runs and are applied by
				// HandleLateRegisters.
				if (_stopRegisteringEffects) {
					GlobalSettings.GlobalLog("Register stopped effect");
					_effectsToLateRegister.Add(effect);
				} else {
					registerEffectInternal(effect);
				}
			}
		}

		public virtual void unregisterEffect(SpriteEffect effect) {
			lock (this)
			{
				if (_stopRegisteringEffects) {
					GlobalSettings.GlobalLog("Unregister stopped effect");
					_effectsToLateUnregister.Add(effect);
				} else {
					unregisterEffectInternal(effect);
				}
			}
		}
	
		public virtual void reregisterSprite(Sprite _aSprite, bool immutable) {
			lock (this)
			{
				// The index is -1 for an unregistered sprite. RegisterSpriteInternal rejects that
				// index, so such a sprite can at most join the update list.
				int index = getSpriteIndex(_aSprite);
				// Unregistering hides the sprite, so visibility is set again after it is put back
				// at its old index. During a tick the queued unregister would run after the queued
				// register, so the sprite then stays where it is.
				if (!_stopRegisteringSprites) {
					unregisterSprite(_aSprite);
				}
				registerSpriteAtIndex(_aSprite, index, immutable);
				_aSprite.Visible = true;
			}
		}

		public virtual bool onTouch(int x, int y) {
			lock (this) {
				_activeClicks.Clear();
				bool tryTouch = false;
				foreach (Sprite aS in _registeredSprites) {
					// Every sprite that has a handler and contains the point is hit, not only the
					// topmost one.
					if (aS.get_onClick() != null && aS.contains(x, y)) {
						tryTouch = true;
						_activeClicks.Add(aS);
					}
				}
				// Handlers run from a separate list after the scan. A handler may therefore change
				// the registered sprites without altering the list being walked.
				foreach (Sprite aS in _activeClicks) {
					aS.get_onClick().onClick(aS);
				}
				return tryTouch;
			}
		}

		public virtual void unRegisterEffectsWithEvent(SpriteEffect.EffectEvent aEffectEvent) {
			lock (this) {
				// Matches are collected first because unregisterEffect can remove items from
				// _registeredEffects.
				List<SpriteEffect> effToDel = new List<SpriteEffect>();
				foreach (SpriteEffect eff in _registeredEffects) {
					if (eff.get_theEvent() == aEffectEvent) {
						effToDel.Add(eff);
					}
				}
				foreach (SpriteEffect eff in effToDel) {
					unregisterEffect(eff);
				}
			}
		}

	
		private void unregisterEffectInternal(SpriteEffect effect) {
			if (_registeredEffects.Contains(effect)) {
				_registeredEffects.Remove(effect);
			}
		}


		private void RegisterSpriteInternal(Sprite sprite, int index, bool immutable) {
			if (_stopRegisteringSprites) {
				GlobalSettings.GlobalLog("illegal sprite registering at index");
			}
			// Duplicates and out-of-range indices are rejected, and an index equal to Count
			// appends. An insert at or before the end of the priority block grows the block: with
			// the last index at 1, inserting at 0 makes it 2.
			if (!_registeredSprites.Contains(sprite) && index >= 0 && index <= _registeredSprites.Count) {
				if (index <= _lastPrioritySprite) {
					_lastPrioritySprite++;
				}
				_registeredSprites.Insert(index, sprite);
			}
			// This runs even when the draw insert was rejected, so a mutable sprite still joins
			// the update list.
			if (!_physAnimSprites.Contains(sprite) && !immutable) {
				_physAnimSprites.Add(sprite);
			}
		}

		/// <summary>
		/// Effect registrations run first, then effect removals, then sprite registrations, then
		/// sprite removals. An item queued both ways in one tick therefore ends up removed.
		/// </summary>
		private void HandleLateRegisters() {
			foreach (SpriteEffect aEffect in _effectsToLateRegister) {
				GlobalSettings.GlobalLog("Handle stopped effects " + aEffect.GetType().FullName);
				registerEffectInternal(aEffect);
			}
			foreach (SpriteEffect aEffect in _effectsToLateUnregister) {
				GlobalSettings.GlobalLog("Handle stopped sprites");
				unregisterEffectInternal(aEffect);
			}
			foreach (SpriteWithIndex wrapper in _spritesToLateRegister) {
				RegisterSpriteInternal(wrapper.sprite, wrapper.index, wrapper.immutable);
			}
			foreach (Sprite aSprite in _spritesToLateUnregister) {
				unregisterSpriteInternal(aSprite);
			}
			_effectsToLateRegister.Clear();
			_effectsToLateUnregister.Clear();
			_spritesToLateRegister.Clear();
			_spritesToLateUnregister.Clear();
		}


		/// <summary>
		/// Only reads each effect's finished state and changes nothing.
		/// </summary>
		private void CheckFinishedEffects() {
			IEnumerator<SpriteEffect> it = _registeredEffects.GetEnumerator();
			while (it.MoveNext()) {
				SpriteEffect aEffect = it.Current;
				if (aEffect.is_effectFinished()) {
					//Finished effects are not unregistered here
				}
			}
		}

		private void registerEffectInternal(SpriteEffect effect) {
			if (!_registeredEffects.Contains(effect)) {
				_registeredEffects.Add(effect);
			}
		}


		public virtual void unregisterAllSprites() {
			// While the flag is set, every unregister is queued, so the list is not changed during
			// the loop. Called during a tick, the tick keeps its flag and applies the queue itself.
			bool inTick = _stopRegisteringSprites;
			_stopRegisteringSprites = true;
			foreach (Sprite aSprite in _registeredSprites) {
				unregisterSprite(aSprite);
			}
			_stopRegisteringSprites = inTick;
			if (!inTick && !_stopRegisteringEffects) {
				HandleLateRegisters();
			}
		}


		/// <summary>
		/// Holds the arguments of a queued sprite registration until HandleLateRegisters replays
		/// them.
		/// </summary>
		private class SpriteWithIndex {
			private readonly SpritesManager outerInstance;

			public SpriteWithIndex(SpritesManager outerInstance) {
				this.outerInstance = outerInstance;
			}

			public Sprite sprite;
			public int index;
			public bool immutable;
		}
	}
}
