using System;
using System.Collections.Generic;
using BaseEngine;
using TALSALIA.Engines;
using UIC.LeftSide;
using UIC.RightSide;
using UIC.DialogPanels;

namespace UIC.Actions.Items
{
    /// <summary>
    /// The OS picture-in-picture mode on/off.
    /// </summary>
    public class AndroidPip : BaseItemAction
    {
        public AndroidPip() : base(EAction.AndroidPiP, EActionType.Window, "androidpip", "Action_AndroidPiP", MyKeycode.Unknown) { }

        public override void Execute(ExecuteParam p)
        {
            if (!IsPossible(ActionsWindow))
            {
                PlayError(p);
                return;
            }
            PlatformDepended.API.OsPictureInPicture.EnablePip(!PlatformDepended.API.OsPictureInPicture.IsPipMode());
        }
        /// <summary>the OS picture-in-picture mode exists and something is playing</summary>
        public static bool IsPossible(AppWindows.AppWindow w)
        {
            var pip = PlatformDepended.API.OsPictureInPicture;
            return w != null && pip != null && pip.IsPossible() && Main.IsAnyPlayback();
        }
    }
}
