/*
 * Static scheduler settings stored under the "Scheduler" ini section. Load binds the ini and must
 * run before any setter, since each setter writes through it. The password passes through the
 * encode helper on write and the decode helper on load.
 */
using System;
using TALSALIA.Scheduler;
using NoPCL;
using static NoPCL.API;
using Tools;

namespace UIC.OptionsElements
{
	public class SchedulerOptions
	{
		const string KEY = "Scheduler";

		private static NetIniFile _Ini;

		/// <summary>
		/// Stored as whole seconds, so 5 minutes becomes 300 and any fraction of a second is
		/// dropped.
		/// </summary>
		public static TimeSpan _AdditionTime = new TimeSpan(0, 5, 0);
		private static ESchedulerMode _SchedulerMode = ESchedulerMode.MsScheduler;
		private static string _SchedulerLogin = "";
		private static string _SchedulerPassword = "";

		public static TimeSpan AdditionTime
		{
			get => _AdditionTime;
			set
			{
				_AdditionTime = value;
				_Ini.WriteInt(KEY, "AddTime", (int)_AdditionTime.TotalSeconds);
			}
		}

		public static ESchedulerMode Mode
		{
			get => _SchedulerMode;
			set
			{
				_SchedulerMode = value;
				_Ini.WriteInt(KEY, "Mode", (int)_SchedulerMode);
			}
		}

		public static string Login
		{
			get => _SchedulerLogin;
			set
			{
				_SchedulerLogin = value;
				_Ini.WriteString(KEY, "Login", _SchedulerLogin);
			}
		}

		public static string Password
		{
			get => _SchedulerPassword;
			set
			{
				_SchedulerPassword = value;
				_Ini.WriteString(KEY, "psw", Owner.Crypt_EncodeString(_SchedulerPassword));
			}
		}

		public static void Load(NetIniFile ini)
		{
			_Ini = ini;

			// Each key defaults to the value currently in memory, so missing keys keep the prior
			// or built-in values.
			_SchedulerMode = (ESchedulerMode)_Ini.ReadInt(KEY, "Mode", (int)_SchedulerMode);
			_SchedulerLogin = _Ini.ReadString(KEY, "Login", _SchedulerLogin);
			_SchedulerPassword = Owner.Crypt_DecodeString(_Ini.ReadString(KEY, "psw", Owner.Crypt_EncodeString(_SchedulerPassword)));
			_AdditionTime = TimeSpan.FromSeconds(_Ini.ReadInt(KEY, "AddTime", (int)_AdditionTime.TotalSeconds));
		}

		/// <summary>
		/// Resets memory only; nothing is written to the ini.
		/// </summary>
		public static void SetDefault()
		{
			_SchedulerMode = ESchedulerMode.MsScheduler;
			_AdditionTime = new TimeSpan(0, 5, 0);
			_SchedulerLogin = "";
			_SchedulerPassword = "";
		}
	}
}
