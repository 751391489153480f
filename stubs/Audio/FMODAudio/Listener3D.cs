// Stands in for ChaiFoxes.FMODAudio's 3D listener: where the player hears 3D channels from.
using Microsoft.Xna.Framework;

namespace ChaiFoxes.FMODAudio
{
    public static class Listener3D
    {
        public static Vector3 Position { get; set; }

        public static Vector3 Velocity { get; set; }

        public static Vector3 ForwardOrientation { get; set; } = -Vector3.UnitZ;

        public static Vector3 UpOrientation { get; set; } = Vector3.UnitY;
    }
}
