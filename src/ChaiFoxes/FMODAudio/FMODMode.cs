namespace ChaiFoxes.FMODAudio
{
	/// <summary>
	/// The current mode of which FMOD Audio is running in
	/// </summary>
    public enum FMODMode
    {
		/// <summary>
		/// Using FMOD Core API. Does not include parameters, cues and banks for <see cref="FMOD.Studio.EventInstance"/>
		/// </summary>
        Core,
		/// <summary>
		/// Using both FMOD Core API and Studio API
		/// </summary>
		CoreAndStudio
    }
}
