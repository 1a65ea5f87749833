/*
 * Chooses the maximum age for parental control, from 3+ to 18+. The value shown is the age from
 * ChListOptions.g_ParentControl followed by a plus sign. Every change in the view asks for the
 * parent password through the platform dialogs API, and a false result puts the stored age back
 * into the view. OnOK converts the view text with MyStrings.SafeToInt and passes it to SetParams2
 * when it differs from the current age.
 */
namespace UIC.UIElementModels.ComboBox
{
    using static TALSALIA.Loc;
    using ChList;
    using Tools;
    using System.Collections.Generic;
    using UIC.DialogPanels;
    using ProvidersEngine;
    using NoPCL;
    using static Providers.ProviderType;

    /// <summary>
    /// Model "Max age" for "Parent control"
    /// </summary>
    internal class MaxAgeControlWithoutParentControl : BaseModel
    {
        public MaxAgeControlWithoutParentControl(BaseDlgPanel context)
            : base(context)
        {
            CreateView(context);
        }

        protected override string GetValue()
        { return ChListOptions.g_ParentControl.GetAge().ToString() + "+"; }

        protected override string GetValueName()
        { return "PC_max"; }

        protected override string GetCaption()
        { return g.GetString("PC_Max age").ToString(); }

        public override EApplyDialogResult OnOK()
        {
            int a2 = MyStrings.SafeToInt(GetValueFromUI());
            if (a2 == ChListOptions.g_ParentControl.GetAge())
            {
                return EApplyDialogResult.NoChanged;
            }
            ChListOptions.g_ParentControl.SetParams2(a2);
            return EApplyDialogResult.Changed;
        }

        public override void OpenPopupMenuHelper(string currentValue, List<string> list, ref int current)
        {
            int a2 = ChListOptions.g_ParentControl.GetAge();
            // Builds sixteen entries, 3+ to 18+; current becomes the age minus 3 when the age lies
            // in that range, e.g. 12 gives index 9, and stays as passed in otherwise.
            for (int i = 3; i <= 18; i++)
            {
                if (a2 == i)
                {
                    current = list.Count;
                }
                list.Add(i.ToString() + "+");
            }
        }

        public override void OnChanged(string v)
        {
            // Does not call the base handler; the password check result comes back through
            // DialogResultActionWithResult.Action.
            PEMain.st.InitParameters.DialogsApi.AskParentPasswordDlgIfNeed(new ShowBasicDialogParams(null, new DialogResultActionWithResult(this)));
        }

        public class DialogResultActionWithResult : DialogResultAction
        {
            MaxAgeControlWithoutParentControl _Owner;

            public DialogResultActionWithResult(MaxAgeControlWithoutParentControl ow)
                : base(null)
            { _Owner = ow; }

            public override void Action(bool result)
            {
                // Only a false result restores the stored age in the view; on success the new text
                // stays until OnOK applies it.
                if (!result)
                {
                    _Owner.SetValue(_Owner.GetValue());
                }
            }
        }
    }
}
