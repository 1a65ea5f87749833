using Microsoft.Maui;
using Microsoft.Maui.Controls;
using PriroRel.MyViews;
using UIC;
using UIC.UIElementModels;
using UIC.UIElementModels.TopButtons;

namespace PriroRel.UIElements.TopPanel
{
	/// <summary>
	/// The image button of a tool bar item (TopButtonBase): its image and tool tip come from the
	/// model, a click (or a long press, where the model wants one) goes back to it.
	/// </summary>
	public class TopButtonView : ITopButtonView
	{
		readonly TopButtonBase _Model;
		readonly ImageButtonView _Button = new ImageButtonView(false);

		public TopButtonView(IGroup group, TopButtonBase model)
		{
			_Model = model;
			_Button.AutomationId = model.GetType().Name;
			_Button.VerticalOptions = LayoutOptions.Center;
			_Button._FormsMyControlHelper.Click += () => _Model.OnClick();
			if (_Model.IsNeedLongClick())
				_Button._FormsMyControlHelper.CallContextMenu += _Model.OnLongClick;
			ITopButtonView_SetSizeAndMargin();
			ITopButtonView_UpdateImage(false);
			group?.AddChild(_Button);
		}

		public void ITopButtonView_SetKeyPressEvent()
		{
			_Button._FormsMyControlHelper.MyKeyPress += _Model.OnKeyPress;
		}

		public void ITopButtonView_UpdateImage(bool needAnimation)
		{
			string id = _Model.GetImageName();
			_Button.Source = ProgSharedRes.UIImagesManager.MyImageFromResource(id);
			_Button.Opacity = !string.IsNullOrEmpty(id) && id[0] == UIImages.DISABLED_CHAR ? UIImages.DISABLED_OPACITY_VALUE : 1;
		}

		public void ITopButtonView_ToolTipTextAsync()
		{
			TALSALIA.PlatformDepended.Sync.UIRunAsync(() => ToolTipProperties.SetText(_Button, _Model.GetToolTipText()));
		}

		public void ITopButtonView_SetVisible(bool v)
		{
			_Button.IsVisible = v;
		}

		public void ITopButtonView_SetFocusable(bool v)
		{
			_Button._FormsMyControlHelper.IsFocusable = v;
		}

		public void ITopButtonView_RequestFocus()
		{
			Code.FocusManagerForms.DoRequestFocus(_Model._ButtonBaseParams.OwnerAppWindow, _Button);
		}

		public void ITopButtonView_SetSizeAndMargin()
		{
			var p = _Model._ButtonBaseParams;
			_Button.WidthRequest = _Button.HeightRequest = p._LocalToolBarButtonSize;
			_Button.Margin = new Thickness(p._LocalToolBarButtonDiv / 2, 0);
		}

		public double ITopButtonView_GetWidth()
		{
			var p = _Model._ButtonBaseParams;
			return p._LocalToolBarButtonSize + p._LocalToolBarButtonDiv;
		}

		public object ITopButtonView_GetView()
		{
			return _Button;
		}
	}
}
