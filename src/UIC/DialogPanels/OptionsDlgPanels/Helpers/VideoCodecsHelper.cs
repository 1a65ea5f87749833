/*
 * Builds the video codec part of an options page. It adds decoder combos for H.264, MPEG-2 and
 * H.265, a post processor combo with an extra hint element on Windows_ProgDVB, and a video
 * renderer combo with a recommendation text. UpdateSettingsOnUI reloads each combo from its codec.
 * The IGetVideoRendererID implementation exposes the renderer combo's selected ID, which
 * VideoOptions reads through VideoRendererIDSource when deciding on its zoom controls.
 */
using TALSALIA;
using TALSALIA.Engines.ProgEngine;
using TALSALIA.Engines.Settings;
using TALSALIA.Customization;
using static TALSALIA.Loc;
using UIC.UIElementModels;
using UIC.UIElementModels.ComboBox;

namespace UIC.DialogPanels.OptionsDlgPanels.Helpers
{
	class VideoCodecsHelper : IGetVideoRendererID
	{
		#region local data
		CodecCombobox _VideoH264Codec;
		CodecCombobox _VideoMpegCodec;
		CodecCombobox _VideoH265Codec;

		CodecCombobox _VideoPostProcessor;
		CodecCombobox _VideoRenderer;
		#endregion
		#region creator
		public VideoCodecsHelper(BaseDlgPanel context, UIElementModelsViewCreator Creator)
		{
			_VideoH264Codec = new CodecCombobox(context, WinCodec.VideoH264, "h.264/AVC", "");
			_VideoMpegCodec = new CodecCombobox(context, WinCodec.VideoMPEG2, "mpeg2", "");
			_VideoH265Codec = new CodecCombobox(context, WinCodec.VideoH265, "H.265/HEVC", "");

			UIElementModelsViewCreator.Factory.CreateDivLiveView(Creator.RootGroup);

			_VideoPostProcessor = new CodecCombobox(context, WinCodec.VideoPostProcessor, "Post processor", "");
			if (GlobalCPC.CpcPlatform == ECpcPlatform.Windows_ProgDVB)
				UIElementModelsViewCreator.Factory.CreateMeldaTraElement(context, EMeldaTraElements.VideoPostProcessorHint);

			UIElementModelsViewCreator.Factory.CreateDivLiveView(Creator.RootGroup);
			_VideoRenderer = new CodecCombobox(context, WinCodec.VideoRenderer, "Video renderer", g.GetString("VideoRendererRecommend"));
			_VideoRenderer.OnChangeEvent += new CodecCombobox.OnChangeEventHandler(OnVRChanged);
		}
		#endregion
		#region общая логика выбора ид видеорендерера
		private void OnVRChanged(int index, string value)
		{
			bool bIsOP = index == 3 || index == 5;
		}
		#endregion
		#region UpdateSettingsOnUI
		public void UpdateSettingsOnUI(AllSettings s)
		{
			_VideoH264Codec.UpdateValue();
			_VideoMpegCodec.UpdateValue();
			_VideoH265Codec.UpdateValue();

			_VideoRenderer.UpdateValue();

			_VideoPostProcessor.UpdateValue();
		}
		#endregion
		#region IGetVideoRendererID
		/// <summary>
		/// Gives the ID the renderer combo reports at the moment of the call.
		/// </summary>
		public string IGetVideoRendererID_Get()
		{
			return _VideoRenderer.GetID();
		}
		#endregion
	}
}
