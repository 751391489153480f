namespace game.persistence
{
    public interface IVariablePersistenceManager
    {

        /// <summary>
        /// Checks only whether the variable is present, whatever its value.
        /// </summary>
        public bool IsVarExist(string variable);

        public string GetVarString(string variable);

        /// <summary>
        /// Compares the variable's stored string value to varValue.
        /// </summary>
        public bool IsVarHasValue(string varName, string varValue);

        /// <summary>
        /// Set a variable
        /// </summary>
        /// <param name="name">the variable name</param>
        /// <param name="val">the variable value (null means remove variable)</param>
        public void SetVariable(string name, string val);
    }
}
