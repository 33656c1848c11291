/*
 * Plays named sound effects and background themes through AudioSources found in the scene. getObj
 * creates a single instance lazily. Its constructor takes the theme source from the object named
 * "Main Camera", finds six effect sources, and loads every clip from Resources under "raw/" by the
 * names in the public string fields. playSound picks a free effect source so that up to six
 * effects can overlap, while the theme methods drive the single theme source.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using UndSpritLibrary;
namespace com.torvevio.TQ.engine
{
	public class SoundEffectsManager
	{
		/// <summary>
		/// Keys accepted by playSound; each one also names the clip loaded from Resources/raw.
		/// </summary>
		public static string START01 = "start01";
		public static string START02 = "start02";
		public static string SUKCES = "sukces";
		public static string SUKCES2 = "sukces2";
		public static string PORAZKA = "porazka";
		public static string INNYBONUS = "innybonus";
		public static string INNYBONUS2 = "innybonus2";
		public static string LASER = "laser";
		public static string ZNISZCZONYKONTENER = "zniszczonykontener";
		public static string PRZESUWANIE = "przesuwanie";
		public static string BONUSCZAS = "bonusczas";
		public static string CHLUP = "chlup";
		public static string DRZWI = "drzwi";
		public static string WYBUCH = "wybuch";
		public static string BONUSMONETA = "bonusmoneta";
		public static string KROK01 = "krok01";
		public static string KROK02 = "krok02";
		public static string TELEPORT = "teleport";
		public static string KLIKMENU = "klikwmenu";
		public static string KONIECCZASU = "koniecczasu";
		
		/// <summary>
		/// Theme clip names go into _themeClips instead of the effect dictionary, so playSound
		/// cannot play them.
		/// </summary>
		public static string THEME1 = "theme01";
		public static string THEME2 = "theme02";
		public static string THEME3 = "theme03";
		public static string THEME4 = "theme04";
		
		private Dictionary<string, AudioClip> _soundClips;
		private AudioClip[] _themeClips;
		
		
		private AudioSource _themeSource;
		private AudioSource[] _effectSource;

		private static SoundEffectsManager _theObj;
		
		/// <summary>
		/// Must run while the scene holds every named object: GameObject.Find returns null for a
		/// missing one, and the chained GetComponent call then throws.
		/// </summary>
		private SoundEffectsManager()
		{
			_themeSource = GameObject.Find("Main Camera").GetComponent<AudioSource>();

			_effectSource = new AudioSource[6];
			_effectSource[0] = GameObject.Find("SoundEffects").GetComponent<AudioSource>();
			_effectSource[1] = GameObject.Find("SoundEffects 1").GetComponent<AudioSource>();
			_effectSource[2] = GameObject.Find("SoundEffects 2").GetComponent<AudioSource>();
			_effectSource[3] = GameObject.Find("SoundEffects 3").GetComponent<AudioSource>();
			_effectSource[4] = GameObject.Find("SoundEffects 4").GetComponent<AudioSource>();
			_effectSource[5] = GameObject.Find("SoundEffects 5").GetComponent<AudioSource>();



			_soundClips = new Dictionary<string, AudioClip>();
			_soundClips[START01] = Resources.Load<AudioClip>("raw/" + START01);
			_soundClips[START01] = Resources.Load<AudioClip>("raw/" + START01);
			_soundClips[START02] = Resources.Load<AudioClip>("raw/" + START02);
			_soundClips[SUKCES] = Resources.Load<AudioClip>("raw/" + SUKCES);
			_soundClips[SUKCES2] = Resources.Load<AudioClip>("raw/" + SUKCES2);
			_soundClips[PORAZKA] = Resources.Load<AudioClip>("raw/" + PORAZKA);
			_soundClips[INNYBONUS] = Resources.Load<AudioClip>("raw/" + INNYBONUS);
			_soundClips[INNYBONUS2] = Resources.Load<AudioClip>("raw/" + INNYBONUS2);
			_soundClips[LASER] = Resources.Load<AudioClip>("raw/" + LASER);
			_soundClips[ZNISZCZONYKONTENER] = Resources.Load<AudioClip>("raw/" + ZNISZCZONYKONTENER);
			_soundClips[PRZESUWANIE] = Resources.Load<AudioClip>("raw/" + PRZESUWANIE);
			_soundClips[BONUSCZAS] = Resources.Load<AudioClip>("raw/" + BONUSCZAS);
			_soundClips[CHLUP] = Resources.Load<AudioClip>("raw/" + CHLUP);
			_soundClips[DRZWI] = Resources.Load<AudioClip>("raw/" + DRZWI);
			_soundClips[WYBUCH] = Resources.Load<AudioClip>("raw/" + WYBUCH);
			_soundClips[BONUSMONETA] = Resources.Load<AudioClip>("raw/" + BONUSMONETA);
			_soundClips[KROK01] = Resources.Load<AudioClip>("raw/" + KROK01);
			_soundClips[KROK02] = Resources.Load<AudioClip>("raw/" + KROK02);
			_soundClips[TELEPORT] = Resources.Load<AudioClip>("raw/" + TELEPORT);
			_soundClips[KLIKMENU] = Resources.Load<AudioClip>("raw/" + KLIKMENU);
			_soundClips[KONIECCZASU] = Resources.Load<AudioClip>("raw/" + KONIECCZASU);
			
			_themeClips = new AudioClip[4];
			_themeClips[0] = Resources.Load<AudioClip>("raw/" + THEME1);
			_themeClips[1] = Resources.Load<AudioClip>("raw/" + THEME2);
			_themeClips[2] = Resources.Load<AudioClip>("raw/" + THEME3);
			_themeClips[3] = Resources.Load<AudioClip>("raw/" + THEME4);
		}
		
		/// <summary>
		/// The first call builds the instance, so it has to happen after the scene's audio objects
		/// exist.
		/// </summary>
		public static SoundEffectsManager getObj()
		{
			if(_theObj == null)
				_theObj = new SoundEffectsManager();
			return _theObj;
		}
		
		/// <summary>
		/// Takes the first effect source that is not playing. If all six are busy, the loop ends on
		/// the last source and its current clip is replaced. Unknown names play nothing.
		/// </summary>
		public virtual void playSound( string resID)
		{

			AudioSource source = _effectSource[0];
			for(int i=0; source.isPlaying && i<_effectSource.Length ; ++i) {
				source = _effectSource[i];
			}
			if(_soundClips.ContainsKey(resID)) {
				source.clip = _soundClips[resID];
				source.Play();
			}

		}
		public virtual void playTheme()
		{
			stopTheme();
			// The int overload of Random.Range excludes the upper bound, so any of the four themes
			// can be picked, including the one just stopped.
			_themeSource.clip = _themeClips[UnityEngine.Random.Range(0, _themeClips.Length)];
			_themeSource.Play();
			
		}
		public virtual void stopTheme()
		{

			_themeSource.Stop();
			
		}
		
		/// <summary>
		/// Lets callers resume music without restarting a theme that is already playing.
		/// </summary>
		public virtual void playThemeIfStopped()
		{
			if(!_themeSource.isPlaying) {
				this.playTheme();
			}
		}
		public virtual void setThemeVolume(float vol)
		{
			_themeSource.volume = vol;

		}
		/// <summary>
		/// Sets one volume for all six effect sources.
		/// </summary>
		public void setFXVolume(float vol)
		{
			for(int i=0; i<_effectSource.Length ; ++i) {
				 _effectSource[i].volume = vol;
			}
		}
	}
}
