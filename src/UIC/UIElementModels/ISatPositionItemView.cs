/*
 * Satellite position row view: a caption paired with an integer alias that can be set and read
 * back.
 */
namespace UIC.UIElementModels
{
    public interface ISatPositionItemView
    {
        void ISatPositionItemView_SetText (int alias, string caption);
        int ISatPositionItemView_GetAliasValue();
        void ISatPositionItemView_SetAliasValue(int v);
    }
}
