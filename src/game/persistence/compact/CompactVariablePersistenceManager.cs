/*
 * Forwards every variable query and update to VariableRecordsManager on its own Records.
 * CompactPersistenceManager replaces, serializes and clears those records.
 */
using game.persistence.pojo;

namespace game.persistence.compact {

  public class CompactVariablePersistenceManager : IVariablePersistenceManager {

    /// <summary>
    /// Not readonly and visible to CompactPersistenceManager, which swaps in a newly deserialized
    /// instance on restore.
    /// </summary>
    protected internal Records<string> Records = new Records<string>();

    public bool IsVarExist(string varName) {
      return VariableRecordsManager.IsVarExist(Records, varName);
    }

    public bool IsVarHasValue(string varName, string varValue) {
      return VariableRecordsManager.IsVarHasValue(Records, varName, varValue);
    }

    public string? GetVarString(string varName) {
      return VariableRecordsManager.GetVarString(Records, varName);
    }

    public void SetVariable(string varName, string varValue) {
      VariableRecordsManager.SetVariable(Records, varName, varValue);
    }
  }
}
