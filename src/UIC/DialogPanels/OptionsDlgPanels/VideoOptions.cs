/*
 * Video options page of the options dialog, with its controls chosen by platform in the
 * constructor. Off Windows_ProgDVB, with FFmpeg possible, it adds renderer and deinterlace
 * choices, plus an OpenGL toggle on Android. Every platform gets letterbox, pixel ratio and
 * overscan, and Windows_ProgDVB adds size detection, resize quality and multi-display elements.
 * SwitchSimpleMode hides the platform-specific extras in simple mode. SwitchToThisPage enables the
 * Windows_ProgDVB elements only when the selected renderer supports super zoom, and ApplyOptions
 * saves the audio/video settings and pushes them to the running engine.
 */
using System;
using System.Linq;
using System.Text;
using TALSALIA;
using TALSALIA.Engines.Settings;
using static TALSALIA.Loc;
using TALSALIA.Customization;
using static TALSALIA.Engines.Main;
using UIC.DialogPanels.OptionsDlgPanels.Helpers;
using UIC.UIElementModels;
using UIC.UIElementModels.ComboBox;
using UIC.UIElementModels.CheckBox;

namespace UIC.DialogPanels.OptionsDlgPanels
{
	public class VideoOptions : BaseDlgPanel
	{
		#region local data
		// для адроида && FFmpegLite
		OpenGLRenderer _OpenGL;

		/// <summary>
		/// Each control field stays null unless its platform branch in the constructor creates it,
		/// which is why SwitchSimpleMode and SwitchToThisPage test every one for null.
		/// </summary>
		VideoRendererX32 _VideoRendererX32;

		DeinterlaceOfMpeg2 _DeinterlaceOfMpeg2;
		DeinterlaceOfH264 _DeinterlaceOfH264;

		LetterBox _LetterBoxComboxPanel;
		PixelRatio _PixelRatioPanel;
		Overscan _OverscanPanel;

		private IDivLineView _Div1;	// для progdvb
		private IDivLineView _Div2;	// для адроида && FFmpegLite
		private IDivLineView _Div3;

		UIElementBaseModel _DetectVideoSize;	// бывает только для progdvb
		UIElementBaseModel _HiQualityResize;	// бывает только для progdvb
		UIElementBaseModel _MultiDisplay_Mode;	// бывает только для progdvb
		UIElementBaseModel _MultiDisplay_Display;	// бывает только для progdvb
		#endregion
		#region creator
		public VideoOptions(ContextParams cp)
			: base(cp)
		{
			if (GlobalCPC.CpcPlatform != ECpcPlatform.Windows_ProgDVB)
			{
				if (GlobalCPC.IsFFMpegPossible)
				{
					if (GlobalCPC.CpcPlatform == ECpcPlatform.Android)
					{
						// под андроидом добавляется переключалка OpenGL & Android.Graphics
						_OpenGL = new OpenGLRenderer(this);
						_Div2 = UIElementModelsViewCreator.Factory.CreateDivLiveView(Creator.RootGroup);
					}
					_VideoRendererX32 = new VideoRendererX32(this);

					_DeinterlaceOfH264 = new DeinterlaceOfH264(this);

					_DeinterlaceOfMpeg2 = new DeinterlaceOfMpeg2(this);

					_Div3 = UIElementModelsViewCreator.Factory.CreateDivLiveView(Creator.RootGroup);
				}
			}

			_LetterBoxComboxPanel = new LetterBox(this);
			_PixelRatioPanel = new PixelRatio(this);
			_OverscanPanel = new Overscan(this);

			if (GlobalCPC.CpcPlatform == ECpcPlatform.Windows_ProgDVB)
			{
				_Div1 = UIElementModelsViewCreator.Factory.CreateDivLiveView(Creator.RootGroup);

				_DetectVideoSize = UIElementModelsViewCreator.Factory.CreateMeldaTraElement(this, EMeldaTraElements.DetectVideoSize);
				_HiQualityResize = UIElementModelsViewCreator.Factory.CreateMeldaTraElement(this, EMeldaTraElements.HiQualityResize);

				_Div1 = UIElementModelsViewCreator.Factory.CreateDivLiveView(Creator.RootGroup);
				_MultiDisplay_Mode = UIElementModelsViewCreator.Factory.CreateMeldaTraElement(this, EMeldaTraElements.MD_Mode);
				_MultiDisplay_Display = UIElementModelsViewCreator.Factory.CreateMeldaTraElement(this, EMeldaTraElements.MD_Display);
			}

			// Created last, after all other controls exist. Its constructor may call
			// SwitchSimpleMode before this assignment finishes, so during that call the field is
			// still null and OnSimple is skipped.
			_MoreOptionsButtonHelper = new Helpers.MoreOptionsButtonHelper(this);
		}

		#region MoreOptionsButtonHelper
		MoreOptionsButtonHelper _MoreOptionsButtonHelper;
		#endregion
		#endregion
		#region общие, но нужные только внутри ProgPlayerOptions функции
		/// <summary>
		/// Общая логика апрува аудио, видео и прочих погпангелей.
		/// Общие функции аудио&видео
		/// </summary>
		/// <returns></returns>
		public override EApplyDialogResult ApplyOptions()
		{
			// The base result decides the outcome: settings are saved and applied unless it is
			// ErrorMessage, and the result is returned unchanged either way.
			EApplyDialogResult er = base.ApplyOptions();
			if (er != EApplyDialogResult.ErrorMessage)
			{
				EnginesSettings.AV.Save();
				BaseEngine.IBaseEngine eng = TALSALIA.Engines.Main.Engines.Current;
				// With no current engine the settings are only saved, not applied.
				if (eng != null)
					eng.Engine_ApplySettings();
			}
			return er;
		}
		#endregion
		#region simple mode
		private bool _bSimpleMode;
		public override void SwitchSimpleMode(Boolean simple)
		{
			// _bSimpleMode starts false, so a first call with simple set to false does nothing;
			// only real changes touch visibility.
			if (_bSimpleMode == simple)
				return;

			_bSimpleMode = simple;

			if (_DetectVideoSize != null)
				_DetectVideoSize.SetVisible(!simple);
			if (_HiQualityResize != null)
				_HiQualityResize.SetVisible(!simple);
			if (_MultiDisplay_Mode != null)
				_MultiDisplay_Mode.SetVisible(!simple);
			if (_MultiDisplay_Display != null)
				_MultiDisplay_Display.SetVisible(!simple);
			if (_Div1 != null)
				_Div1.IDivLineView_SetVisible(!simple);

			if (_OpenGL != null)
				_OpenGL.SetVisible(!simple);

			if (_VideoRendererX32 != null)
				_VideoRendererX32.SetVisible(!simple);

			if (_DeinterlaceOfH264 != null)
				_DeinterlaceOfH264.SetVisible(!simple);
			if (_DeinterlaceOfMpeg2 != null)
				_DeinterlaceOfMpeg2.SetVisible(!simple);

			if (_Div2 != null)
				_Div2.IDivLineView_SetVisible(!simple);
			if (_Div3 != null)
				_Div3.IDivLineView_SetVisible(!simple);

			if (_MoreOptionsButtonHelper != null)
				_MoreOptionsButtonHelper.OnSimple(simple);

			// The page owner is told to update once per real switch, after all visibility changes
			// are made.
			Creator.LeftMenuPageOwnerApi.ILeftMenuPageOwnerApi_UpdateAfterVisibleChange();
		}
		#endregion
		#region SwitchToThisPage
		public override void SwitchToThisPage()
		{
			//--------------в плеерах, где нельзя задирать, Zoom неактивны
			String vrid = VideoRendererIDSource.g_IGetVideoRendererID.IGetVideoRendererID_Get();
			// Bit test on the renderer caps, using the ID read through VideoRendererIDSource:
			// enabled is true only if VRC_SupperZoom is set, whatever other bits are present.
			// Example: caps with that bit plus any other flag give true; caps without it give
			// false, and the four Windows_ProgDVB elements are disabled.
			bool enabled =
				(TALSALIA.Engines.ProgEngine.EnginePlatformApiCPCImp.g_DefaultEnginePlatformApi.OsWrapper.EnAPI_Video_GetRenderSupportedCaps(vrid) &
					BaseEngine.EVideoRenderCaps.VRC_SupperZoom) == BaseEngine.EVideoRenderCaps.VRC_SupperZoom;
			if (_DetectVideoSize != null)
				_DetectVideoSize.SetEnabled(enabled);
			if (_HiQualityResize != null)
				_HiQualityResize.SetEnabled(enabled);
			if (_MultiDisplay_Mode != null)
				_MultiDisplay_Mode.SetEnabled(enabled);
			if (_MultiDisplay_Display != null)
				_MultiDisplay_Display.SetEnabled(enabled);
		}
		#endregion
		#region UpdateSettingsOnUI
		public override void UpdateSettingsOnUI(AllSettings s)
		{

		}
		#region from iui_captions.v9 & i_set_desc_labels.v126
		public override String GetCaption()
		{
			// The caption text comes from the localization key Options_Video.
			return g.GetString("Options_Video");
		}
		#endregion
		#endregion
	}
}
