// Engine stand-in (UnityEngine): audio components keep their state; nothing is heard.
namespace UnityEngine
{
    public enum AudioRolloffMode { Logarithmic = 0, Linear = 1, Custom = 2 }

    public sealed class AudioClip : Object
    {
        public AudioClip() { }
        public float length { get; set; } = 1f;
        public int samples { get { return (int)(length * frequency); } }
        public int channels { get; set; } = 1;
        public int frequency { get; set; } = 44100;
        public bool isReadyToPlay { get { return true; } }
    }

    /// <summary>isPlaying stays true from Play until Stop (clip length is not simulated).</summary>
    public sealed class AudioSource : Behaviour
    {
        bool m_Playing;
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public bool mute { get; set; }
        public bool playOnAwake { get; set; } = true;
        public float time { get; set; }
        public int priority { get; set; } = 128;
        public float panLevel { get; set; } = 1f;
        public float pan { get; set; }
        public float minDistance { get; set; } = 1f;
        public float maxDistance { get; set; } = 500f;
        public bool ignoreListenerVolume { get; set; }
        public bool ignoreListenerPause { get; set; }
        public bool bypassEffects { get; set; }
        public AudioRolloffMode rolloffMode { get; set; }
        public bool isPlaying { get { return m_Playing; } }
        /// <summary>Clips started by PlayOneShot, for inspection.</summary>
        public int oneShotCount { get; private set; }
        public AudioClip lastOneShot { get; private set; }

        public void Play() { m_Playing = true; }
        public void Play(ulong delay) { m_Playing = true; }
        public void PlayDelayed(float delay) { m_Playing = true; }
        public void Stop() { m_Playing = false; time = 0f; }
        public void Pause() { m_Playing = false; }
        public void PlayOneShot(AudioClip clip) { PlayOneShot(clip, 1f); }
        public void PlayOneShot(AudioClip clip, float volumeScale) { oneShotCount++; lastOneShot = clip; }
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position) { }
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume) { }
    }

    public sealed class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
        public static bool pause { get; set; }
    }

    /// <summary>Keeps the settings and the playing state; no particles are simulated.</summary>
    public sealed class ParticleSystem : Component
    {
        bool m_Playing, m_Paused;
        public float startSpeed { get; set; } = 5f;
        public float emissionRate { get; set; } = 10f;
        public Color startColor { get; set; } = Color.white;
        public float startSize { get; set; } = 1f;
        public float startLifetime { get; set; } = 5f;
        public float startDelay { get; set; }
        public float startRotation { get; set; }
        public float duration { get; set; } = 5f;
        public float playbackSpeed { get; set; } = 1f;
        public float gravityModifier { get; set; }
        public bool loop { get; set; } = true;
        public bool playOnAwake { get; set; } = true;
        public bool enableEmission { get; set; } = true;
        public int maxParticles { get; set; } = 1000;
        public float time { get; set; }
        public int particleCount { get; private set; }
        public bool isPlaying { get { return m_Playing; } }
        public bool isPaused { get { return m_Paused; } }
        public bool isStopped { get { return !m_Playing && !m_Paused; } }
        public bool IsAlive() { return m_Playing || particleCount > 0; }
        public bool IsAlive(bool withChildren) { return IsAlive(); }

        public void Play() { Play(true); }
        public void Play(bool withChildren) { m_Playing = true; m_Paused = false; if (withChildren) foreach (var p in Children()) p.Play(false); }
        public void Stop() { Stop(true); }
        public void Stop(bool withChildren) { m_Playing = false; m_Paused = false; if (withChildren) foreach (var p in Children()) p.Stop(false); }
        public void Pause() { Pause(true); }
        public void Pause(bool withChildren) { if (m_Playing) { m_Playing = false; m_Paused = true; } if (withChildren) foreach (var p in Children()) p.Pause(false); }
        public void Clear() { Clear(true); }
        public void Clear(bool withChildren) { particleCount = 0; if (withChildren) foreach (var p in Children()) p.Clear(false); }
        public void Emit(int count) { particleCount += count; }
        public void Simulate(float t) { }

        System.Collections.Generic.IEnumerable<ParticleSystem> Children()
        {
            foreach (var p in m_GameObject.GetComponentsInChildren<ParticleSystem>(true)) if (p != this) yield return p;
        }
    }
}
