using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using ProgSharedRes;

namespace PriroRel.MyViews
{
	/// <summary>
	/// A grid on the gradient background of the skin or colour scheme: the main window, the menu
	/// panel and the OSD bars each use their own transparency.
	/// </summary>
	public class NativeGradientBackground : Grid
	{
		public enum EBackgroundType
		{
			Transparent,
			Main2,
			TopMenu,
			LeftPanelOnlyLeft,
		}

		EBackgroundType? _Type;

		public NativeGradientBackground()
		{
			RowSpacing = 0;
			ColumnSpacing = 0;
		}

		public Grid Root2 => this;

		public void SetBackgroundType(EBackgroundType type, bool force = false)
		{
			if (_Type == type && !force)
				return;
			_Type = type;
			Background = CreateBrush(type);
		}

		/// <summary>
		/// The stops run from light at the top left to dark at the bottom right; the OSD bars use
		/// the OSD transparency and the menu panel the left panel transparency.
		/// </summary>
		internal static Brush CreateBrush(EBackgroundType type)
		{
			byte tr;
			switch (type)
			{
				case EBackgroundType.Transparent: return new SolidColorBrush(Colors.Transparent);
				case EBackgroundType.TopMenu: tr = WFBackgroudManager.GetOsdTransparency(); break;
				case EBackgroundType.LeftPanelOnlyLeft: tr = WFBackgroudManager.GetLeftPanelTransparency(); break;
				default: tr = 255; break;
			}
			Color[] c = WFBackgroudManager.CreateGradientBackgroundColor(tr);
			if (c == null || c.Length < 3)
				return new SolidColorBrush(Colors.Transparent);
			return new LinearGradientBrush(new GradientStopCollection
			{
				new GradientStop(c[0], 0f),
				new GradientStop(c[1], 0.5f),
				new GradientStop(c[2], 1f),
			}, new Point(0, 0), new Point(1, 1));
		}
	}
}
