using System.ComponentModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using VOD;

namespace PriroRel.RightSideForms.VODui
{
	/// <summary>
	/// A film or folder of the VOD collection: caption, description, cover image and favourite
	/// mark for the cell bindings; the background comes from the owning list (selection, focus).
	/// </summary>
	public class VodFilmsCollectionItemModel : INotifyPropertyChanged
	{
		public interface IOwner
		{
			Color GetColorForItemModel(VodFilmsCollectionItemModel item);
			void OnItemLongPress(VodFilmsCollectionItemModel item);
			void OnClick(VodFilmsCollectionItemModel item);
		}

		public event PropertyChangedEventHandler PropertyChanged;
		public readonly VodNode _VodNode;
		public readonly IOwner _OwnerListView;

		public VodFilmsCollectionItemModel(VodNode node, IOwner owner)
		{
			_VodNode = node;
			_OwnerListView = owner;
			node.SmallLogoLoaded += OnLogoLoaded;
			node.Updated += OnNodeUpdated;
		}

		void OnLogoLoaded(bool err, string fname, bool async, byte[] image) => UpdateLogo();
		void OnNodeUpdated(VodNode n, VodBaseItem.EPresentFlags flags) => OnPropertyChanged(null);

		/// <summary>The model stops following its node.</summary>
		public void OnDestroy()
		{
			_VodNode.SmallLogoLoaded -= OnLogoLoaded;
			_VodNode.Updated -= OnNodeUpdated;
		}

		public void UpdateLogo() => OnPropertyChanged(nameof(Logo));

		void OnPropertyChanged(string name)
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
		}

		public string Caption => _VodNode.GetCaption();
		public string Description => _VodNode.FilmInfo_Get()?.GetMaxDescription() ?? "";

		public ImageSource Logo
		{
			get
			{
				string f = _VodNode.VodCoverImageFileName;
				if (!string.IsNullOrEmpty(f) && System.IO.File.Exists(f))
					return ImageSource.FromFile(f);
				return ProgSharedRes.UIImagesManager.MyImageFromResource(_VodNode.Item is VodFolderBase ? UIC.UIImages.list_folder : UIC.UIImages.list_tv);
			}
		}

		public ImageSource AttrID
		{
			get
			{
				var fav = UIC.RightSide.UicVOD.UicVodManager._m?.VodProcessor?.GetVodFavoritesList();
				return fav != null && fav.Contains(_VodNode) ? ProgSharedRes.UIImagesManager.MyImageFromResource(UIC.UIImages.list_favorite) : null;
			}
		}

		public Color BackColor => _OwnerListView?.GetColorForItemModel(this) ?? Colors.Transparent;

		public void UpdateBackground() => OnPropertyChanged(nameof(BackColor));
		public void UpdateAttrID() => OnPropertyChanged(nameof(AttrID));
	}
}
