namespace ChaiFoxes.FMODAudio
{
    /// <summary>
    /// Data struct for 3D <see cref="FMOD.Studio.EventInstance"/>
    /// </summary>
    public struct DistanceFilter3D
    {
        /// <summary>
        /// Make the ChannelGroup use a custom distance filter level. Make sure to also update <see cref="IFMODControl.Update"/> every frame to allow the attenuation level changes to work and for <see cref="IFMODControl.ReverbSends3D"/> to work
        /// </summary>
        public bool Custom;
        /// <summary>
        /// The custom level of <see cref="ChannelGroup.set3DDistanceFilter(bool, float?, float?)"/> used on update loop. Range: 0.0f to 1.0f
        /// </summary>
        public float CustomLevel;
        /// <summary>
        /// The custom center frequency of <see cref="ChannelGroup.set3DDistanceFilter(bool, float?, float?)"/>  used on update loop. Range: 10.0f to 22050.0f
        /// </summary>
        public float CenterFreqency;
    }
}
