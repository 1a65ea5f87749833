/*
 * A base for placing video panels: the first panel fills the screen, and each later one is a small
 * 16:9 picture-in-picture window stacked upward on the right. Derived managers override the
 * virtual members, which do nothing here.
 */
using System;
using System.Collections.Generic;
using UIC.MultiChannel;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using ProgSharedRes;

namespace PriroRel.RightSideForms
{
	public class VideoPanelsLayoutManagerBase : ITvPosition
	{
		/// <summary>
		/// A picture-in-picture window is 0.22 of the screen height tall. The bottom padding is
		/// 0.22 of the screen height.
		/// </summary>
		protected const double PIP_Scale = 0.22;
		protected const double PIP_FixedRatio = 16d / 9;
		protected const double PIP_BottomPadding = 0.22; 

                protected double PIP_Spacing { get {return UIC.Dimentions.VerticalDivForElements; } }
		protected double PIP_RightPadding { get { return UIC.Dimentions.VerticalGroupsDiv / 2; } }

		public UIC.AppWindows.AppWindow OwnerAppWindow;
		protected View _OsdParentPanel;
		protected Color _MainVideoPanelColor = MyColors.Black;
		protected StackLayout _AdditionVideoLayout;
		internal List<View> _VideoPanels = new List<View>();
		public VideoPanelsLayoutManagerBase(UIC.AppWindows.AppWindow w)
		{
			OwnerAppWindow = w;
		}

		internal virtual View ViewVideoPanelForWindowDeltaSize()
		{
			// Returns the first video panel, or null when there are none.
			if (_VideoPanels.Count > 0)
				return _VideoPanels[0];
			return null;
		}

		/// <summary>
		/// Positions a panel only through its margins. For example, with a 1000×1800 screen, a
		/// spacing of 10 and a VerticalGroupsDiv of 20, index 1 gets h2 = 220, w2 ≈ 391.1 and a top
		/// of 1000 − 220 − 230 − 20 = 530. That gives a bottom of 250, a right of 10 and a left of
		/// about 1398.9. Each higher index moves the window up by one window height plus the
		/// spacing.
		/// </summary>
		protected void UpdateVideoPanelPadding(View vpanel, int index)
		{
			UIC.DisplayState s = OwnerAppWindow.DisplayState;
			double h = s.ScreenHeightDip;
			double w = s.ScreenWidthDip;
			if (index == 0)
			{
				vpanel.Margin = new Thickness( 0);
			}
			else
			{
				double h2 = s.ScreenHeightDip * PIP_Scale;
				double w2 = h2 * PIP_FixedRatio;
				double top = (PIP_BottomPadding) * s.ScreenHeightDip;


				double topPadding = s.ScreenHeightDip - top - (h2+PIP_Spacing) * (index) -UIC.Dimentions.VerticalGroupsDiv;
				double bottomPadding = s.ScreenHeightDip - topPadding - h2;
				vpanel.Margin = new Thickness(s.ScreenWidthDip - w2 - PIP_RightPadding, topPadding,
					PIP_RightPadding, bottomPadding);
				
				h -= vpanel.Margin.VerticalThickness;
				w -= vpanel.Margin.HorizontalThickness;
			}
		}

		public virtual View GetMainVideoPanel()
		{
			return null;
		}

		public virtual void UpdatePaddingForAllVideoPanels()
		{
		}

		/// <summary>
		/// Does nothing without panels. Exceptions are logged and not rethrown.
		/// </summary>
		public void ResizeVideoPanels()
		{
			try
			{
				if(_VideoPanels.Count>0)
					UpdatePaddingForAllVideoPanels();
			}
			catch (Exception e)
			{
				TALSALIA.UILog.Log("ResizeVideoPanels crash! " + e.ToString());
			}
		}
		public virtual void SetupVideoPanel(View v, int index, ProgTVMultiChannelManager.IPlaybackPanelBase vw)
		{ 
		}
		
		public virtual void SetMainVideoPanelColor(Color c)
		{
		}

		public virtual void SetVideoPanelIndex(View v, int index, ProgTVMultiChannelManager.IPlaybackPanelBase vw, bool isCreate)
		{
		}
		public virtual void RemoveVideoPanel(View v)
		{
		}
		public virtual void ITvPosition_Set(Grid parent)
		{
		}
		public virtual void ITvPosition_Reset()
		{
		}
		public virtual void ITvPosition_SetMargin(Thickness m)
		{
		}
	}
}
