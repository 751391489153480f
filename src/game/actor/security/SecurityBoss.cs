using game.sprite;

namespace game.actor.security
{
    /// <summary>
    /// The security boss. Reset puts it back as the level placed it: position, orientation,
    /// health, no walk, enabled and shown.
    /// </summary>
    public class SecurityBoss : Being
    {
        public const string KIND = "security_boss";

        private bool _placed;
        private int _startX;
        private int _startY;
        private OrientationType _startOrientation;

        public SecurityBoss(string id, int x, int y, float z = 0f) : base(id, x, y, z)
        {
        }

        public override void Update(int elapsedMilliseconds)
        {
            // Its first update in the level (it then belongs to its interactive object) is the start.
            if (!_placed && InteractiveObject != null)
            {
                _placed = true;
                _startX = X;
                _startY = Y;
                _startOrientation = CurrentOrientation;
            }
            base.Update(elapsedMilliseconds);
        }

        public void Reset()
        {
            X = _startX;
            Y = _startY;
            SetCurrentOrientation(_startOrientation ?? OrientationType.DOWN, false);
            CurrentWalkAction = null;
            MoveVectors.Clear();
            Health = 100;
            Alive = true;
            Enabled = true;
            Visible = true;
            State = null;
        }
    }
}
