/*
 * Keeps an index of save slots (a Records<CompactPojo> read from SAVE_FILE), keeps it in step with
 * the files in storage, and writes each slot as one file holding its metadata plus the actor, item
 * and variable records as serialized byte arrays. A save brings the inventory records up to date
 * and gets a CompactPojo from PersistenceRecordsManager. It then serializes the three
 * sub-managers' records into that pojo, writes the slot file followed by the index, and finally
 * empties the arrays so the in-memory index keeps only metadata. A restore re-reads the whole slot
 * file, loads each array back into its sub-manager, rebuilds items and hands the pojo to
 * PersistenceRecordsManager. A separate autosave slot exists, and a successful save or restore of
 * any other slot deletes it. Every storage Read returns a stream and a release action, and the
 * action is run in a finally block.
 */
using game.inventory;
using game.inventory.container;
using game.inventory.slot;
using game.item;
using game.item.beverage;
using game.item.clothes;
using game.item.creatable;
using game.item.electronic;
using game.item.food;
using game.item.functional;
using game.item.ingredient;
using game.item.particle;
using game.item.throwable;
using game.item.traveling;
using game.item.usable;
using game.logger;
using game.persistence;
using game.persistence.pojo;
using game.sprite;
using game.storage;
using game.util;
using System;
using System.Collections.Generic;

namespace game.persistence.compact {

  public class CompactPersistenceManager : IPersistenceManager {

    private static readonly Logger Logger = LogManager.GetLogger(typeof(CompactPersistenceManager));

    /// <summary>
    /// SaveState() builds names as this prefix followed by a millisecond count. CheckConsistency
    /// only adopts stray files that start with it and contain no dot.
    /// </summary>
    public static readonly string SAVE_PREFIX = "save_";
    /// <summary>
    /// The index file. It is rewritten after every save, delete and consistency repair.
    /// </summary>
    public static readonly string SAVE_FILE = "save.dbx";
    /// <summary>
    /// The autosave slot name. It lacks SAVE_PREFIX, so the stray-file scan in CheckConsistency
    /// never picks it up.
    /// </summary>
    public static readonly string SAVE_AUTO_FILE = "savea";

    private readonly CompactActorPersistenceManager _actorPersistenceManager;

    private readonly CompactInventoryPersistenceManager _inventoryPersistenceManager;

    private readonly CompactVariablePersistenceManager _variablePersistenceManager;

    /// <summary>
    /// Index keyed by record Name. Entries added by this class have their byte arrays emptied after
    /// they are written.
    /// </summary>
    private readonly Records<CompactPojo> _records;

    /// <summary>
    /// Any failure while reading the index is logged, not thrown, and leaves the index empty.
    /// CheckConsistency still runs afterwards and rebuilds the index from the files it finds.
    /// </summary>
    public CompactPersistenceManager() {

      Tuple<System.IO.Stream, Action>? readResult = null;

      try {

        _records = new Records<CompactPojo>();

        // Item1 is null when no index exists yet, which is handled below as a first launch. Item2
        // must be invoked to release the storage handle.
        readResult = StorageManager.Instance.Read(SAVE_FILE);
        using (System.IO.Stream file = readResult.Item1) {

          if (file != null) {

            Records<CompactPojo>? records = PersistenceManager.Deserialize<Records<CompactPojo>>(file);
            _records.Clear();

            int incr = 0;

            if (records != null) {

              Logger.Info("Existing states");

              foreach (CompactPojo record in records.Entries) {
                // incr only numbers the log lines. Placeholder {2} is that counter and {3} is the
                // map.
                Logger.Info("-#{2} {0} - {3} of date {1}", record.Name, TimeUtil.FromUnixTimeMilliseconds(record.Date), incr++, record.Map);

                _records[record.Name] = record;
              }
            }

          } else {
            Logger.Warn("No persistence data. First Launch ?");
          }
        }
      } catch (Exception e) {
        Logger.Error(e, "Error while trying to init persistence");

      } finally {
        if (readResult?.Item2 != null) {
          readResult.Item2.Invoke();
        }
      }

      // This runs before the three sub-managers are constructed, so the check touches only the
      // index and storage.
      CheckConsistency();

      _actorPersistenceManager = new CompactActorPersistenceManager();
      _inventoryPersistenceManager = new CompactInventoryPersistenceManager();
      _variablePersistenceManager = new CompactVariablePersistenceManager();
    }

    /// <summary>
    /// Restores the entry with the greatest Date. Because the comparison is strict, the first entry
    /// among equal dates wins. For example, dates 5, 9 and 9 pick the first entry with 9. With an
    /// empty index, name stays null and is passed on as is.
    /// </summary>
    public void RestoreLastState() {
      Logger.Info("Restoring last state...");

      string? name = null;
      DateTime date = new DateTime(0);
      DateTime newDate;
      foreach (CompactPojo pojo in _records.Entries) {
        // Only the relative order of the Date values matters here.
        newDate = new DateTime(pojo.Date);
        if (newDate > date) {
          name = pojo.Name;
          date = newDate;
        }
      }

      RestoreState(name);
    }

    public void RestoreState(string  stateName) {

      try {
        // The index entry only confirms that the slot exists and supplies the file name. The full
        // data is re-read below because in-memory entries have empty arrays.
        CompactPojo? pojo = _records[stateName];
        if (pojo != null) {

          PersistenceRecordsManager.PrepareRestoreState(this);

          Tuple<System.IO.Stream, Action> readResult = null;
          try {
            readResult = StorageManager.Instance.Read(pojo.Name);
            using (System.IO.Stream file = readResult.Item1) {
              Logger.Debug("Reading Save data");
              pojo = PersistenceManager.Deserialize<CompactPojo>(file);
            }
          } catch (Exception e) {
            Logger.Error(e, "Error while trying to load state {0}", stateName);
            // Rethrowing hands control to the outer catch, so no part of the restore runs after a
            // failed read.
            throw;
          } finally {
            if (readResult?.Item2 != null) {
              readResult.Item2.Invoke();
            }
          }

          // Steps run in the order actors, items, variables.
          // PersistenceRecordsManager.RestoreState comes last, once all three record sets are
          // loaded.
          using (System.IO.MemoryStream stream = new System.IO.MemoryStream()) {
            Logger.Debug("Reading Actors data");
            byte[] bytes = pojo.ActorsData;
            stream.Write(bytes, 0, bytes.Length);
            // Write leaves the MemoryStream positioned at its end, so it is rewound before
            // Deserialize reads from it.
            stream.Seek(0, System.IO.SeekOrigin.Begin);
            _actorPersistenceManager.Records = PersistenceManager.Deserialize<Records<ActorPojos>>(stream);
          }

          using (System.IO.MemoryStream stream = new System.IO.MemoryStream()) {
            Logger.Debug("Reading Inventory data");
            byte[] bytes = pojo.ItemsData;
            stream.Write(bytes, 0, bytes.Length);
            stream.Seek(0, System.IO.SeekOrigin.Begin);
            _inventoryPersistenceManager.Records = PersistenceManager.Deserialize<Records<ItemPojo>>(stream);

            // Items are reinitialized before being updated from the restored item records, so the
            // live items reflect only this slot.
            ItemManager.Instance.ReinitItems();
            InventoryRecordsManager.UpdateItemsFromState(_inventoryPersistenceManager.Records, _inventoryPersistenceManager.Items);
          }

          using (System.IO.MemoryStream stream = new System.IO.MemoryStream()) {
            Logger.Debug("Reading Vars data");
            byte[] bytes = pojo.VariablesData;
            stream.Write(bytes, 0, bytes.Length);
            stream.Seek(0, System.IO.SeekOrigin.Begin);
            _variablePersistenceManager.Records = PersistenceManager.Deserialize<Records<string>>(stream);
          }

          PersistenceRecordsManager.RestoreState(pojo);

          // Loading any other slot discards the autosave.
          if (stateName != SAVE_AUTO_FILE) {
            DeleteState(SAVE_AUTO_FILE);
          }
        } else {
          Logger.Error("Error while trying to restoring not existing state {0}", stateName);
        }
      } catch (Exception e) {
        Logger.Error(e, "Error while trying to restoring record {0}", stateName);
      }
    }

    /// <summary>
    /// Loops until the name is not already in the index. If a save with the same millisecond
    /// already exists, the loop spins until the clock moves on.
    /// </summary>
    public void SaveState() {
      string? name = null;

      while (name == null) {
        name = SAVE_PREFIX + TimeUtil.ToUnixTimeMilliseconds();
        if (_records.Ids.Contains(name)) {
          name = null;
        }
      }

      SaveState(name);
    }

    public void SaveState(string stateName) {
      // Copies live actor state into the actor records first. SaveStateAuto skips this step and
      // writes the actor records as they stand.
      _actorPersistenceManager.SaveActors();
      _SaveState(stateName);
    }

    public void SaveStateAuto(string enteringMap, int enteringX, int enteringY, OrientationType orientation) {

      // The same id is stored in the index entry and in the autosave file.
      // CheckAutosaveConsistency compares the two copies later.
      long id = TimeUtil.ToUnixTimeMilliseconds();
      Logger.Debug("Saving autosave with id {0}", id);
      // The callback runs after the three arrays are filled and before the pojo is indexed and
      // written, so its fields end up in both.
      _SaveState(SAVE_AUTO_FILE, (pojo) => {
        pojo.AutosaveId = id;
        pojo.Map = enteringMap;
        pojo.X = enteringX;
        pojo.Y = enteringY;
        pojo.Orientation = orientation.Name;
      });
    }

    /// <summary>
    /// Errors are logged and swallowed, so callers get no failure signal. If writing fails, the
    /// array clearing and the autosave deletion are skipped.
    /// </summary>
    private void _SaveState(string stateName, Action<CompactPojo>? preSaveAction = null) {

      Logger.Info("Saving state : {0} ", stateName);

      try {

        // Pushes the live item state into the item records before they are serialized.
        InventoryRecordsManager.UpdateStateFromItems(_inventoryPersistenceManager.Records, _inventoryPersistenceManager.Items);

        CompactPojo? pojo = PersistenceRecordsManager.SaveState<CompactPojo>(stateName);

        using (System.IO.MemoryStream stream = new System.IO.MemoryStream()) {
          Logger.Debug("Writing Actors data");
          PersistenceManager.Serialize(stream, _actorPersistenceManager.Records);
          pojo.ActorsData = stream.ToArray();
        }

        using (System.IO.MemoryStream stream = new System.IO.MemoryStream()) {
          Logger.Debug("Writing Items data");
          PersistenceManager.Serialize(stream, _inventoryPersistenceManager.Records);
          pojo.ItemsData = stream.ToArray();
        }

        using (System.IO.MemoryStream stream = new System.IO.MemoryStream()) {
          Logger.Debug("Writing Vars data");
          PersistenceManager.Serialize(stream, _variablePersistenceManager.Records);
          pojo.VariablesData = stream.ToArray();
        }

        preSaveAction?.Invoke(pojo);

        _records[pojo.Name] = pojo;

        SavePojo(pojo);

        // The slot file already holds this data. Emptying the arrays keeps only metadata in the
        // in-memory index, and RestoreState reads the data back from the file.
        pojo.ActorsData = Array.Empty<byte>();
        pojo.ItemsData = Array.Empty<byte>();
        pojo.VariablesData = Array.Empty<byte>();

        if (stateName != SAVE_AUTO_FILE) {
          DeleteState(SAVE_AUTO_FILE);
        }

        Logger.Info("Saved state : {0} ", stateName);


      } catch (Exception e) {
        Logger.Error(e, "Error while saving state {0}", stateName);
      }
    }

    /// <summary>
    /// Writes the slot file, then rewrites the whole index. It rethrows so that _SaveState and
    /// CheckConsistency can log the failure and skip their follow-up steps.
    /// </summary>
    private void SavePojo(CompactPojo pojo) {
      try {
        Logger.Debug("Writing Save data");
        using (System.IO.MemoryStream stream = new System.IO.MemoryStream()) {
          Logger.Debug("-serializing pojo");
          PersistenceManager.Serialize(stream, pojo);
          Logger.Debug("-serialized pojo");

          Logger.Debug("-writing pojo");
          StorageManager.Instance.WriteBytes(pojo.Name, stream.ToArray(), true);
          Logger.Debug("-written pojo");
        }

        using (System.IO.MemoryStream stream = new System.IO.MemoryStream()) {
          Logger.Debug("-serializing save data");
          PersistenceManager.Serialize(stream, _records);
          Logger.Debug("-serialized save data");

          Logger.Debug("-writing save data");
          StorageManager.Instance.WriteBytes(SAVE_FILE, stream.ToArray(), true);
          Logger.Debug("-written save data");
        }

      } catch (Exception e) {
        Logger.Error(e, "Error while serializing data");
        throw;
      }
    }

    /// <summary>
    /// Same as the second half of SavePojo. It is used when the index changes without a new slot
    /// file.
    /// </summary>
    private void SaveIndex() {
      try {
        using (System.IO.MemoryStream stream = new System.IO.MemoryStream()) {
          Logger.Debug("-serializing save data");
          PersistenceManager.Serialize(stream, _records);
          Logger.Debug("-serialized save data");

          Logger.Debug("-writing save data");
          StorageManager.Instance.WriteBytes(SAVE_FILE, stream.ToArray(), true);
          Logger.Debug("-written save data");
        }

      } catch (Exception e) {
        Logger.Error(e, "Error while serializing data");
        throw;
      }
    }

    public void DeleteState(string name) {
      Logger.Info("Delete State {0}", name);

      // Storage is touched only when the name was in the index. A file with no index entry is left
      // in place.
      if (_records.Remove(name)) {
        StorageManager.Instance.Delete(name);
        SaveIndex();
        Logger.Info("Deleted State {0}", name);
      } else {
        Logger.Warn("Deleted State failed : {0} not found", name);
      }
    }

    /// <summary>
    /// Returns entries oldest first. The autosave entry is left out when its autosave check returns
    /// false; if that check throws, the entry is still listed.
    /// </summary>
    public List<SavePojo> ListPojoByDate() {
      List<SavePojo> pojos = new List<SavePojo>();
      if (_records != null && _records.Count() > 0) {
        foreach (CompactPojo pojo in _records.Entries) {
          try {
            if (pojo.Name == SAVE_AUTO_FILE) {
              if (!CheckAutosaveConsistency()) {
                continue;
              }
            }
          } catch(Exception ex) {
            Logger.Error(ex, "Error while ensuring autosave consistency");
          }
          pojos.Add(pojo);
        }
        pojos.Sort((pojo1, pojo2) => pojo1.Date.CompareTo(pojo2.Date));
      }
      return pojos;
    }

    /// <summary>
    /// Unlike ListPojoByDate, this count includes the autosave entry even when it would fail its
    /// check.
    /// </summary>
    public int GetRecordCount() {
      if (_records == null) {
        return 0;
      } else {
        return _records.Count();
      }
    }

    public IActorPersistenceManager ActorPersistenceManager {
      get { return _actorPersistenceManager; }
    }

    public IInventoryPersistenceManager InventoryPersistenceManager {
      get { return _inventoryPersistenceManager; }
    }

    public IVariablePersistenceManager VariablePersistenceManager {
      get { return _variablePersistenceManager; }
    }

    /// <summary>
    /// Clears only the in-memory data of the three sub-managers. The index and the stored files are
    /// untouched.
    /// </summary>
    public void ResetCurrentState() {
      _actorPersistenceManager.Records.Clear();
      _inventoryPersistenceManager.Items.Clear();
      _inventoryPersistenceManager.Records.Clear();
      _variablePersistenceManager.Records.Clear();
    }


    /// <summary>
    /// Runs in two passes. It drops index entries whose file is gone, and it adopts unindexed
    /// "save_" files whose AutosaveId is 0. Changes are applied only after both passes, and the
    /// index is written once at the end. The method always returns true.
    /// </summary>
    public bool CheckConsistency() {

      Logger.Info("Checking consistency ...");

      List<string> removeRecords = new List<string>();

      List<CompactPojo> addRecords = new List<CompactPojo>();

      Logger.Debug("Checking for missing records : ");
      for (int i = _records.Entries.Count - 1; i >= 0; i--) {
        CompactPojo record = _records.Entries[i];
        StorageManager.Instance.FileExists(record.Name, out bool exists);
        Logger.Debug(" - record {0} exists : {1}", record.Name, exists);

        if (!exists) {
          removeRecords.Add(record.Name);

        }
      }

      Logger.Debug("Checking for extra records : ");
      string[] files = StorageManager.Instance.ListFiles("");
      foreach (string file in files) {
        string fileName = System.IO.Path.GetFileName(file);
        bool add = false;
        CompactPojo? pojo = null;
        // The prefix and no-dot tests exclude both the index file and the autosave file.
        if (fileName.StartsWith(SAVE_PREFIX) && !fileName.Contains('.') && !_records.Ids.Contains(fileName)) {
          Tuple<System.IO.Stream, Action>? readResult = null;
          try {
            readResult = StorageManager.Instance.Read(fileName);
            using (System.IO.Stream stream = readResult.Item1) {
              pojo = PersistenceManager.Deserialize<CompactPojo>(stream);
              add = pojo != null && pojo.AutosaveId == 0;
            }
          } catch (Exception e) {
            // An unreadable file is logged and left out of the index.
            Logger.Error(e, "Error while checking load state {0}", fileName);
          } finally {
            if (readResult?.Item2 != null) {
              readResult.Item2.Invoke();
            }
          }
        }
        Logger.Debug(" - record {0} should be added : {1}", fileName, add);
        if (add) {
          addRecords.Add(pojo);

        }
      }

      // Called for its logging only; its result is ignored here.
      CheckAutosaveConsistency();

      Logger.Info("Checked consistency : {0} to add - {1} to remove", addRecords.Count, removeRecords.Count);

      if (removeRecords.Count > 0 || addRecords.Count > 0) {
        foreach (string remove in removeRecords) {
          if (_records.Remove(remove)) {
            Logger.Info("Removed record {0}", remove);
          }
        }

        foreach (CompactPojo add in addRecords) {
          try {
            // Rewrites the adopted slot file and the index, then empties the arrays as _SaveState
            // does. A failure skips only that one file.
            SavePojo(add);
            add.ActorsData = Array.Empty<byte>();
            add.ItemsData = Array.Empty<byte>();
            add.VariablesData = Array.Empty<byte>();

            _records[add.Name] = add;

            Logger.Info("Added record {0}", add.Name);
          } catch (Exception e) {
            Logger.Error(e, "Error while trying to add record");
          }
        }

        SaveIndex();

        Logger.Info("Save data consistency restored");
      }

      return true;
    }

    /// <summary>
    /// Returns false when the index has no autosave entry, or when the file's AutosaveId differs
    /// from the entry's. It removes nothing itself. Any exception is logged and the method returns
    /// true.
    /// </summary>
    private bool CheckAutosaveConsistency() {
  
      Logger.Debug("Checking for auto save consistency: ");
      try {
        CompactPojo? autosaveRecord = _records[SAVE_AUTO_FILE];
        StorageManager.Instance.FileExists(SAVE_AUTO_FILE, out bool autosaveFileExists);
        if (autosaveRecord == null && !autosaveFileExists) { 
          Logger.Info("Autosave file consistency ok : autosave info missing from data and file not existing");
          return false;

        } else if (autosaveRecord == null && autosaveFileExists) {
          Logger.Info("Autosave file inconsistency - autosave info missing from data but file existing");
          return false;

        } else {
          Logger.Info("Autosave file consistency - autosave info present in data and file existing, checking ...");

          Tuple<System.IO.Stream, Action> readResult = StorageManager.Instance.Read(SAVE_AUTO_FILE);
          try {
            using (System.IO.Stream stream = readResult.Item1) {
              CompactPojo? pojo = PersistenceManager.Deserialize<CompactPojo>(stream);
              if (autosaveRecord.AutosaveId != pojo.AutosaveId) {
                Logger.Info("Autosave ids inconsistency - removing ... son, i am disappoint -_-");
                return false;
              }
              Logger.Debug(" - Autosave consistency ok");
            }
          } finally {
            // The second tuple item releases the storage handle, on every way out.
            if (readResult.Item2 != null) {
              readResult.Item2.Invoke();
            }
          }
        }
      } catch (Exception e) {
        Logger.Error(e, "Error while ensuring autosave consistency");
      }

      return true;
    }
  }
}
