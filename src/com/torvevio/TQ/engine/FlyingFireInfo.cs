using com.torvevio.gameUtils;

namespace com.torvevio.TQ.engine
{
	/// <summary>
	/// A fireball or laser shot in flight: its sprite, its direction, the cell it is in and the cell
	/// it left, which burns when it moves on.
	/// </summary>
	public class FlyingFireInfo
	{
		public Sprite sprite;
		public int deltaRow;
		public int deltaCol;
		public int currentRow;
		public int currentCol;
		public Field prevField;

		public FlyingFireInfo(Sprite aSprite, int aDeltaRow, int aDeltaCol, int aRow, int aCol)
		{
			sprite = aSprite;
			deltaRow = aDeltaRow;
			deltaCol = aDeltaCol;
			currentRow = aRow;
			currentCol = aCol;
			prevField = null;
		}
	}
}
