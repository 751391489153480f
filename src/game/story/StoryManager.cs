/*
 * Singleton that loads story descriptors from XML and tracks the current story, game id and play
 * time. ParseStories fills the story list. CurrentStorySet and CurrentStoryId select a story from
 * that list by id. StartStory makes a story current, picks its before-start and start map events
 * out of its event container, and queues the actual reset and level load on the game's action
 * queue. Those events wait in fields until a consumer reads WaitingBeforeStartEvent or
 * WaitingStartEvent. Each of those reads clears its field, so each event is handed out once per
 * start.
 */
using System;
using System.Collections.Generic;
using game.common;
using game.component;
using game.interaction.evnt.map;
using game.level;
using game.logger;
using game.model;
using game.persistence;
using game.sound;
using game.ui;
using game.xml;
using Action = System.Action;

namespace game.story
{
    public class StoryManager
    {
        private static readonly Logger Logger = LogManager.GetLogger(typeof(StoryManager));

        /// <summary>
        /// The doubled braces in the interpolated string leave a literal "{0}" for the
        /// String.Format in ParseStories; a content directory "Content" gives
        /// "Content/data/stories".
        /// </summary>
        public static readonly string DescriptorPath = $"{{0}}/data/stories";

        /// <summary>
        /// Lazy creates the shared instance on first access to Instance.
        /// </summary>
        private static readonly Lazy<StoryManager> Lazy =
            new Lazy<StoryManager>(() => new StoryManager());
        public static StoryManager Instance => Lazy.Value;

        private readonly List<Story> _stories;

        private Story _currentStory;
        private string _gameId;
        private long _timePlayed;
        /// <summary>
        /// Pending events set by StartStory and cleared by the first read of the matching property.
        /// </summary>
        private MapEvent _waitingBeforeStartEvent = null;
        private MapEvent _waitingStartEvent = null;


        public StoryManager()
        {
            _stories = new List<Story>(1);
        }

        public void ParseStories()
        {
            Logger.Info("Parsing stories descriptor");
            string descriptorPath = String.Format(DescriptorPath, SettingsGlobal.ContentDirectory);
            Logger.Info(" - descriptor path : {0}", descriptorPath);

            // Called for each parsed node. Only "story" nodes are used, and an attribute that
            // fails to read logs the error and skips that story while later nodes are still
            // handled.
            Action<Xmlnode> action = node =>
            {
                if (node.Name == "story")
                {
                    try
                    {
                        // id
                        string storyId = node.GetAttribute("id");
                        
                        // level
                        string level = node.GetAttribute("level");
                        
                        // startX
                        int startX = node.GetIntAttribute("x");
                        
                        // startY
                        int startY = node.GetIntAttribute("y");
                        
                        // offsetStartX
                        int offsetStartX = node.GetIntAttribute("offset_x");
                        
                        // offsetStartY
                        int offsetStartY = node.GetIntAttribute("offset_y");
                        
                        // Every parsed story becomes current in turn, so after parsing the last
                        // successfully parsed story is current. Duplicate ids are appended as
                        // well, and the id lookups below stop at the first match.
                        _currentStory = new Story(storyId, level, startX, startY, offsetStartX, offsetStartY);
                        _stories.Add(_currentStory);
                    }
                    catch (Exception e)
                    {
                        Logger.Error(e,
                            "Error while parsing stories descriptor on node {0} [{1}]",
                            node.Name, node.Value);
                    }
                }
            };

            XmlParser.Parse(descriptorPath, action, null, (s, exception) => { Logger.Error(exception, s); });
        }

        /// <summary>
        /// Only the bookkeeping happens immediately. The queued steps run later, in order:
        /// interactives reset, persistence state reset, music stopped, current UI hidden, and then
        /// the level loaded at the story's start and offset.
        /// </summary>
        public void StartStory(Story story)
        {
            _currentStory = story;
            _timePlayed = 0;
            
            // Reads through CurrentStory, which was just set to story, so the events come from the
            // story being started.
            _waitingBeforeStartEvent = Map.GetEventForType(CurrentStory.MapEvents, MapEventType.ON_BEFORE_START);
            _waitingStartEvent = Map.GetEventForType(CurrentStory.MapEvents, MapEventType.ON_START);
            
            ((CommonGame)UiComponent.Instance.Game).QueueAction(() =>
            {
                InteractivesComponent.Instance.Reset();
                PersistenceManager.Instance.ResetCurrentState();
                SoundMusicComponent.Instance.StopAll(false);
                UiComponent.Instance.HideCurrentComponent();
                LevelComponent.Instance.LoadLevel(
                    story.Level,
                    story.StartX, story.StartY,
                    story.OffsetStartX, story.OffsetStartY,
                    true, false, true);
            });
        }
        
        /// <summary>
        /// Null clears the current story. An unknown id leaves the current story unchanged, and the
        /// first story with a matching id wins.
        /// </summary>
        public void CurrentStorySet(string currentStoryId)
        {
            if (currentStoryId == null)
            {
                _currentStory = null;
            }
            else
            {
                foreach (var story in _stories)
                {
                    if (story.Id == currentStoryId)
                    {
                        CurrentStory = story;
                        break;
                    }
                }
            }
        }

        public string GameId
        {
            get => _gameId;
            set => _gameId = value;
        }

        public Story CurrentStory
        {
            get => _currentStory;
            set => _currentStory = value;
        }

        public string CurrentStoryId
        {
            // Throws a NullReferenceException when no story is current.
            get => _currentStory.Id;
            set
            {
                // Unlike CurrentStorySet, null is ignored here rather than clearing the current
                // story.
                if (value != null)
                {
                    foreach (var story in _stories)
                    {
                        if (story.Id == value)
                        {
                            CurrentStory = story;
                            break;
                        }
                    }
                }
            }
        }

        public List<Story> Stories => _stories;

        public long TimePlayed
        {
            get => _timePlayed;
            set => _timePlayed = value;
        }

        /// <summary>
        /// A read hands over the pending event and clears it, so a second read returns null until
        /// the next StartStory.
        /// </summary>
        public MapEvent WaitingStartEvent
        {
            get
            {
                MapEvent onStartEvent = _waitingStartEvent;
                _waitingStartEvent = null;
                return onStartEvent;
            }
        }

        public MapEvent WaitingBeforeStartEvent
        {
            get
            {
                MapEvent onBeforeStartEvent = _waitingBeforeStartEvent;
                _waitingBeforeStartEvent = null;
                return onBeforeStartEvent;
            }
        }
    }
}
