
/*
 * Binds a spin control to the teletext page number of an owner that implements
 * ITeletextPageNumberOwner, limited to 100 through 999. The control starts disabled until
 * BackFocusable enables it, and AfterCreate reloads the page from the owner. Left and right clicks
 * ask the owner for the previous or next page and report the click as handled. Value changes are
 * forwarded to the owner as page changes unless bDisableEvents is set.
 */
using UIC.AppWindows;
using UIC.DialogPanels;

namespace UIC.UIElementModels.NumberUpDownPanel
{
	internal class TeletextPageNumber : BaseModel
	{
		/// <summary>
		/// When true, OnChanged does not pass value changes on to the owner.
		/// </summary>
		public bool bDisableEvents = false;

		ITeletextPageNumberOwner _Owner;

		public TeletextPageNumber(BaseDlgPanel context, ITeletextPageNumberOwner txt, IGroup group) : base(context, group)
		{
			_Owner = txt;
			SetMinWidthID(ESetMinWidthIDParam.TextBoxWidthMinus2MenuCaptionButtonWidth);
			Enable(false);
		}

		public void AfterCreate()
		{
			SetValue(GetValue());
		}

		/// <summary>
		/// Replaces the owner that later reads, clicks and changes go to; call AfterCreate again to
		/// show the new owner's page.
		/// </summary>
		public void SetOwner(ITeletextPageNumberOwner txt)
		{
			_Owner = txt;
		}

		public void BackFocusable()
		{
			Enable(true);
		}

		/// <summary>
		/// With no owner, the page falls back to 100, the lowest allowed value.
		/// </summary>
		protected override int	GetValue() { if (_Owner != null) return _Owner.TeletextPageNumberOwner_GetPageNumber(); return 100;}
		protected override int	GetMaxValue() { return 999; }
		protected override int	GetMinValue() { return 100; }
		protected override int	GetStepValue() { return 1; }
		protected override string GetValueName() { return "Teletext_Page"; }
		protected override string GetCaption(int p) { return null; }
		protected override bool OnLeftClick()
		{
			_Owner.TeletextPageNumberOwner_DoNextPage(-1);
			return true;
		}

		protected override bool OnRightClick()
		{
			_Owner.TeletextPageNumberOwner_DoNextPage(1);
			return true;
		}

		protected override void OnChanged(int v)
		{
			// The base OnChanged is not called here, so the only effect of a change is the owner
			// notification.
			if (!bDisableEvents)
				_Owner.TeletextPageNumberOwner_OnChangePage(v);
		}

		public interface ITeletextPageNumberOwner
		{
			void TeletextPageNumberOwner_OnChangePage(int page);
			int TeletextPageNumberOwner_GetPageNumber();
			void TeletextPageNumberOwner_DoNextPage(int direction);
		}
	}
}
