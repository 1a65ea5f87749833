/*
 * Combo box models for scheduler tasks and for choosing a USALS location. Each scheduler model
 * shows a value from a SchedulerItem as a localized caption and, in OnOK, writes back the enum
 * whose caption matches the UI text. UsalsCountrys and UsalsCity are linked: the city model
 * registers itself with the country model, a country change resets the city list and picks its
 * first city, and a city change pushes its coordinates into the latitude and longitude text boxes
 * if those are set.
 */
namespace UIC.UIElementModels.ComboBox {
	class CommandAfterSchedulerTask : UIC.UIElementModels.ComboBox.BaseModel {
		TALSALIA.Scheduler.SchedulerItem _SchedulerItem;

		/// <summary>
		/// Commands offered in the popup, in display order.
		/// </summary>
		TALSALIA.Scheduler.ESchedulerCommand[] commands = {
			TALSALIA.Scheduler.ESchedulerCommand.None,		//0
			TALSALIA.Scheduler.ESchedulerCommand.Exit2,		//1
			TALSALIA.Scheduler.ESchedulerCommand.StopChannel	//2
		};

		public CommandAfterSchedulerTask(UIC.DialogPanels.BaseDlgPanel context, TALSALIA.Scheduler.SchedulerItem item) : base(context) {
			_SchedulerItem = item;
			CreateView(context, null);
		}

		protected override string GetValue() {
			return GetSchedulerCaption(_SchedulerItem.m_FinishCommand);
		}

		protected override string GetValueName() {
			return "Scheduler_AfterThat";
		}

		protected override string GetCaption() {
			return TALSALIA.Loc.g.GetString("After that");
		}

		/// <summary>
		/// Writes the matched command and reports Changed even when it equals the stored command;
		/// no match leaves the item untouched.
		/// </summary>
		public override UIC.DialogPanels.EApplyDialogResult OnOK() {
			string slink = GetValueFromUI();

			foreach (TALSALIA.Scheduler.ESchedulerCommand cmd in commands) {
				if (slink == GetSchedulerCaption(cmd)) {
					_SchedulerItem.m_FinishCommand = cmd;
					return UIC.DialogPanels.EApplyDialogResult.Changed;
				}
			}

			return UIC.DialogPanels.EApplyDialogResult.NoChanged;
		}

		public override void OpenPopupMenuHelper(string currentValue, System.Collections.Generic.List<string> list, ref int current) {
			foreach (TALSALIA.Scheduler.ESchedulerCommand cmd in commands) {
				string capt = GetSchedulerCaption(cmd);
				if (capt == currentValue)
					current = list.Count;
				list.Add(capt);
			}
		}

		/// <summary>
		/// Also has a caption for StandBy, so a stored StandBy command is still shown by name.
		/// </summary>
		public static string GetSchedulerCaption(TALSALIA.Scheduler.ESchedulerCommand cmd) {
			switch (cmd) {
				case TALSALIA.Scheduler.ESchedulerCommand.StopChannel:
					return TALSALIA.Loc.g.GetString("Stop");
				case TALSALIA.Scheduler.ESchedulerCommand.Exit2:
					return TALSALIA.Loc.g.GetString("Action_Exit");
				case TALSALIA.Scheduler.ESchedulerCommand.StandBy:
					return TALSALIA.Loc.g.GetString("Action_Sleep");
				default:
					return TALSALIA.Loc.g.GetString("None");
			}
		}
	}

	/// <summary>
	/// Combo box model for the scheduler channel mode, with the same caption round trip as
	/// CommandAfterSchedulerTask.
	/// </summary>
	class SchedulerTaskMode : BaseModel {
		TALSALIA.Scheduler.SchedulerItem _SchedulerItem;
		TALSALIA.Scheduler.ESchedulerSetChannelMode[] commands = {
			TALSALIA.Scheduler.ESchedulerSetChannelMode.Normal,
			TALSALIA.Scheduler.ESchedulerSetChannelMode.BackgroundRecord
		};
		public SchedulerTaskMode(UIC.DialogPanels.BaseDlgPanel context, TALSALIA.Scheduler.SchedulerItem item):base(context) {
			_SchedulerItem = item;
			CreateView(context, null);
		}

		protected override string GetValue() {
			return GetSchedulerModeCaption(_SchedulerItem.m_SetChannelType);
		}

		protected override string GetValueName() {
			return "Scheduler_Mode";
		}

		protected override string GetCaption() {
			return TALSALIA.Loc.g.GetString("SchedulerMode");
		}

		/// <summary>
		/// Like the command model, a caption match always reports Changed, even when the chosen
		/// mode is unchanged.
		/// </summary>
		public override UIC.DialogPanels.EApplyDialogResult OnOK() {
			string slink = GetValueFromUI();

			foreach (TALSALIA.Scheduler.ESchedulerSetChannelMode cmd in commands) {
				if (slink == GetSchedulerModeCaption(cmd)) {
					_SchedulerItem.m_SetChannelType = cmd;
					return UIC.DialogPanels.EApplyDialogResult.Changed;
				}
			}

			return UIC.DialogPanels.EApplyDialogResult.NoChanged;
		}

		public override void OpenPopupMenuHelper(string currentValue, System.Collections.Generic.List<string> list, ref int current) {
			foreach (TALSALIA.Scheduler.ESchedulerSetChannelMode cmd in commands) {
				string capt = GetSchedulerModeCaption(cmd);
				if (capt == currentValue)
					current = list.Count;
				list.Add(capt);
			}
		}

		string GetSchedulerModeCaption(TALSALIA.Scheduler.ESchedulerSetChannelMode cmd) {
			switch (cmd) {
				case TALSALIA.Scheduler.ESchedulerSetChannelMode.Normal:
					return TALSALIA.Loc.g.GetString("StyleNormal");
				case TALSALIA.Scheduler.ESchedulerSetChannelMode.BackgroundRecord:
					return TALSALIA.Loc.g.GetString("Background record");
				default:
					return TALSALIA.Loc.g.GetString("None");
			}
		}
	}

	/// <summary>
	/// Country list for USALS positioning; _UsalsCity must be assigned, which the UsalsCity
	/// constructor does, before OnChanged runs.
	/// </summary>
	class UsalsCountrys : BaseModel {
		public UsalsCity _UsalsCity;
		public Providers.Satellite.UsalaCityList _UsalsCityList = new Providers.Satellite.UsalaCityList();
		Providers.Satellite.UsalaCityList.Country _CurrentCountry = new Providers.Satellite.UsalaCityList.Country();

		public UsalsCountrys(UIC.DialogPanels.BaseDlgPanel context) : base(context) {
			CreateView(context, null);
		}

		/// <summary>
		/// An unknown name gives an empty Country, so GetValue and the city popup always have an
		/// object to read.
		/// </summary>
		public void Init(string s) {
			_CurrentCountry = _UsalsCityList.FindCountry(s);
			if (_CurrentCountry == null)
				_CurrentCountry = new Providers.Satellite.UsalaCityList.Country();

			UpdateValue();
		}

		internal Providers.Satellite.UsalaCityList.Country GetCurrentCountry() {
			return _CurrentCountry;
		}

		protected override string GetValue() {
			return _CurrentCountry.Name;
		}

		protected override string GetValueName() {
			return "Countres";
		}

		protected override string GetCaption() {
			return TALSALIA.Loc.g.GetString("Country");
		}

		/// <summary>
		/// Returns NoChanged; the selection is read through GetUIValue and GetCurrentCountry rather
		/// than written here.
		/// </summary>
		public override UIC.DialogPanels.EApplyDialogResult OnOK() {
			return UIC.DialogPanels.EApplyDialogResult.NoChanged;
		}

		public override void OpenPopupMenuHelper(string currentValue, System.Collections.Generic.List<string> list, ref int current) {
			foreach (Providers.Satellite.UsalaCityList.Country c in _UsalsCityList.Countres) {
				if (c.Name == currentValue)
					current = list.Count;

				list.Add(c.Name);
			}
		}

		/// <summary>
		/// An unknown name falls back to the first country in the list, or to an empty Country if
		/// the list is empty.
		/// </summary>
		public override void OnChanged(string v) {
			Providers.Satellite.UsalaCityList.Country c = _UsalsCityList.FindCountry(v);
			if (c == null)
				_CurrentCountry = (_UsalsCityList.Countres.Count > 0) ? _UsalsCityList.Countres[0] : new Providers.Satellite.UsalaCityList.Country();
			else
				_CurrentCountry = c;

			// Resets the city first, then refreshes its shown value, so the city box follows the
			// new country.
			_UsalsCity.OnCounryChange();
			_UsalsCity.UpdateValue();
		}

		public string GetUIValue() {
			return GetValueFromUI();
		}
	}
	/// <summary>
	/// City list for the current country of the linked UsalsCountrys; choosing a city fills the
	/// optional latitude and longitude boxes.
	/// </summary>
	class UsalsCity : BaseModel {
		UsalsCountrys _UsalsCountry;
		public TextBoxModel _Longitude;
		public TextBoxModel _Latitude;

		public UsalsCity(UIC.DialogPanels.BaseDlgPanel context, UsalsCountrys countryes) : base(context) {
			// Registers itself as the country model's city model, which the country's OnChanged
			// depends on.
			_UsalsCountry = countryes; countryes._UsalsCity = this;
			CreateView(context, null);
		}

		string _CurrentCity = "";
		public void InitCity(string s) {
			_CurrentCity = s;
			UpdateValue();
		}

		protected override string GetValue() {
			return _CurrentCity;
		}

		protected override string GetValueName() {
			return "City";
		}

		protected override string GetCaption() {
			return TALSALIA.Loc.g.GetString("City");
		}

		public override UIC.DialogPanels.EApplyDialogResult OnOK() {
			return UIC.DialogPanels.EApplyDialogResult.NoChanged;
		}

		public override void OpenPopupMenuHelper(string currentValue, System.Collections.Generic.List<string> list, ref int current) {
			foreach (Providers.Satellite.UsalaCityList.City i in _UsalsCountry.GetCurrentCountry().Cities) {
				if (i.Name == currentValue)
					current = list.Count;

				list.Add(i.Name);
			}
		}

		/// <summary>
		/// Requires the new country to have at least one city, because the first city becomes the
		/// current one.
		/// </summary>
		public void OnCounryChange() {
			Providers.Satellite.UsalaCityList.Country countryes = _UsalsCountry.GetCurrentCountry();
			if (countryes != null)
				_CurrentCity = countryes.Cities[0].Name;

			UpdateValue();
			// Runs the same path as a user choice, so the coordinate boxes are filled for the
			// first city.
			OnChanged(GetValue());
		}

		public override void OnChanged(string v) {
			_CurrentCity = v;

			Providers.Satellite.UsalaCityList.City city = this._UsalsCountry.GetCurrentCountry().FindCity(v);

			// Both boxes must be set for this to run; only _Latitude is checked, so _Longitude is
			// expected to be set together with it.
			if (city != null && _Latitude != null) {
				_Latitude.SetUIText(L1000toString(city.Latitide1000));
				_Longitude.SetUIText(L1000toString(city.Longitude1000));
			}
		}

		public string GetUIValue() {
			return GetValueFromUI();
		}

		/// <summary>
		/// Formats a coordinate stored in thousandths of a degree. For example, -12345 gives sign
		/// "-", int1 12 and d100 345, which prints as "-12,345" when the separator is a comma; 7050
		/// prints as "7,050", because the format pads to three digits, and 5000 prints as "5".
		/// </summary>
		public static string L1000toString(int l1000) {
			string sign = "";
			if (l1000 < 0) {
				l1000 = -l1000;
				sign = "-";
			}

			int d100 = l1000 % 1000;
			int int1 = l1000 / 1000;

			if (d100 == 0)
				return sign + int1.ToString();

			string decimalSep = ",";
			// Uses the current culture's currency decimal separator and keeps the comma only when
			// no culture is set.
			if (System.Threading.Thread.CurrentThread.CurrentCulture != null)
				decimalSep = System.Threading.Thread.CurrentThread.CurrentCulture.NumberFormat.CurrencyDecimalSeparator;

			return string.Format("{0}{1}{2}{3:000}", sign, int1, decimalSep, d100);
		}
	}
}
