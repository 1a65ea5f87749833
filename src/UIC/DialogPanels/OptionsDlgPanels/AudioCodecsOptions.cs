/*
 * Options page for codecs whose controls are built and refreshed by AudioCodecsHelper. When the
 * base apply returns a result whose numeric value is above zero, the page saves the codec settings
 * and hands them to the engine.
 */
using TALSALIA.Customization;
using TALSALIA.Engines.Settings;
using static TALSALIA.Loc;
using UIC.DialogPanels;
using UIC.UIElementModels;

namespace UIC.DialogPanels.OptionsDlgPanels;

internal class AudioCodecsOptions : BaseDlgPanel
{
    private Helpers.AudioCodecsHelper _Helper;

    public AudioCodecsOptions(ContextParams cp)
        : base(cp)
    {
        this._Helper = new Helpers.AudioCodecsHelper(this, cp.Creator);
    }

    public override string GetCaption()
    {
        return g.GetString("Codecs");
    }

    /// <summary>
    /// Simple mode changes nothing on this page.
    /// </summary>
    public override void SwitchSimpleMode(bool simple)
    {
    }

    public override void UpdateSettingsOnUI(AllSettings s)
    {
        _Helper.UpdateSettingsOnUI(s);
    }

    public override EApplyDialogResult ApplyOptions()
    {
        EApplyDialogResult r = base.ApplyOptions();
        if ((int)r > 0)
        {
            TALSALIA.Engines.ProgEngine.WinCodec.Save();
            ProgDvbEngineSettings.ApplyCodecSettings();
        }
        return r;
    }
}
