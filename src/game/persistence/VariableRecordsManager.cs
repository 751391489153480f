namespace game.persistence
{
    /// <summary>
    /// The story variables: name → string value records, saved with every save.
    /// </summary>
    public static class VariableRecordsManager
    {
        public static bool IsVarExist(Records<string> records, string name)
        {
            return records.Contains(name);
        }

        public static bool IsVarHasValue(Records<string> records, string name, string value)
        {
            return records.Contains(name) && records[name] == value;
        }

        /// <summary>
        /// Null when the variable does not exist.
        /// </summary>
        public static string GetVarString(Records<string> records, string name)
        {
            return records[name];
        }

        /// <summary>
        /// A null value removes the variable.
        /// </summary>
        public static void SetVariable(Records<string> records, string name, string value)
        {
            if (value == null)
            {
                records.Remove(name);
            }
            else
            {
                records[name] = value;
            }
        }
    }
}
