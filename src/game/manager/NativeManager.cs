/*
 * Singleton that forwards to an optional platform implementation held in NativeManagerImpl.
 * Without one, Init reports false, Update does nothing, GetLanguage returns "en" and GetTime
 * returns DateTime.UtcNow. The implementation must be assigned before Init for updates to be
 * forwarded.
 */
using System;
using game.common;
using game.logger;

namespace game.manager
{
    public class NativeManager : INativeManager
	{
		
		private static readonly Logger Logger = LogManager.GetLogger(typeof(NativeManager));
        private static readonly Lazy<NativeManager> Lazy = new Lazy<NativeManager>(() => new NativeManager());
        public static NativeManager Instance => Lazy.Value;
        
        private bool _initialized;
        public INativeManager NativeManagerImpl;

        public bool Init(CommonGame game)
        {
        	Logger.Info("Initializing Native Manager");
			if (NativeManagerImpl != null)
			{
				// The implementation's result is kept; Update forwards only when it was true.
				_initialized = NativeManagerImpl.Init(game);
			}
			Logger.Info("Native Manager initialized : {0}", _initialized);
			return _initialized;
        }
        
        public void Update(int elapsedMilliseconds)
        {
			if (NativeManagerImpl != null && _initialized)
			{
				NativeManagerImpl.Update(elapsedMilliseconds);
			}
        }

        public string GetLanguage()
        {
            Logger.Info("Get Language");
            if (NativeManagerImpl != null)
            {
	            // Forwarded whenever an implementation is set, even if its Init returned false.
	            return NativeManagerImpl.GetLanguage();
            }
		    return "en";
        }

        public DateTime GetTime()
        {
	        if (NativeManagerImpl != null)
	        {
		        return NativeManagerImpl.GetTime();
	        }
	        return DateTime.UtcNow;
        }
        
        public void Exit()
        {
            Logger.Info("Exiting Native Manager");
            if (NativeManagerImpl != null)
			{
				NativeManagerImpl.Exit();
			}
        }
    }
}
