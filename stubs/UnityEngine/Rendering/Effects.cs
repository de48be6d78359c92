// Stand-in for the Unity engine's ParticleSystem and Animation: they keep their state and draw nothing.
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        MinMaxCurve rate = 10f, size = 1f;

        public void Emit(int count) { }
        public EmissionModule emission { get { return new EmissionModule { ps = this }; } }
        public MainModule main { get { return new MainModule { ps = this }; } }

        public struct MinMaxCurve
        {
            public float constant;
            public MinMaxCurve(float constant) { this.constant = constant; }
            public static implicit operator MinMaxCurve(float constant) { return new MinMaxCurve(constant); }
        }

        // The modules are handles: what is written through them goes into their ParticleSystem.
        public struct EmissionModule
        {
            internal ParticleSystem ps;
            public MinMaxCurve rateOverTime { get { return ps.rate; } set { ps.rate = value; } }
        }

        public struct MainModule
        {
            internal ParticleSystem ps;
            public MinMaxCurve startSize { get { return ps.size; } set { ps.size = value; } }
        }
    }

    public class Animation : Behaviour
    {
        public bool isPlaying { get; private set; }
        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
    }
}
