/*
 * Chooses a screen orientation lock of None, Portrait or Landscape, read from
 * UIC.Managers.LockOrientation.SettingsMode and captioned by Enum2Caption.LockOrientation. OnOK
 * first returns NoChanged when the view still shows the current mode's caption. Otherwise it finds
 * the mode with that caption and passes it to SetModeAndSAve.
 */
namespace UIC.UIElementModels.ComboBox
{
    using TALSALIA.Helpers;
    using static TALSALIA.Loc;
    using UIC.DialogPanels;
    using System.Collections.Generic;

    /// <summary>
    /// Model "Lock orientation"
    /// </summary>
    internal class LockOrientation : BaseModel
    {
        ELockOrientation[] _Modes = new ELockOrientation[] { ELockOrientation.None, ELockOrientation.Portrait, ELockOrientation.Landscape };

        public LockOrientation(BaseDlgPanel context)
            : base(context)
        {
            CreateView(context);
        }

        protected override string GetValue()
        {
            return Enum2Caption.LockOrientation(UIC.Managers.LockOrientation.SettingsMode);
        }

        protected override string GetValueName()
        {
            return "Controls_LockOrientation";
        }

        protected override string GetCaption()
        {
            return g.GetString("LockOrientation");
        }

        public override EApplyDialogResult OnOK()
        {
            string valueInView = GetValueFromUI();

            // Comparing captions first means the loop below runs only when the selection differs
            // from the active mode.
            if (valueInView == GetValue())
            {
                return EApplyDialogResult.NoChanged;
            }

            foreach (var mode in _Modes)
            {
                if (valueInView == Enum2Caption.LockOrientation(mode))
                {
                    UIC.Managers.LockOrientation.SetModeAndSAve(mode);
                    break;
                }
            }
            return EApplyDialogResult.Changed;
        }

        public override void OpenPopupMenuHelper(string currentValue, List<string> list, ref int current)
        {
            // Current is set to the index of the caption equal to currentValue, e.g. Landscape
            // gives 2, and is left as passed in otherwise.
            foreach (var mode in _Modes)
            {
                string caption = Enum2Caption.LockOrientation(mode);
                if (caption == currentValue)
                {
                    current = list.Count;
                }
                list.Add(caption);
            }
        }
    }
}
