/*
 * Combo box models for provider session settings. OttHttpCache and OttTimeZone show one value from
 * a settings object's list of allowed values, hide themselves when that list is empty or missing,
 * and can be rebound to new settings through UpdateSettings. ProviderEpgShift picks an EPG time
 * offset from a generated list, and OttApiServers picks an API server by display name and stores
 * its URL on the provider type.
 */
namespace UIC.UIElementModels.ComboBox {
	/// <summary>
	/// Displays each caching value by its ToString text and matches the UI text back against that
	/// same text.
	/// </summary>
	class OttHttpCache : UIC.UIElementModels.ComboBox.BaseModel {
		private int _Current;

		private bool _bPossible;

		private Providers.OTTBase.SessionSettings _SS;

		public OttHttpCache(UIC.DialogPanels.BaseDlgPanel context, Providers.OTTBase.SessionSettings ss) : 
				base(context) {
			_SS = ss;
			CreateView(context, null);
			UpdateCurrent();
			UpdateVisible();
		}

		/// <summary>
		/// Needs _SS set first; it works out whether choices exist, finds the index of the stored
		/// value, and pushes the resulting text into the view.
		/// </summary>
		private void UpdateCurrent() {
			_bPossible = _SS != null && _SS.m_HttpCachingValues != null && _SS.m_HttpCachingValues.Count > 0;
			_Current = 0;
			if (_bPossible) {
				for (int i = 0; i < _SS.m_HttpCachingValues.Count; i++) {
					// No break, so if a value appears twice, the last index wins; with no match,
					// index 0 is shown.
					if (_SS.m_HttpCaching == _SS.m_HttpCachingValues[i])
						_Current = i;
				}
			}

			SetValue(GetValue());
		}

		private void UpdateVisible() {
			SetVisible(_bPossible);
		}

		/// <summary>
		/// Rebinds to another settings object and recomputes both the shown value and the
		/// visibility.
		/// </summary>
		public void UpdateSettings(Providers.OTTBase.SessionSettings ss) {
			_SS = ss;
			_Current = 0;
			UpdateCurrent();
			UpdateVisible();
		}

		/// <summary>
		/// The bound check keeps GetValue from going past the end of the list.
		/// </summary>
		protected override string GetValue() {
			if (_bPossible && _Current < _SS.m_HttpCachingValues.Count)
				return _SS.m_HttpCachingValues[_Current].ToString();

			return "";
		}

		protected override string GetValueName() {
			return "Options_OTT_HttpCache";
		}

		protected override string GetCaption() {
			return TALSALIA.Loc.g.GetString("HTTP Caching");
		}

		/// <summary>
		/// Matches against the settings passed in, not the bound _SS, so both must hold the same
		/// list for the shown captions to match.
		/// </summary>
		public UIC.DialogPanels.EApplyDialogResult OnOK(Providers.OTTBase.SessionSettings ss) {

			string slink = GetValueFromUI();

			if (_bPossible) {
				for (int i = 0; i < ss.m_HttpCachingValues.Count; i++) {
					if (slink == ss.m_HttpCachingValues[i].ToString()) {
						ss.m_HttpCaching = ss.m_HttpCachingValues[i];
						return UIC.DialogPanels.EApplyDialogResult.Changed;
					}
				}
			}

			return UIC.DialogPanels.EApplyDialogResult.NoChanged;
		}

		/// <summary>
		/// Unlike the other models, current is reset to -1, so a value with no match selects
		/// nothing.
		/// </summary>
		public override void OpenPopupMenuHelper(string currentValue, System.Collections.Generic.List<string> list, ref int current) {
			current = -1;

			if (_bPossible) {
				for (int i = 0; i < _SS.m_HttpCachingValues.Count; i++) {

					list.Add(_SS.m_HttpCachingValues[i].ToString());

					if (currentValue == _SS.m_HttpCachingValues[i].ToString()) {
						current = i;
					}
				}
			}
		}
	}


	/// <summary>
	/// Same pattern as OttHttpCache, but values are shown through Tools.MyStrings.TimeZoneString.
	/// </summary>
	class OttTimeZone : UIC.UIElementModels.ComboBox.BaseModel {
		private int _Current;

		private bool _bPossible;

		private Providers.OTTBase.SessionSettings _SS;

		public OttTimeZone(UIC.DialogPanels.BaseDlgPanel context, Providers.OTTBase.SessionSettings ss) : 
				base(context) {
			_SS = ss;
			CreateView(context, null);
			UpdateCurrent();
			UpdateVisible();
		}

		private void UpdateCurrent() {
			_bPossible = _SS != null && _SS.m_TimeZoneValues != null && _SS.m_TimeZoneValues.Count > 0;
			_Current = 0;
			if (_bPossible) {
				for (int i = 0; i < _SS.m_TimeZoneValues.Count; i++) {
					if (_SS.m_TimeZone == _SS.m_TimeZoneValues[i])
						_Current = i;
				}
			}

			SetValue(GetValue());
		}

		private void UpdateVisible() {
			SetVisible(_bPossible);
		}

		public void UpdateSettings(Providers.OTTBase.SessionSettings ss) {
			_SS = ss;
			_Current = 0;
			UpdateCurrent();
			UpdateVisible();
		}

		protected override string GetValue() {
			if (_bPossible && _Current < _SS.m_TimeZoneValues.Count)
				return Tools.MyStrings.TimeZoneString(_SS.m_TimeZoneValues[_Current]);

			return "";
		}

		protected override string GetValueName() {
			return "Options_OTT_TimeZone";
		}

		protected override string GetCaption() {
			return TALSALIA.Loc.g.GetString("Timezone");
		}

		/// <summary>
		/// A match reports Changed even if the stored time zone is unchanged.
		/// </summary>
		public UIC.DialogPanels.EApplyDialogResult OnOK(Providers.OTTBase.SessionSettings ss) {
			string str = this.GetValueFromUI();
			if (_bPossible) {
				for (int i = 0; i < ss.m_TimeZoneValues.Count; i++) {
					if (str == Tools.MyStrings.TimeZoneString(ss.m_TimeZoneValues[i])) {
						ss.m_TimeZone = ss.m_TimeZoneValues[i];
						return UIC.DialogPanels.EApplyDialogResult.Changed;
					}
				}
			}
			return UIC.DialogPanels.EApplyDialogResult.NoChanged;
		}

		public override void OpenPopupMenuHelper(string currentValue, System.Collections.Generic.List<string> list, ref int current) {
			current = -1;
			if (_bPossible) {
				for (int i = 0; i < _SS.m_TimeZoneValues.Count; i++) {
					string str = Tools.MyStrings.TimeZoneString(_SS.m_TimeZoneValues[i]);
					list.Add(str);
					if (currentValue == str) {
						current = i;
					}
				}
			}
		}
	}
	/// <summary>
	/// Combo box model for the provider's EPG time offset, stored as a TimeSpan and shown as text.
	/// </summary>
	class ProviderEpgShift : UIC.UIElementModels.ComboBox.BaseModel {
		Providers.BaseNetProviderType _Provider;

		System.TimeSpan _Current;

		System.Collections.Generic.List<string> _StringList = new System.Collections.Generic.List<string>();
		System.Collections.Generic.List<System.TimeSpan> _TimeSpanList;
		public ProviderEpgShift(UIC.DialogPanels.BaseDlgPanel context, Providers.BaseNetProviderType prov) : base(context) {
			_Provider = prov;
			_Current = _Provider.ProviderEpgShift;
			// Fills _StringList and returns the matching spans; the loops below treat the two
			// lists as parallel by index.
			_TimeSpanList = UIC.RightSide.UicEpg.EpgFunctions.GenTimeSpanList(_StringList);
			CreateView(context, null);
		}

		/// <summary>
		/// An offset that is not in the generated list shows as empty text.
		/// </summary>
		protected override string GetValue() {
			for (int i = 0; i < _StringList.Count; i++)
				if (_TimeSpanList[i] == _Current)
					return _StringList[i];

			return "";
		}

		protected override string GetValueName() {
			return "Options_EpgShift";
		}

		protected override string GetCaption() {
			return TALSALIA.Loc.g.GetString("Guide time offset");
		}

		public override UIC.DialogPanels.EApplyDialogResult OnOK() {
			string slink = GetValueFromUI();
			for (int i = 0; i < _StringList.Count; i++) {
				if (slink == _StringList[i]) {
					// Choosing the current offset breaks out to NoChanged, so channels are updated
					// only on a real change.
					if (_TimeSpanList[i] == _Current)
						break;

					_Provider.SetProviderEpgShiftAndUpdateChannels(_TimeSpanList[i]);
					return UIC.DialogPanels.EApplyDialogResult.Changed;
				}
			}

			return UIC.DialogPanels.EApplyDialogResult.NoChanged;
		}

		public override void OpenPopupMenuHelper(string currentValue, System.Collections.Generic.List<string> list, ref int current) {
			current = -1;
			for (int i = 0; i < _StringList.Count; i++) {
				list.Add(_StringList[i]);
				if (currentValue == _StringList[i])
					current = i;
			}
		}
	}
	/// <summary>
	/// Combo box model for choosing an API server, showing names and storing the URL at the same
	/// index.
	/// </summary>
	class OttApiServers : UIC.UIElementModels.ComboBox.BaseModel {
		string[] _Servers;

		string[] _Names;

		Providers.OTTBase.OTTBaseProviderType _ProviderType;

		public OttApiServers(UIC.DialogPanels.BaseDlgPanel context, Providers.OTTBase.OTTBaseProviderType pt) : base(context) {
			_ProviderType = pt;
			_Servers = pt.GetApiServerUrlCasesOrNull();
			if (_Servers == null)
				_Servers = new string[0];
			// Without names, the URLs themselves are shown.
			_Names = pt.GetApiServerNamesCasesOrNull();
			if (_Names == null)
				_Names = _Servers;

			CreateView(context, null);
			SetValue(GetValue());
		}

		protected override string GetValue() {
			// An unknown or null current URL shows the first entry.
			int index = System.Array.IndexOf<string>(_Servers, _ProviderType.GetApiServerUrlOrNull());
			if (index < 0)
				index = 0;

			return index < _Names.Length ? _Names[index] : "";
		}

		protected override string GetValueName() {
			return "Options_OTT_ApiServers";
		}

		protected override string GetCaption() {
			return TALSALIA.Loc.g.GetString("Host");
		}

		public override UIC.DialogPanels.EApplyDialogResult OnOK() {
			string url = GetValueFromUI();
			int index = System.Array.IndexOf<string>(_Names, url);
			url = 0 <= index ? _Servers[index] : "";
			if (-1 == url.IndexOf("://"))
				url = "http://" + url;

			_ProviderType.SetApiServerUrl(url);
			return UIC.DialogPanels.EApplyDialogResult.Changed;
		}

		public override void OpenPopupMenuHelper(string currentValue, System.Collections.Generic.List<string> list, ref int current) {
			current = -1;
			// Marks the entry equal to the text in the UI, not the currentValue argument.
			string selected = GetValueFromUI();
			foreach(string name in _Names) {
				list.Add(name);
				if (name == selected)
					current = list.Count - 1;
			}
		}
	}
}
