using System.Collections.Generic;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using PriroRel.MainForm;
using UIC.MultiChannel;

namespace PriroRel.RightSideForms
{
	/// <summary>
	/// Puts the video panels in the window's root grid under all other panels: the main video
	/// fills the panel area and the picture-in-picture panels sit small at the right. A press on
	/// a PiP panel goes to that panel; a right click opens the video menu of the panel under it.
	/// The main video can be moved into another grid (the TV place of the radio layout).
	/// </summary>
	public class VideoPanelsLayoutManagerWithLowChild : VideoPanelsLayoutManagerBase
	{
		readonly PanelsLayoutManagerForms _Layout;
		readonly Dictionary<View, ProgTVMultiChannelManager.IPlaybackPanelBase> _Owners = new Dictionary<View, ProgTVMultiChannelManager.IPlaybackPanelBase>();
		Grid _TvPositionParent;

		public VideoPanelsLayoutManagerWithLowChild(PanelsLayoutManagerForms layout) : base(layout.OwnerAppWindow)
		{
			_Layout = layout;
		}

		Grid Root => _Layout.RootLayout;

		public override View GetMainVideoPanel()
		{
			return _VideoPanels.Count > 0 ? _VideoPanels[0] : null;
		}

		public override void UpdatePaddingForAllVideoPanels()
		{
			for (int i = 0; i < _VideoPanels.Count; i++)
				if (i > 0 || _TvPositionParent == null)
					UpdateVideoPanelPadding(_VideoPanels[i], i);
		}

		void AddToRoot(View v)
		{
			if (v.Parent is Layout old)
				old.Children.Remove(v);
			// Index 0 is the window background; the video goes right above it, under the panels.
			Root.Children.Insert(System.Math.Min(1, Root.Children.Count), v);
			Grid.SetRow(v, _Layout.RootLayoutLeftMenuAndOsdIndex);
		}

		public override void SetupVideoPanel(View v, int index, ProgTVMultiChannelManager.IPlaybackPanelBase vw)
		{
			_Owners[v] = vw;
			SetVideoPanelIndex(v, index, vw, true);
			if (index == 0)
				v.BackgroundColor = _MainVideoPanelColor;
			if (index == 0 && _TvPositionParent != null)
				MoveInto(v, _TvPositionParent);
			else
				AddToRoot(v);
			UpdateVideoPanelPadding(v, index);
		}

		public override void SetVideoPanelIndex(View v, int index, ProgTVMultiChannelManager.IPlaybackPanelBase vw, bool isCreate)
		{
			_VideoPanels.Remove(v);
			_VideoPanels.Insert(System.Math.Clamp(index, 0, _VideoPanels.Count), v);
			if (vw != null)
				_Owners[v] = vw;
			if (!isCreate)
				UpdatePaddingForAllVideoPanels();
		}

		public override void RemoveVideoPanel(View v)
		{
			_VideoPanels.Remove(v);
			_Owners.Remove(v);
			if (v?.Parent is Layout l)
				l.Children.Remove(v);
			UpdatePaddingForAllVideoPanels();
		}

		public override void SetMainVideoPanelColor(Color c)
		{
			_MainVideoPanelColor = c;
			var v = GetMainVideoPanel();
			if (v != null)
				v.BackgroundColor = c;
		}

		static void MoveInto(View v, Grid parent)
		{
			if (v.Parent is Layout old)
				old.Children.Remove(v);
			v.Margin = new Thickness(0);
			parent.Children.Insert(0, v);
		}

		public override void ITvPosition_Set(Grid parent)
		{
			_TvPositionParent = parent;
			var v = GetMainVideoPanel();
			if (v != null)
				MoveInto(v, parent);
		}

		public override void ITvPosition_Reset()
		{
			_TvPositionParent = null;
			var v = GetMainVideoPanel();
			if (v != null)
			{
				AddToRoot(v);
				UpdateVideoPanelPadding(v, 0);
			}
		}

		public override void ITvPosition_SetMargin(Thickness m)
		{
			var v = GetMainVideoPanel();
			if (v != null && _TvPositionParent != null)
				v.Margin = m;
		}

		/// <summary>The index of the panel under the root point (x, y), PiP panels first, or -1.</summary>
		int PanelAt(double x, double y)
		{
			for (int i = _VideoPanels.Count - 1; i >= 0; i--)
			{
				var v = _VideoPanels[i];
				if (!v.IsVisible || v.Parent != Root)
					continue;
				var b = v.Bounds;
				if (x >= b.Left && x < b.Right && y >= b.Top && y < b.Bottom)
					return i;
			}
			return -1;
		}

		public bool TryTouchToPip(double x, double y)
		{
			int i = PanelAt(x, y);
			if (i <= 0 || !_Owners.TryGetValue(_VideoPanels[i], out var vw))
				return false;
			var b = _VideoPanels[i].Bounds;
			return vw.TryPipWindowClick(x - b.Left, y - b.Top, false);
		}

		public bool TryOpenContextMenu(double x, double y)
		{
			if (!Code.FtvPopupMenus.IsPossible)
				return false;
			int i = PanelAt(x, y);
			var id = i >= 0 && _Owners.TryGetValue(_VideoPanels[i], out var vw) ? vw.GetGraphID() : BaseEngine.GraphID.Current();
			var list = UIC.MenuModels.MenuModelsFactory.CreateMenus3(OwnerAppWindow, UIC.LeftSide.EMenuMode.Video2,
				new UIC.DialogPanels.DlgPanelInitParams(UIC.LeftSide.EMenuMode.Video2), out int _, true);
			if (list == null)
				return false;
			UIC.PlatformDepended.API.Menus.ShowContextMenu(list, OwnerAppWindow, id, i >= 0 ? _VideoPanels[i] : Root, null, x, y);
			return true;
		}
	}
}
