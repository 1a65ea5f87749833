/*
 * Platform view for a guide list. It exposes its native view object and ties a toolbar to key
 * events and a focus handler. It refreshes the list for normal or search use, selects a row with
 * an ensure-visible mode, toggles descriptions and takes focus. It may return null instead of the
 * owner used for list key handling.
 */
using UIC.AppWindows;
using UIC.Helpers;
using static UIC.UIElementModels.BaseListKeyImp;

namespace UIC.RightSide.UicEpg
{
    public interface IEpgListView
    {
        object GetViewObject ();
        void InitToolbar (IUIKeyEvent keyEvents, NoPCL.SimpleEventHandler focusOnToolbar);
        void OnBeforeDestroyView ();
        void RefreshList (bool isSearch);
        bool SetSelectedItem (int index, EEnsureVisibleMode evm);
        void UpdateShowDescription2 (bool isNeedDescription);
        IBaseListKeyImpOwner GetBaseListKeyImpOwnerOrNull ();
        bool IsSupportEmptyNode ();
        void DoRequestFocus ();
    }
}
