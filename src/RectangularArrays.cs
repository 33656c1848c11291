/*
 * Builds a jagged Field array of Size1 rows with Size2 null slots each, or returns null when Size1
 * is negative.
 */
using UnityEngine;

internal static class RectangularArrays
{
    internal static com.torvevio.TQ.engine.Field[][] ReturnRectangularFieldArray(int Size1, int Size2)
    {
        com.torvevio.TQ.engine.Field[][] array;

        if (Size1 > -1)
        {
            array = new com.torvevio.TQ.engine.Field[Size1][];
            // With a negative Size2 every row stays null, so the caller gets only the outer array.
            if (Size2 > -1)
                for (int row = 0; row < Size1; row++)
                    array[row] = new com.torvevio.TQ.engine.Field[Size2];
        }
        else array = null;

        return array;
    }
}
