namespace UIC.UIElementModels.ComboBox
{
    using static TALSALIA.Loc;
    using System.Collections.Generic;
    using UIC.DialogPanels;
    using UIC.DialogPanels.OptionsDlgPanels;
    using UIC.Managers;

    /// <summary>
    /// How text is typed with a remote control (InputTypeManager.RcKeyboardMode); voice input is
    /// offered only where the platform has it.
    /// </summary>
    internal class InputTextType : OptionsListComboBox<InputTypeManager.ETextInputType>
    {
        public InputTextType(BaseDlgPanel context)
            : base(context, null, "Controls_TextInput", Modes())
        {
            CreateView(context);
        }

        static List<InputTypeManager.ETextInputType> Modes()
        {
            var l = new List<InputTypeManager.ETextInputType> {
                InputTypeManager.ETextInputType.VirtualKeyboard, InputTypeManager.ETextInputType.HardwareKeyboard,
                InputTypeManager.ETextInputType.TextByRcNumbers };
            if (PlatformDepended.API.VoiceToText.IsPossible())
                l.Add(InputTypeManager.ETextInputType.Voice);
            return l;
        }

        protected override string ToCaption(InputTypeManager.ETextInputType m)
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

        protected override InputTypeManager.ETextInputType Current { get { return InputTypeManager.RcKeyboardMode; } }

        protected override string GetCaption()
        { return g.GetString("Text input"); }

        protected override EApplyDialogResult Store(InputTypeManager.ETextInputType m)
        {
            InputTypeManager.RcKeyboardMode = m;
            return EApplyDialogResult.Changed;
        }
    }
}
