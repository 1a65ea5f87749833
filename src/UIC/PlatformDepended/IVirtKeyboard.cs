/*
 * Keyboard state and hooks shared by platforms. A subclass updates the protected State and calls
 * RaiseOnKeyboardVisible to notify subscribers. The base performs no keyboard actions and reports
 * both touch and remote input as present.
 */
using System;
using UIC.UIElementModels.SearchPanel;

namespace UIC.PlatformDepended
{
    public class IVirtKeyboard
    {
        protected EState State = EState.Unknow;
        public delegate void OnKeyboardVisibleHandler(bool visible);
        /// <summary>
        /// Public flag set directly by platform code; IsPresent returns it unless overridden.
        /// </summary>
        public bool bIsPressent;
        public event OnKeyboardVisibleHandler OnKeyboardVisible;
        /// <summary>
        /// Only the Visibled state reports true; Unknow and Hided both report false, as does a call
        /// with no subscribers' state change.
        /// </summary>
        public void RaiseOnKeyboardVisible()
        {
            OnKeyboardVisible?.Invoke( State == EState.Visibled);
        }
        public enum EState
        {
            Unknow,
            Visibled,
            Hided
        }
        public virtual bool IsVisible()
        {
            return State == EState.Visibled;
        }
        public virtual bool IsPresent()
        {
            return bIsPressent;
        }
        #region True Virtual Keyboard
        public virtual bool IsEventFromVirtualKeyboard(object nativeArg)
        {
            return false;
        }
        public virtual bool HideKeyboardIfNeed()
        {
            return false;
        }
        public virtual bool ShowKeyboard(object pObj)
        {
            return false;
        }
        public virtual void HideKeyboard(object pView)
        {

        }
        public virtual void HideKeyboardForActivity(object activityOrNull)
        {
        }
        #endregion
        #region Visual Virtual Keyboard
        public virtual void ShowPopupKeyboardTypeDialog(SearchTextPanelModel2 textEdit, bool includeTextByNumbers, EventHandler ev)
        {

        }
        #endregion

        /// <summary>
        /// Ignores displayFormat and sets both defaults to true.
        /// </summary>
        public virtual void DetectInputType(EDisplayFormat displayFormat, ref bool bTouchPressentDefault, ref bool bRcPressentDefault)
        {
            bTouchPressentDefault = true;
            bRcPressentDefault = true;
        }

    }
}
