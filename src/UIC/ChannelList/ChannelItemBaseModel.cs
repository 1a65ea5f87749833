using BaseTypes;
using ChList;
using UIC.UIElementModels.List;

namespace UIC.ChannelList
{
	/// <summary>
	/// One row of the channel list: caption (with the tree's number mode), the now-playing text
	/// and its progress, and the attribute icons. The platform list derives its item from it.
	/// </summary>
	public abstract class ChannelItemBaseModel : ListItemBaseModel
	{
		public enum EMode { NoLogoNoDescr, NoLogoWithDescription, WithLogo2, LargeLogo, Grid }

		public class CreateParams
		{
			public ListStateAndBackground _ListStateAndBackground;
			public IListItemBaseModelClickReceiver _ClickReceiver;
			public EMode _LayoutStyle;
			public AppWindows.AppWindow _OwnerAppWindow;
			public bool _bIncludeGuideDescription;
		}

		/// <summary>Lines of the description in the current layout.</summary>
		public static int g_CurrentMaxLines = Dimentions.ChList_MaxDescriptionLines;

		protected Node _Node;
		protected AttrImagesHelper _AttrImagesHelper;
		protected bool _bGuideProgressPresent;
		protected EMode _Mode;
		bool _bIncludeGuideDescription;
		int _Progress = -1;
		string _Description;
		bool _bDescriptionReady;

		public ChannelItemBaseModel(CreateParams cp, Node n) : base(cp._ListStateAndBackground, cp._ClickReceiver)
		{
			_Node = n;
			_Mode = cp._LayoutStyle;
			_bIncludeGuideDescription = cp._bIncludeGuideDescription;
			_AttrImagesHelper = new AttrImagesHelper(cp._OwnerAppWindow);
			g_CurrentMaxLines = cp._LayoutStyle == EMode.LargeLogo ? Dimentions.ChList_LargeMaxDescriptionLines : Dimentions.ChList_MaxDescriptionLines;
		}

		public Node Node { get { return _Node; } }

		public bool IsNeedChannelLogo
		{
			get { return _Mode != EMode.NoLogoNoDescr && _Mode != EMode.NoLogoWithDescription; }
		}

		public string Caption
		{
			get
			{
				if (_Node.Type == Node.EType.Channel && _Node.Channel != null)
				{
					ChannelTree tree = _Node.ParentChannelTree;
					return tree != null ? ChListRenderFunctions.PrepareChannelCaption(_Node.Channel, tree.Parameters.m_ChannelNumberMode) : _Node.Channel.m_Caption;
				}
				return _Node.Text;
			}
		}

		public override string ToString() => Caption;

		/// <summary>
		/// The guide's now-playing text (or the channel's description); read once per refresh,
		/// together with the progress of the current event.
		/// </summary>
		public string DescriptionText
		{
			get { EnsureDescription(); return _Description; }
		}

		void EnsureDescription()
		{
			if (_bDescriptionReady)
				return;
			_bDescriptionReady = true;
			_Description = null;
			_Progress = -1;
			_bGuideProgressPresent = false;
			if (_Mode == EMode.NoLogoNoDescr || _Node.Type != Node.EType.Channel || _Node.Channel == null)
				return;
			bool wait;
			_Description = ChListRenderFunctions.GetChannelDescriptionOrEpg(_Node.Channel, out _Progress, _bIncludeGuideDescription, out wait);
			_bGuideProgressPresent = _Progress >= 0;
		}

		public bool IsDescriptionVisible
		{
			get { return !string.IsNullOrEmpty(DescriptionText); }
		}

		public bool IsProgressVisible
		{
			get { EnsureDescription(); return _bGuideProgressPresent; }
		}

		/// <summary>Elapsed part of the current event, 0..100.</summary>
		public double ProgressValue
		{
			get { EnsureDescription(); return _Progress < 0 ? 0 : _Progress > 100 ? 100 : _Progress; }
		}

		public EAttrImage GetAttrImg(int index)
		{
			return _AttrImagesHelper.GetAttrImg(index, _Node, _Mode);
		}

		/// <summary>Tells the view to read every property again (guide tick, attribute change).</summary>
		public void Refresh()
		{
			_bDescriptionReady = false;
			OnPropertyChanged(null);
		}

		public override string GetTextForWidth()
		{
			return Caption;
		}

		public override bool IsSame(ListItemBaseModel p)
		{
			var c = p as ChannelItemBaseModel;
			return c != null && c._Node == _Node;
		}

		/// <summary>
		/// The icons of a row, left to right: the edit-mode check, then parental lock, favourite,
		/// scrambled, archive and dislike as they apply.
		/// </summary>
		public class AttrImagesHelper
		{
			AppWindows.AppWindow _Wnd;

			public AttrImagesHelper(AppWindows.AppWindow wnd) { _Wnd = wnd; }

			public EAttrImage GetAttrImg(int index, Node node, EMode mode)
			{
				int i = 0;
				var em = _Wnd != null ? _Wnd.EditModeManager : null;
				if (em != null && em.Enabled && node.Type == Node.EType.Channel)
				{
					if (index == i++)
						return em.IsSelected(node) ? EAttrImage.Selected : EAttrImage.Unselected;
				}
				Channel ch = node.Type == Node.EType.Channel ? node.Channel : null;
				if (ch == null)
					return EAttrImage.None;
				if (ChListOptions.g_ParentControl.IsAdultChannel(ch.m_ID) && index == i++)
					return EAttrImage.ParentControl;
				if (ch.Favorites != 0 && index == i++)
					return EAttrImage.Favorites;
				if (ch.IsFlag(EChFlags.Scrambled) && index == i++)
					return EAttrImage.Crypted;
				if (ch.ArchiveRecordTime != System.TimeSpan.Zero && index == i++)
					return EAttrImage.Archive;
				if (TALSALIA.Engines.Storage.ChannelsCountersManager.IsDislikeChannel(ch) && index == i++)
					return EAttrImage.Dislike;
				return EAttrImage.None;
			}
		}
	}
}
