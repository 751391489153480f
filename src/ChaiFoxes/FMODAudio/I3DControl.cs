using Microsoft.Xna.Framework;

namespace ChaiFoxes.FMODAudio
{
    /// <summary>
    /// Allows access to 3D controls that can be applied to <see cref="Channel"/>  or <see cref="FMOD.Studio.EventInstance"/>
    /// </summary>
    public interface I3DControl
    {
        /// <summary>
        /// Gets or sets the position of the <see cref="FMOD.Studio.EventInstance"/> on the world space
        /// </summary>
        public Vector3 Position3D { get; set; }
        /// <summary>
        /// Gets or sets the velocity of the <see cref="FMOD.Studio.EventInstance"/> on the world space
        /// </summary>
        public Vector3 Velocity3D { get; set; }
        /// <summary>
        /// Gets or sets at which distance will the <see cref="FMOD.Studio.EventInstance"/> will start attenuating
        /// </summary>
        public float MinDistance3D { get; set; }
        /// <summary>
        /// Gets or sets at which distance will the <see cref="FMOD.Studio.EventInstance"/> will stop attenuating
        /// </summary>
        public float MaxDistance3D { get; set; }
        /// <summary>
        /// Gets or sets the <see cref="ConeSettings3D"/> of the <see cref="FMOD.Studio.EventInstance"/>. This will a allow devices in FMOD to calculate a 3D cone that reports if the <see cref="FMOD.Studio.EventInstance"/> is pointing at the <see cref="Audio.Listener"/>
        /// </summary>
        public ConeSettings3D ConeSettings3D { get; set; }
    }
}
