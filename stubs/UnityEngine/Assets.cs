// Stand-in for the Unity engine: assets loaded from the Resources folder copied beside the
// program (textures from PNG, sounds from WAV, text, the font), and the audio that plays them.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    /// <summary>Loads from the Resources folder beside the program, by path without extension.</summary>
    public class Resources
    {
        static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();

        public static string Root
        {
            get { return Path.Combine(AppContext.BaseDirectory, "Resources"); }
        }

        public static T Load<T>(string path) where T : Object
        {
            return Load(path, typeof(T)) as T;
        }

        public static Object Load(string path, Type type)
        {
            string key = type.Name + ":" + path;
            if (cache.TryGetValue(key, out Object found))
                return found;
            string dir = Path.Combine(Root, Path.GetDirectoryName(path) ?? string.Empty);
            string file = null;
            if (Directory.Exists(dir))
                foreach (string f in Directory.GetFiles(dir, Path.GetFileName(path) + ".*"))
                    if (Path.GetFileNameWithoutExtension(f) == Path.GetFileName(path))
                        file = f;
            Object asset = null;
            if (file != null)
            {
                if (type == typeof(Texture2D) || type == typeof(Texture))
                    asset = Texture2D.FromPng(File.ReadAllBytes(file));
                else if (type == typeof(TextAsset))
                    asset = new TextAsset(File.ReadAllText(file));
                else if (type == typeof(AudioClip))
                    asset = AudioClip.FromWav(File.ReadAllBytes(file));
                else if (type == typeof(Font))
                    asset = new Font();
                if (asset != null)
                    asset.name = Path.GetFileName(path);
            }
            cache[key] = asset;
            return asset;
        }

        internal static void Reset()
        {
            cache.Clear();
        }
    }

    public class TextAsset : Object
    {
        public TextAsset(string text)
        {
            this.text = text;
        }

        public string text { get; }
    }

    public class Font : Object
    {
        public int fontSize { get; set; } = 16;
    }

    public class AudioClip : Object
    {
        /// <summary>Seconds, from the WAV header: data bytes over bytes a second.</summary>
        public float length { get; private set; }

        internal static AudioClip FromWav(byte[] wav)
        {
            int byteRate = BitConverter.ToInt32(wav, 28);
            int dataSize = BitConverter.ToInt32(wav, 40);
            return new AudioClip { length = byteRate > 0 ? (float)dataSize / byteRate : 0 };
        }
    }

    /// <summary>Makes no sound: a clip counts as playing for its length, and every start is
    /// recorded in Played.</summary>
    public class AudioSource : Behaviour
    {
        public static readonly List<string> Played = new List<string>();
        float startedAt = float.MinValue;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;

        public bool isPlaying
        {
            get { return clip != null && Time.time - startedAt < clip.length; }
        }

        public void Play()
        {
            startedAt = Time.time;
            Played.Add(clip == null ? "(none)" : clip.name);
        }

        public void Stop()
        {
            startedAt = float.MinValue;
        }
    }

    public static class AudioListener
    {
        public static float volume { get; set; } = 1f;
    }
}
