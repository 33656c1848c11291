/*
 * Holds the results of a finished level in one shared instance: end status, raw score, time,
 * steps, room identity and achievement flags. PointsForOneSecond and PointsForOneStep derive
 * per-unit values from _baseScore, and countBonuses adds percentage rewards for the set flags to
 * _finalScore.
 */
using System;
using System.Xml;

namespace com.torvevio.TQ.engine
{
	public class EndGameStatus
	{
	public static int PLATINUM = 4;
	public static int GOLD = 3;
	public static int SILVER = 2;
	public static int BRONZE = 1;

		public InternalGameManager.gameStatus _endStatus;

		public int _score;
		public int _time;
		public int _steps;

		public int _finalScore;
		public int _baseScore;

		private static EndGameStatus _theObj;

		public string _roomFile;
		public string _roomName;

		public bool _timeLess50;
		public bool _timeLess25;
		public bool _allBoxes;
		public bool _allBonuses;
		public bool _noFire;
		public bool _noUndo;

		private EndGameStatus()
		{

		}

		/// <summary>
		/// Created on first access and the same instance is returned to every caller after that.
		/// </summary>
		public static EndGameStatus Obj
		{
			get
			{
				if( _theObj == null )
					_theObj = new EndGameStatus();
				return _theObj;
			}
		}

		public virtual int PointsForOneSecond
		{
			get
			{
				// Math.Round rounds halves to even: a base score of 155 gives 15.5 and then 16,
				// and a base below 5 rounds to 0, which becomes 1.
				int points = (int)Math.Round(_baseScore / 10.0);

				if( points == 0 )
					return 1;

				return points;
			}
		}

		public virtual int PointsForOneStep
		{
			get
			{
				// Division is in float: a base of 30 gives 1.5 and then 2, while 50 gives 2.5 and
				// then 2.
				int points = (int)Math.Round((double)(_baseScore / 20f));

				if( points == 0)
					return 1;
				return points ;
			}
		}

		/// <summary>
		/// Each call adds to _finalScore again, so it must run once per result. Example: score 1000
		/// with all boxes and no undo adds 100 and then 30.
		/// </summary>
		public virtual void countBonuses()
		{
			 if( _allBoxes )
				_finalScore += (int)Math.Round((double)(0.1f * _score));
			 if( _allBonuses )
				_finalScore += (int)Math.Round((double)(0.05f * _score));
			 if( _noFire )
				_finalScore += (int)Math.Round((double)(0.05f * _score));
			 if( _noUndo )
				_finalScore += (int)Math.Round((double)(0.03f * _score));
			 // Time rewards scale with the time value: time 40 at 16 points per second adds 32 for
			 // the 50% flag.
			 if( _timeLess50 )
				_finalScore += (int)Math.Round((double)(0.05f * _time * PointsForOneSecond));
			 if( _timeLess25 )
				_finalScore += (int)Math.Round((double)(0.02f * _time * PointsForOneSecond));
		}

		public virtual int getStarForRoom(XmlNode roomNode)
		{
			int level = 0;

			if( _finalScore > 2*level )
				return PLATINUM;
			if( _finalScore > 1.6*level )
				return GOLD;
			if( _finalScore > 1.2*level )
				return SILVER;

			return BRONZE;
		}
	}
}
