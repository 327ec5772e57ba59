// Stand-in for the Unity engine (UnityEngine): ParticleSystem and ParticleSystemRenderer as holders of values.
// Nothing is simulated or drawn headless; Play/Stop/Emit keep the playing state and a particle count.
// The modules are views onto their system, as in Unity (setting a module's value sets the system's).
namespace UnityEngine
{
    public sealed class ParticleSystem : Component
    {
        Color m_StartColor = Color.white;
        Gradient m_ColorOverLifetime = new Gradient();
        bool m_Playing;
        int m_ParticleCount;

        public struct Particle
        {
        }

        public struct MinMaxGradient
        {
            public MinMaxGradient(Color color)
            {
                this.color = color;
                gradient = null;
            }

            public MinMaxGradient(Gradient gradient)
            {
                color = Color.white;
                this.gradient = gradient;
            }

            public Color color { get; set; }
            public Gradient gradient { get; set; }
        }

        public struct MainModule
        {
            readonly ParticleSystem m_System;

            internal MainModule(ParticleSystem system)
            {
                m_System = system;
            }

            public MinMaxGradient startColor
            {
                get { return new MinMaxGradient(m_System.m_StartColor); }
                // Only the constant color is kept, and the getter always gives color mode, so a
                // gradient start color is lost where Unity would keep it.
                set { m_System.m_StartColor = value.color; }
            }

            public int maxParticles
            {
                get { return m_System.m_MaxParticles; }
                set { m_System.m_MaxParticles = value; }
            }

            public float duration
            {
                get { return m_System.m_Duration; }
            }

            public float simulationSpeed
            {
                get { return m_System.m_SimulationSpeed; }
                set { m_System.m_SimulationSpeed = value; }
            }
        }

        public struct ColorOverLifetimeModule
        {
            readonly ParticleSystem m_System;

            internal ColorOverLifetimeModule(ParticleSystem system)
            {
                m_System = system;
            }

            public MinMaxGradient color
            {
                get { return new MinMaxGradient(m_System.m_ColorOverLifetime); }
                // Only the gradient is kept, so a constant-color value becomes an empty Gradient
                // where Unity would keep the color.
                set { m_System.m_ColorOverLifetime = value.gradient ?? new Gradient(); }
            }
        }

        public struct EmissionModule
        {
            readonly ParticleSystem m_System;

            internal EmissionModule(ParticleSystem system)
            {
                m_System = system;
            }

            public float rateOverTimeMultiplier
            {
                get { return m_System.m_RateOverTime; }
                set { m_System.m_RateOverTime = value; }
            }
        }

        internal int m_MaxParticles = 1000;
        internal float m_Duration = 5f;
        internal float m_SimulationSpeed = 1f;
        internal float m_RateOverTime = 10f;

        public MainModule main
        {
            get { return new MainModule(this); }
        }

        public ColorOverLifetimeModule colorOverLifetime
        {
            get { return new ColorOverLifetimeModule(this); }
        }

        public EmissionModule emission
        {
            get { return new EmissionModule(this); }
        }

        public float playbackSpeed
        {
            get { return m_SimulationSpeed; }
            set { m_SimulationSpeed = value; }
        }

        public bool isPlaying
        {
            get { return m_Playing; }
        }

        /// <summary>
        /// Play() changes only this system, while in Unity Play() and Stop() default to
        /// withChildren true and reach the child systems too.
        /// </summary>
        public void Play()
        {
            m_Playing = true;
        }

        public void Play(bool withChildren)
        {
            Play();
            if (withChildren)
            {
                foreach (ParticleSystem child in GetComponentsInChildren<ParticleSystem>())
                {
                    child.m_Playing = true;
                }
            }
        }

        public void Stop()
        {
            m_Playing = false;
        }

        public void Clear()
        {
            m_ParticleCount = 0;
        }

        public void Emit(int count)
        {
            m_ParticleCount = Mathf.Min(m_ParticleCount + count, m_MaxParticles);
        }
    }

    public sealed class ParticleSystemRenderer : Renderer
    {
    }
}
