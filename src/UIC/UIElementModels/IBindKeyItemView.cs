/*
 * Key binding row view with a caption and string values set by integer index.
 */
namespace UIC.UIElementModels
{
    public interface IBindKeyItemView
    {
        void SetCaption (string s);
        void SetValue (int index, string s);
    }
}
