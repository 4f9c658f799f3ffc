namespace XMLDataTypes
{
    /// <summary>
    /// What a particle system draws from: its texture and the ranges each new particle takes.
    /// </summary>
    public class CParticleSettings
    {
        public string TextureName = "";
        public int MinNumParticles;
        public int MaxNumParticles;
        public float MinInitialSpeed;
        public float MaxInitialSpeed;
        public float MinAcceleration;
        public float MaxAcceleration;
        public float MinLifetime;
        public float MaxLifetime;
        public float MinScale;
        public float MaxScale;
        public float MinRotationSpeed;
        public float MaxRotationSpeed;
    }
}
