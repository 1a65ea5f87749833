/*
 * Builds a combo box for choosing which EPG alias a channel uses. The list starts with an empty
 * entry followed by the known aliases, and the box hides itself when there are no aliases. The box
 * displays short aliases, and SetToChannel maps a changed choice back to an alias id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using BaseTypes;
using TALSALIA;
using EPG;
using Loc = TALSALIA.Loc;
using UIC.DialogPanels;

namespace UIC.UIElementModels.ComboBox
{
	class ChannelEpgRelation : BaseModel
	{
		public Channel _Channel;
		public List<string> _Aliases = new List<string>();

		public ChannelEpgRelation(BaseDlgPanel context, Channel ch) : base(context)
		{
			_Channel = ch;

			// Refreshes the short names for the channel's device before the alias list is read.
			EpgInstance.g_Relations.RefreshShortNames(ch.m_ID.m_DevID);
			_Aliases.Add("");
			_Aliases.AddRange(EpgInstance.g_Relations.GetEpgAliases().ToArray());

			CreateView(context);

			SetMinWidthID(ESetMinWidthIDParam.TextBoxLongWidth);
			// The only entry is the empty one, so there is nothing to pick.
			if(_Aliases.Count == 1)
				SetVisible(false);
		}

		protected override string GetValue()
		{
			return EpgInstance.g_Relations.GetShortAlias(_Channel.m_EpgAlias);
		}

		protected override string GetValueName()
		{
			return "EPG";
		}

		protected override string GetCaption()
		{
			return Loc.g.GetString("Select guide source");
		}

		public void OnSelectChannel(Channel ch)
		{
			_Channel = ch;
			UpdateValue();
		}

		/// <summary>
		/// Writes the selection as a manual change only when it differs from the channel's current
		/// short alias, and returns whether it wrote.
		/// </summary>
		public bool SetToChannel(Channel ch)
		{
			string s1 = EpgInstance.g_Relations.GetShortAlias(ch.m_EpgAlias);
			string s2 = GetValueFromUI();
			if(s1 != s2)
			{
				EpgInstance.g_Relations.Set3(ch, EpgInstance.g_Relations.GetIdForShortAlias(GetValueFromUI()), EChangesSourceType.Manual, true);
				return true;
			}

			return false;
		}

		public override void OpenPopupMenuHelper(string currentValue, List<string> list, ref int current)
		{
			list.AddRange(_Aliases);
			// Gives -1 when currentValue is not among the aliases.
			current = _Aliases.IndexOf(currentValue);
		}
	}
}
