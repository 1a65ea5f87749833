/*
 * Holds fixed layout sizes for the left border and the toolbar buttons.
 */
namespace PriroRel
{
    class Dimensions
    {
        public const double LeftBorder = 10;
        public const double ToolBarButtonSize = 50;
        public const double ToolBarButtonDiv = 20;
    }
}
