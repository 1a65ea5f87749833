using Microsoft.Maui.Controls;
using ProgSharedRes;
using UIC;

namespace PriroRel.MyViews
{
	/// <summary>
	/// The caption text of items and panels: medium font, main colour. Empty text can hide the
	/// label, and bForceHide keeps it hidden whatever its text.
	/// </summary>
	public class CaptionLabel : Label, ISkinUpdate
	{
		bool _bForceHide;
		bool _bHideIfEmpty;

		public CaptionLabel()
		{
			LineBreakMode = LineBreakMode.TailTruncation;
			VerticalTextAlignment = TextAlignment.Center;
			ApplyStyle();
		}

		protected virtual void ApplyStyle()
		{
			if (Dimentions.Font_Medium > 0)
				FontSize = Dimentions.Font_Medium;
			if (MyColors.MainColor != null)
				TextColor = MyColors.MainColor;
		}

		public bool bForceHide
		{
			get => _bForceHide;
			set { _bForceHide = value; UpdateVisible(); }
		}

		public void SetTextAndHideIfEmpty(string s)
		{
			_bHideIfEmpty = true;
			Text = s;
			UpdateVisible();
		}

		public void SetTextAndToolTipAndHideIfEmpty(string s, string tooltip)
		{
			ToolTipProperties.SetText(this, tooltip);
			SetTextAndHideIfEmpty(s);
		}

		void UpdateVisible()
		{
			if (_bForceHide)
				IsVisible = false;
			else if (_bHideIfEmpty)
				IsVisible = !string.IsNullOrEmpty(Text);
		}

		public virtual void ISkinUpdate_Update()
		{
			ApplyStyle();
		}
	}
}
