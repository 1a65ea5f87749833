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
    /// Volume one step (Options.VolumeStep) down; the static members serve the volume views.
    /// </summary>
    public class VolumeDown : BaseItemAction
    {
        public VolumeDown() : base(EAction.VolumeDown, EActionType.Sound, "voldown", "Action_VolumeDown", MyKeycode.VolumeDown) { }

        public override void Execute(ExecuteParam p)
        {
            AddDeltaVolume100(-Options.VolumeStep);
        }
        /// <summary>volume 0..100</summary>
        public static float GetVolume()
        {
            return Audio._m.Volume100;
        }
        public static void SetVolume(float v100)
        {
            if (v100 < 0) v100 = 0;
            if (v100 > 100) v100 = 100;
            if (Audio._m.bMute && v100 > 0)
                Audio._m.bMute = false;
            Audio._m.SetFloat100VolumeToIndex(v100);
        }
        public static void AddDeltaVolume100(float delta)
        {
            SetVolume(GetVolume() + delta);
        }
    }
}
