/*
 * Two checkbox models for global engine settings in EnginesSettings: RemuxTrafficForOpenMAX drives
 * bRemuxForOpenMAX, and SavePictureFromOldChannel drives bSavePictureFromPreviousChannel. Both
 * constructors disable the box when EnginePlatformApiCPCImp.IsPossible is false, while GetValue
 * still shows the stored setting. OnOK writes only on a real change. The remux option then reports
 * ChangedNeedRefreshChannel, while the picture option reports plain Changed. Each class exposes
 * GetUIValue so other code can read the current box state before OK.
 */
using System.Linq;
using System.Text;
using UIC.DialogPanels;
using static TALSALIA.Loc;

namespace UIC.UIElementModels.CheckBox
{
    class RemuxTrafficForOpenMAX : UIC.UIElementModels.CheckBox.BaseModel
    {
        public RemuxTrafficForOpenMAX(BaseDlgPanel context)
            : base(context) {
            // Disabling happens in the constructor, so the box starts greyed out when the engine
            // platform API reports it is not possible.
            if (!TALSALIA.Engines.ProgEngine.EnginePlatformApiCPCImp.IsPossible)
                SetEnabled(false);
        }

        public override EApplyDialogResult OnOK() {
            if (TALSALIA.Engines.Settings.EnginesSettings.bRemuxForOpenMAX != GetValueFromUI())
            {
                TALSALIA.Engines.Settings.EnginesSettings.bRemuxForOpenMAX = GetValueFromUI();
                // A changed remux setting asks the caller to refresh the current channel, unlike
                // SavePictureFromOldChannel below.
                return EApplyDialogResult.ChangedNeedRefreshChannel;
            }
            return EApplyDialogResult.NoChanged;
        }
        /// <summary>
        /// Public wrapper over the protected GetValueFromUI. It returns the box's current state
        /// rather than the stored setting.
        /// </summary>
        public bool GetUIValue() { return GetValueFromUI(); }

        protected override bool GetValue() {
            return TALSALIA.Engines.Settings.EnginesSettings.bRemuxForOpenMAX;
        }

        protected override string GetValueName() {
            return ("Options_RemuxOpenMAX");
        }

        protected override string GetCaption() {
            return g.GetString("Remux TS for OpenMAX and MP+");
        }
        protected override string GetToolTip() {
            return g.GetString("Reqeust some addition CPU time but help open some channels.");
        }
    }

    class SavePictureFromOldChannel : UIC.UIElementModels.CheckBox.BaseModel
    {
        public SavePictureFromOldChannel(BaseDlgPanel context)
            : base(context) {
            if (!TALSALIA.Engines.ProgEngine.EnginePlatformApiCPCImp.IsPossible)
                SetEnabled(false);
        }

        public override EApplyDialogResult OnOK() {
            if (TALSALIA.Engines.Settings.EnginesSettings.bSavePictureFromPreviousChannel != GetValueFromUI())
            {
                TALSALIA.Engines.Settings.EnginesSettings.bSavePictureFromPreviousChannel = GetValueFromUI();
                // Plain Changed: no channel refresh is requested for this option.
                return EApplyDialogResult.Changed;
            }
            return EApplyDialogResult.NoChanged;
        }
        public bool GetUIValue() { return GetValueFromUI(); }

        protected override bool GetValue() {
            return TALSALIA.Engines.Settings.EnginesSettings.bSavePictureFromPreviousChannel;
        }

        protected override string GetValueName() {
            return ("Options_SavePicture");
        }

        protected override string GetCaption() {
            return g.GetString("Save picture from previous channel");
        }
        protected override string GetToolTip() {
            return g.GetString("Switching of channels look better");
        }
    }
}
