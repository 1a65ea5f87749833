/*
 * Base right-side fragment in which every hook does nothing. Handlers that return bool answer
 * false, meaning not handled, so RightSideManager's forwarding does nothing until a derived
 * fragment overrides them.
 */
using UIC.AppWindows;
using UIC.DialogPanels;
using UIC.LeftSide;
using static UIC.PlatformDepended.API;
using UIC.UIElementModels;

namespace UIC.RightSide
{
    public class UicRightSideUiFragment
    {
        public AppWindow OwnerAppWindow;

        public UicRightSideUiFragment(AppWindow w)
        {
            OwnerAppWindow = w;
        }

        /// <summary>
        /// Called once the panel exists; overrides such as TeletextVideoPanel's call this base
        /// afterwards.
        /// </summary>
        public virtual void AfterCreatePanel() { }

        public virtual bool OnBackPressed(EBackType bt, bool isHardwareKey)
        {
            return false;
        }

        public virtual bool OnMenuButton(MenuEventParams menuEventParams, ref MenuListResult result)
        {
            return false;
        }

        public virtual bool SendSimpleCommand(EUICSimpleCommands cmd)
        {
            return false;
        }

        public virtual void LeftSideShowOnRight(ELeftSideMode m, DlgPanelInitParams p) { }

        public virtual void OnBeforeDestroyView() { }
        public virtual void OnAfterDestroyView() { }
        public virtual void OnSuspend() { }
        public virtual void OnResume() { }

        public virtual bool IsNotTransparent() { return false;  }
    }
}
