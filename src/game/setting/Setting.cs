namespace game.setting
{
    /// <summary>
    /// One user setting kept as text under its id in the settings file. A null value reads as the
    /// default.
    /// </summary>
    public class Setting
    {
        private string _value;

        public Setting(string id, string defaultValue)
        {
            Id = id;
            DefaultValue = defaultValue;
        }

        public string Id { get; }

        public string DefaultValue { get; set; }

        public virtual string Value
        {
            get => _value ?? DefaultValue;
            set => _value = value;
        }

        public int IntValue
        {
            get
            {
                if (int.TryParse(Value, System.Globalization.NumberStyles.Integer,
                        System.Globalization.CultureInfo.InvariantCulture, out int result))
                {
                    return result;
                }

                int.TryParse(DefaultValue, out result);
                return result;
            }
        }

        public bool BoolValue => Value == "true" || Value == "1";

        /// <summary>
        /// Back to the default value.
        /// </summary>
        public virtual void Reset()
        {
            _value = null;
        }

        public override string ToString()
        {
            return string.Format("{0}={1}", Id, Value);
        }
    }
}
