/*
 * Width presets for SetMinWidthID on the text box, number, date-time and URL views, used to pick a
 * minimum editor width.
 */
namespace UIC.UIElementModels
{
    public enum ESetMinWidthIDParam
    {
        TextBoxWidth,
        TextBoxLongWidth,
        TextBoxExtraLongWidth,
        TextBoxShortWidth,
        TextBoxWidthPlusPswImage2,
        TextBoxWidthMinusPswImage,
        TextBox2NumberWidthPlus2MenuCaptionButtonWidth,
        TextBox2ShortNumber,
        TextBoxWidthMinus2MenuCaptionButtonWidth,
        Screen08
    }
}
