using System.Collections.Generic;
using System.Collections.Specialized;
using ExchangeHub;

namespace Providers.OTTBase
{
	/// <summary>
	/// One request of an OTT service API: Do() builds it and hands it to the manager's
	/// DownloadRouter; the reply comes back in ApplyResult (or OnError).
	/// </summary>
	abstract class ApiCommand
	{
		internal ApiManagerBase ApiManagerBase;

		protected ApiCommand(ApiManagerBase manager)
		{
			ApiManagerBase = manager;
		}

		public abstract bool Do();

		/// <summary>
		/// Takes the reply; repeat asks the manager to run Do() again (next step or page).
		/// </summary>
		public virtual bool ApplyResult(string text, out bool repeat)
		{
			repeat = false;
			return true;
		}

		public virtual void OnError(ApiCommandErrorArgs args)
		{
			if (ApiManagerBase != null)
				ApiManagerBase.m_Log.WriteLine("Error in " + GetApiCommandCaption() + ": " + (args == null ? "" : args.ErrorText));
		}

		internal virtual string GetApiCommandCaption()
		{
			return GetType().Name;
		}

		public string GetCaption()
		{
			return GetApiCommandCaption();
		}

		public string GetUiCaption()
		{
			OTTBaseProviderType pt = ApiManagerBase == null ? null : ApiManagerBase.GetProviderType();
			return (pt == null ? "" : pt.GetCaption() + ": ") + GetApiCommandCaption();
		}

		/// <summary>
		/// Short requests the user waits for go to the fast queue; long ones (guide) to the slow one.
		/// </summary>
		internal virtual bool IsForFastStack()
		{
			return true;
		}

		internal virtual void OnProgress(int ProgressPercentage, string progress)
		{
		}

		public virtual Dictionary<string, string> GetExtHeaders()
		{
			return null;
		}

		public virtual bool IsPostRequest()
		{
			return false;
		}

		public virtual NameValueCollection GetPostRequestText()
		{
			return null;
		}

		public virtual string GetPostRequestContextType()
		{
			return "application/x-www-form-urlencoded";
		}

		public virtual bool IsLargeResponse()
		{
			return false;
		}

		/// <summary>
		/// Text of an XML element with its entities (&amp;amp; &amp;#1234; ...) decoded.
		/// </summary>
		internal static string DecodeFromXml(string s)
		{
			return System.Net.WebUtility.HtmlDecode(s ?? "");
		}

		/// <summary>
		/// The stored reply used in offline (debug) mode.
		/// </summary>
		protected virtual string GetDebugXmlText()
		{
			return ApiManagerBase == null ? "" : ApiManagerBase.ReadDebugText(GetType().Name);
		}

		/// <summary>
		/// Keeps the last reply of each request kind in the logs folder when logs are on.
		/// </summary>
		protected void SaveForDebug(string name, string text)
		{
			if (ApiManagerBase != null)
				ApiManagerBase.SaveDebugText(name, GetType().Name, text);
		}
	}
}
