/*
 * Shows the instructions screen: a background sprite plus a StoryFrame that is built after two
 * story variables are set. While a press is held, the page replays a touch at the pressed point
 * every tenth timer tick. When the frame reports it has finished, the nested event clears the
 * frame and raises INSTRUCTION_END through the parent's click callback. Methods that change
 * sprites lock on _spritesManager.
 */
using com.torvevio.gameUtils;
using com.torvevio.TQ.engine;
using UnityEngine;

namespace com.torvevio.TQ
{
	using Event = com.torvevio.gameUtils.GeneralSpritesPanel.onCustomTouchEvent;

	public class InstructionsDialogPage : DialogPage
	{
		/// <summary>
		/// Counts ticks only while _autoClick is on and is never reset, so the replay rhythm
		/// carries over between presses.
		/// </summary>
		private int _timerTicks;
		private bool _autoClick;
		private SpriteNotAnimated _backgroundSpr;
		private Font _theFont;
		private StoryFrame _frame;

		/// <summary>
		/// Point of the latest press, which timerTick replays as a touch.
		/// </summary>
		private int _repeatX, _repeatY;

		public InstructionsDialogPage(MonoBehaviour aParentActivity, SpritesManager aGSP, int aWidth, int aHeight)
			: base(aParentActivity, aGSP, aWidth, aHeight)
		{
		}

		public override void loadData()
		{
			_backgroundSpr = null;
			_frame = null;
			_timerTicks = 0;
			// Auto-click starts on, so timerTick replays touches at the stored point even before
			// the first press.
			_autoClick = true;
			_theFont = ((GameManager)_parent).getGUIManager().getMainFont();
		}

		public override void refreshContent()
		{
			lock (_spritesManager)
			{
				loadBackground();
				// The finish event is created before the frame so it can be passed in when the
				// frame is built.
				StoryFrame.FrameFinishedEvent frame_completed = new InstructionEndEvent(this);

				((GameManager)_parent).StoryState.setVariable("is_main_inst", "1");
				((GameManager)_parent).StoryState.setVariable("not_main_inst", "0");
				_frame = new StoryFrame(SpriteTemplatesHolder.getObj(null, _parent), (GameManager)_parent, frame_completed, 20, WINDOW_WIDTH, WINDOW_HEIGHT);
			}
		}

		private void loadBackground()
		{
			if (_backgroundSpr == null)
			{
				_backgroundSpr = new SpriteNotAnimated(SpriteTemplatesHolder.getObj(null, _parent).GetTemplateByID("backblue"));
				_spritesManager.registerSpriteAtIndex(_backgroundSpr, 0, true);
				_backgroundSpr.rescale(WINDOW_WIDTH, WINDOW_HEIGHT);
			}
		}

		public override void unloadGraphics()
		{
			_spritesManager.unregisterAllSprites();

			if (_frame != null)
				_frame.unload();
		}

		public override void onSizeChanged(int w, int h, int oldw, int oldh)
		{
			base.onSizeChanged(w, h, oldw, oldh);

			lock (_spritesManager)
			{
				unloadAll();
				loadAll();

				if (_frame != null)
					_frame.resize(w, h);
			}
		}

		public void timerTick()
		{
			lock (_spritesManager)
			{
				if (_autoClick)
				{
					// Pre-increment: ticks 10, 20, 30… fire a touch, and ticks 1–9 do not.
					if ((++_timerTicks) % 10 == 0)
					{
						_spritesManager.onTouch(_repeatX, _repeatY);
					}
				}
			}
		}

		public override bool onMouseClick(MotionEvent mevent, int x, int y)
		{
			lock (_spritesManager)
			{
				// A release stops the replay and a press restarts it at the new point; the method
				// returns false in every case.
				if (mevent == MotionEvent.ACTION_UP)
				{
					_autoClick = false;
				}

				if (mevent == MotionEvent.ACTION_DOWN)
				{
					_repeatX = x;
					_repeatY = y;
					_autoClick = true;
				}
			}

			return false;
		}

		public override void onMouseOver(int x, int y)
		{
			if (_frame != null)
				_frame.onMouseOver(x, y);
		}

		private class InstructionEndEvent : StoryFrame.FrameFinishedEvent
		{
			private readonly InstructionsDialogPage outerInstance;

			public InstructionEndEvent(InstructionsDialogPage outerInstance)
			{
				this.outerInstance = outerInstance;
			}

			public void onResult(string aResult)
			{
				// The frame is cleared before INSTRUCTION_END is raised, so onMouseOver and
				// unloadGraphics skip it afterwards.
				outerInstance._frame = null;
				if (((GameManager)outerInstance._parent)._eventClick != null)
				{
					((GameManager)outerInstance._parent)._eventClick(MainActivity.INSTRUCTION_END, null);
				}
			}
		}
	}
}
