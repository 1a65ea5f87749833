/*
 * Teletext control panel with a page number entry, subpage, home and codepage buttons, and a
 * details label. The static g_TeletextVideoPanel is the video panel these controls drive. Once the
 * Teletext_InitMenuAfterVideoPanel command arrives, InitAfterVideoPanel hands the page number and
 * label models to that panel so it can update them. Later commands refresh the subpage and
 * codepage captions.
 */
using System;
using System.Text;

using UIC.DialogPanels;
using static TALSALIA.Loc;
using BaseEngine;
using UIC.MenuModels;
using UIC.LeftSide;
using BaseTypes;
using TALSALIA.Engines;
using UIC.RightSide;
using UIC.PlatformDepended;
using UIC.Managers;
using UIC.UIElementModels;
using UIC.Teletext;
using UIC.UIElementModels.NumberUpDownPanel;
using UIC.Actions;
using UIC.AppWindows;
using Tools;

namespace UIC.Teletext
{
	public class TeletextCommandPage: BaseDlgPanel
	{
		/// <summary>
		/// Shared by every instance; the button handlers use it without a null check, so it must be
		/// set before they can be clicked.
		/// </summary>
		internal static TeletextVideoPanel g_TeletextVideoPanel;

		TeletextPageNumber _TeletextPageNumber;

		ButtonModel _ButtonSubPage;
		ButtonModel _ButtonHome;
		ButtonModel _ButtonCodepage;
		LabelModel _Details;

		public TeletextCommandPage(ContextParams cp) : base(cp)
		{
			UIC.UIElementModels.UIElementModelsViewCreator c = Creator;

			_TeletextPageNumber = new TeletextPageNumber(this, null, c.RootGroup);
			// Starts disabled.
			_TeletextPageNumber.Enable(false);
			_TeletextPageNumber.TextChanged += _TeletextPageNumber_Changed;

			_ButtonSubPage = new ButtonModel(this, c.RootGroup, "", "", SubpageClick, false, false);
			UIC.UIElementModels.UIElementModelsViewCreator.Factory.CreateDivLiveView(c.RootGroup);
			_ButtonHome = new ButtonModel(this, c.RootGroup, g.GetString("Teletext_Home"), "", Page100Click, false, false);
            _ButtonCodepage = new ButtonModel(this, c.RootGroup, "", "", Codepage_Click, false, false);
			UIC.UIElementModels.UIElementModelsViewCreator.Factory.CreateDivLiveView(c.RootGroup);

			_Details = new LabelModel(this, c.RootGroup, "", false, true, false);
		}

		void _TeletextPageNumber_Changed(object sender, string text)
		{
			// Changes are forwarded only while the entry's event flag allows it and only for pages
			// 100 to 899.
			if (g_TeletextVideoPanel != null && _TeletextPageNumber.bDisableEvents == false)
			{
				int page = MyStrings.SafeToInt(text);
				if (page >= 100 && page <= 899)
				{
					g_TeletextVideoPanel.SetPage(page, 0, true);
				}
			}
		}

		/// <summary>
		/// Links both directions: the page entry targets the video panel, and the video panel gets
		/// this panel's page entry and details label.
		/// </summary>
		void InitAfterVideoPanel()
		{
			_TeletextPageNumber.SetOwner(g_TeletextVideoPanel);
			_ButtonSubPage.SetCaption(g_TeletextVideoPanel._SubPageCaption);
			g_TeletextVideoPanel._TeletextPageNumber = this._TeletextPageNumber;
			g_TeletextVideoPanel._Details = this._Details;
			Channel ch = CurrentChannelStore.UI_GetCurrent_Channel();
			g_TeletextVideoPanel._Codepages.OnChannel(ch);
			TeletextApi.ECodePage currentCodepage = TeletextFunctions.GetCodePageByChannel(ch);
			_ButtonCodepage.SetCaption(g_TeletextVideoPanel._Codepages.GetCurrentCaption());
		}

		public override string GetCaption()
		{
			return g.GetString("Teletext");
		}

		public override bool IsNeedButtons()
		{
			return false;
		}

		public override bool SendSimpleCommand(EUICSimpleCommands cmd)
		{
			switch (cmd)
			{
				case EUICSimpleCommands.Teletext_InitMenuAfterVideoPanel:
					InitAfterVideoPanel();
					return true;
				case EUICSimpleCommands.Teletext_UpdateSubPages:
					// Caption is the video panel's subpage prefix followed by the current subpage
					// number.
					_ButtonSubPage.SetCaption(g_TeletextVideoPanel._SubPageCaption + g_TeletextVideoPanel._SubPages.GetValue().ToString());
					return true;
				case EUICSimpleCommands.Teletext_UpdateCodepageButton:
					_ButtonCodepage.SetCaption(g_TeletextVideoPanel._Codepages.GetCurrentCaption());
					return true;
				default:
					return base.SendSimpleCommand(cmd);
			}
		}

		void Page100Click(object sender, EventArgs e)
		{
			g_TeletextVideoPanel.SetPage(100, 0, true);
		}

		void SubpageClick(object sender, EventArgs e)
		{
			g_TeletextVideoPanel.SubpageClick();
		}

		void Codepage_Click(object sender, EventArgs e)
		{
			g_TeletextVideoPanel.Codepage_Click();
		}
	}
}
