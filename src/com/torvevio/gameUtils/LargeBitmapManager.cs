/*
 * Provides one lazily created, shared LargeBitmapManager through Instance, plus a nested BmpInfo
 * record whose public fields hold per-bitmap sizes, desired resolution, sample size and load and
 * removal flags.
 */
using UnityEngine;


namespace com.torvevio.gameUtils
{
	using UnityEngine;
	using UnityEngine.UI;
	using UnityEngine.SceneManagement;

	public class LargeBitmapManager
	{

		/// <summary>
		/// Private, so Instance is the only way to obtain a manager.
		/// </summary>
		private LargeBitmapManager()
		{
		}

		private static LargeBitmapManager _instance = null;

		public static LargeBitmapManager Instance
		{
			get
			{
				// Created on the first read; every later read returns that same object.
				if (_instance == null)
				{
					_instance = new LargeBitmapManager();
				}
				return _instance;
			}
		}

		public virtual void weakUnloadBitmap(int bmpID)
		{
		}

		public class BmpInfo
		{
			private readonly LargeBitmapManager outerInstance;


			public int bmpID;
			public int size;
			public bool couldLowerRes;
			public int desiredResolution;

			public int desiredWidth;
			public int desiredHeight;
			public int srcWidth;
			public int srcHeight;
			public int inSampleSize;

			public int resID;
			public bool couldBeRemoved;
			public bool isLoaded;

			/// <summary>
			/// Each record keeps the manager passed in when it is built.
			/// </summary>
			public BmpInfo(LargeBitmapManager outerInstance)
			{
				this.outerInstance = outerInstance;
			}
		}
	}
}
