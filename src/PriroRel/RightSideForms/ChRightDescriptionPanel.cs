using BaseTypes;
using EPG.Data;
using Microsoft.Maui.Controls;
using PriroRel.FtvAppWindows;
using UIC.RightSide;
using UIC.RightSide.UicEpg;

namespace PriroRel.RightSideForms
{
	/// <summary>
	/// The guide of the focused channel at the right of the channel list (when the window is
	/// wide enough): an EPG list that follows the channel the user moves to.
	/// </summary>
	public class ChRightDescriptionPanel : ChRightDescriptionPanelBase
	{
		readonly AppWindowForms _Wnd;
		EpgListModel _Model;
		StackLayout _Layout;
		bool _bVisible;

		public ChRightDescriptionPanel(AppWindowForms wnd)
		{
			_Wnd = wnd;
		}

		public override bool IsVisible() => _bVisible;

		public override void Hide()
		{
			if (!_bVisible)
				return;
			_bVisible = false;
			_Model?.OnBeforeDestroy();
			_Model = null;
			_Layout = null;
			_Wnd.FtvPanelsLayout?.SetRightDescriptionView(null);
		}

		public override void Update(Channel ch, EpgChannel epgChannel, ChList.Node chnode)
		{
			if (_Model == null)
			{
				_Layout = new StackLayout() { VerticalOptions = LayoutOptions.Fill };
				_Model = new EpgListModel(_Wnd, new UIElements.MyStackLayoutGroup(_Layout), EpgListModel.EIntegrationMode.RightGuide, chnode);
				if (_Model.GetViewObject() is View v && v.Parent == null)
					_Layout.Children.Add(v);
				_Wnd.FtvPanelsLayout?.SetRightDescriptionView(_Layout);
				_bVisible = true;
			}
			_Model.Update(ch, epgChannel, chnode);
		}

		public override void RequestFocus()
		{
			_Model?.DoRequestFocus();
		}
	}
}
