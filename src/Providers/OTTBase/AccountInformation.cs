using System.Collections.Generic;

namespace Providers.OTTBase
{
	/// <summary>
	/// The subscriber account as an OTT service reports it.
	/// </summary>
	public class AccountInformation
	{
		public class Payment
		{
			public string Date = "";
			public bool In;
			public string Sum = "";
			public string Description = "";
		}

		public int AccountNumber;
		public bool IsActive;
		public string Balance = "";
		public string Currency = "";
		public string Price = "";
		public string PaidUpTo = "";
		public string TariffName = "";
		public string Period = "";
		public int AdditionAccounts;
		public int ChannelCount;
		public List<Payment> Payments = new List<Payment>();
	}
}
