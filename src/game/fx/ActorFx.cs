/*
 * Drives timed visual effects on an Actor. A factory picks the effect class from an ActorFxType,
 * ImportAttributes reads its settings from an XML node, Init turns those settings into step
 * timing, and Update is then called each frame with the elapsed milliseconds. The blinking effect
 * steps through an on/off pattern and sets the actor's visibility. The color effect moves the
 * actor's color between two colors, either by fixed linear steps or by steps that shrink as the
 * target nears. Both count progress against a loop limit, may call loop callbacks, and switch
 * themselves off when the limit is reached.
 */
using game.action;
using game.actor;
using game.camera;
using game.component;
using game.logger;
using game.manager;
using game.texture;
using game.timer;
using game.tmx;
using game.transition;
using game.util;
using game.save;
using game.xml;
using game.sprite;
using Microsoft.Xna.Framework;
using System;
using System.Runtime.CompilerServices;
using XmlNode = game.xml.Xmlnode;

namespace game.fx
{
    /// <summary>
    /// Base of the per-actor effects. It holds the settings every effect reads from XML (id,
    /// initial on state, fps) and the actor the effect acts on, while subclasses supply Init and
    /// Update. ImportAttributes must run before Init, because the Init methods shown here read Fps
    /// and the imported speed.
    /// </summary>
    public abstract class ActorFx
    {
        private static readonly Logger Logger = LogManager.GetLogger(typeof(ActorFx));
        private ActorFxType _actorFxType;
        private String _id;
        private Actor _actor;
        private bool _on;
        private int _fps;

        public abstract void Init();
        public abstract void Update(int elapsedMilliseconds);
        
        public ActorFx(ActorFxType actorFxType, Actor actor)
        {
            _actorFxType = actorFxType;
            _actor = actor;
        }

        /// <summary>
        /// Returns a new effect that has not been configured yet. Any type other than the four
        /// handled here yields null, so callers must check the result before calling
        /// ImportAttributes or Init.
        /// </summary>
        public static ActorFx GetActorFx(ActorFxType actorFxType, Actor actor)
        {
            switch (actorFxType)
            {
                case ActorFxType.PULSE:
                    return new PulsingActorFx(actor);
                case ActorFxType.MOVE:
                    return new MovingActorFx(actor);
                case ActorFxType.COLOR_CHANGE:
                    return new ColorChangingActorFx(actor);
                case ActorFxType.BLINK:
                    return new BlinkingActorFx(actor);
            }
            return null;
        }

        /// <summary>
        /// Subclasses call this first and then read their own attributes from the same node. The
        /// state attribute sets On, so an effect either runs from its first Update or waits until
        /// On is set later.
        /// </summary>
        public virtual void ImportAttributes(XmlNode node)
        {
            _id = node.GetAttribute("id", null);
            _on = node.GetBoolAttribute("state", false);
            // fps defaults to 10 steps a second: Init divides 1000 by Fps, so an effect with no
            // fps attribute still starts.
            _fps = node.GetIntAttribute("fps", 10);
        }
        
        public bool On {
            get => _on;
            set => _on = value;
        }

        public int Fps
        {
            get => _fps;
            set => _fps = value;
        }

        public String Id => _id;
        
        protected bool isStatic;

        public Actor Actor => _actor;
    }

    /// <summary>
    /// Shows and hides the actor following a pattern of on and off entries, taking one entry per
    /// frame interval.
    /// </summary>
    public class BlinkingActorFx : LoopActorFx
    {
        private static readonly Logger Logger = LogManager.GetLogger(typeof(BlinkingActorFx));
        /// <summary>
        /// _blinks holds the pattern, one entry per step; _index is the entry last applied to
        /// Actor.Visible.
        /// </summary>
        bool[] _blinks;
        int _index;

        public BlinkingActorFx(Actor actor) : base(ActorFxType.BLINK, actor)
        {
        }

        public override void Init()
        {
            speed = 100f / speed;
            // Integer division: fps 10 gives a step every 100 ms and fps 3 every 333 ms, so Fps
            // must not be zero here.
            timeBetweenFrame = 1000 / Fps;
            // Starting at -1 lets the first step's increment land on entry 0.
            _index = -1;
            loopCount = 0;
            direction = true;
        }

        /// <summary>
        /// Advances the pattern by one entry once enough time has built up, then applies that entry
        /// to the actor's visibility.
        /// </summary>
        public override void Update(int elapsedMilliseconds)
        {
            if (On)
            {
                elapsedTime += elapsedMilliseconds;
                if (elapsedTime >= timeBetweenFrame)
                {
                    // Keeps only the remainder: a 100 ms interval with 250 ms built up leaves 50
                    // ms. As a result, at most one step is taken per call.
                    elapsedTime %= timeBetweenFrame;

                    if (direction) {
                        _index++;
                        if (_index >= _blinks.Length)
                        {
                            // Past the end, backAndForth reverses the walk and replays the last
                            // entry; without it the walk wraps to the first entry. For the pattern
                            // 1-0-1 with backAndForth the index runs 0,1,2,2,1,0,0,1 and so on.
                            if (backAndForth)
                            {
                                direction = !direction;
                                _index = _blinks.Length - 1;
                            }
                            else
                            {
                                _index = 0;
                            }
                        }
                    }
                    else
                    {
                        _index--;
                        if (_index < 0)
                        {
                            if (backAndForth)
                            {
                                direction = !direction;
                                _index++;
                            }
                            else
                            {
                                _index = _blinks.Length - 1;
                            }
                        }
                    }
                    
                    // loopCount counts single steps here, not whole passes through the pattern:
                    // without backAndForth, loop 6 with a three-entry pattern stops after two
                    // passes.
                    loopCount++;
                    if (onLoopCallback != null)
                    {
                        onLoopCallback();
                    }

                    // A loop of -1 never stops. The default 0 never matches either, because
                    // loopCount is already 1 at the first comparison.
                    if (loop != -1 && loopCount == loop)
                    {
                        On = false;
                        if (onLoopEndCallback != null) 
                        {
                            onLoopEndCallback();
                        }
                    }
                    
                    // This runs after the stop check, so the step that ends the effect still sets
                    // visibility.
                    Actor.Visible = _blinks[_index];
                }
            }
        }
        
        /// <summary>
        /// The blinks attribute is a dash-separated list in which "1" means visible and any other
        /// token means hidden; for example, "1-0-0" shows the actor for one step out of three. When
        /// the attribute is missing or empty, _blinks is left as it was.
        /// </summary>
        public override void ImportAttributes(XmlNode node)
        {
            base.ImportAttributes(node);
            string value = node.GetAttribute("blinks", null);
            if (!string.IsNullOrEmpty(value))
            {
                string[] s = value.Split('-');
                _blinks = new bool[s.Length];
                for (int index = 0; index < s.Length; index++)
                {
                    _blinks[index] = "1" == s[index];
                }
            }
            speed = node.GetFloatAttribute("speed", 0f);
            loop = node.GetIntAttribute("loop", 0);
            backAndForth = node.GetBoolAttribute("backforth", false);
        }
    }

    /// <summary>
    /// Moves Actor.Color toward color_2, then between color_1 and color_2, taking one step per
    /// frame interval. In smooth mode each step covers a fixed share of the remaining distance.
    /// Otherwise each channel moves by a constant amount that CalculateLinear works out once per
    /// pass.
    /// </summary>
    public class ColorChangingActorFx : LoopActorFx
    {
        private static readonly Logger Logger = LogManager.GetLogger(typeof(ColorChangingActorFx));
        Color _sourceColor;
        Color _targetColor;

        /// <summary>
        /// _currentIncr* is the signed step for each channel in the current interval. _linearIncr*
        /// is the unsigned per-pass step used in linear mode; it is set to 0 once a channel reaches
        /// its target.
        /// </summary>
        float _currentIncrRed = 0f;
        float _currentIncrGreen = 0f;
        float _currentIncrBlue = 0f;
        float _currentIncrAlpha = 0f;

        float _linearIncrRed;
        float _linearIncrGreen;
        float _linearIncrBlue;
        float _linearIncrAlpha;
        
        /// <summary>
        /// Sign of each channel's target relative to the channel, taken before and after the
        /// tentative step; a change of sign means the step would cross the target.
        /// </summary>
        float _linearRedDirectionBefore;
        float _linearRedDirectionAfter;
        float _linearGreenDirectionBefore;
        float _linearGreenDirectionAfter;
        float _linearBlueDirectionBefore;
        float _linearBlueDirectionAfter;
        float _linearAlphaDirectionBefore;
        float _linearAlphaDirectionAfter;

        /// <summary>
        /// color_1 and color_2 as read from XML. Each time a pass ends, the pass endpoints
        /// _sourceColor and _targetColor are picked from these.
        /// </summary>
        Color _color1;
        Color _color2;
        
        public ColorChangingActorFx(Actor actor) : base (ActorFxType.COLOR_CHANGE, actor)
        {
        }

        public override void Init()
        {
            // The speed attribute becomes the divisor for each step. Speed 25 gives 100 / 25 = 4,
            // so a linear pass from red 0 to red 200 moves 50 per step and takes four steps.
            speed = 100f / speed;
            timeBetweenFrame = 1000 / Fps;
            
            // The first pass starts from the color the actor has now, not from color_1, and heads
            // to color_2.
            _sourceColor = Actor.Color;
            _targetColor = _color2;
            if (!smooth)
            {
                CalculateLinear();
            }
            
            loopCount = 0;
        }

        public override void Update(int elapsedMilliseconds)
        {
            if (On)
            {
                elapsedTime += elapsedMilliseconds;
                if (elapsedTime >= timeBetweenFrame)
                {
                    elapsedTime %= timeBetweenFrame;

                    if (smooth)
                    {
                        // Each channel's step is the remaining distance divided by the speed
                        // divisor, so steps shrink near the target. The clamps below raise any
                        // step between -1 and 1 to a full ±1; the byte conversion would otherwise
                        // truncate it to no change. Example: with divisor 4, red going from 0 to
                        // 200 first steps +50, then (200 - 50) / 4 = 37.5.
                        _currentIncrRed = (_targetColor.R - Actor.Color.R) / speed;
                        _currentIncrRed = _currentIncrRed < 0f && _currentIncrRed > -1f ? -1f : _currentIncrRed; 
                        _currentIncrRed = _currentIncrRed > 0f && _currentIncrRed < 1f ? 1f : _currentIncrRed; 
                        _currentIncrGreen = (_targetColor.G - Actor.Color.G) / speed;
                        _currentIncrGreen = _currentIncrGreen < 0f && _currentIncrGreen > -1f ? -1f : _currentIncrGreen; 
                        _currentIncrGreen = _currentIncrGreen > 0f && _currentIncrGreen < 1f ? 1f : _currentIncrGreen; 
                        _currentIncrBlue = (_targetColor.B - Actor.Color.B) / speed;
                        _currentIncrBlue = _currentIncrBlue < 0f && _currentIncrBlue > -1f ? -1f : _currentIncrBlue; 
                        _currentIncrBlue = _currentIncrBlue > 0f && _currentIncrBlue < 1f ? 1f : _currentIncrBlue; 
                        _currentIncrAlpha = (_targetColor.A - Actor.Color.A) / speed;
                        _currentIncrAlpha = _currentIncrAlpha < 0f && _currentIncrAlpha > -1f ? -1f : _currentIncrAlpha; 
                        _currentIncrAlpha = _currentIncrAlpha > 0f && _currentIncrAlpha < 1f ? 1f : _currentIncrAlpha;

                        Color newColor = Actor.Color;
                        // A channel within 1 of its target snaps to it, so the equality test below
                        // can succeed; its increment is dropped so the step below does not overshoot.
                        if (Math.Abs(_targetColor.R - Actor.Color.R) <= 1)
                        {
                            newColor.R = _targetColor.R;
                            _currentIncrRed = 0f;
                        }
                        if (Math.Abs(_targetColor.G - Actor.Color.G) <= 1)
                        {
                            newColor.G = _targetColor.G;
                            _currentIncrGreen = 0f;
                        }
                        if (Math.Abs(_targetColor.B - Actor.Color.B) <= 1)
                        {
                            newColor.B = _targetColor.B;
                            _currentIncrBlue = 0f;
                        }
                        if (Math.Abs(_targetColor.A - Actor.Color.A) <= 1)
                        {
                            newColor.A = _targetColor.A;
                            _currentIncrAlpha = 0f;
                        }
                        
                        // Only snapped channels change here. The others still carry their steps,
                        // which the else branch below applies unless the whole color now equals
                        // the target.
                        Actor.Color = newColor;
                    }
                    else
                    {
                        // -1 when the channel is above its target, otherwise +1. A channel already
                        // equal to its target counts as +1.
                        _linearRedDirectionBefore = Actor.Color.R - _targetColor.R > 0 ? -1f : 1f;
                        _linearGreenDirectionBefore = Actor.Color.G - _targetColor.G > 0 ? -1f : 1f;
                        _linearBlueDirectionBefore = Actor.Color.B - _targetColor.B > 0 ? -1f : 1f;
                        _linearAlphaDirectionBefore = Actor.Color.A - _targetColor.A > 0 ? -1f : 1f;
                    
                        _currentIncrRed = _linearRedDirectionBefore * _linearIncrRed;
                        _currentIncrGreen = _linearGreenDirectionBefore * _linearIncrGreen;
                        _currentIncrBlue = _linearBlueDirectionBefore * _linearIncrBlue;
                        _currentIncrAlpha = _linearAlphaDirectionBefore * _linearIncrAlpha;

                        // The same sign test, taken after adding the step. If the sign flips, the
                        // step would pass the target, so the channel snaps to it below and its
                        // linear step stays 0 for the rest of the pass. A step that ends exactly
                        // on the target from below keeps the +1 sign, and the else branch applies
                        // it normally.
                        _linearRedDirectionAfter = Actor.Color.R + _currentIncrRed - _targetColor.R > 0f ? -1f : 1f;
                        _linearGreenDirectionAfter = Actor.Color.G + _currentIncrGreen - _targetColor.G > 0f ? -1f : 1f;
                        _linearBlueDirectionAfter = Actor.Color.B + _currentIncrBlue - _targetColor.B > 0f ? -1f : 1f;
                        _linearAlphaDirectionAfter = Actor.Color.A + _currentIncrAlpha - _targetColor.A > 0f ? -1f : 1f;

                        Color newColor = Actor.Color;
                        if (_linearRedDirectionBefore != _linearRedDirectionAfter)
                        {
                            newColor.R = _targetColor.R;
                            _linearIncrRed = 0f;
                            _currentIncrRed = 0f;
                        }
                        if (_linearGreenDirectionBefore != _linearGreenDirectionAfter)
                        {
                            newColor.G = _targetColor.G;
                            _linearIncrGreen = 0f;
                            _currentIncrGreen = 0f;
                        }
                        if (_linearBlueDirectionBefore != _linearBlueDirectionAfter)
                        {
                            newColor.B = _targetColor.B;
                            _linearIncrBlue = 0f;
                            _currentIncrBlue = 0f;
                        }
                        if (_linearAlphaDirectionBefore != _linearAlphaDirectionAfter)
                        {
                            newColor.A = _targetColor.A;
                            _linearIncrAlpha = 0f;
                            _currentIncrAlpha = 0f;
                        }

                        Actor.Color = newColor;
                    }

                    // Color equality compares all four channels, so a pass ends only when every
                    // channel has reached its target.
                    targetReached = Actor.Color == _targetColor;
                    if (targetReached)
                    {
                        if (backAndForth)
                        {
                            direction = !direction;
                        }
                        
                        // With backAndForth, the direction flips at each end. Otherwise direction
                        // is never set here, so each loop but the last starts over from color_1.
                        _sourceColor = direction ? _color2 : _color1;
                        _targetColor = direction ? _color1 : _color2;
                        // Without backAndForth the actor jumps to the new source color for the
                        // next pass, except after the final pass, where it keeps the target color.
                        // With backAndForth the actor stays at the color it has reached.
                        if (!backAndForth && loopCount + 1 != loop)
                        {
                            Actor.Color = _sourceColor;
                        }
                        // UpdateQuadColor follows the color changes made above, just as it follows
                        // each step in the else branch below.
                        Actor.UpdateQuadColor();
                        // Linear mode recomputes its per-channel steps from the new source and
                        // target. This also restores any steps that were zeroed during the pass.
                        if (!smooth)
                        {
                            CalculateLinear();
                        }

                        // Here loopCount counts whole passes, so loop 2 ends after two passes. As
                        // in the blinking effect, -1 and 0 both mean no limit, since loopCount is
                        // at least 1 when compared.
                        loopCount++;
                        if (onLoopCallback != null)
                        {
                            onLoopCallback();
                        }

                        if (loop != -1 && loopCount == loop)
                        {
                            On = false;
                            if (onLoopEndCallback != null) 
                            {
                                onLoopEndCallback();
                            }
                        }
                    }
                    else
                    {
                        // Each channel is rebuilt from the current color plus its step and cast to
                        // byte, which drops the fraction: 87.5 becomes 87. Channels that snapped
                        // earlier in this call have a step of 0 and keep their target value.
                        Color newColor = new Color();
                        newColor.R = (byte)(Actor.Color.R + _currentIncrRed);
                        newColor.G = (byte)(Actor.Color.G + _currentIncrGreen);
                        newColor.B = (byte)(Actor.Color.B + _currentIncrBlue);
                        newColor.A = (byte)(Actor.Color.A + _currentIncrAlpha);
                        
                        Actor.Color = newColor;
                        Actor.UpdateQuadColor();
                    }
                }
            }
        }

        /// <summary>
        /// Works out each channel's unsigned per-step amount for a linear pass: the whole distance
        /// from _sourceColor to _targetColor divided by the speed divisor. Values between 0 and 1
        /// are raised to 1 so the channel still moves; for example, red 0 to 3 with divisor 4 gives
        /// 0.75, raised to 1. A channel whose source and target match gets 0.
        /// </summary>
        void CalculateLinear()
        {
            _linearIncrRed = Math.Abs((_targetColor.R - _sourceColor.R) / speed);
            _linearIncrRed = _linearIncrRed > 0f && _linearIncrRed < 1f ? 1f : _linearIncrRed;
            _linearIncrGreen = Math.Abs((_targetColor.G - _sourceColor.G) / speed);
            _linearIncrGreen = _linearIncrGreen > 0f && _linearIncrGreen < 1f ? 1f : _linearIncrGreen;
            _linearIncrBlue = Math.Abs((_targetColor.B - _sourceColor.B) / speed);
            _linearIncrBlue = _linearIncrBlue > 0f && _linearIncrBlue < 1f ? 1f : _linearIncrBlue;
            _linearIncrAlpha = Math.Abs((_targetColor.A - _sourceColor.A) / speed);
            _linearIncrAlpha = _linearIncrAlpha > 0f && _linearIncrAlpha < 1f ? 1f : _linearIncrAlpha;
        }
        
        /// <summary>
        /// Both colors default to Color.Transparent. Linear stepping is used unless the move
        /// attribute is exactly "smooth".
        /// </summary>
        public override void ImportAttributes(XmlNode node)
        {
            base.ImportAttributes(node);
            _color1 = node.GetColorAttribute("color_1", Color.Transparent);
            _color2 = node.GetColorAttribute("color_2", Color.Transparent);
            speed = node.GetFloatAttribute("speed", 0f);
            smooth = "smooth" == node.GetAttribute("move", null);
            loop = node.GetIntAttribute("loop", 0);
            backAndForth = node.GetBoolAttribute("backforth", false);
        }

        /// <summary>
        /// A change made during a pass applies when the next pass's endpoints are chosen; the pass
        /// under way keeps its _targetColor.
        /// </summary>
        public Color Color1
        {
            get => _color1;
            set => _color1 = value;
        }

        public Color Color2
        {
            get => _color2;
            set => _color2 = value;
        }
    }
}
