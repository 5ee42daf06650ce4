// Stand-in for the engine's ParticleSystem: counts live particles from emission (rate and Emit) over Time.time; draws nothing.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Particles here are only death times in a list, so shape settings and startColor are kept but
    /// change nothing, where Unity uses them to place and tint each particle.
    /// </summary>
    public enum ParticleSystemShapeType
    {
        Sphere = 0,
        Cone = 4,
        MeshRenderer = 13
    }

    public enum ParticleSystemMeshShapeType
    {
        Vertex = 0,
        Edge = 1,
        Triangle = 2
    }

    public class ParticleSystem : Component
    {
        readonly List<float> deaths = new List<float>();
        float last = -1f, pending;
        float shapeRadius = 1f;
        ParticleSystemShapeType shapeType = ParticleSystemShapeType.Cone;
        ParticleSystemMeshShapeType meshShapeType;
        MeshRenderer meshRenderer;

        public struct ShapeModule
        {
            readonly ParticleSystem ps;
            internal ShapeModule(ParticleSystem ps) => this.ps = ps;
            public float radius { get => ps.shapeRadius; set => ps.shapeRadius = value; }
            public ParticleSystemShapeType shapeType { get => ps.shapeType; set => ps.shapeType = value; }
            public ParticleSystemMeshShapeType meshShapeType { get => ps.meshShapeType; set => ps.meshShapeType = value; }
            public MeshRenderer meshRenderer { get => ps.meshRenderer; set => ps.meshRenderer = value; }
        }

        public struct EmitParams
        {
            public Vector3 position { get; set; }
        }

        public ShapeModule shape => new ShapeModule(this);
        public float emissionRate { get; set; } = 10f;
        public int maxParticles { get; set; } = 1000;
        public float startLifetime { get; set; } = 5f;
        public Color startColor { get; set; } = Color.white;
        public float duration { get; set; } = 5f;
        public bool isPlaying { get; private set; } = true;

        public int particleCount
        {
            get
            {
                Simulate();
                return deaths.Count;
            }
        }

        public void Play()
        {
            Simulate();
            isPlaying = true;
        }

        public void Stop()
        {
            Simulate();
            isPlaying = false;
        }

        public void Emit(int count)
        {
            Simulate();
            for (int i = 0; i < count && deaths.Count < maxParticles; i++)
                deaths.Add(Time.time + startLifetime);
        }

        /// <summary>
        /// Ignores the position in emitParams, unlike Unity, which emits the particles at that
        /// position.
        /// </summary>
        public void Emit(EmitParams emitParams, int count) => Emit(count);

        void Simulate()
        {
            float now = Time.time;
            deaths.RemoveAll(d => d <= now);
            if (last >= 0f && isPlaying && now > last && emissionRate > 0f)
            {
                pending += (now - last) * emissionRate;
                int n = (int)pending;
                pending -= n;
                // Births spread evenly over the elapsed time; those older than startLifetime are already gone.
                for (int i = 0; i < n && deaths.Count < maxParticles; i++)
                {
                    float death = now - (i + 0.5f) / emissionRate + startLifetime;
                    if (death <= now)
                        break;
                    deaths.Add(death);
                }
            }
            last = now;
        }
    }
}
