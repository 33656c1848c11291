/*
 * Loads a texture by resource path and treats it as a horizontal strip of equal-width animation
 * frames, giving per-frame width, full height, frame count and frame delay. The constructor forces
 * the frame count to at least one and loads the texture at once. A failed load logs an exception
 * and leaves the size fields at zero. When the texture is null but _bmpInfo is set, Bmp, BmpInfo,
 * shouldStretch and StretchScale take their values from _bmpInfo instead.
 */
using System;
using UnityEngine;

namespace com.torvevio.gameUtils {

	public class SpriteTemplate {
		private Texture2D _theBmp;
		private int _width;
		private int _height;
		private int _framesNum;
		private int _frameDelay;
		private string _resID;
		private LargeBitmapManager.BmpInfo _bmpInfo;
		private float _stretchScale;

		private static int DefaultAnimationDelay = 100;

		public SpriteTemplate (Resources res, string resBmp, int aFramesNumber)		{
			_bmpInfo = null;
			_resID = resBmp;
			_stretchScale = 0;

			if(aFramesNumber<=0)
				aFramesNumber = 1;
			initBitmap (aFramesNumber);
		}

		private void initBitmap(int aFramesNumber) {
			_framesNum = aFramesNumber;
			//Try to load in memory.
			_theBmp = Resources.Load<Texture2D> (_resID);
			if(_theBmp!=null) {
				_height = _theBmp.height;
				if(aFramesNumber == 1) {
					_width = _theBmp.width;
				}else {
					// Integer division drops any remainder: a 402-pixel-wide texture with 4 frames
					// gives frames 100 wide.
					_width = _theBmp.width/aFramesNumber;
				}
				_frameDelay = DefaultAnimationDelay;
			}
			else {
				Debug.LogException(new Exception("bitmap template is null :"+_resID));
			}
		}
		
		public virtual int AnimationDelay {
			set {
				// Values of 20 or less are ignored, and the previous delay (100 by default) stays.
				if(value>20) {
					_frameDelay = value;
				}
			}
		}
		
		public virtual Texture2D Bmp {
			get {
				if(_theBmp==null && _bmpInfo!=null) {
					return null;
				}
				return _theBmp;
			}
		}
		
		public virtual int Width {
			get {
				return _width;
			}
		}
		
		
		public virtual int Height {
			get {
				return _height;
			}
		}
		
		public virtual int FramesNum {
			get {
				return _framesNum;
			}
		}
		
		public virtual int FrameDelay {
			get {
				return _frameDelay;
			}
		}
		
		public virtual string BmpInfo {
			get {
				if(_theBmp==null && _bmpInfo!=null) {
					// Builds a key from the frame width, the height and either the _bmpInfo id or
					// the resource path, such as "100_64_ri" followed by the path.
					return _width+"_"+_height+"_bi"+_bmpInfo.bmpID;
				}
				return _width+"_"+_height+"_ri"+_resID;
			}
		}
		
		public virtual int FramesNumber {
			set {
				// The call is ignored when the texture did not load or the value is not positive,
				// so the width is never divided by zero.
				if(_theBmp!=null && value>0) {
					_width = _theBmp.width/value;
					_framesNum = value;
				}
			}
		}
		
		public virtual bool shouldStretch() {
			if(_theBmp==null && _bmpInfo!=null) {
				return _bmpInfo.couldLowerRes;
			}
			return false;
		}
		
		public virtual int StretchScale {
			get {
				if(_theBmp==null && _bmpInfo!=null) {
					if(_stretchScale==0) {
						// The larger of the width and height ratios wins. Desired 200x100 from a
						// 400x100 source gives 0.5 and 1.0, so the factor is 1.0 and the result is
						// 100. The factor stays cached until rescale sets another.
						float wt = ((float)_bmpInfo.desiredWidth)/_bmpInfo.srcWidth;
						float ht = ((float)_bmpInfo.desiredHeight)/_bmpInfo.srcHeight;
						if(ht>wt) {
							_stretchScale = ht;
						}
						else {
							_stretchScale = wt;
						}
					}
					return (int) (_stretchScale*100);
				}
				return 100;
			}
		}
		
		
		public virtual void rescale(int scale) {
			// Turns a percentage into a factor, so 150 gives 1.5.
			_stretchScale = scale/100f;
		}
	}
}
