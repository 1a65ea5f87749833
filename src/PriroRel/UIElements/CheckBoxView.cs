/*
 * Shows a boolean option as a check image next to a caption. TextBoxLayoutHelper builds the row
 * and calls back into this class through ICreateTextView, which supplies the check image where a
 * text field would go. A click on the row flips the image and reports the new value to the model
 * through OnChanged2, but only while the row is enabled. ICheckPanelView_SetValue changes the
 * image without calling the model back. A skin update re-applies the current enabled state and
 * then refreshes the check image and the caption.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui;
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Layouts;
using Microsoft.Maui.Controls.Platform;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Controls.Xaml;

using PriroRel.MyViews;
using PriroRel.FtvAppWindows;
using UIC;
using UIC.UIElementModels;
using UIC.UIElementModels.CheckBox;
using UIC.AppWindows;


namespace PriroRel.UIElements
{
    //==================================================================
    public class CheckBoxView : ICheckPanelView, IBaseUIElementView, ISkinUpdate, TextBoxLayoutHelper.ICreateTextView
    {
        /// <summary>
        /// The helper owns the main layout and the caption, and this class reads and writes both of
        /// them directly.
        /// </summary>
        internal TextBoxLayoutHelper _Helper;

        private BaseModel _Model;
        /// <summary>
        /// This is assigned only in CreateTextView, so every method that touches it depends on that
        /// callback having run first.
        /// </summary>
        private CheckImageView _CheckView;
        //==================================================================
        public CheckBoxView(IGroup parentFrame, BaseModel Panel)
        {
            // The helper gets this object as its ICreateTextView source and CheckBoxPanel_Click as
            // its click handler.
            _Helper = new TextBoxLayoutHelper(this, CheckBoxPanel_Click, null, false);
            parentFrame.AddChild(_Helper._MainLayout);
            _Model = Panel;
        }
        //==================================================================
        public void ISkinUpdate_Update()
        {
            (this as ICheckPanelView).ICheckPanelView_Enable(_Helper._MainLayout.IsEnabled);
            _CheckView.ISkinUpdate_Update();
            _Helper._Caption.ISkinUpdate_Update();
        }
        //==================================================================
        public Microsoft.Maui.Controls.View CreateBeforeCaptionIfNeed()
        {
            // Returning null places nothing before the caption.
            return null;
        }
        //==================================================================
        public Microsoft.Maui.Controls.View CreateTextView(IGroup place)
        {
            _CheckView = new CheckImageView();
            // The check image is added to the place the helper provides and is also returned to
            // the helper.
            place.AddChild(_CheckView);
            return _CheckView;
        }
        //==================================================================
        public void ICheckPanelView_SetText(string caption)
        {
            _Helper._Caption.Text = caption;
        }
        //==================================================================
        public void ICheckPanelView_SetValue(bool v)
        {
            _CheckView.Checked = v;
        }
        //==================================================================
        public void ICheckPanelView_Enable(bool en)
        {
            _Helper._MainLayout.IsEnabled = en;
            _CheckView.IsEnabled = en;
            // The image is redrawn explicitly after its IsEnabled changes, and then the helper
            // updates its own parts.
            _CheckView.UpdateImage();
            _Helper.SetEnabled(en);
        }
        //==================================================================
        public bool ICheckPanelView_GetValue()
        {
            return _CheckView.Checked;
        }
        //==================================================================
        public void ICheckPanelView_SetToolTip(string tt)
        {
            _Helper.SetToolTip(tt);
        }

        #region IBaseUIElementView
        //==================================================================
        public void SetVisible(bool v)
        {
            _Helper._MainLayout.IsVisible = v;
        }

        public void OnSkinChanged()
        {
            // OnSkinChanged and ISkinUpdate_Update share one code path.
            ISkinUpdate_Update();
        }

        #endregion
        //==================================================================
        public void ICheckPanelView_RequestFocus()
        {
            // Focus is requested only when the helper has a main layout. The owning window is cast
            // to AppWindowForms to reach its focus manager.
            if (_Helper._MainLayout != null)
            {
                (_Model.OwnerAppWindow as AppWindowForms).FocusManager.DoRequestFocus(_Helper._MainLayout);
            }
        }
        //==================================================================
        void CheckBoxPanel_Click()
        {
            // Clicks are ignored while the row is disabled. The value is toggled before the model
            // is told, so the model receives the new value; an unchecked box, for example, reports
            // true.
            if (_Helper._MainLayout.IsEnabled)
            {
                _CheckView.Checked = !_CheckView.Checked;
                _Model.OnChanged2(_CheckView.Checked);
            }
        }
    }
}
