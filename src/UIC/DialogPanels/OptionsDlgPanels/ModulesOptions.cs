/*
 * Shows every engine module as a checkbox, with a divider between neighbours, and writes the whole
 * module list back to the engine on apply. UpdateSettingsOnUI reloads the enabled state from the
 * engine into the existing checkboxes, matched by module ID.
 */
using System.Collections.Generic;
using TALSALIA;
using TALSALIA.Engines.ProgEngine;
using TALSALIA.Engines.Settings;
using BaseEngine;
using UIC.UIElementModels;
using UIC.UIElementModels.CheckBox;
using UIC.UIElementModels.NumberUpDownPanel;

namespace UIC.DialogPanels.OptionsDlgPanels;

internal class ModulesOptions : BaseDlgPanel
{
    List<ModuleCheckBox> _Items = new();
    public ModulesOptions(ContextParams cp) : base(cp)
    {
        // defIdx is required by Module_GetList and is not used afterwards.
        int defIdx;
        List<ModuleInfo> list = EnginePlatformApiCPCImp.g_DefaultEnginePlatformApi.Module_GetList(EModuleListType.ProgDvbModule_All, out defIdx);
        bool first = true;
        foreach (var md in list)
        {
            if (!first)
                UIC.UIElementModels.UIElementModelsViewCreator.Factory.CreateDivLiveView(Creator.RootGroup);
            first = false;
            _Items.Add(new ModuleCheckBox(this, md));
        }
    }

    public override string GetCaption()
    {
        return Loc.g.GetString("Modules");
    }

    public override void SwitchSimpleMode(bool simpl)
    {
        
    }

    /// <summary>
    /// Modules in the fresh list that have no matching checkbox are ignored; the inner break stops
    /// at the first checkbox with the same ID.
    /// </summary>
    public override void UpdateSettingsOnUI(AllSettings s)
    {
        int defIdx;
        var list = EnginePlatformApiCPCImp.g_DefaultEnginePlatformApi.Module_GetList(EModuleListType.ProgDvbModule_All, out defIdx);
        foreach (var md in list)
            foreach (var item in _Items)
                if (item.Info.ID == md.ID)
                {
                    item.Info.bEnabled = md.bEnabled;
                    item.UpdateValue();
                    break;
                }
    }
    public override EApplyDialogResult ApplyOptions()
    {
        EApplyDialogResult ret = base.ApplyOptions();
        // Module_Set is called only when the base result is non-negative, and it receives every
        // checkbox's Info, not only the changed ones.
        if (ret >= 0)
        {
            List<ModuleInfo> list = new List<ModuleInfo>();
            foreach (var item in _Items)
                list.Add(item.Info);
            EnginePlatformApiCPCImp.g_DefaultEnginePlatformApi.OsWrapper.Module_Set(EModuleListType.ProgDvbModule_All, list);
        }
        return ret;
    }
}
