namespace TALSALIA.UI
{
    /// <summary>
    /// Debug builds keep the call stack of where an object was made.
    /// </summary>
    public class DebugCallStackInfoObject
    {
        public string DebugCallStack = Environment.StackTrace;
    }
}
