/*
 * Key binding page with one BindKeyItemModel per action and a divider wherever the action type
 * changes. OK applies and saves the bindings, and Cancel restores the actions manager's backup.
 * ClearForConflicts, reached through IBindKeyItemModelOwner, removes a newly bound key from every
 * other action.
 */
using System.Collections.Generic;
using static TALSALIA.Loc;
using UIC.Actions;
using UIC.UIElementModels;

namespace UIC.DialogPanels.OptionsDlgPanels;

public class BindPageOptions : BaseDlgPanel, IBindKeyItemModelOwner
{
    private List<BindKeyItemModel> _Panels;

    public BindPageOptions(ContextParams cp)
        : base(cp)
    {
        this._Panels = new List<BindKeyItemModel>();
        List<BaseAction> list = ActionsManager._m.ActionsList;
        // The first action's type seeds the group, so the action list must not be empty. A divider
        // goes in at each change from one action's type to the next, so a type that appears in two
        // separate runs gets two dividers.
        EActionType curGroup = list[0].GetActionType();
        foreach (BaseAction b in list)
        {
            if (b.GetActionType() != curGroup)
            {
                curGroup = b.GetActionType();
                UIElementModelsViewCreator.Factory.CreateDivLiveView(base.Creator.RootGroup);
            }
            BindKeyItemModel p = new BindKeyItemModel(this, base.Creator.RootGroup, b, this);
            this._Panels.Add(p);
        }
    }

    public override EResult DoSelfOK(bool isHardwareKey)
    {
        ApplyOptions();
        ActionsManager._m.Save();
        return EResult.Normal;
    }

    public override string GetCaption()
    {
        return g.GetString("Options_Bind_Keys");
    }

    public override bool OnCancel()
    {
        ActionsManager._m.LoadBackup();
        return false;
    }

    /// <summary>
    /// For every panel except the one bound to ac, an OS key or user key equal to key is reset to
    /// Unknown, and a remote-control key equal to rc is emptied, with the view updated each time. A
    /// zero key or an empty rc clears nothing of that kind.
    /// </summary>
    public void ClearForConflicts(BaseAction ac, MyKeycode key, string? rc)
    {
        foreach (BindKeyItemModel p in this._Panels)
        {
            if (p._Action != ac)
            {
                if (key != 0 && p._OsKey == key)
                {
                    p._OsKey = MyKeycode.Unknown;
                    p.UpdateValuesInView();
                }
                if (key != 0 && p._UserKey == key)
                {
                    p._UserKey = MyKeycode.Unknown;
                    p.UpdateValuesInView();
                }
                if (!string.IsNullOrEmpty(rc) && p._RcKey == rc)
                {
                    p._RcKey = "";
                    p.UpdateValuesInView();
                }
            }
        }
    }
}
