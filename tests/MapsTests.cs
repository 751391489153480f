/*
 * Tests the custom levels, each loaded as the game loads it, and the rules of the interaction
 * scripts. Open loads a level on the game thread and waits until it is named as current, unfaded
 * and unfrozen. Tests then check actors, variables, sounds and UI, often by firing an object's
 * ON_ACTIVATE or resolving a script part directly. Script tests turn XML text into Xmlnode trees
 * as the level reader does, and parse them with InteractionParser into a container. They resolve
 * it with null actors and check the results through the persisted variables, which outlive a level
 * and are shared with the other tests.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using game.action;
using game.actor;
using game.actor.mine;
using game.actor.security;
using game.actor.spider;
using game.component;
using game.fsm.behaviour;
using game.input;
using game.interaction;
using game.interaction.action.actor;
using game.interaction.action.advanced;
using game.interaction.action.general;
using game.interaction.action.media;
using game.interaction.evnt;
using game.interaction.evnt.map;
using game.interaction.evnt.tile;
using game.interaction.behaviour;
using game.interactive;
using game.item;
using game.item.food;
using game.level;
using game.persistence;
using game.script;
using game.sound;
using game.sprite;
using game.ui;
using game.xml;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The custom maps, each through its level loaded as the game loads it, and the script rules.
    /// </summary>
    [Collection("app")]
    public class MapsTests : IDisposable
    {
        private readonly AppFixture _app;

        public MapsTests(AppFixture app)
        {
            _app = app;
            // Each test starts from the start menu that the previous test's Dispose returns to.
            _app.WaitUntil(() => UiComponent.Instance.CurrentUiItem is StartMenu, 30000);
        }

        public void Dispose()
        {
            _app.OnGameThread(() => UiComponent.Instance.QuitGame());
        }

        /// <summary>
        /// Can be null while no level is loaded.
        /// </summary>
        private static Hero Hero => InteractivesComponent.Instance.GetHero(false);

        /// <summary>
        /// The ?. returns null when the level has no interactive object with that id.
        /// </summary>
        private static Actor Get(string id) => InteractivesComponent.Instance.GetInteractiveObject(id)?.Actor;

        private static IVariablePersistenceManager Variables => PersistenceManager.Instance.VariablePersistenceManager;

        /// <summary>
        /// offsetY goes to LoadLevel as its fifth argument. The wait requires the named level, so a
        /// finished load of the previous level does not count.
        /// </summary>
        private void Open(string level, int x = 2, int y = 2, int offsetY = 0)
        {
            _app.OnGameThread(() =>
            {
                UiComponent.Instance.ForceHideCurrentComponent();
                LevelComponent.Instance.LoadLevel(level, x, y, 0, offsetY);
            });
            _app.WaitUntil(() => LevelComponent.Instance.CurrentMapName == level && !ScreenFaderComponent.Instance.HasFadeOngoing() && !UiComponent.Instance.IsGameFrozen);
        }

        /// <summary>
        /// Builds script nodes from XML text, as the level reader gets them.
        /// </summary>
        private static Xmlnode Node(string xml) => Node(XElement.Parse(xml));

        /// <summary>
        /// Recursive conversion that keeps only local names, so namespaces are dropped. Each child
        /// gets its Parent set before it is added to the node's Children.
        /// </summary>
        private static Xmlnode Node(XElement element)
        {
            var node = new Xmlnode { Name = element.Name.LocalName };
            foreach (XAttribute attribute in element.Attributes())
            {
                node.Attributes[attribute.Name.LocalName] = attribute.Value;
            }
            foreach (XElement child in element.Elements())
            {
                Xmlnode childNode = Node(child);
                childNode.Parent = node;
                node.Children.Add(childNode);
            }
            return node;
        }

        private static InteractionContainer Script(string xml)
        {
            // ParseChildren reads only the root's children, so the root element's own name never
            // matters.
            var container = new InteractionContainer("test");
            InteractionParser.ParseChildren(Node(xml), container);
            return container;
        }

        /// <summary>
        /// The mirror images: animated oriented sprites on the area's grid that are not actors
        /// themselves.
        /// </summary>
        private static AnimatedOrientedSprite[] Reflections(Actor area) =>
            area.ParentGrid.SpriteList.OfType<AnimatedOrientedSprite>().Where(sprite => !(sprite is Actor)).ToArray();

        [Fact]
        public void BathroomMirrorShowsTheDevilUntilTheSinkLiftsTheCurse()
        {
            Open("05_Office_Bathroom", 9, 15);
            // Single throws unless exactly one reflection uses a pack whose id starts with "hero".
            // The == true check skips sprites without a pack.
            Func<AnimatedOrientedSprite> heroReflection = () => Reflections(Get("reflexion")).Single(sprite => sprite.TexturePack?.Id.StartsWith("hero") == true);
            _app.WaitUntil(() => heroReflection().Visible && heroReflection().TexturePack.Id.Contains(Hero.PACK_TYPE_DEVIL));
            _app.OnGameThread(() =>
            {
                // Two reflections, and the hero's image is cut at the bottom of the mirror's draw
                // rectangle.
                Assert.Equal(2, Reflections(Get("reflexion")).Length);
                // clipped to the mirror's bottom edge
                Assert.Equal(Get("reflexion").RectDraw.Bottom, heroReflection().Vertex1.Position.Y);
                // Acts as if the hero activated the sink. The reflection must then change back to
                // the normal pack and a dialog must open.
                InteractivesComponent.Instance.GetInteractiveObject("sink").FireEvent(TileEventType.ON_ACTIVATE, Hero);
            });
            _app.WaitUntil(() => heroReflection().TexturePack.Id.Contains(Hero.PACK_TYPE_NORMAL) && UiComponent.Instance.CurrentUiItem is Dialog);
        }

        [Fact]
        public void OfficeDoorDLowersTheCabinetZones()
        {
            Open("05_Office_Door_D");
            // Each of the three cabinet colliders has a single zone, 8 pixels high.
            _app.OnGameThread(() => Assert.All(new[] { "colli01", "colli02", "colli03" }, id => Assert.Equal(8, Get(id).Zones.Single().Height)));
        }

        [Fact]
        public void OfficeDoorELeavesSosaSolidForObjects()
        {
            Open("05_Office_Door_E");
            _app.OnGameThread(() =>
            {
                // The macro is resolved directly, with the hero as both arguments, instead of
                // playing the whole conversation.
                InteractionMacro.GetMacro("sosa_coffee_chat_end").Resolve(Hero, Hero);
                Assert.Equal(InteractiveObject.SolidForObject, Get("Sosa_coffee").InteractiveObject.Solid);
            });
        }

        [Fact]
        public void OfficeHallEmployeesBlockThenLeaveAfterTheirGroup()
        {
            Open("05_Office_Hall");
            _app.OnGameThread(() =>
            {
                Assert.Equal(InteractiveObject.SolidForObject, Get("employee_dumont_04").InteractiveObject.Solid);
                // The first Wait in the map events must wait 15000. Resolving its children at once
                // skips the wait, and the three employees must then be disabled.
                var wait = (Wait)LevelComponent.Instance.CurrentMap.MapEvents.FindFirstChildrenInteraction(i => i is Wait);
                Assert.Equal(15000, wait.Value);
                wait.ResolveChildren(Hero, Hero);
                Assert.False(Get("employee_dumont_02").Enabled || Get("employee_dumont_04").Enabled || Get("employee_dumont_05").Enabled);
            });
        }

        [Fact]
        public void HiddenLibraryStopsTheAnimations()
        {
            Open("05_Sintranet_Library_Hidden");
            _app.OnGameThread(() =>
            {
                // Layer "default", grid "people": exactly 8 animated sprites, none of them
                // animating.
                var candles = TileLayerComponent.Instance.GetTileLayer("default").GetTileGrid("people").SpriteList.OfType<AnimatedSprite>().ToList();
                Assert.Equal(8, candles.Count);
                Assert.All(candles, candle => Assert.False(candle.Animate));
            });
        }

        [Fact]
        public void PoolKeepsTheHeroSolid()
        {
            Open("05_Sintranet_Pool");
            // The hero is made non-solid. The level must make him solid again on its own.
            _app.OnGameThread(() => Hero.InteractiveObject.SetSolid(false));
            _app.WaitUntil(() => Hero.InteractiveObject.Solid == InteractiveObject.SolidTrue);
        }

        [Fact]
        public void OldLibrarySpiderPlantsMinesThatAMovingCartSetsOff()
        {
            Open("07_Archives_Old_Library");
            _app.OnGameThread(() =>
            {
                var spider = (Spider)Get("spider");
                // Sorting the ids makes the check independent of the order in which the spider
                // holds its mines.
                Assert.Equal(new[] { "mine01", "mine02" }, spider.Mines.Select(mine => mine.Id).OrderBy(id => id));
                Actor cart = Get("cart01");
                // The cart is put on mine01's X and given a rightward move. One 16 ms update of
                // the level must set off mine01 and leave mine02 alone.
                cart.X = Get("mine01").X;
                cart.MoveVectors.Add(new Microsoft.Xna.Framework.Vector2(1, 0));
                LevelComponent.Instance.CurrentCustomMap.Update(16);
                Assert.True(((MineStatic)Get("mine01")).Exploded);
                Assert.False(((MineStatic)Get("mine02")).Exploded);
            });
        }

        [Fact]
        public void MummyCartSetsOffTheMine()
        {
            Open("07_Archives_Old_Mummy");
            _app.OnGameThread(() =>
            {
                Actor cart = Get("cart");
                // The cart starts 8 pixels left of the mine. One 16 ms update moving right must
                // still set it off.
                cart.X = Get("mine01").X - 8;
                cart.MoveVectors.Add(new Microsoft.Xna.Framework.Vector2(1, 0));
                LevelComponent.Instance.CurrentCustomMap.Update(16);
                Assert.True(((MineStatic)Get("mine01")).Exploded);
            });
        }

        [Fact]
        public void LoadingASaveRunsTheExitHookOfTheMapLeft()
        {
            Open("start");
            string name = _app.OnGameThread(() =>
            {
                // Saves while on "start", then keeps the name of the last non-autosave entry, the
                // one with AutosaveId 0.
                PersistenceManager.Instance.SaveState();
                return PersistenceManager.Instance.ListPojoByDate().Last(p => p.AutosaveId == 0).Name;
            });
            Open("08_Garden_River");
            _app.OnGameThread(() =>
            {
                // The restore is made from the river level. The flies' volume back at 1 shows that
                // the river's exit hook ran before "start" was restored.
                PersistenceManager.Instance.RestoreState(name);
                Assert.Equal("start", LevelComponent.Instance.CurrentMapName);
                Assert.Equal(1f, SoundMusicComponent.Instance.GetSound("Flies noise").MaxVolume);
            });
        }

        [Fact]
        public void GardenRiverQuietsTheFliesUntilLeft()
        {
            Open("08_Garden_River");
            // The river lowers the flies to 0.2, and leaving for "start" sets them back to 1.
            _app.OnGameThread(() => Assert.Equal(0.2f, SoundMusicComponent.Instance.GetSound("Flies noise").MaxVolume));
            Open("start");
            _app.OnGameThread(() => Assert.Equal(1f, SoundMusicComponent.Instance.GetSound("Flies noise").MaxVolume));
        }

        [Fact]
        public void ArtGalleryReflectsAndBlocksTheInventory()
        {
            Open("09_Art_Gallery", 9, 4);
            _app.WaitUntil(() => Reflections(Get("reflexion_floor")).Any(sprite => sprite.Visible));
            _app.OnGameThread(() =>
            {
                // The trigger's PositionAction Y is 2090. Asking for the inventory here opens a
                // dialog instead, so the level blocks it.
                Assert.Equal(2090, ((PositionAction)InteractivesComponent.Instance.GetInteractiveObject("spader_trig").FindFirstChildrenInteraction(i => i is PositionAction)).Y);
                UiComponent.Instance.ShowInventory(() => UiComponent.Instance.HideCurrentComponent());
            });
            _app.WaitUntil(() => UiComponent.Instance.CurrentUiItem is Dialog);
        }

        [Fact]
        public void ManagementToadSpotsTheHeroAndSendsHimBack()
        {
            Open("10_Management", 12, 6);
            // Starting at this tile puts the hero in sight. The wait ends only when he has been
            // moved back to tile 2,2.
            _app.WaitUntil(() => Hero.TileX == 2 && Hero.TileY == 2);
        }

        [Fact]
        public void HugosToadSpotsTheHeroAndSendsHimBack()
        {
            Open("dlc1_05_ODF_Hugos", 10, 5);
            _app.WaitUntil(() => Hero.TileX == 2 && Hero.TileY == 2);
        }

        [Fact]
        public void ChapmanGame01ChasersFollowWithoutPathFinding()
        {
            Open("dlc1_02_Chapman_game01");
            int startX = 0;
            _app.OnGameThread(() =>
            {
                // None of the three walkers uses smart path-finding, yet bad01 must still move
                // more than 4 pixels left of where it started.
                Assert.All(new[] { "bad01", "good01", "box01" }, id => Assert.False(((BehaviourStateWalkTarget)((Being)Get(id)).BehaviourStateMachine.StateBaseWalk).SmartLogic));
                startX = Get("bad01").X;
            });
            _app.WaitUntil(() => Get("bad01").X < startX - 4);
        }

        [Fact]
        public void ChapmanGame03TurnsOffPathFinding()
        {
            Open("dlc1_02_Chapman_game03");
            // Waits until the walking state that BH02 is in has SmartLogic switched off by the
            // level.
            _app.WaitUntil(() => !((BehaviourStateWalkTarget)((Being)Get("BH02")).BehaviourStateMachine.CurrentState).SmartLogic);
        }

        [Fact]
        public void WakeupDamnsTheBuildingWhileThere()
        {
            // Set before entering: the level must change Building to "damned", and leaving must
            // restore "office".
            _app.OnGameThread(() => Variables.SetVariable("Building", "office"));
            Open("dlc1_02_Chapman_game_Wakeup");
            _app.OnGameThread(() =>
            {
                Assert.Equal("damned", Variables.GetVarString("Building"));
                // The level's first Wait lasts 4000.
                Assert.Equal(4000, ((Wait)LevelComponent.Instance.CurrentMap.MapEvents.FindFirstChildrenInteraction(i => i is Wait)).Value);
            });
            Open("start");
            _app.OnGameThread(() => Assert.Equal("office", Variables.GetVarString("Building")));
        }

        [Fact]
        public void DomoriBurningReflectsAllButTheSnake()
        {
            Open("dlc1_02_Domori_Burning");
            _app.OnGameThread(() =>
            {
                // Only two sprites are reflected in the floor. The hero's first damage sound is
                // swapped for the level's own.
                Assert.Equal(2, Reflections(Get("reflexion_floor")).Length);
                Assert.Equal("Domori injure 01", Hero.DamageSounds[0]);
            });
        }

        [Fact]
        public void SintraBathroomShowsKateAfterTheCutscene()
        {
            Open("dlc1_02_Sintra_House_Bathroom");
            _app.OnGameThread(() =>
            {
                var cutscene = (PlayCutscene)InteractivesComponent.Instance.GetInteractiveObject("bath").FindFirstChildrenInteraction(i => i is PlayCutscene);
                // The bath's cutscene must contain an ActorChangeEnabled for the "kate_bath"
                // actor, the one shown after the cutscene.
                Assert.Contains(cutscene.Interactions, i => i is ActorChangeEnabled change && change.Id == "kate_bath");
            });
        }

        [Fact]
        public void PhotoMapSpeedsTheHeroUntilLeft()
        {
            Open("dlc1_02_Sintra_House_photo");
            // The level sets the hero's speed to LUDICROUS, and leaving for "start" sets it back
            // to NORMAL.
            _app.WaitUntil(() => Hero.SpeedType == SpeedType.LUDICROUS);
            Open("start");
            _app.OnGameThread(() => Assert.Equal(SpeedType.NORMAL, Hero.SpeedType));
        }

        [Fact]
        public void HugoCamTapActivatesTheObjectInFront()
        {
            // his feet 10 pixels under the screen's foot: it is within reach
            Open("dlc1_03_OfficeHugo_cam", 9, 7, 6);
            _app.OnGameThread(() =>
            {
                // He faces up at the object, then a tap goes to the last registered TouchAdapter,
                // reached through TouchManager's private _listeners list.
                Hero.SetCurrentOrientation(OrientationType.UP, false);
                var listeners = (System.Collections.Generic.List<ITouchListener>)typeof(TouchManager).GetField("_listeners", BindingFlags.NonPublic | BindingFlags.Instance)!.GetValue(TouchManager.Instance);
                listeners.OfType<TouchAdapter>().Last().TouchTapped(new TouchEvent());
            });
            _app.WaitUntil(() => UiComponent.Instance.CurrentUiItem is Dialog);
        }

        [Fact]
        public void SecurityBossResetsAndItsSocketSceneNoLongerFreezes()
        {
            Open("dlc1_03_Security_Boss");
            _app.OnGameThread(() =>
            {
                // The socket_1st macro must no longer contain a FreezeGameAll.
                Assert.Null(InteractionMacro.GetMacro("socket_1st").FindFirstChildrenInteraction(i => i is FreezeGameAll));
                var boss = (SecurityBoss)Get("boss");
                int x = boss.X;
                // The boss is moved 40 pixels, then the reset switch is activated. Its X is back
                // at once, inside the same game-thread call.
                boss.X += 40;
                InteractivesComponent.Instance.GetInteractiveObject("reset_switch").FireEvent(TileEventType.ON_ACTIVATE, Hero);
                Assert.Equal(x, boss.X);
            });
        }

        [Fact]
        public void SecurityHallSpitGirlWalksRightThenFacesDown()
        {
            Open("dlc1_03_Security_Hall");
            // 6 * 16 + 30 is 126. She must face down past X 126 and stop no later than 156.
            _app.WaitUntil(() => Get("spitgirl").CurrentOrientation == OrientationType.DOWN && Get("spitgirl").X > 6 * 16 + 30);
            _app.OnGameThread(() => Assert.InRange(Get("spitgirl").X, 6 * 16 + 30, 6 * 16 + 60));
        }

        [Fact]
        public void ElevatorPanelTakesAFloor()
        {
            Open("elevator", 12, 10);
            _app.OnGameThread(() =>
            {
                // The background grid is hidden before the panel is used. Activating the control
                // disables the hero and shows the panel with floor number 0.
                Assert.False(Get("background").ParentGrid.Visible);
                InteractivesComponent.Instance.GetInteractiveObject("control").FireEvent(TileEventType.ON_ACTIVATE, Hero);
            });
            _app.WaitUntil(() => !Hero.Enabled && Get("background").ParentGrid.Visible && Get("number_0").Visible);
            var panel = (IActionListener)LevelComponent.Instance.CurrentCustomMap;
            // WalkUpAction moves the panel up a floor and ActivateObjectAction takes it. The 200
            // ms pause lets the first action be processed before the second. FLOOR becoming "1"
            // and the hero being enabled again show the ride finished.
            _app.OnGameThread(() => panel.ReceiveAction(GameAction.WalkUpAction));
            System.Threading.Thread.Sleep(200);
            _app.OnGameThread(() => panel.ReceiveAction(GameAction.ActivateObjectAction));
            _app.WaitUntil(() => Variables.GetVarString("FLOOR") == "1" && Hero.Enabled && !Get("background").ParentGrid.Visible);
        }

        [Fact]
        public void ElevatorPanelPressesTheShownFloorOnEnterStraightAway()
        {
            // FLOOR "0" makes the panel show number_0. Enter alone must take that floor and close
            // the panel.
            _app.OnGameThread(() => Variables.SetVariable("FLOOR", "0"));
            Open("elevator", 12, 10);
            _app.OnGameThread(() => InteractivesComponent.Instance.GetInteractiveObject("control").FireEvent(TileEventType.ON_ACTIVATE, Hero));
            _app.WaitUntil(() => !Hero.Enabled && Get("background").ParentGrid.Visible && Get("number_0").Visible);
            _app.OnGameThread(() => ((IKeyListener)LevelComponent.Instance.CurrentCustomMap).KeyPressed(new KeyEvent { Key = Microsoft.Xna.Framework.Input.Keys.Enter }));
            _app.WaitUntil(() => Hero.Enabled && !Get("background").ParentGrid.Visible);
        }

        [Fact]
        public void ElevatorForbidsEatingElsewhereAllowed()
        {
            // Eating in the elevator returns false, keeps the quantity at 1 and opens a dialog. On
            // "start" eating the same apple succeeds and uses it up.
            var apple = (FoodItem)ItemManager.Instance.GetItem("apple");
            Open("elevator", 12, 10);
            _app.OnGameThread(() =>
            {
                apple.Quantity = 1;
                Assert.False(apple.Eat(Hero));
                Assert.Equal(1, apple.Quantity);
            });
            _app.WaitUntil(() => UiComponent.Instance.CurrentUiItem is Dialog);
            Open("start");
            _app.OnGameThread(() => Assert.True(apple.Eat(Hero) && apple.Quantity == 0));
        }

        [Fact]
        public void ConditionsRunTheActionsOrTheElseBranch()
        {
            // The first run finds t_key not equal to "yes", so only the else branch sets t_out.
            // After t_key is set, the same script takes the then action instead.
            InteractionContainer script = Script(@"<s>
                <condition type=""GENERAL_TEST_VARIABLE"" name=""t_key"" value=""yes""/>
                <action type=""GENERAL_VARIABLE_SET"" name=""t_out"" value=""then""/>
                <condition type=""CONDITION_ELSE""><action type=""GENERAL_VARIABLE_SET"" name=""t_out"" value=""else""/></condition>
              </s>");
            _app.OnGameThread(() =>
            {
                script.ResolveChildren(null, null);
                Assert.Equal("else", Variables.GetVarString("t_out"));
                Variables.SetVariable("t_key", "yes");
                script.ResolveChildren(null, null);
                Assert.Equal("then", Variables.GetVarString("t_out"));
            });
        }

        [Fact]
        public void MacrosOfTheMapRunThenTheCallersChildren()
        {
            Open("dlc1_03_Security_Boss");
            InteractionContainer script = Script(@"<s>
                <action type=""ADVANCED_MACRO_ACTION"" id=""t_macro""><action type=""GENERAL_VARIABLE_SET"" name=""t_after"" value=""1""/></action>
                <action type=""ADVANCED_MACRO_ACTION"" id=""missing""><action type=""GENERAL_VARIABLE_INCREMENT"" name=""t_after""/></action>
              </s>");
            _app.OnGameThread(() =>
            {
                // Adds macro t_macro to the open level's macros. The first macro action runs it,
                // setting t_in, then its own child sets t_after to 1. The action naming the
                // missing macro still runs its child, so t_after becomes 2.
                InteractionParser.Parse(Node(@"<macro id=""t_macro""><action type=""GENERAL_VARIABLE_SET"" name=""t_in"" value=""1""/></macro>"), LevelComponent.Instance.CurrentMap.Macros);
                script.ResolveChildren(null, null);
                Assert.Equal("1", Variables.GetVarString("t_in"));
                Assert.Equal("2", Variables.GetVarString("t_after"));
            });
        }

        [Fact]
        public void JavaActionsLeaveTheirChildrenToTheHook()
        {
            Open("elevator", 12, 10);
            // The SET_EATING_ALLOWED hook takes over its children, so t_hook is never set. An
            // unknown hook name falls back to running the children, so t_unknown is set.
            InteractionContainer script = Script(@"<s>
                <action type=""ADVANCED_JAVA_ACTION"" name=""SET_EATING_ALLOWED""><action type=""GENERAL_VARIABLE_SET"" name=""t_hook"" value=""ran""/></action>
                <action type=""ADVANCED_JAVA_ACTION"" name=""NO_SUCH_HOOK""><action type=""GENERAL_VARIABLE_SET"" name=""t_unknown"" value=""ran""/></action>
              </s>");
            _app.OnGameThread(() =>
            {
                script.ResolveChildren(null, null);
                Assert.False(Variables.IsVarExist("t_hook"));
                Assert.Equal("ran", Variables.GetVarString("t_unknown"));
            });
        }
    }
}
