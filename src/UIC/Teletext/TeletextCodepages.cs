/*
 * Maps teletext codepages to display captions and tracks the one selected for the current channel.
 * OnChannel sets the selection from the channel and SetByCaption sets it from a chosen caption.
 * GetCaptionsList and GetCurrentCaption turn the selection back into text for the menu and button.
 */
using System.Collections.Generic;
using System.Text;

using static TALSALIA.Loc;
using BaseTypes;
using BaseEngine;

namespace UIC.Teletext
{
	class TeletextCodepages
	{
		Dictionary<BaseEngine.TeletextApi.ECodePage, string> _CodepageNames = new Dictionary<TeletextApi.ECodePage, string>();

		BaseEngine.TeletextApi.ECodePage _Current;

		public TeletextCodepages()
		{
			_CodepageNames = new Dictionary<TeletextApi.ECodePage, string>();
			// Unknow appears in the list under the localized "None" caption.
			_CodepageNames.Add(TeletextApi.ECodePage.Unknow, g.GetString("None"));
			_CodepageNames.Add(TeletextApi.ECodePage.Arabic, "Arabic");
			_CodepageNames.Add(TeletextApi.ECodePage.Czech, "Czech");
			_CodepageNames.Add(TeletextApi.ECodePage.Danish, "Danish");
			_CodepageNames.Add(TeletextApi.ECodePage.Estonian, "Estonian");
			_CodepageNames.Add(TeletextApi.ECodePage.Swedish, "Swedish");
			_CodepageNames.Add(TeletextApi.ECodePage.French, "French");
			_CodepageNames.Add(TeletextApi.ECodePage.German, "German");
			_CodepageNames.Add(TeletextApi.ECodePage.Italian, "Italian");
			_CodepageNames.Add(TeletextApi.ECodePage.Lithuanian, "Lithuanian");
			_CodepageNames.Add(TeletextApi.ECodePage.Polish, "Polish");
			_CodepageNames.Add(TeletextApi.ECodePage.Portuguese, "Portuguese");
			_CodepageNames.Add(TeletextApi.ECodePage.Romaian, "Romaian");
			_CodepageNames.Add(TeletextApi.ECodePage.Russian, "Russian");
			_CodepageNames.Add(TeletextApi.ECodePage.Slovak, "Slovak");
			_CodepageNames.Add(TeletextApi.ECodePage.Turkish, "Turkish");
		}

		public void OnChannel(Channel ch)
		{
			// A null channel resets the selection to Unknow.
			_Current = ch == null ? TeletextApi.ECodePage.Unknow : TeletextFunctions.GetCodePageByChannel(ch);
		}

		public string GetCurrentCaption()
		{
			// For Unknow the button shows a different localized caption than the list entry. Any
			// other codepage must be one of the keys added in the constructor, or the indexer
			// throws KeyNotFoundException.
			if (_Current == TeletextApi.ECodePage.Unknow)
			{
				return g.GetString("M3u Codepage");
			}
			return _CodepageNames[_Current];
		}

		/// <summary>
		/// The index is the selected codepage's position in the key enumeration; it stays 0 when
		/// the selection has no entry.
		/// </summary>
		public List<string> GetCaptionsList(out int currentIndex)
		{
			List<string> Codepages_CodepageNames = new List<string>();
			currentIndex = 0;
			foreach (TeletextApi.ECodePage v in _CodepageNames.Keys)
			{
				Codepages_CodepageNames.Add(_CodepageNames[v]);
				if (_Current == v)
				{
					currentIndex = Codepages_CodepageNames.Count - 1;
				}
			}
			return Codepages_CodepageNames;
		}

		/// <summary>
		/// Takes the first codepage whose caption matches; an unmatched caption falls back to
		/// Unknow.
		/// </summary>
		public BaseEngine.TeletextApi.ECodePage SetByCaption(string caption)
		{
			foreach (TeletextApi.ECodePage v in _CodepageNames.Keys)
			{
				if (_CodepageNames[v] == caption)
				{
					_Current = v;
					return v;
				}
			}
			_Current = TeletextApi.ECodePage.Unknow;
			return _Current;
		}
	}
}
