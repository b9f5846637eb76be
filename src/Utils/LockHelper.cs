/*
 * Runs an action while holding a monitor lock, giving up after a timeout.
 */
using System;
using System.Diagnostics;
using System.Threading;


namespace GALLAREN.Utils
{
    public static class LockHelper
    {
        public static bool WaitLock(object lockObj, int timeout_ms, Action action)
        {
            // On timeout the action is skipped and false is returned. If the action throws, the
            // lock is still released and the exception propagates.
            if (!Monitor.TryEnter(lockObj, timeout_ms))
            {
                Debug.WriteLine($"Aquiring lock object timed out [{timeout_ms}ms].");
                return false;
            }

            try
            {
                action();
                return true;
            }
            finally
            {
                Monitor.Exit(lockObj);
            }
        }
    }
}
