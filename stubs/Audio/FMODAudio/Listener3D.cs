// Stands in for ChaiFoxes.FMODAudio's 3D listener: where the player hears 3D channels from.
using Microsoft.Xna.Framework;

namespace ChaiFoxes.FMODAudio
{
    public static class Listener3D
    {
        public static Vector3 Position { get; set; }
    }
}
