using System.Collections.Generic;
using game.action;
using game.input;
using game.fsm.move.actor;
using game.interaction.behaviour;
using game.interaction.evnt.map;
using game.item;
using game.item.equip;
using game.level;
using game.light;
using game.logger;
using game.persistence;
using game.sound;
using game.texture;

namespace game.actor
{
    /// <summary>
    /// The player's character. Its animations are the texture packs
    /// "hero_&lt;texture&gt;_&lt;pack type&gt;_&lt;option&gt;" (texture: walk, run, stand; pack type: normal,
    /// devil; option: plain or an outfit). It keeps from level to level.
    /// </summary>
    public class Hero : Being
    {
        private static readonly Logger Logger = LogManager.GetLogger(typeof(Hero));

        public const string HERO_ID = "hero";

        public const string PACK_TYPE_NORMAL = "normal";
        public const string PACK_TYPE_DEVIL = "devil";
        public const string TEXTURE_WALK = "walk";
        public const string TEXTURE_RUN = "run";
        public const string TEXTURE_STAND = "stand";
        public const string OPTION_PLAIN = "plain";

        private SpeedType _speedType = SpeedType.NORMAL;
        private Light _equipedLight;

        public Hero(int x, int y, float z = 0f) : base(HERO_ID, x, y, z)
        {
        }

        public string TexturePackType { get; set; } = PACK_TYPE_NORMAL;

        public string TexturePackOption { get; set; } = OPTION_PLAIN;

        public string RunningSound { get; set; }

        /// <summary>
        /// The name of the equip item in hand, or null.
        /// </summary>
        public string EquipedItem { get; set; }

        /// <summary>
        /// Sound ids, one played at random when the hero is hurt.
        /// </summary>
        public string[] DamageSounds { get; set; } = new string[0];

        public SpeedType SpeedType
        {
            get => _speedType;
            set
            {
                _speedType = value;
                BehaviourStateMachine.Speed = value;
            }
        }

        public static string GetTexturePackId(string texture, string packType, string option)
        {
            return $"hero_{texture}_{packType}_{option}";
        }

        public TexturePack GetTexturePack(string texture, string packType, string option)
        {
            return TexturePackManager.Instance.GetTexturePack(GetTexturePackId(texture, packType, option));
        }

        protected override TexturePack GetMovePack(ActorMoveState state)
        {
            string texture = TEXTURE_STAND;
            if (ActorStateMachine != null && state == ActorStateMachine.RunState)
            {
                texture = TEXTURE_RUN;
            }
            else if (ActorStateMachine != null && state == ActorStateMachine.WalkState)
            {
                texture = TEXTURE_WALK;
            }
            return GetTexturePack(texture, TexturePackType, TexturePackOption)
                   ?? GetTexturePack(texture, TexturePackType, OPTION_PLAIN)
                   ?? base.GetMovePack(state);
        }

        /// <summary>
        /// Player walks run while the run input is held. The next object action takes the next
        /// equip item.
        /// </summary>
        public override void ReceiveAction(GameAction action, bool fromInput)
        {
            if (action == GameAction.NextObject1Action && Enabled)
            {
                EquipNextItem();
                return;
            }
            if (fromInput && action != null && action.IsWalkAction)
            {
                Running = InputComponent.Instance.IsRunPressed();
            }
            base.ReceiveAction(action, fromInput);
        }

        /// <summary>
        /// Takes the next owned equip item in hand, none after the last one: the level's
        /// ON_ITEM_UNEQUIP runs for the item put away, ON_ITEM_EQUIP for the one taken.
        /// </summary>
        public void EquipNextItem()
        {
            List<EquipItem> items = PersistenceManager.Instance.InventoryPersistenceManager.GetEquipItems(true);
            int index = items.FindIndex(item => item.Name == EquipedItem);
            EquipItem next = index + 1 < items.Count ? items[index + 1] : null;
            if (EquipedItem != null)
            {
                EquipedItem = null;
                LevelComponent.Instance.CurrentMap?.GetEventForType(MapEventType.ON_ITEM_UNEQUIP)?.Resolve(this, this);
            }
            if (next != null)
            {
                EquipedItem = next.Name;
                LevelComponent.Instance.CurrentMap?.GetEventForType(MapEventType.ON_ITEM_EQUIP)?.Resolve(this, this);
            }
            Logger.Info("Equiped item : {0}", EquipedItem ?? "none");
            UpdateEquipedLight();
        }

        /// <summary>
        /// Shows around the hero the light of the equip item in hand, if it casts one.
        /// </summary>
        public void UpdateEquipedLight()
        {
            LightComponent.Instance.RemoveLight(_equipedLight);
            _equipedLight = null;
            if (EquipedItem != null && ItemManager.Instance.GetItem(EquipedItem) is EquipItem item && item.Light != null)
            {
                _equipedLight = new Light(item.Light) { AttachedActor = this };
                LightComponent.Instance.AddLight(_equipedLight);
            }
        }

        /// <summary>
        /// Loses health and plays one of the damage sounds.
        /// </summary>
        public void Damage(int amount)
        {
            Health -= amount;
            if (DamageSounds != null && DamageSounds.Length > 0)
            {
                string id = DamageSounds[util.RandomUtil.Random(DamageSounds.Length)];
                SoundFx sound = SoundMusicComponent.Instance.GetSound(id);
                if (sound != null)
                {
                    SoundMusicComponent.Instance.Play(sound, this);
                }
            }
            if (Health <= 0)
            {
                Health = 0;
                Alive = false;
            }
        }
    }
}
