/*
 * Builds a combo box for choosing a channel logo. _LogoBase maps the stored logo value to its
 * display text. It is filled with a "None" entry for the empty value, the current clipboard line,
 * image files from the media store or the user logos folder, and finally the channel's current
 * logo if it is still missing. SetToChannelIfNeed maps the displayed text back to a key and saves
 * it when it changed.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using BaseTypes;
using ChList;
using TALSALIA.Engines;
using UIC.DialogPanels;
using UIC.LeftSide;
using UIC.PlatformDepended;
using Loc = TALSALIA.Loc;

namespace UIC.UIElementModels.ComboBox
{
	class ChannelLogoFromList : BaseModel
	{
		public Channel _Channel;
		string _CurrentValue;
		public Dictionary<string, string> _LogoBase = new Dictionary<string, string>();

		public ChannelLogoFromList(BaseDlgPanel context, Channel ch) : base(context)
		{
			_Channel = ch;
			// Taken from the channel before the list is built, so that it can be added at the end
			// if no source supplied it.
			_CurrentValue = GetChannelLogoUrl();
			_LogoBase[""] = Loc.g.GetString("None");
			var s = API.Clipboard.GetClipboardLine().Trim();
			if(!string.IsNullOrEmpty(s))
			{
				_LogoBase[s] = s;
			}
			GetBaseLogosList();

			if(!_LogoBase.ContainsKey(_CurrentValue))
				_LogoBase[_CurrentValue] = _CurrentValue;

			CreateView(context);
			SetMinWidthID(ESetMinWidthIDParam.TextBoxLongWidth);
		}

		public override void OnChanged(string v)
		{
			base.OnChanged(v);
		}

		/// <summary>
		/// Only .jpg, .jpeg, .png and .gif are accepted, compared case-insensitively through
		/// ToLower. Any exception ends the scan silently, and entries added before it remain.
		/// </summary>
		void GetBaseLogosList()
		{
            try
            {
                if(TALSALIA.Customization.GlobalCPC.IsMediaStoreRecordingPossible)
                {
                    foreach(var item in TALSALIA.PlatformDepended.FileSystem.GetMediaStoreLogoFiles())
                    {
                        string ext = Path.GetExtension(item.Value).ToLower();
                        if(ext == ".jpg" || ext == ".jpeg" || ext == ".png" || ext == ".gif")
                        {
                            _LogoBase[item.Key] = item.Value;
                        }
                    }
                }
                else
                {
                    if(System.IO.Directory.Exists(ChListOptions.UserLogosPath))
                    {
                        foreach(var item in System.IO.Directory.GetFiles(ChListOptions.UserLogosPath))
                        {
                            string f = System.IO.Path.GetFileName(item);
                            string ext = System.IO.Path.GetExtension(f).ToLower();
                            if(ext == ".jpg" || ext == ".jpeg" || ext == ".png" || ext == ".gif")
                            {
                                // From the folder, the file name serves as both the key and the
                                // display text.
                                _LogoBase[f] = f;
                            }
                        }
                    }
                }
            }
            catch
            {
            }
        }

		protected override string GetValue()
		{
			return _CurrentValue;
		}

		string GetChannelLogoUrl()
		{
			var v = _Channel.m_LogoUrl;
			if(v != null)
				return v;

			return "";
		}

		protected override string GetValueName()
		{
			return "Logo";
		}

		protected override string GetCaption()
		{
			return Loc.g.GetString("Channel logo");
		}

		public override void OpenPopupMenuHelper(string currentValue, List<string> list, ref int current)
		{
			list.AddRange(_LogoBase.Values);
			current = list.IndexOf(currentValue);
		}

		public void OnSelectChannel(Channel ch)
		{
			_Channel = ch;
			_CurrentValue = GetChannelLogoUrl();
			UpdateValue();
		}

		/// <summary>
		/// Finds the first key whose display text equals the UI text, so "None" maps back to "". If
		/// no entry matches, the current URL is kept and nothing changes. On a change, the logo is
		/// set as a manual change, the cached file name is cleared and the list is notified.
		/// </summary>
		public bool SetToChannelIfNeed()
		{
			string logo = GetValueFromUI();
			string oldLogo = GetChannelLogoUrl();
			foreach(var item in _LogoBase)
			{
				if(item.Value == logo)
				{
					oldLogo = item.Key;
					break;
				}
			}

			if(oldLogo != GetChannelLogoUrl())
			{
				_Channel.SetLogoUrl(EChangesSourceType.Manual, oldLogo, false, ELogoSourceOfProvider.None);
				_Channel.m_LogoFileNameCache = null;

				ChList.ChannelList._m.OnLogoUpdate(_Channel.m_ID, null, null);

				return true;
			}

			return false;
		}
	}
}
