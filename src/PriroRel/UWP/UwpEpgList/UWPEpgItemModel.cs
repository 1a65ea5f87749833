/*
 * EPG event item view model for the WinUI list. It exposes background, right-mark and text
 * brushes, alignments, font sizes and description visibility as properties for binding, all
 * derived from the base event model. Day-header pseudo-events are centered and real events are
 * left-aligned. The overridden Update methods only raise change notifications, because the brushes
 * are rebuilt on every read, apart from the shared transparent one.
 */
using UIC.RightSide.UicEpg;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Media;
using Microsoft.Maui.Platform;
using ProgSharedRes;
using UIC;
using BaseTypes;

namespace PriroRel.UWP.UwpEpgList
{
	internal class UWPEpgItemModel : UIC.RightSide.UicEpg.EpgEventItemModel
	{
		/// <summary>
		/// Kept apart from the channel model's cached brush, and shared by all EPG items that have
		/// a transparent background.
		/// </summary>
		static SolidColorBrush? g_TransparentBrush = null;

		public UWPEpgItemModel(UIC.RightSide.UicEpg.EpgEventItemModel.EpgEventItemModelParams cp,EPG.Data.EpgEvent ev) : base(cp,ev) { }

		public Brush UwpBackgroundColor
		{
			get
			{
				var c = _ListStateAndBackground.GetColorForItemModel(this);
				if (c == Microsoft.Maui.Graphics.Colors.Transparent)
				{
					if (g_TransparentBrush == null) g_TransparentBrush = new SolidColorBrush(c.ToWindowsColor());
					return g_TransparentBrush;
				}
				else
					return new SolidColorBrush(c.ToWindowsColor());
			}
		}
		public TextAlignment HorizontalTextAlignment
		{
			get
			{
				if (!_Event.IsFakeEventForDayHeader)
					return TextAlignment.Left;
				else
					return TextAlignment.Center;
			}
		}
		/// <summary>
		/// A new brush is built on each read from the color chosen for this item, so
		/// UpdateRightMarkColor only has to raise the notification.
		/// </summary>
		public Brush UwpRightMarkColor { get { return new SolidColorBrush(MyColors.GetEpgRightMarkColor(this).ToWindowsColor()); } }

		public override void UpdateRightMarkColor()
		{
			OnPropertyChanged(nameof(UwpRightMarkColor));
		}

		public override void UpdateBackgroundColor()
		{
			OnPropertyChanged(nameof(UwpBackgroundColor));
		}


		public Brush CaptionColor { get { return PriroRel.UWP.Renderers.ListColors2._m.CaptionColor; } }
		public TextAlignment CaptionAlignment
		{
			get
			{
				if (!_Event.IsFakeEventForDayHeader)
					return TextAlignment.Left;
				else
					return TextAlignment.Center;
			}
		}
		public double FontSize {  get { return Dimentions.ChList_CaptionFont; } }
		public double DescriptionFontSize { get { return Dimentions.ChList_DescriptionFont; } }
		public Visibility DescriptionVisibility
		{
			get
			{
				// Follows the base model's DescrVisible flag, not whether the description text is
				// empty.
				if (!DescrVisible) return Visibility.Collapsed;
				return Visibility.Visible;
			}
		}
		public Brush DescriptionColor
		{
			get
			{
				return PriroRel.UWP.Renderers.ListColors2._m.DescriptionColor;
			}
		}
		public int MaxLines { get { return (int)g_MaxDescriptionLines; } }
	}
}
