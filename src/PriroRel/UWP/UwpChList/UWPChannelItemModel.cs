/*
 * Channel-list item view models that expose brushes, visibilities, margins and images as
 * properties for the WinUI list templates to bind to. The values come from the base model's node
 * and state. Background brushes are built on each read from the base model's list-state color.
 * Caption, description and progress brushes come from the shared ListColors2 instance, so
 * ListColors2.Set must have run first. UpdateBackgroundColor raises a change notification so that
 * bindings read the brush again. The empty-list model supplies the brush for the placeholder text.
 */
using UIC.ChannelList;
using UIC;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Media.Imaging;
using Microsoft.Maui.Platform;
using Tools.UI;
using System.Diagnostics.Contracts;
using BaseTypes;
using ProgSharedRes;
using ChList;
using static UIC.ChannelList.ChannelItemBaseModel;

namespace PriroRel.UWP.UwpChList
{
	internal class UWPChannelItemModel : ChannelItemBaseModel
	{
		/// <summary>
		/// Taken from the creation parameters and passed to the attribute-image helper, which uses
		/// it to pick the attribute shown in each slot.
		/// </summary>
		EMode _LayoutStyle;
		/// <summary>
		/// Shared by all channel items: a transparent background reuses this one brush, while any
		/// other color gets a new brush on each read.
		/// </summary>
		static SolidColorBrush? g_TransparentBrush = null;
		public UWPChannelItemModel(CreateParams cp,Node n) : base(cp,n) 
		{
			_LayoutStyle = cp._LayoutStyle;
		}
		public Brush UwpBackgroundColor
		{
			get
			{
				var c = _ListStateAndBackground.GetColorForItemModel(this);
				if(c== Microsoft.Maui.Graphics.Colors.Transparent)
				{
					if (g_TransparentBrush == null) g_TransparentBrush= new SolidColorBrush(c.ToWindowsColor());
					return g_TransparentBrush;
				}
				else
					return new SolidColorBrush(c.ToWindowsColor());
			}
		}
		public override void UpdateBackgroundColor()
		{
			OnPropertyChanged(nameof(UwpBackgroundColor));
		}
		public Brush CaptionColor { get { return PriroRel.UWP.Renderers.ListColors2._m. CaptionColor; } }
		public Visibility DescriptionVisibility {  get { return string.IsNullOrEmpty(DescriptionText) ? Visibility.Collapsed : Visibility.Visible; } }
		public Brush DescriptionColor
		{
			get
			{
				return PriroRel.UWP.Renderers.ListColors2._m.DescriptionColor;
			}
		}
		public int MaxLines { get { return g_CurrentMaxLines; } }
		public Visibility NormalTextVisibility { get { return string.IsNullOrEmpty(DescriptionText) ? Visibility.Collapsed : Visibility.Visible; } }
		/// <summary>
		/// The opposite of NormalTextVisibility, so exactly one of the two text layouts is visible,
		/// depending only on whether DescriptionText is empty.
		/// </summary>
		public Visibility CenterTextVisibility { get { return string.IsNullOrEmpty(DescriptionText) ? Visibility.Visible : Visibility.Collapsed; } }

		public ImageSource LogoImage
		{
			get
			{
				return UwpChListImages.GetNodeLogoImageOrTypeLogoFromResource(_Node, IsNeedChannelLogo);
			}
		}

		public Thickness LogoMargin
		{
			get 
			{
				return new Thickness(Dimentions.SmallLogoAndCaptionDivSpace,0,0,0);
			}
		}

		public Visibility LogoVisibility 
		{
			get 
			{
				// Depends only on the node reporting a logo, not on LogoImage, which can still
				// return a type icon when this is Collapsed.
				if (!_Node.IsLogoPresent()) return Visibility.Collapsed;
				return Visibility.Visible;
			}
		}



		public Thickness AttrPadding
		{
			get
			{
				return new Thickness(Dimentions.LeftRightBorder, Dimentions.ChannelsItemsBorderDip, Dimentions.LeftRightBorder, Dimentions.ChannelsItemsBorderDip);
			}
		}

		public ImageSource AttrLogo1 { get { return GetAttrImg2(0); } }
		public ImageSource AttrLogo2 { get { return GetAttrImg2(1); } }
		public ImageSource AttrLogo3 { get { return GetAttrImg2(2); } }

		/// <summary>
		/// Slots 0, 1 and 2 each ask the helper for the attribute at their index, map it to a UI
		/// image name and load a cached bitmap; an empty name gives null, so that slot shows
		/// nothing.
		/// </summary>
		ImageSource GetAttrImg2(int index) { return UwpChListImages.GetAttrImage(UIImages.GetAttrUIImage(_AttrImagesHelper.GetAttrImg(index, _Node, _LayoutStyle))); }


		public bool IsProgressVisible { get { return _bGuideProgressPresent; } }
		public Brush ProgressBack {  get { return PriroRel.UWP.Renderers.ListColors2._m.ProgressBack; } }
		public Brush ProgressColor { get { return PriroRel.UWP.Renderers.ListColors2._m.ProgressColor; } }
	}

	public class UWPEmptyListBaseModel : EmptyListBaseModel
	{
		public Brush CaptionColor
		{
			get { return new SolidColorBrush(MyColors.EmptyListTextColor.ToWindowsColor()); }
		}

		public UWPEmptyListBaseModel() : base("VOD_Empty")
		{

		}

	}

}
