/*
 * Adds the LibVLC options block to a dialog panel. When needTopMark is set, a separator and a
 * label with the LibVLC player name come first. The hardware and audio device option models are
 * then created with the panel as their context.
 */
using TALSALIA;
using TALSALIA.Engines;

using UIC.UIElementModels;
using UIC.UIElementModels.CheckBox;
using UIC.UIElementModels.ComboBox;

namespace UIC.DialogPanels.OptionsDlgPanels.Helpers
{
	internal class LibVlcOptionsHelpler
	{
		#region local data
		LibVlcHardware _LibVlcHadware;
		LibVlcAudioDevice _LibVlcAudioDevice;
		#endregion
		#region creator
		public LibVlcOptionsHelpler(BaseDlgPanel context, bool needTopMark)
		{
			if (needTopMark)
			{
				UIElementModelsViewCreator.Factory.CreateDivLiveView(context.Creator.RootGroup);
				new LabelModel(
					context,
					context.Creator.RootGroup,
					PlaybackModesConsts.LibVLCPlayerName,
					true, false, false);
			}

			_LibVlcHadware = new LibVlcHardware(context);
			_LibVlcAudioDevice = new LibVlcAudioDevice(context);
		}
		#endregion
	}
}
