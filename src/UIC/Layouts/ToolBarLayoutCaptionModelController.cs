/*
 * Wraps an optional caption model that exists only when a buttons group is given. After OnDestroy,
 * every call that touches the model does nothing.
 */
using BaseTypes;
using TALSALIA.Customization;
using NoPCL;
using UIC.AppWindows;
using UIC.RightSide;
using UIC.UIElementModels;
using UIC.UIElementModels.TopPanel;

namespace UIC.Layouts
{
	public class ToolBarLayoutCaptionModelController
	{
		public enum ECaptionSource
		{
			ChannelList,
			SelectManager,
			User,
		}


		private LeftMenuCaptionModel _CaptionModel;
		/// <summary>
		/// Kept even without a model, so GetCaption still returns the last text after destroy.
		/// </summary>
		string _LastCaption = "";
		/// <summary>
		/// When true, ToolBarLayoutBase leaves the caption out of its width pass.
		/// </summary>
		internal bool bNotSameGroup;

		public LeftMenuCaptionModel CaptionModel => _CaptionModel;

		public ToolBarLayoutCaptionModelController(IGroup buttonsGroup, AppWindow wnd)
		{
			if (buttonsGroup != null)
			{
				_CaptionModel = new LeftMenuCaptionModel(wnd, buttonsGroup);
			}
		}

		public void OnDestroy()
		{
			// Uses the same lock as the other calls, so no call uses the model while it is being
			// dropped.
			lock (this)
			{
				_CaptionModel = null;
			}
		}

		public void SetCaption(string s, ECaptionSource src)
		{
			_LastCaption = s;

			lock (this)
			{
				if (_CaptionModel != null)
				{
					_CaptionModel.SetCaption(s);
				}
			}
		}

		public string GetCaption()
		{
			return _LastCaption;
		}

		public void ApplyWidth(double width)
		{
			lock (this)
			{
				if (_CaptionModel != null)
				{
					_CaptionModel.ApplyWidth(width);
				}
			}
		}

		public void SetVisible(bool v)
		{
			lock(this)
			{
				if (_CaptionModel != null)
				{
					_CaptionModel.SetVisible(v);
				}
			}
		}
	}
}
