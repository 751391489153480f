namespace ChaiFoxes.FMODAudio
{
    /// <summary>
    /// Struct that contains data to simulate occlussion on a <see cref="ChannelGroup"/>
    /// </summary>
    public struct Occlusion3D
    {
        /// <summary>
        /// The occlusion power to attenuate the direct sound of dry and wet signals. Use this to apply a simple low-pass (volume > 0) or a pass by (volume 0.0).
        /// </summary>
        public float DirectOcclusion;
        /// <summary>
        /// The occlusion power to attenuate the reverb sound of only wet signals. Use this to apply a simple low-pass (volume > 0) or a pass by (volume 0.0).
        /// </summary>
        public float ReverbOcclusion;
    }
}
