using ChList;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using UIC;
using UIC.ChannelList;

namespace PriroRel.MyViews.CLOLV
{
	/// <summary>
	/// A channel or folder of the MAUI channel list: caption, description and guide progress
	/// come from the UIC base; this adds the logo, the attribute images and the background colour
	/// as MAUI values for the cell bindings.
	/// </summary>
	internal class ChannelItemModel : ChannelItemBaseModel
	{
		public ChannelItemModel(CreateParams cp, Node n) : base(cp, n)
		{
		}

		public ImageSource Logo => Code.ChListImages.GetNodeLogoImageOrTypeLogoFromResource(_Node, IsNeedChannelLogo);

		public ImageSource AttrLogo1 => GetAttrImage(0);
		public ImageSource AttrLogo2 => GetAttrImage(1);

		ImageSource GetAttrImage(int index)
		{
			string id = UIImages.GetAttrUIImage(GetAttrImg(index));
			return string.IsNullOrEmpty(id) ? null : ProgSharedRes.UIImagesManager.MyImageFromResource(id);
		}

		public Color BackgroundColor => BackColor as Color ?? Colors.Transparent;

		public override void UpdateBackgroundColor()
		{
			OnPropertyChanged(nameof(BackgroundColor));
		}
	}
}
