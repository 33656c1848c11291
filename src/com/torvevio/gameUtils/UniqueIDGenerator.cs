/*
 * Hands out increasing integer IDs from one lazily created shared instance; the counter lives only
 * in memory, so numbering restarts in each run.
 */
namespace com.torvevio.gameUtils
{
    public class UniqueIDGenerator
    {
        private int lastid;

        private UniqueIDGenerator()
        {
            lastid = 0;
        }

        private static UniqueIDGenerator _theObj = null;

        public static UniqueIDGenerator Obj
        {
            get
            {
                if (_theObj == null) _theObj = new UniqueIDGenerator();

                return _theObj;
            }
        }

        public virtual int NextID
        {
            get
            {
                // Incremented before returning, so the first ID is 1.
                ++lastid;
                return lastid;
            }
        }
    }
}
