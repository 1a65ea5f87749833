namespace UIC.Actions
{
    /// <summary>
    /// Touch and mouse actions passed to the views' touch handlers.
    /// </summary>
    public enum EMyTouchAction
    {
        Unknow,
        Down,
        Up,
        Move,
        Cancel,
        Outside,
        Pointer,
        Left,
        LeftDblClick,
        RightButtonDown,
        RightButtonUp,
        /// <summary>the first finger of a multi-touch is lifted</summary>
        Pointer1Up,
    }
}
