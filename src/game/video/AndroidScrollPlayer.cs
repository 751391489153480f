/*
 * Builds an Android scrolling-credits view from the first entry of a parsed scroll file and then
 * moves it upward at a steady rate scaled by the UI scale. PrepareScrolls must run first: it
 * stores the ScrollView and layout, fills the layout with a blank spacer one window-frame tall,
 * one centered TextView per text line, and a second spacer, and records the start delay. Update is
 * then called with elapsed milliseconds per frame. It counts down that delay and afterwards
 * advances the ScrollView by whole pixels, carrying the leftover fraction in _scrollAmount from
 * one call to the next.
 */
using System;
using System.Collections.Generic;
using System.IO;

using Microsoft.Xna.Framework;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Graphics;
using Android.Views.Animations;
using Android.Provider;

using game.common;
using game.logger;
using game.ui;
using game.video;
using game.manager;
using game.text;

using AView = Android.Widget.ScrollView;
using AColor = Android.Graphics.Color;

namespace game.video
{
    public class AndroidScrollPlayer
    {
        private static readonly Logger Logger = LogManager.GetLogger(typeof(AndroidScrollPlayer));

        private ScrollView _viewToScroll;
        private LinearLayout _scrollsLayout;
        private Typeface _typeface;

        /// <summary>
        /// Set once the start delay has run out and never cleared in this class, so every later
        /// Update keeps scrolling.
        /// </summary>
        private bool _doScroll = false;
        /// <summary>
        /// Milliseconds left before scrolling begins, taken from the first scroll's TimeStart.
        /// </summary>
        private int _scrollStartRemainingTime;
        /// <summary>
        /// Sub-pixel distance carried between Update calls, because ScrollTo only accepts whole
        /// pixels.
        /// </summary>
        private float _scrollAmount = 0;

        public bool PrepareScrolls(ScrollView viewToScroll, LinearLayout scrollsLayout, Typeface typeface, string subtitlePath)
        {
            try {
                _viewToScroll = viewToScroll;
                _scrollsLayout = scrollsLayout;

                List<Scroll> scrolls = new List<Scroll>();
                // Fills the list from the file at subtitlePath; only the first parsed entry is
                // turned into views below.
                new ScrollerParser().Parse(scrolls, subtitlePath);

                // With no scrolls, nothing is added to the layout and the method returns false.
                if (scrolls.Count > 0) {
                    View emptyViewBefore = new View(Application.Context);
                    // The spacer is at least one window frame tall, so at scroll position zero the
                    // text sits below the first screenful and enters from the bottom as the view
                    // scrolls.
                    emptyViewBefore.SetMinimumHeight(DisplayManager.Instance.WindowFrame.Height);
                    _scrollsLayout.AddView(emptyViewBefore, new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent));

                    Scroll scroll = scrolls[0];
                    String text = TextManager.Instance.GetText(scroll.Text);
                    _scrollStartRemainingTime = scroll.TimeStart;

                    try {
                        using(StringReader reader = new StringReader(text)) {
                            // Each line of the localized text becomes its own TextView, in order.
                            // The trailing spacer added afterwards gives room for the last line to
                            // scroll past the top.
                            while (reader.Peek() >= 0) {
                                String textLine = reader.ReadLine();
                                if (textLine == null) {
                                    continue;
                                }

                                bool strong = false;
                                // A leading underscore marks a bold line. It is stripped from the
                                // shown text and changes the style only when a typeface was
                                // supplied.
                                if (textLine.StartsWith("_")) {
                                    textLine = textLine.Substring(1);
                                    strong = true;
                                }
                                TextView textView = new TextView(Application.Context);
                                textView.Text = textLine;
                                _scrollsLayout.AddView(textView, new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent));
                                
                                if (typeface != null) {
                                    textView.SetTypeface(typeface, strong ? TypefaceStyle.Bold : TypefaceStyle.Normal);
                                }
                                textView.SetTextColor(AColor.LightGray);
                                textView.TextSize = 28 ;
                                textView.SetShadowLayer(16, 8, 8, new AColor(0, 0, 0, 100));
                                textView.SetIncludeFontPadding(false);
                                textView.Gravity = GravityFlags.Center;
                            }
                        }
                    } catch (IOException) {
                    }

                    // Reached even when an IOException cut line building short; views already
                    // added stay in the layout.
                    View emptyViewAfter = new View(Application.Context);
                    emptyViewAfter.SetMinimumHeight(DisplayManager.Instance.WindowFrame.Height);
                    _scrollsLayout.AddView(emptyViewAfter, new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent));
                }
                // True only when at least one scroll was parsed; any exception above is logged and
                // yields false.
                return scrolls.Count > 0;
            } catch (Exception e) {
                Logger.Error(e, "Error while loading scrolls");
            }
            
            return false;
        }

        public void Update(int elapsedMilliseconds)
        {
            // While time remains, the call only decrements the delay. The call that finds it at or
            // below zero turns scrolling on, so motion starts in that same call, or in the first
            // call if TimeStart was not positive.
            if (_scrollStartRemainingTime > 0) {
                _scrollStartRemainingTime -= elapsedMilliseconds;
            } else {
                _doScroll = true;
            }

            if (_doScroll && _viewToScroll != null) {
                // Speed is 2.8 px per 100 ms times UiScale, which is 28 px per second at scale 1.
                // A 16 ms frame adds 0.448, so about every third frame scrolls one pixel.
                _scrollAmount += 2.8f * elapsedMilliseconds / 100 * DisplayManager.Instance.UiScale;

                // The cast truncates and the subtraction keeps the fraction: 1.344 scrolls 1 pixel
                // and leaves 0.344 for the next call.
                int scrolly = (int) _scrollAmount;
                _scrollAmount -= scrolly;

                _viewToScroll.ScrollTo(0, _viewToScroll.ScrollY + scrolly);
            }
        }
    }
}
