using System;
using com.torvevio.gameUtils;

namespace com.torvevio.TQ.engine
{
	/// <summary>
	/// The room being played and its counters. Written by the issue 'Playing a room'.
	/// </summary>
	public class GameState
	{
		private const string Todo = "issue 'Playing a room'";

		public GameState(SpritesManager sprMan, SpriteTemplatesHolder holder, string roomFile, bool isExternal)
		{
			throw new NotImplementedException(Todo);
		}

		public virtual Room Room { get { throw new NotImplementedException(Todo); } }
		public virtual Field RobotField { get { throw new NotImplementedException(Todo); } }
		public virtual int PlayersRow { get { throw new NotImplementedException(Todo); } }
		public virtual int PlayersCol { get { throw new NotImplementedException(Todo); } }
		public virtual int Score { get { throw new NotImplementedException(Todo); } }
		public virtual string StringContent { get { throw new NotImplementedException(Todo); } }
		public virtual int BaseScore { get { throw new NotImplementedException(Todo); } set { throw new NotImplementedException(Todo); } }
		public virtual int TimeLeft { get { throw new NotImplementedException(Todo); } set { throw new NotImplementedException(Todo); } }
		public virtual int Steps { get { throw new NotImplementedException(Todo); } set { throw new NotImplementedException(Todo); } }
		public virtual int Keys { get { throw new NotImplementedException(Todo); } set { throw new NotImplementedException(Todo); } }
		public virtual int BonusSaves { get { throw new NotImplementedException(Todo); } set { throw new NotImplementedException(Todo); } }
		public virtual int BonusFires { get { throw new NotImplementedException(Todo); } set { throw new NotImplementedException(Todo); } }
		public virtual int BonusVanishers { get { throw new NotImplementedException(Todo); } set { throw new NotImplementedException(Todo); } }
		public virtual int BonusCofnRuch { get { throw new NotImplementedException(Todo); } set { throw new NotImplementedException(Todo); } }
		public virtual int FireBonusUsed { get { throw new NotImplementedException(Todo); } set { throw new NotImplementedException(Todo); } }
		public virtual int UndoSaveBonusUsed { get { throw new NotImplementedException(Todo); } set { throw new NotImplementedException(Todo); } }

		public virtual void TransformField(SpritesManager sprMan, Field field, Field.FieldType type) { throw new NotImplementedException(Todo); }
		public virtual void TransformField(SpritesManager sprMan, Field field, Field.FieldType type, int animNum) { throw new NotImplementedException(Todo); }
		public virtual void TransformGround(SpritesManager sprMan, Field field, Field.FieldGroundType type) { throw new NotImplementedException(Todo); }
		public virtual void PlayerMoved(int row, int col) { throw new NotImplementedException(Todo); }
		public virtual void addPoints(int points) { throw new NotImplementedException(Todo); }
		public virtual int getPointsForBoxAmount(Field.FieldType boxType) { throw new NotImplementedException(Todo); }
		public virtual void LoadRoom(SpritesManager sprMan, SpriteTemplatesHolder holder, string content, string roomName) { throw new NotImplementedException(Todo); }
		public virtual void SaveToFile(string name) { throw new NotImplementedException(Todo); }
		public virtual void changeRoomSize(SpritesManager sprMan, int rows, int cols) { throw new NotImplementedException(Todo); }
		public virtual void set3DMode(bool mode3D) { throw new NotImplementedException(Todo); }
		public virtual void TurnRobotFaceAfterRemind() { throw new NotImplementedException(Todo); }
	}
}
