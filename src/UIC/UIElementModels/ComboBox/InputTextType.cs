namespace UIC.UIElementModels.ComboBox
{
    using static TALSALIA.Loc;
    using System.Collections.Generic;
    using UIC.DialogPanels;
    using UIC.Managers;

    /// <summary>
    /// How text is typed with a remote control (InputTypeManager.RcKeyboardMode); voice input is
    /// offered only where the platform has it.
    /// </summary>
    internal class InputTextType : BaseModel
    {
        List<InputTypeManager.ETextInputType> _Modes = new List<InputTypeManager.ETextInputType> {
            InputTypeManager.ETextInputType.VirtualKeyboard, InputTypeManager.ETextInputType.HardwareKeyboard,
            InputTypeManager.ETextInputType.TextByRcNumbers };

        public InputTextType(BaseDlgPanel context)
            : base(context)
        {
            if (PlatformDepended.API.VoiceToText.IsPossible())
                _Modes.Add(InputTypeManager.ETextInputType.Voice);
            CreateView(context);
        }

        static string GetModeCaption(InputTypeManager.ETextInputType m)
        {
            switch (m)
            {
                case InputTypeManager.ETextInputType.HardwareKeyboard:
                    return g.GetString("Hardware keyboard");
                case InputTypeManager.ETextInputType.TextByRcNumbers:
                    return g.GetString("Text by RC numbers");
                case InputTypeManager.ETextInputType.OnlyNumbers:
                    return g.GetString("Only numbers");
                case InputTypeManager.ETextInputType.Voice:
                    return g.GetString("Voice");
                default:
                    return g.GetString("Virtual keyboard");
            }
        }

        protected override string GetValue()
        { return GetModeCaption(InputTypeManager.RcKeyboardMode); }

        protected override string GetValueName()
        { return "Controls_TextInput"; }

        protected override string GetCaption()
        { return g.GetString("Text input"); }

        public override EApplyDialogResult OnOK()
        {
            string v = GetValueFromUI();
            foreach (var m in _Modes)
            {
                if (v == GetModeCaption(m))
                {
                    if (InputTypeManager.RcKeyboardMode == m)
                        break;
                    InputTypeManager.RcKeyboardMode = m;
                    return EApplyDialogResult.Changed;
                }
            }
            return EApplyDialogResult.NoChanged;
        }

        public override void OpenPopupMenuHelper(string currentValue, List<string> list, ref int current)
        {
            foreach (var m in _Modes)
            {
                string c = GetModeCaption(m);
                if (c == currentValue)
                    current = list.Count;
                list.Add(c);
            }
        }
    }
}
