// Stands in for ChaiFoxes.FMODAudio's ConeSettings3D (used by src/ChaiFoxes/FMODAudio/I3DControl.cs).
namespace ChaiFoxes.FMODAudio
{
    /// <summary>
    /// Sound cone of a 3D source: full volume inside the inside angle, OutsideVolume beyond the
    /// outside angle (angles in degrees, 0 to 360; volume 0 to 1).
    /// </summary>
    public struct ConeSettings3D
    {
        public float InsideConeAngle;
        public float OutsideConeAngle;
        public float OutsideVolume;
    }
}
