/*
 * Plays a blink pattern on a light: each frame period, Update steps an index through a boolean
 * array and sets the light's Displayed flag from it, either wrapping around or bouncing between
 * the ends. Init must run before Update so the frame period is not zero.
 */
namespace game.light
{
	public class BlinkingLightFx : LightFx
	{
		private static readonly game.logger.Logger Logger = game.logger.LogManager.GetLogger(typeof(BlinkingLightFx));
		

		private bool[] _blinks;
		private int _index;

		private bool _backAndForth;
		private int _loop;

		private bool _direction;

		private long _timeBetweenFrame;
		private long _elapsedTime;
		private int _loopCount;

		public BlinkingLightFx(Light light) : base(LightFxType.BLINK, light)
		{
		}

		public override void Init()
		{
			// Integer milliseconds per frame; for example, an Fps of 30 gives 33.
			_timeBetweenFrame = 1000/Fps;
			// Starting at -1 makes the first forward step show frame 0.
			_index = -1;
			_loopCount = 0;
			_direction = true;
		}

		public override void Update(int elapsedMilliseconds)
		{
			if (On)
			{
				if (setting.SettingsManager.Instance.LimitFlash)
				{
					Light.Displayed = true;
				}
				else
				{
					_elapsedTime += elapsedMilliseconds;
					if (_elapsedTime >= _timeBetweenFrame)
					{
						// Keeps the remainder so timing stays in phase: at 100 ms per frame, an
						// elapsed 250 advances one frame and carries 50.
						_elapsedTime = _elapsedTime % _timeBetweenFrame;
						
						if (_direction)
						{
							_index++;
							if (_index >= _blinks.Length)
							{
								_loopCount++;
								if (_backAndForth)
								{
									_direction = !_direction;
									// Bouncing repeats each end frame: with three frames the order
									// is 0,1,2,2,1,0,0,1.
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
								_loopCount++;
								if (_backAndForth)
								{
									_direction = !_direction;
									_index = 0;
								}
								else
								{
									_index = _blinks.Length - 1;
								}
							}
						}

						// A Loop of -1 repeats forever; otherwise the effect stops once the pass
						// count reaches Loop, after still showing this frame.
						if (_loop != -1 && _loopCount == _loop)
						{
							On = false;
						}

						Light.Displayed = _blinks[_index];
					}
				}
			}
		}
		
		public override void ImportAttributes(xml.Xmlnode node)
		{
			base.ImportAttributes(node);
			// Pattern is dash-separated, for example "1-0-1-1"; only "1" means lit and any other
			// token means dark. An empty or missing attribute keeps the pattern set before.
			var str = node.GetAttribute("blinks");
			if (!string.IsNullOrEmpty(str))
			{
				var s = str.Split('-');
				_blinks = new bool[s.Length];
				for (var i = 0; i < s.Length; i++)
				{
					if ("1" == s[i])
					{
						_blinks[i] = true;
					}
					else {
						_blinks[i] = false;
					}
				}
			}

			_loop = int.Parse(node.GetAttribute("loop"));
			_backAndForth = node.GetBoolAttribute("backforth", false);
		}

		public bool BackAndForth
		{
			get => _backAndForth;
			set => _backAndForth = value;
		}

		public int Loop
		{
			get => _loop;
			set => _loop = value;
		}

		public bool[] Blinks
		{
			get => _blinks;
			set => _blinks = value;
		}
	}
}
