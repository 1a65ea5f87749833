/*
 * Bottom OSD panel for channel info that owns the zones layout, builds views and model in
 * CreateView, and forwards keys, refresh requests, timer ticks and teardown to the model. A manual
 * channel info is never offered for auto-hide. Updates and destruction both lock the model object
 * so they do not interleave.
 */
using System;
using UIC.Actions;
using UIC.AppWindows;
using UIC.Helpers;
using UIC.LeftSide;
using UIC.OSD.ChannelInfo;
using UIC.RightSide;
using static UIC.Actions.ActionsManager;
using static UIC.OSD.ChannelInfo.UICChannelInfoModel;

using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace PriroRel.OSD.ChannelInfo
{
    class OSDChannelInfo : BaseUIBottomPanel
    {
		ChannelInfoZonesLayout _Zones;
		ChannelInfoViews _Views;
		ChannelInfoModel _Model;
		bool _bIsManualChannelInfo;

		internal UICChannelInfoModel ChannelInfoModel
		{
			get { return _Model; }
		}


		public OSDChannelInfo(AppWindow o, bool isManualChannelInfo) : base(o)
		{
			_bIsManualChannelInfo = isManualChannelInfo;
			_Zones = new ChannelInfoZonesLayout(o);

		}

		public override View CreateView()
		{
			// Order matters: the views exist before the model that uses them, and the model is
			// linked back and finished with AfterInit before the root is returned.
			_Views = new ChannelInfoViews(OwnerAppWindow, _Zones);
			_Model = new ChannelInfoModel(_Views, _bIsManualChannelInfo);
			_Views.InitModel(_Model);
			_Model.AfterInit();

			return _Zones.RootView;
		}
        public override void AfterCreate()
        {

        }

        public override bool IsPossibleForAutoHide()
        {
			return !_bIsManualChannelInfo;
        }

        public override bool OsdOnKeypress(UICKeyEventArgs args, ref bool ProcessByGui)
        {
			try
			{
				// Keys are ignored while a left side menu is open.
				if(! LeftSideMode.IsNone(OwnerAppWindow.IUIMainApi_GetMenuMode()))
					return false;

				if (_Model.OnKeypress(args, out bool handled))
					return handled;

				switch (args.UpdatedKey)
				{
					case MyKeycode.Right:
					case MyKeycode.Left:
						{
							// Left and right act only on key down but are consumed on both down
							// and up; Up and Down fall through and return false.
							if (args.bIsDown)
								ActionsManager._m.DoFirstLeftRight(OwnerAppWindow, args.Key);
							return true;
						}
					case MyKeycode.Up:
					case MyKeycode.Down:
						break;
				}
			}
			catch(Exception ex)
            {
				TALSALIA.UILog.Log("OsdOnKeypress "+ex.ToString());
            }

			return false;
		}
        public override void UpdateInformation(object param)
        {
			// Skipped before CreateView has built the model.
			if(_Model == null) return;
			lock (_Model)
			{
				// Checked under the lock, so no refresh starts once the model has stopped working.
				if (! _Model._bWorking) return;
				_Model.UpdateSizeMode();
				_Model.OnSetChannel();
			}
        }
        public override void OnDestroy()
		{
			if(_Model == null) return;
			// Cleared before the lock is taken; model and base teardown then run under the same
			// lock as UpdateInformation.
			_Model.__bWorking = false;
			lock (_Model)
			{
				_Model.OnDestroy();
				base.OnDestroy();
			}
		}
        public override void OnTimer()
        {
			if(_Model != null)
				_Model.OnTimer();
        }
    }
}
