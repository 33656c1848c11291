/*
 * Keeps story variables as string pairs in memory and persists them through SaveManager as
 * numbered key and value slots plus a count, all under a fixed prefix. The constructor loads the
 * saved pairs, so a new instance starts from the last SaveState.
 */
using System.Collections.Generic;

namespace com.torvevio.gameUtils
{
    public class StoryState
    {
        private Dictionary<string, string> _vars;
        private readonly string STORYSTATE_PREFIX = "story_state_";

        public StoryState()
        {
            _vars = new Dictionary<string, string>();
            LoadState();
        }

        public virtual void setVariable(string key, string value)
        {
            _vars[key] = value;
        }

        public virtual string getVariable(string key)
        {
            // Missing keys read as null, which the story builder treats as unset.
            if (!_vars.ContainsKey(key)) return null;

            return _vars[key];
        }

        /// <summary>
        /// Clears the previous save's slots by its stored count, so a shorter save leaves no stale
        /// pairs, then writes non-null values in contiguous slots and the new count last. For
        /// example, two variables give key0/val0, key1/val1 and count 2.
        /// </summary>
        public virtual void SaveState()
        {
            var count = SaveManager.getInstance().getIntKey(STORYSTATE_PREFIX + "count");

            for (var i = 0; i < count; i++)
            {
                SaveManager.getInstance().deleteKey(STORYSTATE_PREFIX + "key" + i);
                SaveManager.getInstance().deleteKey(STORYSTATE_PREFIX + "val" + i);
            }

            var paramno = 0;

            foreach (var key in _vars.Keys)
                if (_vars[key] != null)
                {
                    SaveManager.getInstance().setStringKey(STORYSTATE_PREFIX + "key" + paramno, key);
                    SaveManager.getInstance().setStringKey(STORYSTATE_PREFIX + "val" + paramno++, _vars[key]);
                }

            SaveManager.getInstance().setIntKey(STORYSTATE_PREFIX + "count", paramno);
        }

        private void LoadState()
        {
            _vars = new Dictionary<string, string>();


            var count = SaveManager.getInstance().getIntKey(STORYSTATE_PREFIX + "count");

            // Slots without a key are skipped; a repeated key keeps the later value.
            for (var i = 0; i < count; i++)
                if (SaveManager.getInstance().containsKey(STORYSTATE_PREFIX + "key" + i))
                {
                    var key = SaveManager.getInstance().getStringKey(STORYSTATE_PREFIX + "key" + i);
                    var val = SaveManager.getInstance().getStringKey(STORYSTATE_PREFIX + "val" + i);

                    setVariable(key, val);
                }
        }
    }
}
