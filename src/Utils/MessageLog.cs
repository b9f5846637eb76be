/*
 * Static message hub: Write echoes each message to debug output and then raises NewMessage, so any
 * subscribed view can display it with its level.
 */
namespace GALLAREN.Utils
{
    public static class MessageLog
    {
        public enum Level
        {
            SUCCESS,
            INFO,
            WARNING,
            ERROR
        }

        public delegate void MessageEvent(Level level, string message);

        public static event MessageEvent NewMessage;


        public static void Write(Level level, string message)
        {
            System.Diagnostics.Debug.WriteLine($"{level}:{message}");
            NewMessage?.Invoke(level, message);
        }
    }
}
