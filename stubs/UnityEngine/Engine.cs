// Stand-in for Unity: time, screen, log, animator, audio, placeholder assets and editor attributes.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Time
    {
        internal static int s_Frames;

        public static float fixedDeltaTime => 0.02f;
        /// <summary>
        /// deltaTime is always the fixed 0.02 step, unlike Unity, where it is the measured length
        /// of the last frame.
        /// </summary>
        public static float deltaTime => fixedDeltaTime;
        public static float time => s_Frames * fixedDeltaTime;
        public static float fixedTime => time;
    }

    public static class Screen
    {
        public static bool fullScreen { get; private set; }
        public static int width { get; private set; } = 720;
        public static int height { get; private set; } = 1280;

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
            fullScreen = fullscreen;
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<string, object> m_Parameters = new Dictionary<string, object>();

        public void SetInteger(string name, int value)
        {
            m_Parameters[name] = value;
        }

        public void SetBool(string name, bool value)
        {
            m_Parameters[name] = value;
        }

        public int GetInteger(string name)
        {
            return m_Parameters.TryGetValue(name, out var value) ? (int) value : 0;
        }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1;

        public void Play()
        {
            PlayOneShot(clip, volume);
        }

        /// <summary>
        /// volumeScale is ignored and no sound plays; the stub only prints the time and clip name,
        /// unlike Unity, which plays the clip.
        /// </summary>
        public void PlayOneShot(AudioClip clip, float volumeScale = 1f)
        {
            Console.WriteLine($"{Time.time:0.00} sound {clip?.name}");
        }
    }

    public class AudioClip : Object
    {
    }

    public class Texture : Object
    {
    }

    public class Sprite : Object
    {
    }

    public class CreateAssetMenuAttribute : Attribute
    {
        public string fileName { get; set; }
        public string menuName { get; set; }
        public int order { get; set; }
    }

    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header)
        {
        }
    }
}
