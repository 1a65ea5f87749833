using System;

namespace UIC.Actions.Items
{
    /// <summary>
    /// Common part of the listed actions: id, group, command-line alias, caption key and the key the
    /// OS (remote, media keys) gives for it by default.
    /// </summary>
    public abstract class BaseItemAction : BaseAction
    {
        readonly EAction _ID;
        readonly EActionType _Type;
        readonly string _Alias, _CaptionKey;

        protected BaseItemAction(EAction id, EActionType type, string alias, string captionKey, MyKeycode osKey = MyKeycode.Unknown)
        {
            _ID = id;
            _Type = type;
            _Alias = alias;
            _CaptionKey = captionKey;
            _BindKey_OS = osKey;
            // Channel switching starts playback, so it is at hand with nothing playing.
            bGoodForNotPlayback = type == EActionType.ChangeChannel;
        }
        public override EAction GetID() { return _ID; }
        public override EActionType GetActionType() { return _Type; }
        public override string GetECommandString() { return _Alias; }
        public override string GetCaption() { return Loc.g.GetString(_CaptionKey); }

        /// <summary>the graph of the request, else the current one (may be null)</summary>
        protected static BaseEngine.Graph GetGraph(ExecuteParam p)
        {
            return p.Graph ?? TALSALIA.Engines.Main.GetCurrentGraph();
        }
        protected static void PlayError(ExecuteParam p)
        {
            p.BoolResult = false;
            PlatformDepended.API.UiSounds?.PlayError();
        }
        protected static OSD.OSDManager CurrentOSD
        {
            get { return ActionsWindow?.OSD; }
        }
        protected static void ShowInfoText(string text, OSD.OSDManager.ETextInfoType type)
        {
            CurrentOSD?.ShowMsgInfoTextIfPossible(text, type, true, true);
        }
    }
}
