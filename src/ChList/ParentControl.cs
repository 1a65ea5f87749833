using System.Collections.Generic;
using BaseTypes;

namespace ChList
{
	/// <summary>
	/// Parental control: a password that guards adult channels and events above an age limit.
	/// Entering the password unlocks them until ResetCurrentPassword. Kept in the OS ini.
	/// </summary>
	public class ParentControl
	{
		const string INI_FOLDER = "ParentControl";
		string m_Password = "";
		int m_Age = 18;
		bool m_bUnlocked;
		readonly SortedSet<ChannelID> m_AdultChannels = new(Comparer<ChannelID>.Create((a, b) => a.CompareIDstrict(b)));

		public void Load(Tools.NetIniFile ini)
		{
			m_Password = ini.ReadString(INI_FOLDER, "Password", "");
			m_Age = ini.ReadInt(INI_FOLDER, "Age", m_Age);
			m_AdultChannels.Clear();
			foreach (var s in ini.ReadString(INI_FOLDER, "Adult", "").Split(';'))
			{
				ChannelID id = new();
				if (s.Length > 0 && id.PutFromString(s))
					m_AdultChannels.Add(id);
			}
		}

		void Save()
		{
			var ini = TALSALIA.Engines.Settings.CpcEnginesOptions.OsIni;
			ini.WriteString(INI_FOLDER, "Password", m_Password);
			ini.WriteInt(INI_FOLDER, "Age", m_Age);
			List<string> ids = new();
			foreach (var id in m_AdultChannels) ids.Add(id.GetAsString());
			ini.WriteString(INI_FOLDER, "Adult", string.Join(";", ids));
		}

		public bool IsDisabledProtection() { return string.IsNullOrEmpty(m_Password); }
		public bool IsParentControlRequested() { return !IsDisabledProtection() && !m_bUnlocked; }
		public int GetAge() { return m_Age; }

		public void SetParams2(int age)
		{
			m_Age = age;
			Save();
		}

		/// <summary>Unlocks for this session when the password is right.</summary>
		public bool SetPassword(string password)
		{
			m_bUnlocked = IsDisabledProtection() || password == m_Password;
			return m_bUnlocked;
		}

		public void ResetCurrentPassword() { m_bUnlocked = false; }

		/// <summary>Changes the password when oldPassword is the current one (empty new password: no protection).</summary>
		public bool SetAdminPassword(string oldPassword, string newPassword, bool save)
		{
			if (!IsDisabledProtection() && oldPassword != m_Password)
				return false;
			m_Password = newPassword ?? "";
			m_bUnlocked = false;
			if (save) Save();
			return true;
		}

		public bool IsAdultChannel(ChannelID id) { return m_AdultChannels.Contains(id); }

		/// <summary>The list and the channel's own flag (EChFlags.AdultChannel) are one state: both change, and both are saved.</summary>
		public void SetChannelAdultChannelState(Channel ch, bool adult, bool save)
		{
			if (adult) m_AdultChannels.Add(ch.m_ID);
			else m_AdultChannels.Remove(ch.m_ID);
			ch.SetFlag(EChFlags.AdultChannel, adult);
			if (!save) return;
			Save();
			(ChannelList._m as Storage.ChannelsStorage)?.TrySaveSingleChannelFromBase(ch, Storage.ChannelsStorage.EQickSaveFields.BaseTag, true);
		}
	}
}
