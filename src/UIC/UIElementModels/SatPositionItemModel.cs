/*
 * Holds an integer alias for one entry of a satellite list. D-pad left and right step the alias,
 * Enter toggles it between -1 and 0, and its value is saved to the panel bundle under the entry's
 * position. The view stores the current alias, and every method reads and writes it there.
 */
using TALSALIA.Customization;
using Providers;
using System;
using UIC.Actions;
using UIC.DialogPanels;
using UIC.Helpers;

namespace UIC.UIElementModels
{
    public class SatPositionItemModel : UIElementBaseModel
    {
        ISatPositionItemView _View;
        /// <summary>
        /// This is the panel's bundle at creation time; it is read only once, in the constructor.
        /// </summary>
        private MyBundle _State;
        public const int MinValue = 0;
        public const int MaxValue = 99;

        /// <summary>
        /// The entry's list position; its decimal text is also the bundle key, so position 3 is
        /// saved under "3".
        /// </summary>
        public int _Position;//positoin of sat list!

        public SatPositionItemModel(BaseDlgPanel context, int position, string name, int alias)
            : base(context)
        {
            _Position = position;
            _State = context.State;
            _View = (ISatPositionItemView)UIElementModelsViewCreator.Factory.CreateSatPositionItemView(context.Creator.RootGroup, this);
            // A saved alias in the bundle wins over the alias argument; with no bundle, the
            // argument is shown.
            _View.ISatPositionItemView_SetText(_State != null ? _State.GetInt(GetValueName(), alias) : alias, name);
        }


        public int GetAlias()
        {
            return _View.ISatPositionItemView_GetAliasValue();
        }

        public override void OnSaveInstanceState(MyBundle state)
        {
            state.PutInt(GetValueName(), _View.ISatPositionItemView_GetAliasValue());
        }

        private string GetValueName()
        {
            return _Position.ToString();
        }

        /// <summary>
        /// Any negative alias becomes 0, and any other value, including 0, becomes -1, so repeated
        /// Enter presses switch between the two.
        /// </summary>
        public void OnClick()
        {
            if (GetAlias() < 0)
            {
                _View.ISatPositionItemView_SetAliasValue(0);
                return;
            }
            _View.ISatPositionItemView_SetAliasValue(-1);
        }
        public void SetValue(int v)
        {
            _View.ISatPositionItemView_SetAliasValue(v);
        }
        /// <summary>
        /// Handles only DpadLeft, DpadRight and Enter. For these keys it returns true on both key
        /// down and key up, so the caller treats them as used, but sounds and value changes happen
        /// only on key down.
        /// </summary>
        public bool row_KeyPress2(UIC.Helpers.UICKeyEventArgs args)
        {
            bool bRet = false;
            switch (args.UpdatedKey)
            {
                case MyKeycode.DpadLeft:
                    if (args.bIsDown)
                    {
                        UIC.PlatformDepended.API.UiSounds.PlayLeft();
                        Left_Click(null, null);
                    }
                    bRet = true;
                    break;

                case MyKeycode.DpadRight:
                    if (args.bIsDown)
                    {
                        UIC.PlatformDepended.API.UiSounds.PlayRight();
                        Right_Click(null, null);
                    }
                    bRet = true;
                    break;
                case MyKeycode.Enter:
                    if (args.bIsDown)
                    {
                        UIC.PlatformDepended.API.UiSounds.PlayClick();
                        OnClick();
                    }
                    bRet = true;
                    break;

            }
            return bRet;
        }
        /// <summary>
        /// Steps down by one and stops at 0; from -1 the result is 0, not -2.
        /// </summary>
        public void Left_Click(object sender, EventArgs e)
        {
            int n = GetAlias() - 1;
            if (n < 0)
            {
                n = 0;
            }
            _View.ISatPositionItemView_SetAliasValue(n);
        }

        /// <summary>
        /// Steps up by one and is capped at MaxValue: 99 + 1 gives 100, which is clamped to 99, and
        /// -1 becomes 0.
        /// </summary>
        public void Right_Click(object sender, EventArgs e)
        {
            int n = GetAlias() + 1;
            if (n > MaxValue)
            {
                n = MaxValue;
            }
            _View.ISatPositionItemView_SetAliasValue(n);
        }
    }
}
