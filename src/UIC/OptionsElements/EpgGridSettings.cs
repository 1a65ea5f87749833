/*
 * Static EPG view settings kept in the common ini under the "Epg" section. LoadSettings must run
 * before any setter, since each setter writes through the ini it stores. EpgMode turns the stored
 * mode into a right-side mode, falling back when grid or TV grid is not possible.
 */
using Tools;
using TALSALIA.Engines.Settings;
using NoPCL;
using TALSALIA.Customization;
using static TALSALIA.Customization.BaseCustom;
using BaseTypes;
using System.Collections.Generic;
using UIC.AppWindows;
using UIC.LeftSide;
using UIC.RightSide;

namespace UIC.OptionsElements
{
	public class EpgGridSettings
	{
		public const string EpgKey = "Epg";

		private static NetIniFile _Ini;
		private static EGuideMode _GridMode = EGuideMode.List;
		static bool _ShowDescription;
		static int _GridZoom;

		/// <summary>
		/// TV grid needs the global permission, no TimelineTV hide flag, and the main window class.
		/// </summary>
		public static bool IsGridTVPossible(AppWindow ownerAppWindow)
		{
			if (!GlobalUI.IsEpgGridTVPossible) return false;

			if (Manager.Current.IsHide(EHideFlags.TimelineTV))
				return false;

			if (ownerAppWindow.WindowClassID != MultiAppWindow.EWCID.Main)
				return false;

			return true;
		}

		public static ERightSideMode EpgMode(AppWindow ownerAppWindow)
		{
			// Without grid support, every stored mode maps to the list view.
			if (!IsGridModePossible)
				return ERightSideMode.EPG_List;

			switch (_GridMode)
			{
				case EGuideMode.List: return ERightSideMode.EPG_List;
				case EGuideMode.Grid: return ERightSideMode.EPG_GridNormal;

				// A stored GridTV falls back to the normal grid, not the list, when TV grid is not
				// possible for this window.
				case EGuideMode.GridTV:

					if (!IsGridTVPossible(ownerAppWindow))
						return ERightSideMode.EPG_GridNormal;

					return ERightSideMode.EPG_GridTV;

				default: return ERightSideMode.EPG_List;
			}
		}

		static public int[] Grid_Zooms = new int[] { 50, 100, 150, 200, 250, 300, 400 };

		public static bool IsGridModePossible => GlobalUI.IsEpgGridPossible;

		public enum EGuideMode
		{
			List = 0,
			Grid = 1,
			GridTV = 2,
		}

		public static EGuideMode GetNotCustomDefaultGridMode()
		{
			return EGuideMode.List;
		}

		public static EGuideMode GridMode
		{
			get
			{
				return _GridMode;
			}
			set
			{
				_GridMode = value;
				_Ini.WriteInt(EpgKey, "GridMode", (int)_GridMode);
			}
		}

		public static bool ShowDescription
		{
			get => _ShowDescription;
			set
			{
				_ShowDescription = value;
				_Ini.WriteBool(EpgKey, "ShowDescription", _ShowDescription);

			}
		}

		public static int GridZoom
		{
			get => _GridZoom;
			set
			{
				_GridZoom = value;
				_Ini.WriteInt(EpgKey, "GridZoom", _GridZoom);
			}
		}


		public static void LoadSettings()
		{
			_Ini = Options.CommonIni;
			// A missing key uses the customization's default mode.
			_GridMode = (EGuideMode)_Ini.ReadInt(EpgKey, "GridMode", (int)Manager.Current.GetDefault_EpgGridMode());

			_GridZoom = _Ini.ReadInt(EpgKey, "GridZoom", 200);
			// Descriptions show by default only on display formats above Tab.
			_ShowDescription = _Ini.ReadBool(EpgKey, "ShowDescription", DisplayState.DisplayFormat2 > EDisplayFormat.Tab);
		}
	}
}
