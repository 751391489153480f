/*
 * Keeps the set of unlocked achievement codes, saves it to storage and animates a popup for each
 * newly unlocked code. UnlockAchievement adds a new code, saves the list and queues the code;
 * Update, called each frame with the elapsed milliseconds, dequeues one code at a time when idle
 * and drives a three-phase popup (slide in, hold, slide out) inside a screen-sized container shown
 * as the front UI component. The unlocked list is read from storage on first access to
 * UnlockedAchievements, and ListAchievements refreshes the known-achievement map from it. Init
 * must run first, since the map is filled there.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using game.font;
using game.logger;
using game.persistence;
using game.storage;
using game.ui;

namespace game.manager
{
    public class LocalAchievementManager : IAchievementManager
    {
        private static readonly Logger Logger = LogManager.GetLogger(typeof(LocalAchievementManager));

        /// <summary>
        /// Code-to-unlocked map filled in Init; its values reflect the unlocked list only after
        /// ListAchievements, or after LockAchievement sets one entry to false.
        /// </summary>
        private Dictionary<string, bool> _achievements;
        /// <summary>
        /// Stays null until the first read of UnlockedAchievements loads it from storage.
        /// </summary>
        private List<string> _unlockedAchievements;
        /// <summary>
        /// The 3 is only an initial capacity; the queue grows as more codes are enqueued.
        /// </summary>
        private Queue<string> _queuedAchievements = new Queue<string>(3);

        /// <summary>
        /// True from the moment a code is dequeued until its hide phase ends, which blocks the next
        /// dequeue.
        /// </summary>
        private bool _displayingAchievement;
        private UiItem _dummyContainer;
        private AchievementItem _animationItem;
        /// <summary>
        /// Milliseconds spent in the current phase; 0 marks the first frame of a phase, where its
        /// setup runs.
        /// </summary>
        private int _animationTime;
        private bool _animationShow;
        private bool _animationWait;
        private bool _animationHide;
        /// <summary>
        /// Each of the three phases lasts 2000 ms, so one popup takes about 6 seconds plus a frame
        /// per phase.
        /// </summary>
        private float _animStepTime = 2000; // 2s
        /// <summary>
        /// Used as the popup's x position and its resting y; the hidden y is three paddings above
        /// the top, -48.
        /// </summary>
        private int _padding = 16;

        public bool Init()
        {
            Logger.Info("Initializing Default Achievement Manager");
            _achievements = AchievementManager.GetAchievementList();
            return true;
        }

        public void Update(int elapsedMilliseconds)
        {
            // The container is created once UiComponent exists and is resized every frame so it
            // follows changes to the UI screen size.
            if (_dummyContainer == null && UiComponent.Instance != null)
            {
                _dummyContainer = new UiItemImpl("dummy-achievement-container", 0, 0, 0,
                    UiComponent.Instance.ScreenUiWidth,
                    UiComponent.Instance.ScreenUiHeight, UiComponent.UiAtlas);
            }
            if (_dummyContainer != null)
            {
                _dummyContainer.Width = UiComponent.Instance.ScreenUiWidth;
                _dummyContainer.Height = UiComponent.Instance.ScreenUiHeight;
            }
            if (_animationShow)
            {
                int yInit = -(_padding * 3);
                int yEnd = _padding;
                // First show frame places the popup off-screen at y = -48 and shows the container;
                // later frames interpolate toward y = 16.
                if (_animationTime == 0)
                {
                    // init
                    Logger.Debug("Achievement popup appear init");
                    _animationItem.X = _padding;
                    _animationItem.Y = yInit;
                    UiComponent.Instance.ShowFrontComponent(_dummyContainer);
                }
                else if (_animationTime >= _animStepTime)
                {
                    Logger.Debug("Achievement popup appear done");
                    _animationItem.Y = yEnd;
                    _animationTime = 0;
                    _animationShow = false;
                    _animationWait = true;
                }
                else
                {
                    // Linear slide: at 1000 ms, y = -48 + (16 - (-48)) * 0.5 = -16.
                    _animationItem.Y = (int)(yInit + (yEnd - yInit) * ((float)_animationTime / _animStepTime));
                }
                // Time is added after the branch, so the first frame always runs the setup at 0;
                // the phase ends on the first frame at or past 2000 ms, which snaps to the end
                // position.
                _animationTime += elapsedMilliseconds;
            }
            else if (_animationWait)
            {
                // The hold phase only counts time; the popup stays at its resting position.
                if (_animationTime == 0)
                {
                    // init
                    Logger.Debug("Achievement popup wait init");
                }
                else if (_animationTime >= _animStepTime)
                {
                    Logger.Debug("Achievement popup wait done");
                    _animationTime = 0;
                    _animationWait = false;
                    _animationHide = true;
                }
                _animationTime += elapsedMilliseconds;
            }
            else if (_animationHide)
            {
                int yInit = _padding;
                int yEnd = -(_padding * 3);
                if (_animationTime == 0)
                {
                    // init
                    Logger.Debug("Achievement popup hide init");
                    _animationItem.Y = yInit;
                }
                else if (_animationTime >= _animStepTime)
                {
                    Logger.Debug("Achievement popup hide done");
                    _animationTime = 0;
                    _animationHide = false;
                    // Removing the front component and clearing the flag lets the next queued code
                    // be dequeued on a later frame.
                    UiComponent.Instance.HideFrontComponent();
                    _displayingAchievement = false;
                }
                else
                {
                    _animationItem.Y = (int)(yInit + (yEnd - yInit) * ((float)_animationTime / _animStepTime));
                }
                _animationTime += elapsedMilliseconds;
            }
            else
            {
                // At most one code is dequeued per frame, and only once no popup is active.
                if(_queuedAchievements.Count > 0 && !_displayingAchievement)
                {
                    Logger.Debug("Dequeuing achievement");
                    _displayingAchievement = true;
                    DisplayAchievementPopup(_queuedAchievements.Dequeue());
                }
            }
        }

        public bool DisplayScreen()
        {
            return true;
        }

        public Dictionary<string, bool> ListAchievements()
        { 
            // Iterating a copy of the keys allows the values to be rewritten inside the loop.
            foreach(string ach in _achievements.Keys.ToList())
            {
                _achievements[ach] = UnlockedAchievements.Contains(ach);

            }
            return _achievements;
        }
        
        /// <summary>
        /// Returns true only the first time a code is claimed; the list is saved before the code is
        /// queued for the popup. An already unlocked code returns false and queues nothing.
        /// </summary>
        public bool UnlockAchievement(string code)
        {
            Logger.Info("Claiming achievement : {0}", code);
            if (!UnlockedAchievements.Contains(code))
            { 
                Logger.Info("> Unlocking achievement");
                UnlockedAchievements.Add(code);
                Save();
                _queuedAchievements.Enqueue(code);
                return true;
            }
            else
            {
                Logger.Info("> Achievement already unlocked", code);
            }
            return false;
        }
        
        /// <summary>
        /// Adds every code the map reports as locked and saves once; no popups are queued for these
        /// codes.
        /// </summary>
        public bool UnlockAllAchievements()
        {
            foreach (KeyValuePair<string, bool> pair in ListAchievements())
            {
                if (!pair.Value)
                {
                    UnlockedAchievements.Add(pair.Key);
                }
            }
            Save();
            return true;
        }

        /// <summary>
        /// No Save call here, so the removal reaches storage only with the next Save; the indexer
        /// also adds the code to the map if it was absent.
        /// </summary>
        public bool LockAchievement(string code)
        {
            UnlockedAchievements.Remove(code);
            _achievements[code] = false;
            return true;
        }

        /// <summary>
        /// Clears and saves the list; the map's values stay stale until ListAchievements is called
        /// again.
        /// </summary>
        public bool ResetAchievements()
        {
            UnlockedAchievements.Clear();
            Save();
            return true;
        }

        public List<string> UnlockedAchievements
        {
            get
            {
                // The list is assigned before reading, so a failed or empty read leaves an empty
                // list and no further load is attempted.
                if(_unlockedAchievements == null)
                {
                    _unlockedAchievements = new List<string>();
                    Tuple<Stream, Action> tuple = null;
                    try
                    {
                        // Read returns the stream and a cleanup action; the action runs in the
                        // finally block whether or not deserialization succeeds.
                        tuple = StorageManager.Instance.Read(GetRecordManagerPath(), true);
                        using (Stream stream = tuple.Item1)
                        {
                            if (stream == null)
                            {
                                Logger.Error("Error while reading data");
                            }
                            else
                            {
                                List<string> achievements = PersistenceManager.Deserialize<ListStringSerializable>(stream).Data;
                                // A deserialized wrapper with null Data leaves the list empty.
                                if (achievements != null)
                                {
                                    _unlockedAchievements.AddRange(achievements);
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.Error(ex, "Error while loading watched video list");
                    }
                    finally
                    {
                        if (tuple != null && tuple.Item2 != null)
                        {
                            tuple.Item2.Invoke();
                        }
                    }
                }
                return _unlockedAchievements;
            }
        }

        /// <summary>
        /// Serializes the whole list into memory and writes the bytes to the same path that the
        /// loader reads; errors are logged and swallowed, so callers still report success.
        /// </summary>
        private void Save()
        {
            try
            {
                using(MemoryStream ms = new MemoryStream())
                {
                    Logger.Debug("Serializing");
                    ListStringSerializable wrapper = new ListStringSerializable();
                    wrapper.Data.AddRange(UnlockedAchievements);
                    PersistenceManager.Serialize(ms, wrapper);
                    Logger.Debug("Serializing Done");
                    byte[] data = ms.ToArray();
                    StorageManager.Instance.WriteBytes(GetRecordManagerPath(), data, true, "ach");
                }
            }
            catch(Exception e)
            {
                Logger.Error(e, "Error while serializing achievement list");
            }
        }

        private void DisplayAchievementPopup(string code) {
            Logger.Debug("Displaying achievement popup");
            // The popup is two font UI heights tall and 160 units wide.
            int height = BitmapFontsManager.Instance.GetFont().UiHeight * 2;
            _animationItem = new AchievementItem(null, "ach-popup", code, true, height, 160, false);
            _animationItem.ColorSet(UiItem.DarkGray, false);
            
            // Clearing the container first keeps only the current popup in it.
            _dummyContainer.RemoveAllChildComponent();
            _dummyContainer.AddChildComponent(_animationItem);

            // Resetting the time with the show flag set makes the next Update run the show setup
            // branch.
            _animationTime = 0;
            _animationShow = true;
        }

        public bool Exit()
        {
            return false;
        }

        public string GetRecordManagerPath()
        {
            return "a.dbx";
        }
    }
}
