/*
 * Shows a read-only text of the device's audio and video codecs, built once at construction, on a
 * page without dialog buttons.
 */
using System.Text;
using UIC.UIElementModels;

namespace UIC.DialogPanels.OptionsDlgPanels {
    public class DebugMediaCodecsOptions : BaseDlgPanel {
        public DebugMediaCodecsOptions( BaseDlgPanel.ContextParams cp ) : base( cp ) {

          // Audio codecs go first, then a blank line, then video; all of it is shown in one label.
          StringBuilder sb = new StringBuilder();

            TALSALIA.PlatformDepended.PlatformDeviceInfo.GetCodecsText("Audio:", sb, true);
            sb.AppendLine();
            TALSALIA.PlatformDepended.PlatformDeviceInfo.GetCodecsText("Video:", sb, false);

            new LabelModel(this, Creator.RootGroup, sb.ToString(), false, false, false);
        }

        public override string GetCaption() {

            return TALSALIA.Loc.g.GetString("Media Codec list");
        }

        /// <summary>
        /// The page only displays text and edits nothing, so it requests no buttons.
        /// </summary>
        public override bool IsNeedButtons() {
            return false;
        }
    }
}
