using game.xml;

namespace game.light
{
    /// <summary>
    /// Base of the scripted effects of a light. ImportAttributes reads the settings (id, state,
    /// fps) and Init must run after it; Update steps the effect while it is On.
    /// </summary>
    public abstract class LightFx
    {
        private readonly LightFxType _lightFxType;
        private readonly Light _light;
        private string _id;
        private bool _on;
        private int _fps;

        protected LightFx(LightFxType lightFxType, Light light)
        {
            _lightFxType = lightFxType;
            _light = light;
        }

        /// <summary>
        /// The effect for this type, or null for a type lights do not have.
        /// </summary>
        public static LightFx GetLightFx(LightFxType lightFxType, Light light)
        {
            switch (lightFxType)
            {
                case LightFxType.BLINK:
                    return new BlinkingLightFx(light);
            }
            return null;
        }

        public abstract void Init();

        public abstract void Update(int elapsedMilliseconds);

        /// <summary>
        /// Reads id, state (on at start) and fps. Init divides by fps, so it must be above 0.
        /// </summary>
        public virtual void ImportAttributes(Xmlnode node)
        {
            _id = node.GetAttribute("id", null);
            _on = node.GetBoolAttribute("state", false);
            _fps = node.GetIntAttribute("fps", 0);
        }

        public LightFxType LightFxType => _lightFxType;

        public string Id => _id;

        public bool On
        {
            get => _on;
            set => _on = value;
        }

        public int Fps
        {
            get => _fps;
            set => _fps = value;
        }

        public Light Light => _light;
    }
}
