/*
 * Shows a loading screen while game content loads on background tasks, then hands control to a
 * caller-supplied action. Initialize builds the logo and progress-bar quads and a tree of load
 * tasks. Update starts queued tasks on thread-pool Tasks, appending each finished task's
 * dependents to the queue, and separately drains a texture queue once font parsing has filled it.
 * Action and texture counters, written by the background tasks and read each frame, drive both the
 * progress bar in Draw and the completion check in Update.
 */
using System;
using System.Threading.Tasks;
using Coroutine;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using game.common;
using game.input;
using game.item;
using game.logger;
using game.sound;
using game.story;
using game.text;
using game.texture;
using game.script;
using game.zone;
using game.manager;
using game.util;
using game.interaction;
using System.Collections.Generic;
using game.effect;
using game.ninepatch;
using game.font;
using game.batch;
using game.sprite;
using System.Linq;
using System.IO;

namespace game
{
	public class LoaderComponent : MonogameDrawableComponent
	{
		private static readonly Logger Logger = LogManager.GetLogger (typeof(LoaderComponent));

		/// <summary>
		/// Maximum number of general load tasks running at once; with 1 they run strictly one after
		/// another in queue order.
		/// </summary>
		public static int THREAD_MAX = 1;

		public static int THREAD_TEXTURE_MAX = 1;

		private int _scale;

		private Matrix _worldMatrix = Matrix.Identity;

		private Matrix _projectionMatrix = Matrix.Identity;

		private Matrix _viewMatrix = Matrix.Identity;

		private BaseEffect _effectLoad;

		private Batches _batchesLoad;

		private Quad _quadFrontLoad;

		private int quadFrontWitdh = 230;

		private int quadFrontHeight = 10;

		private BaseEffect _effectLogo;

		private Batches _batchesLogo;

		private Quad _quadLogo;

		private Texture2D _textureLogo;

		private LinkedList<LoadTask> _loadTaskList = new LinkedList<LoadTask>();

		private LinkedList<LoadTask> _loadTexturesTaskList = new LinkedList<LoadTask>();

		private float _colorFloatMax = 0.4f;

		private Action _loadingDoneAction;

		private int _actionTotalCount = 0;

		private int _actionDoneCount = 0;

		private bool _textureLoadingReady = false;

		private bool _textureLoading = false;

		/// <summary>
		/// This starting value is overwritten during loading: the texture task sets it to the atlas
		/// count, font parsing adds the font count, and Update finally sets it to the texture queue
		/// length.
		/// </summary>
		private int _textureTotalCount = 54;

		private int _textureDoneCount = 0;

		private int _taskCount = 0;

		private int _taskTextureCount = 0;

		private List<TextureAtlas> _texturesToLoad = new List<TextureAtlas> ();

		private bool _playBootSound;

		private bool _playedStartup = false;

		public LoaderComponent ()
		{
		}

		public override void Initialize ()
		{
			base.Initialize ();

			// _textureLogo is read below, so it must already have been loaded by LoadContent by
			// this point.
			var width = GraphicsDevice.Viewport.Width;
			var height = GraphicsDevice.Viewport.Height;

			// Origin is at the bottom-left with Y pointing up, one unit per pixel, so quad
			// coordinates are screen pixels.
			_projectionMatrix = Matrix.CreateOrthographicOffCenter (0, width, 0, height, 0, 100000);
			_viewMatrix = Matrix.CreateLookAt (Vector3.UnitZ, -Vector3.UnitZ, Vector3.UnitY);

			_scale = DisplayManager.ComputeScale (width, height);

			_batchesLogo = new Batches ( "LoaderComponent_Logo", 1, 512, false, false, false );
			_batchesLogo.Id = "logo";
			_batchesLogo.GetTextureFunc = (quad) => _textureLogo;
			
			_quadLogo = new Quad (0, 0, -10, _textureLogo.Width, _textureLogo.Height, null, Color.White);
			_quadLogo.Scale = _scale;
			// Centred in unscaled units, for example width 1280, scale 2 and a 256-wide logo give
			// X = (640 - 256) / 2 = 192.
			_quadLogo.X = ((width / _scale) - _textureLogo.Width) / 2;
			_quadLogo.Y = ((height / _scale) - _textureLogo.Height) / 2;
			_quadLogo.ComputeVerticesPosition ();
			
			_quadLogo.Vertex1TextureCoordinates = new Vector2 (0, 1);
			_quadLogo.Vertex2TextureCoordinates = new Vector2 (1, 1);
			_quadLogo.Vertex3TextureCoordinates = new Vector2 (0, 0);
			_quadLogo.Vertex4TextureCoordinates = new Vector2 (1, 0);
			
			_batchesLoad = new Batches ( "LoaderComponent_Load", 1, 512, false, false, false );
			_batchesLoad.Id = "Load";
			_batchesLoad.SetNoTexture();

			// Only the height here lasts: Draw overwrites X, Y and Width every frame.
			_quadFrontLoad = new Quad ((width - (quadFrontWitdh * _scale)) / 2,
			                           _quadLogo.Y + quadFrontHeight * _scale,
			                           -10,
			                           quadFrontWitdh * _scale,
			                           quadFrontHeight * _scale,
			                           null,
			                           Color.Green);
			_quadFrontLoad.ComputeVerticesPosition ();


			// Root task; its dependents are queued only after this action returns, so they can
			// rely on TextureManager having loaded.
			var loadTask = new LoadTask ("Texture Load Task", () => {
				
				TextureManager.Instance.ContentManager = Game.Content;
				TextureManager.Instance.LoadContent();
				// Manual atlases are left out; the rest become texture tasks in Update once
				// _textureLoadingReady is set.
				_texturesToLoad.AddRange(TextureManager.Instance.TextureAtlases.Where(atlas => !atlas.Manual).ToList());
				_textureTotalCount = _texturesToLoad.Count;
				
			});
			
			_loadTaskList.AddLast (loadTask);
			
			// Each font adds one entry to the texture queue and one to the texture total; the
			// ready flag is set last so Update sees the full list.
			loadTask.DependentTasks.Add (new LoadTask ("Bitmap fonts parsing", () => {
				
				var list = BitmapFontsManager.Instance.GetFontList();
				_textureTotalCount += list.Length;
				foreach(string name in list) {
					var fontName = name;
					var bitmapFontData = BitmapFontsManager.Instance.LoadFontContent(Game.Content, fontName);
					_loadTexturesTaskList.AddLast(new LoadTask ("Bitmap fonts texture load", () => {
						var textureAtlaspath = Path.Combine("fonts", "_" + fontName);
						Logger.Info("adding font texture to load : {0}", textureAtlaspath);
						bitmapFontData.Atlas.Texture = TextureManager.Instance.LoadTexture(textureAtlaspath);
					}));
		        }

				_textureLoadingReady = true;
		    }));


		    loadTask.DependentTasks.Add (new LoadTask ("Zones load content", () => {

				ZoneManager.Instance.LoadContent(Game.Content);

			}));

			var loadTextures = new LoadTask ("Texture Pack load content", () => {
				TexturePackManager.Instance.LoadContent(Game.Content);
			});

			// Items are parsed only after the texture pack has loaded.
			loadTextures.DependentTasks.Add (new LoadTask ("Items parsing", () => {
				ItemManager.Instance.ParseItems ();
			}));

			loadTask.DependentTasks.Add(loadTextures);

			var ninepatchTask = new LoadTask ("Ninepatch parsing", () => {
				NinepatchManager.Instance.ParseNinepatches();
			});

			// Ninepatches are loaded only after they have been parsed.
			ninepatchTask.DependentTasks.Add (new LoadTask ("Ninepatch load ninepatchs", () => {
				NinepatchManager.Instance.LoadAllNinepatches();
			}));

			loadTask.DependentTasks.Add(ninepatchTask);


			// These top-level tasks sit behind the root; with THREAD_MAX at 1 they run after the
			// root but before its dependents, which are appended to the tail.
			_loadTaskList.AddLast (new LoadTask ("Sound Music load content", () => {
				SoundMusicComponent.Instance.LoadContent (Game.Content);
			}));
			
			_loadTaskList.AddLast (new LoadTask ("Story parsing", () => {
				StoryManager.Instance.ParseStories ();
			}));
			
			_loadTaskList.AddLast (new LoadTask ("Global Macros parsing", () => {
				InteractionMacro.ParseGlobalMacros ();
			}));
			
			_loadTaskList.AddLast (new LoadTask ("Text bundles init", () => {
				TextManager.Instance.InitBundles ();
			}));

			// The total is counted once over the whole tree, before any task runs, so later
			// appends of dependents do not change it.
			CountLoadTasks (_loadTaskList);
			
			Logger.Debug ( "Counted {0} actions to perform", _actionTotalCount);
		}

		/// <summary>
		/// Walks the task tree depth-first, counting only tasks that have an action.
		/// </summary>
		private void CountLoadTasks( IEnumerable<LoadTask> loadTasks ) {
			foreach (LoadTask loadTask in loadTasks) {
				if(loadTask.Action != null) {
					++_actionTotalCount;
				}
				
				CountLoadTasks(loadTask.DependentTasks);
			}
		}

		protected override void LoadContent ()
		{
			base.LoadContent ();
			
			_effectLoad = new BaseEffect ( "effect1", Game.Content.Load<Effect> ( string.Format ( "{0}/{1}", EffectManager.BasePath, "LoadEffect" ) ) );
			_effectLogo = new BaseEffect ( "effect2", Game.Content.Load<Effect> ( string.Format ( "{0}/{1}", EffectManager.BasePath, "LoadEffect2" ) ) );
			_textureLogo = Game.Content.Load<Texture2D> ( string.Format ( "{0}/atlas/loading{1}", SettingsGlobal.ContentDirectory, RandomUtil.Random (2) ) );

			MouseManager.Instance.LoadCursors();

			// The boot sound sequence in Update runs only when sound is enabled.
			if (SoundMusicComponent.DISABLED == false) {
				_playBootSound	= true;
			}
		}

		public override void Update (GameTime gameTime)
		{
			base.Update (gameTime);

			// First frame plays the startup sound; once its channel falls silent the drive sound
			// starts and the flag is cleared, so neither repeats.
			if (_playBootSound) {
				if(_playedStartup == false) {
					var sound = new SoundFx ("startup", "computerstartup.ogg") {
						MaxVolume = 0.3f
					};
					SoundMusicComponent.Instance.SoundPlayer.Play (sound, null, "startup", 0, null);
					_playedStartup = true;
				}
				else if( SoundMusicComponent.Instance.IsSoundChannelPlaying("startup") == false ) {
					var sound = new SoundFx ("startup", "259292__mrauralization__floppy-disk-drive-read.ogg") {
						MaxVolume = 0.3f
					};
					SoundMusicComponent.Instance.SoundPlayer.Play (sound, null, "boot", -1, null);
					_playBootSound = false;
				} 
			}
			
			// At most one task is started per frame; the slot is given back by the task itself
			// when it finishes.
			if (_taskCount < THREAD_MAX && _loadTaskList.Count > 0) {
				++_taskCount;
				Logger.Debug ( "Adding new task {0}/{1}", _taskCount, THREAD_MAX);
				var loadTask = _loadTaskList.First.Value;
				_loadTaskList.RemoveFirst ();
				var task = new Task (() => {
					if (loadTask.Action != null) {
						Logger.Debug ("Invoking load task : {0}", loadTask.Name);
						// A failing action is logged and counted as done, so the loader goes on
						// instead of waiting forever on its count and slot.
						try {
							loadTask.Action.Invoke ();
						} catch (Exception e) {
							Logger.Error (e, "Error in load task : {0}", loadTask.Name);
						}
					}
					// This is counted even when Action is null, unlike in CountLoadTasks, which
					// skips null actions; so a null-action task would push the done count past the
					// total.
					++_actionDoneCount;
					Logger.Debug ("Task done adding {0} dependent tasks", loadTask.DependentTasks.Count);
					// Dependents go to the tail, so the tree is run breadth-first.
					foreach(LoadTask dependentTask in loadTask.DependentTasks) {
						_loadTaskList.AddLast(dependentTask);
					}
					--_taskCount;
				});
				task.Start ();
			}
			
			// Runs once, after the atlas list exists and fonts are parsed. AddFirst puts atlas
			// tasks ahead of the font tasks, in reverse list order.
			if (_texturesToLoad.Count > 0 && _textureLoadingReady && !_textureLoading) {
				_textureLoading = true;
				Logger.Debug ( "Loading {0} textures", _textureTotalCount);
				_texturesToLoad.ForEach(atlas => {
					_loadTexturesTaskList.AddFirst(new LoadTask("Textures loading", () => {
						TextureManager.Instance.LoadTexture(atlas);
					}));
				});
				Logger.Info ( "Total Loading {0} tasks", _loadTexturesTaskList.Count);
				// The total becomes atlases plus fonts, for example 40 atlases and 3 fonts give
				// 43.
				_textureTotalCount = _loadTexturesTaskList.Count;
			}
			
			// Same single-slot pattern as the general queue, gated on the block above having run.
			if (_textureLoading && _taskTextureCount < THREAD_TEXTURE_MAX && _loadTexturesTaskList.Count > 0) {
				++_taskTextureCount;
				Logger.Debug ( "Adding new texture task {0}/{1}", _taskTextureCount, THREAD_TEXTURE_MAX);
				var loadTask =_loadTexturesTaskList.First.Value;
				_loadTexturesTaskList.RemoveFirst();
				var task = new Task ( () => {
					if(loadTask.Action != null) {
						Logger.Info ("Invoking load task : {0}", loadTask.Name);
						try {
							loadTask.Action.Invoke();
						} catch (Exception e) {
							Logger.Error (e, "Error in load task : {0}", loadTask.Name);
						}
					}
					// Counted even when the action threw, so a failed texture still lets loading
					// finish.
					++_textureDoneCount;
					Logger.Info ("Texture loaded {0}/{1}", _textureDoneCount, _textureTotalCount);
					--_taskTextureCount;
				});
				task.Start();
			}
			
			// The action is cleared before it is invoked so it runs only once; then the component
			// stops updating and drawing. Without an action set, the loader stays on this screen.
			if (_textureDoneCount == _textureTotalCount && _actionDoneCount == _actionTotalCount && _loadingDoneAction != null) {
				SoundMusicComponent.Instance.SoundPlayer.StopAllSounds();
				Logger.Info ( "Finished loading, invoking start action" );
				var action = _loadingDoneAction;
				_loadingDoneAction = null;
				action.Invoke();
				
				Enabled = false;
				Visible = false;
				return;
			}

			// The logo batch is rebuilt here each frame and drawn in Draw.
			_batchesLogo.Clear();

			_batchesLogo.AddQuad(_quadLogo, false);

			_batchesLogo.Finish();
		}

		public override void Draw (GameTime gameTime)
		{
			base.Draw (gameTime);

			// The +1 keeps the bar from starting empty; for example 5 of 10 actions and 20 of 43
			// textures give 26 / 53, about 0.49.
			var progress = (float) (_actionDoneCount + _textureDoneCount + 1) / (float) (_actionTotalCount + _textureTotalCount);

			// Background green rises from 0.02 towards 0.42 as progress grows.
			GraphicsDevice.Clear ( new Microsoft.Xna.Framework.Color( 0.02f, 0.02f + (_colorFloatMax * progress), 0.02f ) );
			GraphicsDevice.DepthStencilState = DepthStencilState.None;
			GraphicsDevice.BlendState = BlendState.AlphaBlend;
			GraphicsDevice.SamplerStates[0] = SamplerState.PointClamp;
			
			_effectLoad.WorldMatrix = _worldMatrix;
			_effectLoad.ProjectionMatrix = _projectionMatrix;
			_effectLoad.ViewMatrix = _viewMatrix;
			_effectLoad.ViewportWidth = GraphicsDevice.Viewport.Width;
			_effectLoad.ViewportHeight = GraphicsDevice.Viewport.Height;

			_batchesLoad.Clear();
			
			// The bar is added twice: a red copy shifted 2 * scale pixels right, then the green
			// one at X 0; with depth testing off the later quad covers the earlier, leaving a red
			// strip past the green end.
			var width = GraphicsDevice.Viewport.Width * progress;
			_quadFrontLoad.Width = width;
			_quadFrontLoad.X = _scale * 2;
			// Y 0 is the bottom edge under this projection.
			_quadFrontLoad.Y = 0;
			_quadFrontLoad.SetVerticesColor(new Color ( 255, 0, 0 ) );
			_quadFrontLoad.ComputeVerticesPosition();
			_quadFrontLoad.ComputeTextureCoordinates();

			_batchesLoad.AddQuad(_quadFrontLoad, false);
			
			_quadFrontLoad.X = 0;
			_quadFrontLoad.ComputeVerticesPosition();
			_quadFrontLoad.SetVerticesColor(new Color ( 127, 255, 0 ) );

			_batchesLoad.AddQuad(_quadFrontLoad, false);
			_batchesLoad.Draw(GraphicsDevice, _effectLoad);
			
			_effectLogo.WorldMatrix = _worldMatrix;
			_effectLogo.ProjectionMatrix = _projectionMatrix;
			_effectLogo.ViewMatrix = _viewMatrix;
			_effectLogo.ViewportWidth = GraphicsDevice.Viewport.Width;
			_effectLogo.ViewportHeight = GraphicsDevice.Viewport.Height;

			_batchesLogo.Draw(GraphicsDevice, _effectLogo );
		}

		public override void Reset ()
		{

		}
		
		/// <summary>
		/// Must be set for Update's completion check to pass.
		/// </summary>
		public void SetLoadingDoneAction (Action action)
		{
			_loadingDoneAction = action;
		}
	}

	/// <summary>
	/// One node of the load tree: Action may be null, and DependentTasks are queued only after this
	/// task finishes.
	/// </summary>
	public class LoadTask {
		public string Name;

		public Action Action;
		public List<LoadTask> DependentTasks = new List<LoadTask> ();

		public LoadTask (string name, Action action)
		{
			Name = name;
			Action = action;
		}
	}
}
