/*
 * Text label model whose view is created in the given group with its caption and its style, wrap
 * and focus flags fixed at creation. All later changes, such as text, visibility, error colour,
 * margins and click handlers, go straight to the view.
 */
using System;
using UIC.DialogPanels;

namespace UIC.UIElementModels
{
    public class LabelModel : UIElementBaseModel
    {
        private ILabelView _View;

        public LabelModel(BaseDlgPanel context, IGroup group, string caption, bool captionStyle = false, bool isWrapContent = false, bool isFocusable = false)
            : base(context)
        {
            _View = UIElementModelsViewCreator.Factory.CreateLabelTextView(group, this, caption, captionStyle, isWrapContent, isFocusable); ;
        }
        public bool IsVisible
        {
            get
            {
                return _View.IsVisible();
            }
        }
        public override void SetVisible(bool v)
        {
            _View.SetVisible(v);
        }
        public void SetText(string s)
        {
            _View.SetText(s);
        }
        public object GetView()
        {
            return _View.GetView();
        }
        /// <summary>
        /// With no argument the error colour is turned on; pass false to go back to normal colour.
        /// </summary>
        public void SetErrorColor(bool v = true)
        {
            _View.SetErrorColor(v);
        }
        public void AddOnClick(System.Action ev)
        {
            _View.AddOnClick(ev);
        }
        public void SetMargin(double left, double top, double right, double bottom)
        {
            _View.SetMargin(left, top, right, bottom);
        }
    }
}
