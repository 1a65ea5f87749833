/*
 * Text label view with text, visibility, an error-colour switch, click actions, margins on four
 * sides, and the underlying platform object returned by GetView.
 */
using System;

namespace UIC.UIElementModels
{
    public interface ILabelView
    {
        void SetText (string s);
        void SetVisible (bool v);
        bool IsVisible ();
        object GetView ();
        void SetErrorColor (bool er);
        void AddOnClick(Action ev);
        void SetMargin (double left, double top, double right, double bottom);
    }
}
