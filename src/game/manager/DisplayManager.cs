/*
 * Tracks the game window and graphics device and derives an integer pixel scale that fits a
 * virtual area 255 units high, with a 16:10 width, into the current viewport. The constructor
 * stores itself in the static Instance and captures the window bounds; the scale stays 1 until
 * Resize is called with non-empty bounds. Static helpers list the display modes of every adapter
 * and pick a mode that matches a requested size, with fallbacks. ChangeDisplay writes the
 * preferred back buffer size and fullscreen state to the GraphicsDeviceManager, applies them and
 * forces a game resize only when something differs.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using game.common;
using game.logger;

namespace game.manager;

public class DisplayManager
{
    private static readonly Logger Logger = LogManager.GetLogger(typeof(DisplayManager));

    /// <summary>
    /// Assigned by the constructor, so it refers to the most recently constructed manager.
    /// </summary>
    public static DisplayManager Instance;
    /// <summary>
    /// Height of the virtual area in scale units; ComputeScale derives the virtual width from it as
    /// 255 * 16 / 10 = 408.
    /// </summary>
    public static int VIRTUAL_HEIGHT = 255; 
	
    public GraphicsDeviceManager GraphicsDeviceManager {get; private set;}
    public GameWindow GameWindow {get; private set;}
    public Game Game {get; private set;}
    
    private Rectangle _windowFrame;
    public int Scale{get { return _scale; }}
    public int UiScale{get { return _uiScale; }}
    public Rectangle WindowFrame{get { return _windowFrame; }}

    /// <summary>
    /// Starts at 1 and changes only in Resize with non-empty bounds; _uiScale is always set to the
    /// same value there.
    /// </summary>
    private int _scale = 1;
    private int _uiScale = 1;

    public DisplayManager(Game game, GraphicsDeviceManager graphicsDeviceManager)
    {
        Game = game;
        GameWindow = game.Window;
        GraphicsDeviceManager = graphicsDeviceManager;
        Instance = this;
        // Passing Rectangle.Empty records the window frame but skips the scale computation, so
        // Scale and UiScale remain 1 after construction.
        Resize(Rectangle.Empty);
    }

    public void Resize(Rectangle windowClientBounds)
    {
        // The frame always comes from the window's own client bounds; the argument only decides
        // whether the scale is recomputed.
        _windowFrame = GameWindow.ClientBounds;
        if (!windowClientBounds.IsEmpty)
        {
            // The scale is taken from the viewport size, not from the rectangle passed in.
            _scale = ComputeScale(GraphicsDeviceManager.GraphicsDevice.Viewport.Width, GraphicsDeviceManager.GraphicsDevice.Viewport.Height);
            _uiScale = _scale;
        }
    }

    public void LogParameters()
    {
        Logger.Info("Current Graphics Parameters : ");
        Logger.Info(" - HardwareModeSwitch : {0}", GraphicsDeviceManager.HardwareModeSwitch);
        Logger.Info(" - IsFullScreen : {0}", GraphicsDeviceManager.IsFullScreen);
        Logger.Info(" - PreferMultiSampling : {0}", GraphicsDeviceManager.PreferMultiSampling);
        Logger.Info(" - SynchronizeWithVerticalRetrace : {0}", GraphicsDeviceManager.SynchronizeWithVerticalRetrace);
        Logger.Info(" - Default BackBuffer Size : {0}x{1}", GraphicsDeviceManager.DefaultBackBufferWidth, GraphicsDeviceManager.DefaultBackBufferHeight);
        Logger.Info(" - Preferred BackBuffer Size : {0}x{1}", GraphicsDeviceManager.PreferredBackBufferWidth, GraphicsDeviceManager.PreferredBackBufferHeight);
        Logger.Info(" - Viewport : {0}x{1}", GraphicsDeviceManager.GraphicsDevice.Viewport.Width, GraphicsDeviceManager.GraphicsDevice.Viewport.Height);
    }

    /// <summary>
    /// Takes the smaller of the height fit and the width fit, each clamped to at least 1. Example
    /// for 1920x1080: height fit 1080 / 255 = 4.235, width fit 1920 / 408 = 4.706, smaller is
    /// 4.235, result 4. A 320x200 screen gives fits below 1, both clamped to 1, result 1.
    /// </summary>
    public static int ComputeScale(int width, int height)
    {
        Logger.Debug("Computing best zoom for height {0} for resolution {1}x{2}", VIRTUAL_HEIGHT, width, height);
	    float heightZoom = height / (float)VIRTUAL_HEIGHT;
	    heightZoom = heightZoom < 1 ? 1 : heightZoom;
	    Logger.Debug("Accurate zoom for height is {0}", heightZoom);
	    // VIRTUAL_HEIGHT * 16 is integer math (4080), then dividing by 10f gives 408.0 as a float.
	    float virtualWidth = VIRTUAL_HEIGHT * 16 / 10f;

	    Logger.Debug("Computing best zoom for width {0} for resolution {1}x{2}", virtualWidth, width, height);
	    float widthZoom = (width) / virtualWidth;
	    widthZoom = widthZoom < 1 ? 1 : widthZoom;
	    Logger.Debug("Accurate zoom for width is {0}", widthZoom);

	    // The fit is rounded down, so the virtual area never overflows the screen: a fit of 2.6
	    // becomes 2.
	    int zoom = (int) Math.Floor(heightZoom <= widthZoom ? heightZoom : widthZoom);
	    Logger.Info("Computed scale : {0}", zoom);
	    return zoom;
    }
    
    /// <summary>
    /// Returns "WxH" strings for every supported mode of every adapter, in adapter order and
    /// without removing duplicates; log = false only silences the logging.
    /// </summary>
    public static List<string> ListScreenResolutions(bool log = true)
    {
        List<string> result = new List<string>();
        if (log)
        {
            Logger.Info("Listing Screens resolutions");
        }
        int screenIndex = 0; 
        foreach (GraphicsAdapter graphicsAdapter in GraphicsAdapter.Adapters)
        {
            if (log){
                Logger.Info("Screen #{0} {1}(default:{2})", screenIndex, graphicsAdapter.Description, graphicsAdapter == GraphicsAdapter.DefaultAdapter);
            }
            if (log){
                Logger.Info("> Current display mode : {0}x{1}", graphicsAdapter.CurrentDisplayMode.Width, graphicsAdapter.CurrentDisplayMode.Height);
            }
            foreach (DisplayMode mode in graphicsAdapter.SupportedDisplayModes)	{
                string resLine = $"{mode.Width}x{mode.Height}";
                if (log){
                    Logger.Info("- {0}", resLine);
                }
                result.Add(resLine);
            }
            screenIndex++;
        }
        return result;
    }
    
    /// <summary>
    /// Returns the first supported mode with exactly the requested size. Otherwise a windowed
    /// request falls back to a smaller mode listed before the current one, and a fullscreen request
    /// falls back to the last listed mode; the current mode is the final fallback.
    /// </summary>
    public static DisplayMode ValidateSettingsDisplay(int width, int height, bool windowed)
    {
        DisplayMode result = null;
        Logger.Info("Finding closest compatible display mode for {2} {0}x{1}", width, height, windowed ? "windowed" : "fullscreen");
        // With a single adapter it is used directly; with several, the default adapter is queried.
        GraphicsAdapter graphicsAdapter = GraphicsAdapter.Adapters.Count == 1 ? GraphicsAdapter.Adapters[0] : GraphicsAdapter.DefaultAdapter;
        foreach (DisplayMode mode in graphicsAdapter.SupportedDisplayModes){
            Logger.Info(" - Testing mode {0}x{1} ({2})  - result : {2}", mode.Width, mode.Height, (mode.Width == width && mode.Height == height));
            if (mode.Width == width && mode.Height == height)
            {
                Logger.Info(" - > using validated mode {0}x{1} ({2})", mode.Width, mode.Height, mode);
                result = mode;
                break;
            }
        }
        if (result == null)
        {
            Logger.Info(" > No compatible display mode found - using default settings");
            if (windowed)
            {
                Logger.Info("> Windowed mode : defaulting to the best resolution under the current one");
                DisplayMode previousWinMode = null;
                foreach (DisplayMode mode in graphicsAdapter.SupportedDisplayModes) {
                    // Modes are walked in enumeration order until the current mode is reached;
                    // previousWinMode holds the latest mode seen before it that is strictly
                    // smaller in both dimensions, or the current mode itself if none was. Example:
                    // current 1920x1080, list 1280x720, 1600x900, 1920x1080 gives 1600x900. If the
                    // current mode never appears, result stays null.
                    if (mode.Equals(graphicsAdapter.CurrentDisplayMode))
                    {
                        result = previousWinMode ?? mode;
                        break;
                    }
                    if (mode.Height < graphicsAdapter.CurrentDisplayMode.Height && mode.Width <  graphicsAdapter.CurrentDisplayMode.Width)
                    {
                        previousWinMode = mode;
                    }
                }
            }
            else
            {
                Logger.Info("> Fullscreen mode : defaulting to the current mode : {0}", graphicsAdapter.CurrentDisplayMode);
                // Starting from the current mode covers an adapter with no listed modes; whenever
                // any mode is listed, lastMode ends as the final enumerated mode instead.
                DisplayMode lastMode = graphicsAdapter.CurrentDisplayMode;
                foreach (DisplayMode mode in graphicsAdapter.SupportedDisplayModes) {
                    lastMode = mode;
                }
                result = lastMode;
            }
        }
        // Reached in windowed mode when the current display mode was not found in the supported
        // list.
        if (result == null)
        {
            result = graphicsAdapter.CurrentDisplayMode;
        }
        return result;
    }
    
    /// <summary>
    /// Compares each requested value with the GraphicsDeviceManager's current settings so that an
    /// identical request changes nothing and only logs.
    /// </summary>
    public void ChangeDisplay(bool fullscreen, int width, int height) {
	    Logger.Info("Changing display to {0} {1}x{2}", fullscreen ? "fullscreen" : "windowed", width, height);
	    LogParameters();
	    bool toggleApplyGraphicsChanges = false;
	    bool hasGameResized = false;

        //flags for loggin
	    bool hasChangedGraphics = false;
	    bool hasChangedWindow = false;

	    //did -w -h change => resolution change
	    if (GraphicsDeviceManager.PreferredBackBufferWidth != width || GraphicsDeviceManager.PreferredBackBufferHeight != height){
		    // A size change marks both that ApplyChanges is needed and that the game must be
		    // resized afterwards.
		    GraphicsDeviceManager.PreferredBackBufferWidth = width;
		    GraphicsDeviceManager.PreferredBackBufferHeight = height;
		    toggleApplyGraphicsChanges = true;
		    hasChangedGraphics = true;

	    }

	    //did -f argument flip change switch between fullscreen / windowed mode?
	    if (GraphicsDeviceManager.IsFullScreen != fullscreen) {
            Logger.Info("Toggling fullscreen/windowed");
		    GraphicsDeviceManager.ToggleFullScreen();
		    // Clearing this flag skips the separate ApplyChanges call below when the fullscreen
		    // state was toggled here; hasChangedWindow still reports the change.
		    toggleApplyGraphicsChanges = false;
		    hasChangedWindow = true;
	    } else if (hasChangedGraphics && GraphicsDeviceManager.IsFullScreen) {
		    // Reached only when the size changed while staying fullscreen: the device is dropped
		    // to windowed for the ApplyChanges below, and the toggle back to fullscreen is queued
		    // on the game to run later.
		    GraphicsDeviceManager.IsFullScreen = false;
		    //if IsFullScreen was true, we'll wait for the resize event to have passed to switch back to fullscreen
		    //may not be compatible with very old monogames ? was adapted from Myra : 
		    //https://github.com/rds1983/Myra/issues/187#issuecomment-916957824
            Game.QueueAction(() => {
			    GraphicsDeviceManager.ToggleFullScreen();
		    });
	    }

	    //apply display changes
	    if (toggleApplyGraphicsChanges)
	    {
            Logger.Info("Applying graphic changes");
		    GraphicsDeviceManager.ApplyChanges();
		    hasChangedWindow = true;
	    }

	    //resize the game
	    if (hasChangedGraphics)
	    {
            Logger.Info("Triggering game resize");
		    // Runs only when the preferred size changed; a pure fullscreen toggle with the same
		    // size does not force a resize.
		    Game.ForceResize();
		    hasGameResized = true;
	    }

	    // Either flag is enough to log the new parameters after the change.
	    if (hasChangedWindow | hasGameResized)
	    {
		    Logger.Info("Changed display done :");
            LogParameters();
	    }
	    else {
		    Logger.Info("Changed display not done, parameters are identical");
	    }
    }
}
