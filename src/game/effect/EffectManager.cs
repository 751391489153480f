using System;
using System.Collections.Generic;
using game.logger;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace game.effect
{
    /// <summary>
    /// Singleton that loads the game's effects from BasePath (Content/effects/&lt;name&gt;) through
    /// the game's content manager. Each caller gets its own BaseEffect over its own copy of the
    /// effect, so parameters set by one component never leak into another.
    /// </summary>
    public class EffectManager
    {
        private static readonly Logger Logger = LogManager.GetLogger(typeof(EffectManager));

        public static readonly string BasePath = game.common.SettingsGlobal.ContentDirectory + "/effects";

        /// <summary>
        /// The effect drawing textured, vertex-coloured quads; used by the virtual gamepad and the
        /// cutscene player.
        /// </summary>
        public static readonly string StandardEffectName = "StandardEffect";

        private static readonly Lazy<EffectManager> Lazy = new Lazy<EffectManager>(() => new EffectManager());

        public static EffectManager Instance => Lazy.Value;

        private readonly Dictionary<string, Effect> _effects = new Dictionary<string, Effect>();

        private EffectManager()
        {
        }

        private ContentManager _contentManager;

        /// <summary>
        /// Set when loading is done; until then the running game's content manager is used.
        /// </summary>
        public ContentManager ContentManager
        {
            get => _contentManager ?? game.common.MonogameComponent.GAME?.Content;
            set => _contentManager = value;
        }

        public BaseEffect GetStandardEffect()
        {
            return GetEffect(StandardEffectName);
        }

        /// <summary>
        /// A new BaseEffect over a copy of the effect BasePath/name. An effect that cannot be loaded
        /// is logged and replaced by a vertex-colour and texture BasicEffect, so the screen still
        /// draws.
        /// </summary>
        public BaseEffect GetEffect(string name)
        {
            Effect effect;
            lock (_effects)
            {
                if (!_effects.TryGetValue(name, out effect))
                {
                    effect = LoadEffect(name);
                    _effects[name] = effect;
                }
            }

            return new BaseEffect(name, effect.Clone());
        }

        private Effect LoadEffect(string name)
        {
            var path = string.Format("{0}/{1}", BasePath, name);
            try
            {
                Logger.Info("Loading effect {0}", path);
                return ContentManager.Load<Effect>(path);
            }
            catch (Exception e)
            {
                Logger.Error(e, "Error while loading effect {0}, drawing with a basic effect instead", path);
                var graphicsDeviceService = (IGraphicsDeviceService) ContentManager.ServiceProvider.GetService(typeof(IGraphicsDeviceService));
                return new BasicEffect(graphicsDeviceService.GraphicsDevice);
            }
        }
    }
}
