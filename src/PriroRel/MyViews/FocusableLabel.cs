using System.Collections.Generic;

namespace PriroRel.MyViews
{
	/// <summary>
	/// A caption label that takes focus and can measure the width its text needs (through the
	/// platform UI; the base platform measures nothing and gives 0).
	/// </summary>
	public class FocusableLabel : FocusableCaptionLabel
	{
		bool _bSizeInited;

		/// <summary>Called once, when the label gets its first real size.</summary>
		protected virtual void OnInitSize()
		{
		}

		protected override void OnSizeAllocated(double width, double height)
		{
			base.OnSizeAllocated(width, height);
			if (!_bSizeInited && width > 0 && height > 0)
			{
				_bSizeInited = true;
				OnInitSize();
			}
		}

		public double MeasureText(string s)
		{
			if (string.IsNullOrEmpty(s) || FtvPlatformDepended.PlatformUI == null)
				return 0;
			return FtvPlatformDepended.PlatformUI.GetTextWidthForFont(this, new List<string>(s.Split('\n')), -1, out _, out _, out _);
		}
	}
}
