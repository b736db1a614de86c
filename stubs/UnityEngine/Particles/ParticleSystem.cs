// Stand-in for Unity's ParticleSystem: holds the module settings and counts emitted particles; nothing is simulated or drawn.
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        bool emissionEnabled = true;
        float startSpeedValue = 5f;
        Color startColorValue = Color.white;

        // Particles emitted so far; with no simulation none of them die.
        public int particleCount { get; private set; }

        public EmissionModule emission => new EmissionModule(this);
        public MainModule main => new MainModule(this);

        public void Emit(int count) => particleCount += count;

        public struct EmissionModule
        {
            readonly ParticleSystem system;
            internal EmissionModule(ParticleSystem system) { this.system = system; }
            public bool enabled { get => system.emissionEnabled; set => system.emissionEnabled = value; }
        }

        public struct MainModule
        {
            readonly ParticleSystem system;
            internal MainModule(ParticleSystem system) { this.system = system; }
            public float startSpeed { get => system.startSpeedValue; set => system.startSpeedValue = value; }
            public Color startColor { get => system.startColorValue; set => system.startColorValue = value; }
        }
    }
}
