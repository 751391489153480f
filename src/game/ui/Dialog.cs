/*
 * Shows a text box with an optional title tab, side icon and center image, and pages its text a
 * few lines at a time. Setup stores the content. Display applies theme colors and visibility, then
 * blocks input briefly. Update lays out the children each frame and then acts on queued input. The
 * key, mouse, gamepad and touch listeners mostly raise flags that Update later turns into a reveal
 * finish, a page step or a single close-callback call. A timed dialog ignores input until its
 * timer runs out and then closes itself, and a new center image cross-fades in from the previous
 * dialog's image.
 */
using System;
using game.font;
using game.input;
using game.logger;
using game.setting;
using game.texture;
using game.text;
using game.ninepatch;
using game.util;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace game.ui
{
	public class Dialog : UiItem
	{
		private static readonly Logger Logger = LogManager.GetLogger(typeof(Dialog));

		/// <summary>
		/// Milliseconds that input stays blocked after each accepted input; Update counts
		/// timeBeforeInputable down from this before re-enabling input.
		/// </summary>
		public static readonly int InputBlockTime = 100;

		protected static readonly int DefaultZ = 1;
		/// <summary>
		/// Visible text lines per page; sets both the box height and the step of every scroll.
		/// </summary>
		public static readonly int DefaultLineCount = 3;
		protected static readonly int TitleOffset = 38;
		protected static readonly int DialogWidth = 348;
		protected static readonly int DialogHeightOffset = 0;
		/// <summary>
		/// Y of the text box inside the container; Update resets it to this each frame.
		/// </summary>
		protected static readonly int DefaultBorderOffset = 16;

		protected string text;
		protected string title;
		protected bool leftIcon;
		protected bool rightIcon;

		protected DialogTheme theme;

		protected readonly Ninepatch dialogNinePatch;
		protected readonly Image borderLine;
		protected readonly BitmapText textBitmapText;
		protected readonly Ninepatch titleNinepatch;
		protected readonly BitmapText titleBitmapText;
		protected readonly ImageButton arrowDownDetail;
		protected readonly ImageButton arrowUpDetail;
		protected Image image;
		/// <summary>
		/// The previous image holds the prior dialog's center image during the cross-fade; both
		/// offsets are [x, y] pairs added to the centered position in Update.
		/// </summary>
		protected Image centerImagePrevious;
		protected int [] centerImagePreviousOffset;
		public Image centerImageCurrent;
		public int [] centerImageCurrentOffset;
		/// <summary>
		/// Set by OnInputDown and OnInputUp and cleared in Update, so several inputs in one frame
		/// collapse into a single handled step.
		/// </summary>
		protected bool inputDownFlag;
		protected bool inputUpFlag;

		/// <summary>
		/// Cleared once fast-forward has fired the close callback; Setup turns it back on.
		/// </summary>
		protected bool CanFastForward = true;

		/// <summary>
		/// Recomputed at the start of every Update from the long-press state, so it only holds for
		/// the current frame.
		/// </summary>
		private bool _fastForward;

		protected int timerClose;
		/// <summary>
		/// Counts down from the Setup timer. While it is above zero the dialog ignores input, and
		/// reaching zero closes it. A timer of zero or less means no auto-close.
		/// </summary>
		protected int remainingTimeBeforeClose;

		/// <summary>
		/// Built from the Unix time in milliseconds during Setup; used only in debug log messages.
		/// </summary>
		protected string dialogId;

		/// <summary>
		/// Source of the center image to fade from; Hide clears it.
		/// </summary>
		protected Dialog previousDialog;

		/// <summary>
		/// Counts down from fadeCenterImagesTimer (500 ms) while the center images cross-fade; zero
		/// means no fade is pending.
		/// </summary>
		protected int remainingFadeCenterImagesTimer;
		protected readonly int fadeCenterImagesTimer = 500;

		protected Action closeCallback;
		protected Action displayCallback;

		// the amount of time before input is accepted again
		protected int timeBeforeInputable;

		/// <summary>
		/// Starts hidden and not inputable. Builds the children, sizes the text box to
		/// DefaultLineCount lines, places the scroll arrows and installs a listener for every input
		/// device.
		/// </summary>
		public Dialog() : base("dialog-container", 0, UiComponent.Instance.ScreenUiHeight, DefaultZ, UiComponent.Instance.ScreenUiWidth, UiComponent.Instance.ScreenUiHeight, 1, false)
		{
			this.Visible = false;
			this.Inputable = false;

			UpdateGeometry(0);

			this.centerImagePrevious = new Image("image-previous-center-dialog", null, 0, 0, DefaultZ);
			this.AddChildComponent(this.centerImagePrevious);

			this.centerImageCurrent = new Image("image-current-center-dialog", null, 0, 0, DefaultZ);
			this.AddChildComponent(this.centerImageCurrent);

			this.dialogNinePatch = new Ninepatch("ninepatch-dialog", NinepatchManager.Instance.GetNinepatchData("ui_dialog2_main"), 0, 0, DefaultZ, 0, 0, false);
			this.AddChildComponent(this.dialogNinePatch);

			this.borderLine = new Image("line", TextureManager.Instance.GetTexture("ui_dialog2_border"), 0, 0, 0);
			this.AddChildComponent(this.borderLine);

			this.image = new Image("image-dialog", null, 0, 0, DefaultZ);
			this.AddChildComponent(this.image);

			this.textBitmapText = new BitmapText("text-dialog", BitmapFontsManager.Instance.GetFont(), "", 0, 0, DefaultZ, 0, 0, false);
			// The body text is a child of the box nine-patch, whose ContentItem size Display uses
			// to size it.
			this.dialogNinePatch.AddChildComponent(this.textBitmapText);

			this.titleNinepatch = new Ninepatch("ninepatch-title-dialog", NinepatchManager.Instance.GetNinepatchData("ui_dialog2_tab"), 0, 0, DefaultZ, 0, 0, true);
			this.AddChildComponent(this.titleNinepatch);

			this.titleBitmapText = new BitmapText("text-title-dialog", BitmapFontsManager.Instance.GetBoldFont(), "", 0, 0, DefaultZ, 0, 0, false);
			this.titleBitmapText.SingleLine = true;

			if (BitmapFontsManager.Instance.IsCJK())
			{
				// CJK fonts get CjkDialogColor for the title instead of a theme color; Display
				// makes the same choice again.
				this.titleBitmapText.ColorSet(CjkDialogColor);
			}

			this.titleNinepatch.AddChildComponent(this.titleBitmapText);

			this.dialogNinePatch.Width = DialogWidth;
			this.dialogNinePatch.X = 0;
			// The box fits exactly DefaultLineCount lines plus the nine-patch's top and bottom
			// insets. For example, a 12-unit font with insets 8 and 6 gives 3*12 + 8 + 6 + 0 = 50.
			int height = DefaultLineCount * textBitmapText.Font.UiHeight +
			             dialogNinePatch.NinepatchData.InsetTop + dialogNinePatch.NinepatchData.InsetBottom +
			             DialogHeightOffset;
			this.dialogNinePatch.Y = DefaultBorderOffset;
			this.dialogNinePatch.Height = height;
			this.dialogNinePatch.UpdateGeometry(0);

			this.arrowDownDetail = new ImageButton("arrow-down-" + Id, TextureManager.Instance.GetTexture("ui_dialog_arrow_down"), Color.White, Color.DarkOrange, Color.DarkOrange, 0, 0, DefaultZ);
			AddChildComponent(arrowDownDetail);
			// Initial arrow placement only; Update repositions each arrow whenever it is visible.
			this.arrowDownDetail.X = (this.Width - this.arrowDownDetail.Width) / 2;
			this.arrowDownDetail.Y = -Height + arrowDownDetail.Height;
			this.arrowDownDetail.UpdateGeometry(0);
			this.arrowDownDetail.Visible = false;

			this.arrowUpDetail = new ImageButton("arrow-up-" + Id, TextureManager.Instance.GetTexture("ui_dialog_arrow_up"), Color.White, Color.DarkOrange, Color.DarkOrange, 0, 0, DefaultZ);
			this.AddChildComponent(this.arrowUpDetail);
			this.arrowUpDetail.X = (this.Width - this.arrowUpDetail.Width) / 2;
			this.arrowUpDetail.Y = this.dialogNinePatch.Y;
			this.arrowUpDetail.UpdateGeometry(0);
			this.arrowUpDetail.Visible = false;

			// Clicking an arrow scrolls at once instead of going through the input flags, then
			// blocks input for InputBlockTime.
			this.arrowDownDetail.Callback = () => {
				ScrollDown();

				// ignore user input for a given amount of time
				Inputable = false;
				this.timeBeforeInputable = InputBlockTime;
			};
			this.arrowUpDetail.Callback = () => {
				ScrollUp();

				// ignore user input for a given amount of time
				Inputable = false;
				this.timeBeforeInputable = InputBlockTime;
			};

			this.KeyListener = new KeyAdapter {
            	KeyPressedAction = (e) => {
            		// Auto-repeat events are ignored, so holding a key does not page through the
            		// text.
            		if(this.Inputable && ! e.Consumed && ! e.AutoRepeat)
            		{
            			// The up binding or the Up arrow key scrolls back one page.
            			if(InputComponent.KEY_UP.IsTriggeredFor(e) || e.Key == Keys.Up)
            			{
            				this.OnInputUp();
            				e.Consumed = true;
            			}
            			else if(e.Key == Keys.Space || e.Key == Keys.Enter || e.Key == Keys.Back || InputComponent.KEY_INTERACT.IsTriggeredFor(e))
            			{
            				// Space, Enter, Back or the interact binding advance the dialog:
            				// finish the reveal, go to the next page, or close.
            				this.OnInputDown();
            				e.Consumed = true;
            			}
            			else if(InputComponent.KEY_DOWN.IsTriggeredFor(e))
                        {
            				// The down binding only pages. It never closes the dialog, because it
            				// acts only while text remains below.
            				if(textBitmapText != null && textBitmapText.HasTextDown)
                        	{
            					this.OnInputDown();
                            	e.Consumed = true;
            				}
            			}
            			else if(e.Key == Keys.Escape || e.Key == Keys.Back)
                        {
            				// Escape advances only on the last page and leaves the event
            				// unconsumed, so no input block follows it.
            				if(!textBitmapText.HasTextDown)
                        	{
            					this.OnInputDown();
                    		}
            			}

            			if(e.Consumed)
            			{
            				// ignore user input for a given amount of time
			                Inputable = false;
			                this.timeBeforeInputable = InputBlockTime;
            			}
            		}
            	}
            };

            this.MouseListener = new MouseAdapter
            {
            	MouseScrolledAction = (evnt) => {
            		// A positive scroll delta scrolls up and a negative one advances; a zero delta
            		// still starts the input block.
            		if(evnt.ScrollVDiff > 0)
            		{
            			this.OnInputUp();
            		}
            		else if(evnt.ScrollVDiff < 0)
            		{
            			this.OnInputDown();
            		}

            		// ignore user input for a given amount of time
	                Inputable = false;
	                this.timeBeforeInputable = InputBlockTime;
            	},
            	MouseClickedAction = (evnt) => {
            		if(Inputable)
					{
						// Clicks on an arrow are left to that arrow's own callback, which scrolls
						// directly.
						if(! this.arrowDownDetail.IsMouseOver() && ! this.arrowUpDetail.IsMouseOver())
						{
							this.OnInputDown();
						}

						// ignore user input for a given amount of time
						Inputable = false;
						this.timeBeforeInputable = InputBlockTime;
					}
            	}
            };

            this.GamepadListener = new GamepadAdapter
            {
                ButtonPressedAction = (gamepadEvent) => {
                	if(! gamepadEvent.AutoRepeat)
                	{
                		// Only recognised buttons start the input block.
                		bool inputIsOk = false;
	                    if(InputComponent.BUTTON_UP.IsTriggeredFor(gamepadEvent))
	                    {
	                        this.OnInputUp();
	                        inputIsOk = true;
	                    }
	                    else if(InputComponent.BUTTON_UI_SELECT.IsTriggeredFor(gamepadEvent))
	                    {
	                        this.OnInputDown();
	                        inputIsOk = true;
	                    }
	                    else if(InputComponent.BUTTON_DOWN.IsTriggeredFor(gamepadEvent))
	                    {
	                    	if(textBitmapText != null && textBitmapText.HasTextDown)
	                    	{
	                        	this.OnInputDown();
	                        	inputIsOk = true;
	                    	}
	                    }

	                    if(inputIsOk)
	                    {
		                	// ignore user input for a given amount of time
			                Inputable = false;
			                this.timeBeforeInputable = InputBlockTime;
		                }
		            }
                }
            };

            TouchListener = new TouchAdapter
            {
            	TouchScrolledAction = (evnt) => {
            		if(evnt.ScrollVDiff > 0)
            		{
            			this.OnInputUp();
            		}
            		else if(evnt.ScrollVDiff < 0)
            		{
            			this.OnInputDown();
            		}

            		// ignore user input for a given amount of time
	                Inputable = false;
	                this.timeBeforeInputable = InputBlockTime;
            	},
            	TouchReleasedAction = (evnt) => {
            		// Every touch release advances the dialog.
            		OnInputDown();

            		// ignore user input for a given amount of time
		            Inputable = false;
		            this.timeBeforeInputable = InputBlockTime;
            	}
            };
		}

		/// <summary>
		/// Prepares content for the next Display and shows nothing by itself. timer is in
		/// milliseconds, with zero meaning no auto-close. displayCallback runs at the end of
		/// Display, and closeCallback runs at most once when the dialog closes.
		/// </summary>
		public void Setup(DialogTheme theme, string title, string text, Texture iconTexture, Texture imageTexture, int[] imageOffset, bool leftIcon, bool rightIcon, int timer, Dialog previousDialog, Action displayCallback, Action closeCallback)
		{
			this.dialogId = string.Format("dialog_{0}", TimeUtil.ToUnixTimeMilliseconds());

			Logger.Debug("setup message with text : {0} for dialog {1}", text, this.dialogId);

			this.theme = theme;

			this.title = title;
			this.text = text;
			this.image.Texture = iconTexture;
			// A cross-fade starts only when the previous dialog had a center image and it is a
			// different Texture instance; the object casts force a reference comparison. Two
			// dialogs sharing one texture therefore keep it steady with no fade.
			if(previousDialog != null && previousDialog.centerImageCurrent != null && previousDialog.centerImageCurrent.Texture != null &&
				(object)previousDialog.centerImageCurrent.Texture != (object)imageTexture)
			{
				this.centerImagePrevious.Texture = previousDialog.centerImageCurrent.Texture;
				this.centerImagePreviousOffset = previousDialog.centerImageCurrentOffset;
				this.remainingFadeCenterImagesTimer = this.fadeCenterImagesTimer;
			}
			else
			{
				this.centerImagePrevious.Texture = null;
				this.centerImagePreviousOffset = null;
				this.remainingFadeCenterImagesTimer = 0;
			}
			this.centerImageCurrent.Texture = imageTexture;
			this.centerImageCurrentOffset = imageOffset;
			this.leftIcon = leftIcon;
			this.rightIcon = rightIcon;
			this.timerClose = timer;
			this.remainingTimeBeforeClose = timer;
			this.previousDialog = previousDialog;
			this.displayCallback = displayCallback;
			this.closeCallback = closeCallback;
			// Re-enables fast-forward, which a fast-forward close turns off.
			this.CanFastForward = true;
		}

		/// <summary>
		/// Input stays disabled while the auto-close timer is running, even after the base flag is
		/// set; the setter only changes the base flag.
		/// </summary>
		public override bool Inputable
		{
			get
			{
				return this.remainingTimeBeforeClose <= 0 && base.Inputable;
			}

			set
			{
				base.Inputable = value;
			}
		}

		/// <summary>
		/// Subclasses may override this. By default an empty or null text hides the box, and with
		/// it the title, icon, border line and arrows.
		/// </summary>
		protected virtual bool ShouldDisplayDialog()
		{
			return !string.IsNullOrEmpty(this.text);
		}

		public override void Display()
		{
			// Updatable is off while the children are reconfigured and is turned back on after
			// base.Display.
			this.Updatable = false;

			// A missing theme falls back to DEFAULT, which is then stored on the dialog.
			if(this.theme == null)
			{
				this.theme = DialogTheme.DEFAULT;
			}

			this.dialogNinePatch.ColorSet(this.theme.DialogMainColor);

			if(ShouldDisplayDialog())
			{
				this.dialogNinePatch.Visible = true;

				this.textBitmapText.Text = this.text;
				// Text fills the box's content area; with an icon texture it is narrowed by the
				// icon width, and with a left icon it is also shifted right by that width.
				this.textBitmapText.Height = this.dialogNinePatch.ContentItem.Height;
				// The text starts at (DefaultLineCount - 1) line heights, for example 2 * UiHeight
				// for three lines.
				this.textBitmapText.Y = (DefaultLineCount - 1) * this.textBitmapText.Font.UiHeight;

				if(this.rightIcon)
				{
					this.textBitmapText.X = 0;
					this.textBitmapText.Width = this.dialogNinePatch.ContentItem.Width - (this.image.Texture != null ? this.image.Width : 0);
				}
				else if(this.leftIcon)
				{
					this.textBitmapText.X = (this.image.Texture != null ? this.image.Width : 0);
					this.textBitmapText.Width = this.dialogNinePatch.ContentItem.Width - (this.image.Texture != null ? this.image.Width : 0);
				}
				else
				{
					this.textBitmapText.X = 0;
					this.textBitmapText.Width = this.dialogNinePatch.ContentItem.Width;
				}

				this.textBitmapText.ColorSet(this.theme.DialogTextColor);
				this.textBitmapText.Update(0);
				this.textBitmapText.UpdateColor(0);
				this.textBitmapText.TextOffsetX = 0;
				this.textBitmapText.TextOffsetY = 0;
			}
			else
			{
				this.dialogNinePatch.Visible = false;
			}

			// The title tab appears only with a visible box and a non-empty title.
			if(this.dialogNinePatch.Visible && this.title != null && this.title.Length > 0)
			{
				this.titleBitmapText.Visible = true;
				this.titleNinepatch.Visible = true;

				// The spaces pad the title inside the tab, and the tab then copies the measured
				// text size.
				this.titleBitmapText.Text = " " + this.title + " ";
				this.titleBitmapText.UpdateGeometry(0);
				this.titleBitmapText.X = 0;
				this.titleBitmapText.Y = 0;

				this.titleNinepatch.Width = this.titleBitmapText.Width;
				this.titleNinepatch.Height = this.titleBitmapText.Height;

				this.titleBitmapText.ColorSet(BitmapFontsManager.Instance.IsCJK() ? CjkDialogColor : this.theme.TitleTextColor);
				this.titleNinepatch.ColorSet(this.theme.TitleMainColor);

                this.titleNinepatch.UpdateGeometry(0);
			}
			else
			{
				this.titleBitmapText.Visible = false;
				this.titleNinepatch.Visible = false;
			}

			this.borderLine.Visible = this.dialogNinePatch.Visible;
			// Each arrow shows only when there is text beyond the current page in its direction.
			this.arrowDownDetail.Visible = this.dialogNinePatch.Visible && this.textBitmapText.HasTextDown;
			this.arrowUpDetail.Visible = this.dialogNinePatch.Visible && this.textBitmapText.HasTextUp;

			this.image.Visible = false;
			// The icon shows only with a visible box and a chosen side, and right wins if both
			// sides are set. On the left, textures whose name starts with "people" are mirrored.
			if(this.image.Texture != null && this.dialogNinePatch.Visible)
			{
				if(this.rightIcon)
				{
					this.image.Reversed = false;
					this.image.Visible = true;
				}
				else if(this.leftIcon)
				{
					this.image.Visible = true;
					this.image.Reversed = image.Texture.Name.StartsWith("people");
				}
			}

			this.centerImagePrevious.Visible = this.centerImagePrevious.Texture != null;
			this.centerImageCurrent.Visible = this.centerImageCurrent.Texture != null;
			// A pending cross-fade starts with the previous image opaque and the current one
			// transparent; Update blends the two.
			if(this.remainingFadeCenterImagesTimer > 0)
			{
				this.centerImagePrevious.ColorSet(Color.White);
				this.centerImageCurrent.ColorSet(Color.Transparent);
			}
			else
			{
				this.centerImagePrevious.ColorSet(Color.Transparent);
				this.centerImageCurrent.ColorSet(Color.White);
			}

			base.Display();

			this.Updatable = true;

			// After display, input stays off for 2 * InputBlockTime = 200 ms.
			Inputable = false;
			this.timeBeforeInputable = InputBlockTime * 2;

			// displayCallback is not cleared, unlike closeCallback.
			if(this.displayCallback != null)
			{
				this.displayCallback();
			}
		}

		/// <summary>
		/// Each frame runs these steps in order: re-enable input once its block ends, apply
		/// fast-forward, lay out the children, cross-fade the center images, handle queued input,
		/// and run the auto-close timer.
		/// </summary>
		public override void Update(int elapsedMilliseconds)
		{
			// During auto-close the getter stays false, so this branch re-clamps
			// timeBeforeInputable to 0 every frame until the timer ends.
			if(! Inputable)
			{
				this.timeBeforeInputable -= elapsedMilliseconds;
				if(this.timeBeforeInputable <= 0)
				{
					this.timeBeforeInputable = 0;
					Inputable = true;
				}
			}

			this._fastForward = false;
            // Fast-forward needs either a gamepad long press of the activate button or a long
            // touch for which TouchManager reports LongTouchedWhileDialogDisplayed.
            if(Inputable && this.CanFastForward)
            {
                if(GamepadManager.Instance.HasGamepad &&
                    GamepadManager.Instance.IsButtonLongPressed(SettingsGamepad.BUTTON_ACTIVATE.InputButton))
                {
                    this._fastForward = true;
                }

                if(TouchManager.Instance.Enabled && TouchManager.Instance.LongTouched
                	&& TouchManager.Instance.LongTouchedWhileDialogDisplayed)
                {
                    this._fastForward = true;
                }

                if(this._fastForward)
                {
                    // While text is revealing, time runs three times faster for the rest of this
                    // Update, including the fade, the close timer and base.Update; a 16 ms frame
                    // counts as 48 ms.
                    if(this.textBitmapText.IsRevealing())
                    {
                        elapsedMilliseconds = elapsedMilliseconds * 3;
                    }
                    else if(this.textBitmapText.HasTextDown)
                    {
                        this.ScrollDown();
                    }
                    else if(this.closeCallback != null)
                    {
                        Logger.Debug("executing callback of dialog (1) with id {0}", this.dialogId);
                        this.closeCallback();
                        this.closeCallback = null;
                        this.CanFastForward = false;
                    }
                }
            }

			this.X = 0;
			this.Y = 0;
			// The dialog fills its parent and recenters the box horizontally each frame, so it
			// follows resizes.
			this.Width = this.ParentItem.Width;
			this.Height = this.ParentItem.Height;

			if(this.dialogNinePatch.Visible)
			{
				this.dialogNinePatch.X = (this.Width - this.dialogNinePatch.Width) / 2;
				this.dialogNinePatch.Y = DefaultBorderOffset;
			}

			if(this.image != null && this.image.Visible)
			{
				// "people" icons are placed at the box's Y plus one, while other icons are
				// centered vertically on the box.
				bool isPeople = image.Texture.Name.StartsWith("people");
				int x = 0;
				int y = 0;
				if(this.rightIcon)
				{
					// A right icon sits flush with the right inset, and a left icon with the left
					// inset.
					x = this.dialogNinePatch.X + this.dialogNinePatch.Width - this.image.Width - this.dialogNinePatch.NinepatchData.InsetRight;
					if(isPeople)
					{
						y = this.dialogNinePatch.Y + 1;
					}
					else
					{
						y = this.dialogNinePatch.Y + (this.dialogNinePatch.Height - this.image.Height) / 2;
					}
				}
				else if(this.leftIcon)
				{
					x = this.dialogNinePatch.X + this.dialogNinePatch.NinepatchData.InsetLeft;
					if(isPeople)
					{
						y = this.dialogNinePatch.Y + 1;
					}
					else
					{
						y = this.dialogNinePatch.Y + (this.dialogNinePatch.Height - this.image.Height) / 2;
					}
				}

				this.image.X = x;
				this.image.Y = y;
			}

			if(this.centerImageCurrent != null && this.centerImageCurrent.Visible)
			{
				int centerX = (this.Width - this.centerImageCurrent.Width) / 2;
				// The image is centered in the height left over after the box, then shifted by the
				// box height. For example, Height 270, box 60 and image 100 give (270-100-60)/2 +
				// 60 = 115, before the offset is added.
				int centerY = (this.Height - this.centerImageCurrent.Height - this.dialogNinePatch.Height) / 2 + this.dialogNinePatch.Height;
				this.centerImageCurrent.X = centerX + this.centerImageCurrentOffset [0];
				this.centerImageCurrent.Y = centerY + this.centerImageCurrentOffset [1];
			}

			if(this.centerImagePrevious != null && this.centerImagePrevious.Visible)
			{
				int centerX = (this.Width - this.centerImagePrevious.Width) / 2;
				int centerY = (this.Height - this.centerImagePrevious.Height - this.dialogNinePatch.Height) / 2 + this.dialogNinePatch.Height;
				this.centerImagePrevious.X = centerX + this.centerImagePreviousOffset [0];
				this.centerImagePrevious.Y = centerY + this.centerImagePreviousOffset [1];
			}

			if(this.remainingFadeCenterImagesTimer > 0)
			{
				this.remainingFadeCenterImagesTimer -= elapsedMilliseconds;

				// When the fade ends, both images get the same final colors that Display sets when
				// no fade is pending.
				if(this.remainingFadeCenterImagesTimer <= 0)
				{
					if(this.centerImagePrevious != null && this.centerImagePrevious.Visible)
					{
						this.centerImagePrevious.ColorSet(Color.Transparent);
					}

					if(this.centerImageCurrent != null && this.centerImageCurrent.Visible)
					{
						this.centerImageCurrent.ColorSet(Color.White);
					}
				}
				else
				{
					if(this.centerImagePrevious != null && this.centerImagePrevious.Visible)
					{
						// Previous-image alpha is remaining/500*4 clamped to 0..1, so it stays
						// opaque until the last 125 ms and then fades out. At 250 ms left it is 2,
						// clamped to 1; at 50 ms left it is 0.4.
						float alpha = (float) this.remainingFadeCenterImagesTimer / (float) this.fadeCenterImagesTimer * 4f;
						alpha = MathUtils.Constraint(alpha, 0f, 1f);
						this.centerImagePrevious.ColorSet(new Color(1f, 1f, 1f, alpha));
					}

					if(this.centerImageCurrent != null && this.centerImageCurrent.Visible)
					{
						// The current image fades in linearly; at 250 ms left its alpha is 1 - 0.5
						// = 0.5.
						float alpha = 1f - (float) this.remainingFadeCenterImagesTimer / (float) this.fadeCenterImagesTimer;
						alpha = MathUtils.Constraint(alpha, 0f, 1f);
						this.centerImageCurrent.ColorSet(new Color(1f, 1f, 1f, alpha));
					}
				}
			}

			if(this.titleNinepatch.Visible)
			{
				// The title tab sits TitleOffset in from the box edge on the side away from the
				// icon: on the right with a left icon, otherwise on the left. Its Y overlaps the
				// box's far edge by one unit.
				if(this.leftIcon)
				{
					this.titleNinepatch.X = this.dialogNinePatch.X + this.dialogNinePatch.Width - this.titleNinepatch.Width - TitleOffset;
				}
				else
				{
					this.titleNinepatch.X = this.dialogNinePatch.X + TitleOffset;
				}
				this.titleNinepatch.Y = this.dialogNinePatch.Y + this.dialogNinePatch.Height - 1;
			}

			if(this.dialogNinePatch.Visible)
			{
				// The border line runs along the same edge as the tab and stops at the tab. With
				// no tab, it spans the content width starting at the left source inset.
				int startX = 0;
				int endX = 0;
				if(this.titleNinepatch.Visible)
				{
					if(this.leftIcon)
					{
						startX = this.dialogNinePatch.X + this.dialogNinePatch.NinepatchData.SourceInsetLeft;
						endX = this.titleNinepatch.X;
					}
					else
					{
						startX = this.titleNinepatch.X + this.titleNinepatch.Width;
						endX = startX + this.dialogNinePatch.ContentItem.Width - this.titleNinepatch.Width;
					}
				}
				else
				{
					startX = this.dialogNinePatch.X + this.dialogNinePatch.NinepatchData.SourceInsetLeft;
					endX = startX + this.dialogNinePatch.ContentItem.Width;
				}

				this.borderLine.X = startX;
				this.borderLine.Width = endX - startX;
				this.borderLine.Y = this.dialogNinePatch.Y + this.dialogNinePatch.Height - 1;
			}

			if(this.arrowDownDetail.Visible)
			{
				this.arrowDownDetail.X = (this.Width - this.arrowDownDetail.Width) / 2;
				this.arrowDownDetail.Y = this.dialogNinePatch.Y - 2;
			}

			if(this.arrowUpDetail.Visible)
			{
				this.arrowUpDetail.X = (this.Width - this.arrowUpDetail.Width) / 2;
				this.arrowUpDetail.Y = this.dialogNinePatch.Y + this.dialogNinePatch.Height - 2;
			}

			// Queued input runs here, after layout, at most once per direction per frame.
			if(this.inputDownFlag)
			{
				inputDownFlag = false;

				HandleInputDown();
			}
			
			if(this.inputUpFlag)
			{
				inputUpFlag = false;

				HandleInputUp();
			}

			// time before close dialog
			if(this.remainingTimeBeforeClose > 0)
			{
				this.remainingTimeBeforeClose = this.remainingTimeBeforeClose - elapsedMilliseconds;
				if(this.remainingTimeBeforeClose <= 0)
				{
					// When the timer expires, the reveal stops and the close callback fires once.
					// The method then returns, so base.Update is skipped for this frame.
					this.textBitmapText.StopReveal();

					if(this.closeCallback != null)
					{
						Logger.Debug("executing callback of dialog (2) with id {0}", this.dialogId);
						this.closeCallback();
						this.closeCallback = null;
					}

					return;
				}
			}

			base.Update(elapsedMilliseconds);
		}

		public override void Hide()
		{
			Inputable = false;
			// Dropping previousDialog means a hidden dialog no longer references the earlier one.
			this.previousDialog = null;

			base.Hide();
		}

		/// <summary>
		/// Queues an advance for the next Update; overrides can change or suppress it.
		/// </summary>
		public virtual void OnInputDown()
		{
			this.inputDownFlag = true;
		}

		public virtual void OnInputUp()
		{
			this.inputUpFlag = true;
		}

		/// <summary>
		/// Advancing first finishes an ongoing reveal, then pages down, and only on the last page
		/// fires closeCallback. The callback is then cleared so it runs once.
		/// </summary>
		public void HandleInputDown()
		{
			if(this.textBitmapText != null)
            {
				if(this.textBitmapText.IsRevealing())
				{
					this.textBitmapText.StopReveal();
				}
				else
				{
					if(this.textBitmapText.HasTextDown)
					{
						this.ScrollDown();
					}
					else if(this.closeCallback != null)
					{
						Logger.Debug("executing callback of dialog (3) with id {0}", this.dialogId);
						this.closeCallback();
						this.closeCallback = null;
					}
				}
			}
		}

		public void HandleInputUp()
		{
			if(this.textBitmapText != null)
			{
				this.ScrollUp();
			}
		}

		public virtual void ScrollDown()
		{
			if(this.textBitmapText != null)
			{
				// Scrolls DefaultLineCount lines, so each step shows a new page.
				this.textBitmapText.ScrollDown(DefaultLineCount, true);
				// The arrows are refreshed after each scroll so they match the new position.
				this.arrowDownDetail.Visible = this.textBitmapText.HasTextDown;
				this.arrowUpDetail.Visible = this.textBitmapText.HasTextUp;
			}
		}

		public virtual void ScrollUp()
		{
			if(this.textBitmapText != null)
			{
				// Uses the same DefaultLineCount step as ScrollDown, without the extra flag
				// ScrollDown passes.
				this.textBitmapText.ScrollUp(DefaultLineCount);
				this.arrowDownDetail.Visible = this.textBitmapText.HasTextDown;
				this.arrowUpDetail.Visible = this.textBitmapText.HasTextUp;
			}
		}

		/// <summary>
		/// The dialog reports the atlas of its box nine-patch.
		/// </summary>
		public override TextureAtlas TextureAtlas
		{
			get{
				return this.dialogNinePatch.TextureAtlas;
			}
		}

		/// <summary>
		/// Setup overwrites both callbacks, so values set through these properties must be set
		/// after Setup.
		/// </summary>
		public Action CloseCallback
		{
			get{
				return closeCallback;
			}
			set{
				closeCallback = value;
			}
		}

		public Action DisplayCallback
		{
			get{
				return displayCallback;
			}
			set{
				displayCallback = value;
			}
		}

		public BitmapText TextBitmapText
		{
			get{
				return textBitmapText;
			}
		}
	}
}
