// Engine stand-in (UnityEngine): audio components keep their state; nothing is heard.
namespace UnityEngine
{
    /// <summary>isPlaying stays true from Play until Stop (clip length is not simulated).</summary>
    public sealed class AudioSource : Behaviour
    {
        bool m_Playing;
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public float time { get; set; }
        public bool isPlaying { get { return m_Playing; } }

        public void Play() { m_Playing = true; }
        public void Stop() { m_Playing = false; time = 0f; }
    }

    public sealed class AudioListener : Behaviour
    {
    }

    /// <summary>Keeps the settings and the playing state; no particles are simulated.</summary>
    public sealed class ParticleSystem : Component
    {
        bool m_Playing, m_Paused;
        public float startSpeed { get; set; } = 5f;
        public float emissionRate { get; set; } = 10f;

        public void Play() { Play(true); }
        public void Play(bool withChildren) { m_Playing = true; m_Paused = false; if (withChildren) foreach (var p in Children()) p.Play(false); }
        public void Stop() { Stop(true); }
        public void Stop(bool withChildren) { m_Playing = false; m_Paused = false; if (withChildren) foreach (var p in Children()) p.Stop(false); }

        System.Collections.Generic.IEnumerable<ParticleSystem> Children()
        {
            foreach (var p in m_GameObject.GetComponentsInChildren<ParticleSystem>(true)) if (p != this) yield return p;
        }
    }
}
