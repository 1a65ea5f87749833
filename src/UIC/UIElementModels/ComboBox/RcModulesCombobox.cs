/*
 * Chooses the remote control module from the list the engine platform API reports, with a None
 * entry always placed first. _Current indexes that list and follows the view through OnChanged, so
 * GetValue reflects the pending selection rather than the applied one. The options button passed
 * to SetOptionsButton is shown or enabled only while a module other than None is selected, and
 * ShowDialog opens that module's configuration. OnOK resolves the shown name to a module ID, with
 * the empty ID standing for None, and passes it to Module_Set.
 */
namespace UIC.UIElementModels.ComboBox
{
    using System;
    using System.Collections.Generic;
    using BaseEngine;
    using TALSALIA.Engines.ProgEngine;
    using TALSALIA.Customization;
    using Tools;
    using UIC.DialogPanels;
    using static UIC.PlatformDepended.API;
    using static TALSALIA.Loc;

    internal class RcModulesCombobox : BaseModel
    {
        List<ModuleInfo> _RcModules;
        ButtonModel _OptionsButton;

        private UIElementModelsViewCreator.ILeftMenuPageOwnerApi _OwnerApi;
        string NONE { get { return g.GetString("None"); } }

        /// <summary>
        /// Index into _RcModules; it is -1 until the constructor resolves it.
        /// </summary>
        int _Current = -1;
        /// <summary>
        /// Starts true, so the first UpdateButtonVisible call with None selected is the one that
        /// hides the button.
        /// </summary>
        bool _bButtonVisible = true;

        /// <summary>
        /// Model "RC Module"
        /// </summary>
        public RcModulesCombobox(BaseDlgPanel context)
            : base(context)
        {
            _OwnerApi = context.Creator.LeftMenuPageOwnerApi;

            EnginePlatformApiCPCImp pa = EnginePlatformApiCPCImp.g_DefaultEnginePlatformApi;
            if (pa != null)
            {
                _RcModules = pa.Module_GetList(EModuleListType.RemoteControl, out _Current);
            }
            if (_RcModules == null)
            {
                _RcModules = new List<ModuleInfo>();
            }
            // Inserting None at index 0 shifts every module index up by one.
            ModuleInfo i = new ModuleInfo();
            i.Name = NONE;
            i.ID = "";
            _RcModules.Insert(0, i);

            // Worked case: modules [A, B] with B active give _Current 1, which becomes 2 after the
            // shift and still names B; -1, meaning no active module, maps to 0, the None entry.
            if (_Current < 0)
            {
                _Current = 0;
            }
            else
            {
                _Current++;
            }

            CreateView(context);
        }

        public override void OnChanged(string v)
        {
            // Matches by name, so modules with equal names resolve to the first one; text matching
            // no entry leaves _Current unchanged.
            for (int i = 0; i < _RcModules.Count; i++)
            {
                if (_RcModules[i].Name == v)
                {
                    _Current = i;
                    UpdateButtonVisible();
                    return;
                }
            }
        }

        /// <summary>
        /// Кнопка для запуска конфигурации модуля должна появляться только в том случае, если модуль выбран,
        /// и скрываться в противном случае
        /// </summary>
        public void SetOptionsButton(ButtonModel bm)
        {
            _OptionsButton = bm;
            UpdateButtonVisible();
        }

        /// <summary>
        /// Показать, скрыть кнопку запуска конфигурации
        /// </summary>
        private void UpdateButtonVisible()
        {
            if (_OptionsButton == null)
            {
                return;
            }

            bool newV = GetValue() != NONE;
            if (_bButtonVisible == newV)
            {
                return;
            }
            _bButtonVisible = newV;
            // On the ProgDVB Windows platform the button stays in place and is only disabled;
            // elsewhere it is hidden and the page owner is asked to update after the visibility
            // change.
            if (GlobalCPC.CpcPlatform == ECpcPlatform.Windows_ProgDVB)
            {
                _OptionsButton.SetEnabled(newV);
            }
            else
            {
                _OptionsButton.SetVisible(newV);
                _OwnerApi.ILeftMenuPageOwnerApi_UpdateAfterVisibleChange();
            }
        }

        protected override string GetValue()
        {
            return _RcModules[_Current].Name;
        }

        protected override string GetValueName()
        {
            return "RC Module";
        }

        protected override string GetCaption()
        {
            return g.GetString("RC Module");
        }

        public override EApplyDialogResult OnOK()
        {
            string id = GetCurrentModuleID();

            IEnginePlatformApi pa = EnginePlatformApiCPCImp.GetEnginePlatformApi();
            if (pa != null)
            {
                pa.Module_Set(EModuleListType.RemoteControl, id);

                // Reports Changed whenever the platform API exists, without comparing the ID to
                // the active module.
                return EApplyDialogResult.Changed;
            }
            return EApplyDialogResult.NoChanged;
        }

        public override void OpenPopupMenuHelper(string currentValue, List<string> list, ref int current)
        {
            foreach (var item in _RcModules)
            {
                list.Add(item.Name);
            }
            // The popup highlight comes from _Current, which already tracks the view through
            // OnChanged, not from currentValue.
            current = _Current;
        }

        private string GetCurrentModuleID()
        {
            string valueInView = GetValueFromUI();
            if (valueInView != NONE)
            {
                foreach (var item in _RcModules)
                {
                    if (item.Name == valueInView)
                    {
                        return item.ID;
                    }
                }
            }
            // The empty ID is returned both for None and for a name that matches no module.
            return "";
        }

        public void ShowDialog()
        {
            string id = GetCurrentModuleID();
            if (id != "")
            {
                IEnginePlatformApi pa = EnginePlatformApiCPCImp.GetEnginePlatformApi();
                if (pa != null)
                {
                    pa.Module_ShowDialog(IntPtr.Zero, EModuleListType.RemoteControl, id, GraphID.Current());
                    return;
                }
            }
            // Plays the error sound when no module is selected or no platform API is available.
            UiSounds.PlayError();
        }
    }
}
