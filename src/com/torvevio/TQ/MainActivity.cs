/*
 * A MonoBehaviour that holds the active dialog page and connects the sprite panel's resize,
 * surface-created and touch callbacks to it. It forwards lifecycle calls (stop, start, pause,
 * resume, back) to the page. It also defines the numeric event ids that pages pass to the parent's
 * click callback. onCreate must run before the panel raises any event, because it creates the
 * panel and registers the handlers.
 */
using com.torvevio.gameUtils;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace com.torvevio.TQ
{
	using Event = com.torvevio.gameUtils.GeneralSpritesPanel.onCustomTouchEvent;

	public class MainActivity : MonoBehaviour
	{
		public const int REQ_ACHIEVEMENTS_CODE = 1;
		public const int REQ_FILEDETAILS_CODE = 2;
		private DialogPage _currentDialogPage;
		private GeneralSpritesPanel _gsp;
		/// <summary>
		/// Zero until the first resize event stores the panel size.
		/// </summary>
		protected internal int WINDOW_WIDTH;
		protected internal int WINDOW_HEIGHT;
		internal DialogPage.DialogFinished evDialogFinished;

		/// <summary>
		/// Event ids that pages pass to the click callback to say what happened, such as
		/// LEVELSDIALOG_ROOMS with a level index.
		/// </summary>
		public static int SPLASHDIALOG_END = 1;
		public static int ROOMSDIALOG_GAME = 2;

		public static int ROOMSDIALOG_EDITOR = 3;
		public static int LEVELSDIALOG_ROOMS = 4;

		public static int GAME_SUDDENEND = 5;
		public static int GAME_GAMEOVER = 6;
		public static int GAMEOVER_BACK = 7;
		public static int GAMEOVER_PLAY = 8;

		public static int INSTRUCTION_END = 9;

		public static int GAME_RESTART = 10;

		public static int ROOMSDIALOG_BACK = 11;
		public static int GUI_YESRESPONSE = 12;
		public static int START_LEVELS = 13;
		public static int START_INSTRUCTION = 14;
		public static int LEVELSDIALOG_BACK = 15;
		public static int ROOMSDIALOG_BACKLVL = 16;
		public static int START_SETTINGS = 17;
		public static int EDITOR_START = 18;

		public static int EDITOR_PARAMS = 19;

		private int _levelIndex;
		private string _roomFileSelected;
		private Font _font;

		private StoryState _storyState;

		protected internal void onCreate()
		{
			_currentDialogPage = null;

			_gsp = new GeneralSpritesPanel();
			WINDOW_HEIGHT = 0;
			WINDOW_WIDTH = 0;
			_levelIndex = 0;
			_roomFileSelected = null;

			_storyState = new StoryState();
			// The finish handler must exist before initDialogPage attaches it to a page.
			createDialogFinishedEvent();

			_gsp.set_theResizeEvent(new PanelResizedHandler(this));
			_gsp.set_theSurfaceCreatedEvent(new SurfaceCreatedHandler(this));
			_gsp.set_theOnTouchEvent(new CustomTouchHandler(this));
		}

		public virtual void refreshContent()
		{
			if (_currentDialogPage != null)
			{
				_currentDialogPage.refreshContent();
			}
		}

		public virtual void initDialogPage()
		{
			if (_currentDialogPage != null)
			{
				// Data and graphics are loaded before the finish event is attached.
				_currentDialogPage.loadAll();
				_currentDialogPage.set_FinishEvent(evDialogFinished);
			}
		}

		private void createDialogFinishedEvent()
		{
			evDialogFinished = new DialogFinishedHandler(this);
		}

		private void unloadCurrentDialog()
		{
			if (_currentDialogPage != null)
			{
				_currentDialogPage.unloadAll();
				// Clearing the field makes the later null checks in the calling method skip this
				// page.
				_currentDialogPage = null;
			}
		}

		private void DialogBackPressed()
		{
			if (_currentDialogPage != null)
			{
				// After unloadCurrentDialog the field is null, so the initDialogPage call that
				// follows has no page to load, and the checks below are skipped.
				if (_currentDialogPage.GetType().Equals(typeof(LevelsDialogPage)) || _currentDialogPage.GetType().Equals(typeof(InstructionsDialogPage)))
				{
					unloadCurrentDialog();
					initDialogPage();
				}
			}

			if (_currentDialogPage != null && _currentDialogPage.GetType().Equals(typeof(GameDialogPage)))
			{
				((GameDialogPage)_currentDialogPage).exitPressed();
			}

			if (_currentDialogPage != null && _currentDialogPage.GetType().Equals(typeof(RoomsDialogPage)))
			{
				//nothing
			}

			if (_currentDialogPage != null && _currentDialogPage.GetType().Equals(typeof(EditorDialogPage)))
			{
				unloadCurrentDialog();
				initDialogPage();
			}
		}

		public void onDestroy()
		{
		}

		public void onBackPressed()
		{
			// On the start menu, back does nothing here.
			if (_currentDialogPage != null && _currentDialogPage.GetType().Equals(typeof(StartMenuDialogPage)))
			{
				//nothing - default behaviour
			}
			else
			{
				DialogBackPressed();
			}
		}

		public void onStop()
		{
			if (_currentDialogPage != null)
			{
				// Every page except the game page is unloaded on stop. onStart reloads the same
				// set.
				if (!_currentDialogPage.GetType().Equals(typeof(GameDialogPage)))
				{
					_currentDialogPage.unloadAll();
				}
				if (_currentDialogPage.GetType().Equals(typeof(GameOverDialogPage)))
				{
				}
			}
		}

		public void onStart()
		{
			// Pairs with onStop: the game page is skipped because it was never unloaded.
			if (_currentDialogPage != null && !_currentDialogPage.GetType().Equals(typeof(GameDialogPage)))
			{
				initDialogPage();
			}
		}

		public void onConfigurationChanged()
		{
			if (_currentDialogPage != null)
			{
			}
		}

		public void onPause()
		{
			if (_currentDialogPage != null)
			{
				_currentDialogPage.onPause();
			}
		}

		public void onResume()
		{
			if (_currentDialogPage != null)
			{
				_currentDialogPage.onResume();
			}

			if (_currentDialogPage != null && !_currentDialogPage.GetType().Equals(typeof(GameDialogPage)))
			{
			}
		}

		public virtual int LevelIndex
		{
			get
			{
				return _levelIndex;
			}
		}

		public virtual string CurrentRoomFile
		{
			get
			{
				return _roomFileSelected;
			}
		}

		public virtual Font theFont
		{
			get
			{
				if (_font == null)
				{
				}
				return _font;
			}
		}

		public virtual StoryState StoryState
		{
			get
			{
				return _storyState;
			}
		}

		public virtual DialogPage CurrentDialogPage
		{
			get
			{
				return _currentDialogPage;
			}
		}

		public void onSignInSucceeded()
		{
			refreshContent();
			GlobalSettings.GlobalLog("onSignInSucceeded");
		}

		public void onSignInFailed()
		{
			refreshContent();
			GlobalSettings.GlobalLog("onSignInFailed");
		}

		private class RecordsObtainedRunnable : Runnable
		{
			private readonly MainActivity outerInstance;

			public RecordsObtainedRunnable(MainActivity outerInstance)
			{
				this.outerInstance = outerInstance;
			}

			public virtual void run()
			{
				List<string> _recordsObtained = new List<string>();
			}
		}

		private class PanelResizedHandler : GeneralSpritesPanel.PanelResizedEvent
		{
			private readonly MainActivity outerInstance;

			public PanelResizedHandler(MainActivity outerInstance)
			{
				this.outerInstance = outerInstance;
			}

			public void @event(int w, int h, int oldw, int oldh)
			{
				// The size is stored first, so anything that reads WINDOW_WIDTH or WINDOW_HEIGHT
				// during the page calls below sees the new values.
				outerInstance.WINDOW_WIDTH = w;
				outerInstance.WINDOW_HEIGHT = h;

				if (outerInstance._currentDialogPage == null)
				{
					outerInstance.initDialogPage();
				}
				if (outerInstance._currentDialogPage != null)
				{
					outerInstance._currentDialogPage.onSizeChanged(w, h, oldw, oldh);
				}
				// The page gets onSizeChanged and then a refresh, which rebuilds its sprites at
				// the new size.
				outerInstance.refreshContent();
			}
		}

		private class SurfaceCreatedHandler : GeneralSpritesPanel.SurfaceCreatedEvent
		{
			private readonly MainActivity outerInstance;

			public SurfaceCreatedHandler(MainActivity outerInstance)
			{
				this.outerInstance = outerInstance;
			}

			public void @event()
			{
				outerInstance.refreshContent();
			}
		}

		private class CustomTouchHandler : GeneralSpritesPanel.onCustomTouchEvent
		{
			private readonly MainActivity outerInstance;

			public CustomTouchHandler(MainActivity outerInstance)
			{
				this.outerInstance = outerInstance;
			}

			public bool @event()
			{
				if (outerInstance._currentDialogPage != null)
				{
					// Returns false whether or not a page is active, so touches are never claimed
					// here.
					return false;
				}
				return false;
			}
		}

		private class DialogFinishedHandler : DialogPage.DialogFinished
		{
			private readonly MainActivity outerInstance;

			public DialogFinishedHandler(MainActivity outerInstance)
			{
				this.outerInstance = outerInstance;
			}

			/// <summary>
			/// This is attached to each page by initDialogPage. Its body is empty, so results from
			/// finished dialogs are not acted on here.
			/// </summary>
			public void @event(int dialog_id, object result)
			{
			}
		}
	}
}
