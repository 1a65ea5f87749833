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
    /// Brightness one step up.
    /// </summary>
    public class BrightnessPlus : BaseItemAction
    {
        public BrightnessPlus() : base(EAction.BrightnessPlus, EActionType.Video, "brightness+", "Action_BrightnessPlus", MyKeycode.Unknown) { }

        public override void Execute(ExecuteParam p)
        {
            Add(1, p);
        }
        internal static void Add(int sign, ExecuteParam p)
        {
            var c = Managers.VideoColorsController.GetBrightnessColorParameter();
            if (c == null)
            {
                PlayError(p);
                return;
            }
            int v = c.GetValue() + sign * Managers.VideoColorsController.ColorParameter.STEP;
            v = Math.Max(Managers.VideoColorsController.ColorParameter.MIN_VALUE, Math.Min(Managers.VideoColorsController.ColorParameter.MAX_VALUE, v));
            c.SetValue(v);
            CurrentOSD?.ShowBrightnessPanel();
        }
    }
}
