/*
 * Page for changing the parental-control admin password, plus an optional maximum-age control
 * shown only when customization does not hide it. The old-password field exists only while
 * protection is active, and an empty string stands in for it otherwise. ApplyOptions applies the
 * age control first, then checks and sets the password; after a successful apply, later calls skip
 * the password step.
 */
using UIC.UIElementModels;
using UIC.UIElementModels.ComboBox;
using TALSALIA.Customization;

namespace UIC.DialogPanels.OptionsDlgPanels;

using static TALSALIA.Customization.Manager;
using PopupDialogs;

public class ParentControlOptions : BaseDlgPanel
{
    PasswordModel? _OldPassword;
    PasswordModel _NewPassword;
    MaxAgeControlWithoutParentControl? _MaxAgeControl;

    bool _bSimpleMode;
    bool _applyed;
    public ParentControlOptions(ContextParams cp) : base(cp)
    {
        if(!ChList.ChListOptions.g_ParentControl.IsDisabledProtection())
            _OldPassword = new(this, Creator.RootGroup, PasswordModel.EType.Old);
        _NewPassword = new(this, Creator.RootGroup, PasswordModel.EType.New);

        if (!Manager.Current.IsHide(BaseCustom.EHideFlags.Options_AdvParentControl))
        {
            _MaxAgeControl = new(this);
            var sl = new StatusLineModel(this, Creator.RootGroup);
            sl.SetNormalText(TALSALIA.Loc.g.GetString("Parent control tooltip"));
        }

        // Because _bSimpleMode starts false, a false argument returns early and leaves the age
        // control visible.
        SwitchSimpleMode(Options.AdvancedMode);
    }

    public override string GetCaption()
    {
        return Loc.g.GetString("Parent control");
    }
    public override void SwitchSimpleMode(bool simple)
    {
        if (_bSimpleMode == simple)
            return;

        _bSimpleMode = simple;
        if (_MaxAgeControl != null)
            _MaxAgeControl.SetVisible(!simple);
        Creator.LeftMenuPageOwnerApi.ILeftMenuPageOwnerApi_UpdateAfterVisibleChange();
    }

    bool TryApplyPassword(out bool changed)
    {
        string oldPassw = _OldPassword == null ? "" : _OldPassword.GetValueFromUI();
        string newPassw = _NewPassword.GetValueFromUI();
        // The change flag compares the two fields; for example, entering "a" in both gives
        // changed=false, while the password call still runs.
        changed = oldPassw != newPassw;
        // A rejected password shows an error and makes ApplyOptions return Error.
        if (!ChList.ChListOptions.g_ParentControl.SetAdminPassword(oldPassw, newPassw, true))
        {
            MessageBox.ShowErrorMessageBox(Loc.g.GetString("Password is incorrect. Access denied"), OwnerAppWindow);
            return false;
        }
        _applyed = oldPassw != newPassw;
        return true;
    }
    public override EApplyDialogResult ApplyOptions()
    {
        EApplyDialogResult ret = EApplyDialogResult.NoChanged;
        if (_MaxAgeControl != null)
            ret = _MaxAgeControl.OnOK();
        
        // Once a password has been applied, this returns Changed without the password step and
        // discards the age-control result.
        if(_applyed)
            return EApplyDialogResult.Changed;
        
        if (!TryApplyPassword(out bool changed)) return EApplyDialogResult.Error;
        if (changed) ret |= EApplyDialogResult.Changed;
        // This is set after every successful password call, overriding the value TryApplyPassword
        // stored.
        _applyed = true;
        return ret;
    }

    public override bool IsCancelBackButton() => true; 
}
