// A stand-in for the Unity engine: the plain parts (camera, renderers, animator, effects, audio, UI)
// that the game's scripts set and read. Nothing is drawn; the speaker prints what it plays.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public bool orthographic;
        public float orthographicSize = 5f;
        public float aspect = 16f / 9f;
    }

    public class SpriteRenderer : Behaviour
    {
    }

    public class Animator : Behaviour
    {
        private readonly Dictionary<string, bool> _values = new Dictionary<string, bool>();

        public void SetBool(string name, bool value) => _values[name] = value;
        public void SetTrigger(string name) => _values[name] = true;
        public bool GetBool(string name) => _values.TryGetValue(name, out var value) && value;
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }

        public void Play() => isPlaying = true;
    }

    public class Sprite : Object
    {
    }

    public class AudioClip : Object
    {
    }

    public class AudioSource : Behaviour
    {
        public float pitch = 1f;

        public void PlayOneShot(AudioClip clip, float volumeScale) =>
            Console.WriteLine(FormattableString.Invariant($"sound {clip.name} volume {volumeScale} pitch {pitch}"));
    }
}

namespace UnityEngine.UI
{
    public class Image : Behaviour
    {
        public Color color;
    }
}

namespace TMPro
{
    public class TMP_Text : UnityEngine.Behaviour
    {
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
    }
}
