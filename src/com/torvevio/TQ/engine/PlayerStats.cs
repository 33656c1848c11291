/*
 * Keeps the player's per-room progress, total experience and achievement counters, and mirrors
 * each change into SaveManager keys. The single instance from getObj loads itself on first use: it
 * walks every room LevelManager lists, reads the OpenRooms_ and BestScores_ entries keyed by the
 * room's file attribute, and takes experience from the exp key unless a start override is set. The
 * score and room setters update their dictionary and then rewrite every entry of that kind.
 * ChangeAchievement adds to a persisted counter and, outside the free build, reports to Steam
 * either the unlock, once a per-name limit is met, or progress at per-name steps.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

namespace com.torvevio.TQ.engine
{
	public class PlayerStats
	{
		
		/// <summary>
		/// Maps a room's file attribute to its best score; a room with no entry reads as 0.
		/// </summary>
		private Dictionary<string, int> _bestScores = null;
		/// <summary>
		/// Maps a room's file attribute to its status; no entry reads as -1, 0 or more counts as
		/// open, and above 0 counts as finished.
		/// </summary>
		private Dictionary<string, int> _openRooms = null;
		/// <summary>
		/// Only names registered here are counted by ChangeAchievement; any other name is ignored.
		/// </summary>
		private Dictionary<string, Achievement> _achievements = null;
		private int _playerEXP = 0;
		private Dictionary<string, int> _achievementsToSend = null;
		
		private PlayerStats ()
		{
			_bestScores = new Dictionary<string, int> ();
			_openRooms = new Dictionary<string, int> ();
			_achievements = new Dictionary<string, Achievement> ();
			_achievementsToSend = new Dictionary<string, int> ();
			
			SetupAchievementsTable ();
			
			// Iteracja przez pokoje i wczytanie ich statystyk
			//	do tablic _openRooms oraz _bestScores
			for (int lvl = 0; lvl < LevelManager.getInstance ().LevelsCount; lvl++)
			{
				for (int room_index = 0; room_index < LevelManager.getInstance ().getRoomsCount (lvl); room_index++)
				{
	               	// Each room node needs a file attribute; without one, the indexer returns null
	               	// and reading Value throws.
	               	string roomFile = LevelManager.getInstance ().GetRoomNode (lvl, room_index).Attributes ["file"].Value;
					
					// Only rooms with a saved key get an entry, so rooms never saved fall back to
					// the getters' defaults.
					if (SaveManager.getInstance ().containsKey ("OpenRooms_" + roomFile))
	               	{
	               		_openRooms [roomFile] = SaveManager.getInstance ().getIntKey ("OpenRooms_" + roomFile);
	               	}
	               	
	               	if (SaveManager.getInstance ().containsKey ("BestScores_" + roomFile))
	               	{
	               		_bestScores [roomFile] = SaveManager.getInstance ().getIntKey ("BestScores_" + roomFile);
	               	}
				}
			}
			
			// A positive override replaces the saved experience; the next SaveMainStats writes it
			// into the exp key.
			if (GlobalSettings.HAXX_START_EXP > 0)
			{
				_playerEXP = GlobalSettings.HAXX_START_EXP;
			}
			else
			{
				_playerEXP = SaveManager.getInstance ().getIntKey ("exp");
			}
		}
		
		private static PlayerStats _theObj = null;
		public static PlayerStats getObj ()
		{
			// The first call runs the constructor, which does all the loading, so the first access
			// costs the most.
			if (_theObj == null)
				_theObj = new PlayerStats ();
			return _theObj;
		}
		
		public virtual int getBestScore(string room)
		{	
			// A missing room gives 0, so any positive score counts as an improvement.
			if (_bestScores.ContainsKey (room))
			{
				return _bestScores [room];
			}
			return 0;
		}
		
		public virtual void setBestScore(string room, int bs)
		{
			// Experience rises only by the improvement, and it is read before the new best is
			// stored: with an old best of 120, a score of 150 adds 30 and stores 150, while a
			// score of 100 changes nothing.
			if (bs > getBestScore(room))
			{
				_playerEXP += bs - getBestScore(room);
				_bestScores [room] = bs;
			}
			
			// Both saves run even when the score did not improve, rewriting every best score and
			// the experience.
			SaveBestScores ();
			SaveMainStats ();
		}
		
		public virtual int PlayersEXP 
		{
			get 
			{ 
				return _playerEXP;
			}
		}
		
		public virtual void addEXP(int exp)
		{
			// No bounds are applied, so a negative value lowers experience; the total is saved at
			// once.
			_playerEXP += exp;
			SaveMainStats ();
		}
		
		public virtual int getRoomOpen(string fileName)
		{
            // -1 marks a room with no recorded status, which keeps it apart from the recorded
            // value 0.
            if (!_openRooms.ContainsKey (fileName))
                return -1;

			return _openRooms[fileName];
		}
		
		public virtual void setRoomOpen(string fileName, int star)
		{
			// The status is overwritten whatever it was before, so it can go down as well as up,
			// and then all room statuses are saved again.
			_openRooms [fileName] = star;
            SaveOpenRooms ();
		}
		
		public virtual bool isRoomOpen(XmlNode roomNode)
		{
			string fileName = roomNode.Attributes ["file"].Value;
			int status = getRoomOpen(fileName);
			
			// Any recorded status opens the room; otherwise it is open only if its free attribute
			// compares equal to "true".
			if (status >= 0)
			{
				return true;
			}

            bool free = roomNode.Attributes["free"] != null && roomNode.Attributes["free"].Value.CompareTo("true") == 0;
            return free;
		}
		
		public virtual bool isRoomFinished(XmlNode roomNode)
		{
			string fileName = roomNode.Attributes ["file"].Value;
			int status = getRoomOpen(fileName);
			
			// A status of 0 means the room is open but not finished; -1 (not recorded) is also
			// unfinished.
			return (status > 0);
		}
		
		private void SaveOpenRooms()
		{
			// Writes every known room on each call, each as a string under the OpenRooms_ prefix.
			foreach (string key in _openRooms.Keys)
			{
				SaveManager.getInstance ().setStringKey ("OpenRooms_" + key, _openRooms [key].ToString ());
			}
		}
		
		private void SaveBestScores()
		{
			// Writes every best score on each call, each as a string under the BestScores_ prefix.
			foreach (string key in _bestScores.Keys)
			{
				SaveManager.getInstance ().setStringKey ("BestScores_" + key, _bestScores [key].ToString ());
			}
		}
		
		private void SaveMainStats ()
		{
			SaveManager.getInstance ().setIntKey ("exp",			_playerEXP);
		}
		
		public virtual void ChangeAchievement(string ach_name, uint incr)
		{
			// Unregistered names do nothing at all; not even the counter is saved.
			if (_achievements.ContainsKey (ach_name))
			{		
				// The counter carries over between sessions through the ach_ key: a stored 19 plus
				// an increment of 1 gives 20.
				uint oldVal = (uint)SaveManager.getInstance().getIntKey ("ach_" + ach_name);
				uint newVal = oldVal + incr;
				
				// zapisanie nowej wartości do save managera w celu persystencji
				SaveManager.getInstance().setIntKey ("ach_" + ach_name, (int)newVal);
				
				// The free build still saves the counter but never reports to Steam.
				if (!MainConsts.FREEVER) // no steam in free version
				{
					// Once the counter is at or above its limit, every further call sends the
					// unlock again; below the limit, progress goes out only at multiples of the
					// step above 1. For pogromca_kontenerow (limit 100, step 20), 20, 40, 60 and
					// 80 report progress and 100 unlocks; for zimnoreki (limit 5, step 1), 2, 3
					// and 4 report progress, 1 reports nothing and 5 unlocks.
					if (LimitReached(ach_name, newVal))
					{
						SendAchievementToSteam(ach_name);
					}
					else if (newVal > 1 && newVal % (getAchievementIndicationStep(ach_name)) == 0)
					{
						// wysłanie informacji o postępie ach. do steama
						IndicateAchievementProgress(ach_name, newVal, getAchievementLimit(ach_name));
					}
				}
			}
		}
		
		private void SendAchievementToSteam(string ach_name)
		{
            SteamFacade.setAchievement(ach_name);
		}

        private void IndicateAchievementProgress(string ach_name, uint newVal, uint maxVal)
        {
            SteamFacade.indicateAchievementProgress(ach_name, newVal, maxVal);
        }
		
		/// <summary>
		/// Registers the 28 names that ChangeAchievement accepts; each key repeats the name passed
		/// to Achievement, along with a second identifier string. Any new entry also needs matching
		/// cases in getAchievementLimit and getAchievementIndicationStep, or it falls back to their
		/// default of 1.
		/// </summary>
		private void SetupAchievementsTable ()
		{
			_achievements["achievement_zaawansowany_robot"] =
				new Achievement ("achievement_zaawansowany_robot",
				                 "ACHIEVEMENT_ID_PLACEHOLDER_01");
			
			_achievements["achievement_pogromca_kontenerow"] =
				new Achievement ("achievement_pogromca_kontenerow",
				                 "ACHIEVEMENT_ID_PLACEHOLDER_02");
			
			_achievements["achievement_ekstremalny_pogromca_kontenerow"] =
				new Achievement ("achievement_ekstremalny_pogromca_kontenerow",
				                 "ACHIEVEMENT_ID_PLACEHOLDER_03");
			
			_achievements["achievement_chodziarz"] =
				new Achievement ("achievement_chodziarz",
				                 "ACHIEVEMENT_ID_PLACEHOLDER_04");
			
			_achievements["achievement_mistrz_chodu"] =
				new Achievement ("achievement_mistrz_chodu",
				                 "ACHIEVEMENT_ID_PLACEHOLDER_05");
				
			_achievements["achievement_chodzaca_anihilacja"] =
				new Achievement ("achievement_chodzaca_anihilacja",
				                 "ACHIEVEMENT_ID_PLACEHOLDER_06");
			
			_achievements["achievement_piroman"] =
				new Achievement ("achievement_piroman",
				                 "ACHIEVEMENT_ID_PLACEHOLDER_07");
			
			_achievements["achievement_znikajacy_punkt"] =
				new Achievement ("achievement_znikajacy_punkt",
				                 "ACHIEVEMENT_ID_PLACEHOLDER_08");
			
			_achievements["achievement_mistyczny_cien"] =
				new Achievement ("achievement_mistyczny_cien",
				                 "ACHIEVEMENT_ID_PLACEHOLDER_09");
			
			_achievements["achievement_dyskomaniak"] =
				new Achievement ("achievement_dyskomaniak",
				                 "ACHIEVEMENT_ID_PLACEHOLDER_10");
			
			_achievements["achievement_klucznik"] =
				new Achievement ("achievement_klucznik",
				                 "ACHIEVEMENT_ID_PLACEHOLDER_11");
			
			_achievements["achievement_zegarmistrz"] =
				new Achievement ("achievement_zegarmistrz",
				                 "ACHIEVEMENT_ID_PLACEHOLDER_12");
			
			_achievements["achievement_ekstremalny_zegarmistrz"] =
				new Achievement ("achievement_ekstremalny_zegarmistrz",
				                 "ACHIEVEMENT_ID_PLACEHOLDER_13");
			
			_achievements["achievement_numizmatyk"] =
				new Achievement ("achievement_numizmatyk",
				                 "ACHIEVEMENT_ID_PLACEHOLDER_14");
			
			_achievements["achievement_legenda_numizmatyki"] =
				new Achievement ("achievement_legenda_numizmatyki",
				                 "ACHIEVEMENT_ID_PLACEHOLDER_15");
			
			_achievements["achievement_bombiarz"] =
				new Achievement ("achievement_bombiarz",
				                 "ACHIEVEMENT_ID_PLACEHOLDER_16");
			
			_achievements["achievement_ekspert_portali"] =
				new Achievement ("achievement_ekspert_portali",
				                 "ACHIEVEMENT_ID_PLACEHOLDER_17");
			
			_achievements["achievement_burzyciel_mostow"] =
				new Achievement ("achievement_burzyciel_mostow",
				                 "ACHIEVEMENT_ID_PLACEHOLDER_18");
			
			_achievements["achievement_magazynowy_niszczyciel"] =
				new Achievement ("achievement_magazynowy_niszczyciel",
				                 "ACHIEVEMENT_ID_PLACEHOLDER_19");
			
			_achievements["achievement_segregator"] =
				new Achievement ("achievement_segregator",
				                 "ACHIEVEMENT_ID_PLACEHOLDER_20");
			
			_achievements["achievement_blyskawica"] =
				new Achievement ("achievement_blyskawica",
				                 "ACHIEVEMENT_ID_PLACEHOLDER_21");
			
			_achievements["achievement_perfekcjonista"] =
				new Achievement ("achievement_perfekcjonista",
				                 "ACHIEVEMENT_ID_PLACEHOLDER_22");
			
			_achievements["achievement_nieugiety"] =
				new Achievement ("achievement_nieugiety",
				                 "ACHIEVEMENT_ID_PLACEHOLDER_23");
			
			_achievements["achievement_robot_demolka"] =
				new Achievement ("achievement_robot_demolka",
				                 "ACHIEVEMENT_ID_PLACEHOLDER_24");
			
			_achievements["achievement_zimnoreki"] =
				new Achievement ("achievement_zimnoreki",
				                 "ACHIEVEMENT_ID_PLACEHOLDER_25");
			
			_achievements["achievement_victory"] =
				new Achievement ("achievement_victory",
				                 "ACHIEVEMENT_ID_PLACEHOLDER_26");
			
			_achievements["achievement_laser"] =
				new Achievement ("achievement_laser",
				                 "ACHIEVEMENT_ID_PLACEHOLDER_27");

			_achievements["achievement_robot_finalowy"] =
				new Achievement ("achievement_robot_finalowy",
				                 "ACHIEVEMENT_ID_PLACEHOLDER_28");
					
		}
		
		/// <summary>
		/// The check is inclusive: a counter equal to the limit already counts as reached.
		/// </summary>
		private bool LimitReached(string ach_name, uint val)
		{
			if (val >= getAchievementLimit(ach_name))
				return true;
			return false;
		}
		
		/// <summary>
		/// A limit of 1 (zaawansowany_robot, victory, robot_finalowy) unlocks on the first
		/// increment.
		/// </summary>
		private uint getAchievementLimit(string ach_name)
		{
			if (ach_name == "achievement_zaawansowany_robot")
				return 1;
			
			if (ach_name == "achievement_pogromca_kontenerow")
				return 100;
			
			if (ach_name == "achievement_ekstremalny_pogromca_kontenerow")
				return 1000;
			
			if (ach_name == "achievement_chodziarz")
				return 1000;
			
			if (ach_name == "achievement_mistrz_chodu")
				return 10000;
			
			if (ach_name == "achievement_chodzaca_anihilacja")
				return 50;
			
			if (ach_name == "achievement_piroman")
				return 50;
			
			if (ach_name == "achievement_znikajacy_punkt")
				return 25;
			
			if (ach_name == "achievement_mistyczny_cien")
				return 50;
			
			if (ach_name == "achievement_dyskomaniak")
				return 25;
			
			if (ach_name == "achievement_klucznik")
				return 50;
			
			if (ach_name == "achievement_zegarmistrz")
				return 50;
			
			if (ach_name == "achievement_ekstremalny_zegarmistrz")
				return 100;
			
			if (ach_name == "achievement_numizmatyk")
				return 100;
			
			if (ach_name == "achievement_legenda_numizmatyki")
				return 200;
			
			if (ach_name == "achievement_bombiarz")
				return 50;
			
			if (ach_name == "achievement_ekspert_portali")
				return 25;
			
			if (ach_name == "achievement_burzyciel_mostow")
				return 25;
			
			if (ach_name == "achievement_magazynowy_niszczyciel")
				return 100;
			
			if (ach_name == "achievement_segregator")
				return 1000;
			
			if (ach_name == "achievement_blyskawica")
				return 25;
			
			if (ach_name == "achievement_perfekcjonista")
				return 25;
			
			if (ach_name == "achievement_nieugiety")
				return 25;
			
			if (ach_name == "achievement_robot_demolka")
				return 10;
			
			if (ach_name == "achievement_zimnoreki")
				return 5;
			
			if (ach_name == "achievement_victory")
				return 1;
			
			if (ach_name == "achievement_laser")
				return 50;

            if (ach_name == "achievement_robot_finalowy")
                return 1;

			// Every registered name has its own case above, so this default of 1 applies only to a
			// name that is added to the table without a case here.
			return 1;
		}
		
		/// <summary>
		/// The step is the divisor for the modulus in ChangeAchievement, and every case returns a
		/// positive value. Most steps are a fifth of the limit (100 and 20), so progress shows four
		/// times before the unlock; legenda_numizmatyki uses 50 of 200, so it shows at 50, 100 and
		/// 150.
		/// </summary>
		private int getAchievementIndicationStep(string ach_name)
		{
			if (ach_name == "achievement_zaawansowany_robot")
				return 1;
			
			if (ach_name == "achievement_pogromca_kontenerow")
				return 20;
			
			if (ach_name == "achievement_ekstremalny_pogromca_kontenerow")
				return 200;
			
			if (ach_name == "achievement_chodziarz")
				return 200;
			
			if (ach_name == "achievement_mistrz_chodu")
				return 2000;
			
			if (ach_name == "achievement_chodzaca_anihilacja")
				return 10;
			
			if (ach_name == "achievement_piroman")
				return 10;
			
			if (ach_name == "achievement_znikajacy_punkt")
				return 5;
			
			if (ach_name == "achievement_mistyczny_cien")
				return 10;
			
			if (ach_name == "achievement_dyskomaniak")
				return 5;
			
			if (ach_name == "achievement_klucznik")
				return 10;
			
			if (ach_name == "achievement_zegarmistrz")
				return 10;
			
			if (ach_name == "achievement_ekstremalny_zegarmistrz")
				return 20;
			
			if (ach_name == "achievement_numizmatyk")
				return 20;
			
			if (ach_name == "achievement_legenda_numizmatyki")
				return 50;
			
			if (ach_name == "achievement_bombiarz")
				return 10;
			
			if (ach_name == "achievement_ekspert_portali")
				return 5;
			
			if (ach_name == "achievement_burzyciel_mostow")
				return 5;
			
			if (ach_name == "achievement_magazynowy_niszczyciel")
				return 20;
			
			if (ach_name == "achievement_segregator")
				return 200;
			
			if (ach_name == "achievement_blyskawica")
				return 5;
			
			if (ach_name == "achievement_perfekcjonista")
				return 5;
			
			if (ach_name == "achievement_nieugiety")
				return 5;
			
			if (ach_name == "achievement_robot_demolka")
				return 2;
			
			if (ach_name == "achievement_zimnoreki")
				return 1;
			
			if (ach_name == "achievement_victory")
				return 1;
			
			if (ach_name == "achievement_laser")
				return 10;

            if (ach_name == "achievement_robot_finalowy")
                return 1;
			
			// As with the limit, this default of 1 applies only to a name that has no case above.
			return 1;
		}
		
	}
}
