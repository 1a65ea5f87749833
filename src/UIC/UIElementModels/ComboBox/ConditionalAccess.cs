/*
 * Builds a combo box for the conditional-access streams of a channel. Each stream is shown as a
 * caption built from its ECM and CA type. The initial value is chosen from the channel's streams,
 * and the box is disabled when no value is found. GetCurrentEcm maps the selected caption back to
 * an ECM value.
 */
using System;
using System.Collections.Generic;
using BaseTypes;
using Loc = TALSALIA.Loc;
using UIC.DialogPanels;

namespace UIC.UIElementModels.ComboBox
{
	class ConditionalAccess : BaseModel
	{
		public Channel _Channel;
		string _InitValue;

		public ConditionalAccess(BaseDlgPanel context, Channel ch) : base(context)
		{
			_Channel = ch;
			UpdateInitValue();
			CreateView(context);
			SetMinWidthID(ESetMinWidthIDParam.TextBoxExtraLongWidth);

			SetEnabled(!String.IsNullOrEmpty(_InitValue));
		}

		/// <summary>
		/// Picks the first CA stream, then overwrites it with any later stream whose ECM equals the
		/// DVB ECM PID, so the last such match wins. This requires both Mpeg and DVB, and the value
		/// stays empty otherwise.
		/// </summary>
		void UpdateInitValue()
		{
			bool first = true;
			_InitValue = "";

			if(_Channel.Mpeg != null && _Channel.DVB != null && _Channel.Mpeg.m_LngStreams != null)
			{
				foreach(var item in _Channel.Mpeg.m_LngStreams)
				{
					if(item.m_StreamType == EStreamTypes.CaSystem)
					{
						if(first || _Channel.DVB.m_ECM_PID == item.ECM)
						{
							first = false;
							_InitValue = GetItemCaption(item);
						}
					}
				}
			}
		}

		protected override string GetValue()
		{
			return _InitValue;
		}

		protected override string GetValueName()
		{
			return "CA";
		}

		protected override string GetCaption()
		{
			return "CA";
		}

		public void OnSelectChannel(Channel ch)
		{
			_Channel = ch;
			UpdateInitValue();
			UpdateValue();
			SetEnabled(!String.IsNullOrEmpty(_InitValue));
		}

		/// <summary>
		/// When several captions are identical, current ends on the last of them.
		/// </summary>
		public override void OpenPopupMenuHelper(string currentValue, List<string> list, ref int current)
		{
			if(_Channel.Mpeg != null && _Channel.Mpeg.m_LngStreams != null)
			{
				foreach(var item in _Channel.Mpeg.m_LngStreams)
				{
					if(item.m_StreamType == EStreamTypes.CaSystem)
					{
						string s = GetItemCaption(item);
						if(s == currentValue)
							current = list.Count;

						list.Add(s);
					}
				}
			}
		}

		/// <summary>
		/// Returns the ECM of the first CA stream whose caption equals the selected text, or 0 if
		/// none matches.
		/// </summary>
		public int GetCurrentEcm()
		{
			var v = GetValueFromUI();

			if(_Channel.Mpeg != null && _Channel.Mpeg.m_LngStreams != null)
			{
				foreach(var item in _Channel.Mpeg.m_LngStreams)
				{
					if(item.m_StreamType == EStreamTypes.CaSystem)
					{
						if(GetItemCaption(item) == v)
						{
							return item.ECM;
						}
					}
				}
			}

			return 0;
		}

		string GetItemCaption(ChannelLngStream stream)
		{
			// An ECM of 256 gives "256 (0x100)". Captions double as identities for matching.
			string s1 = string.Format("{0} (0x{1:X})", stream.ECM, stream.ECM);
			string s2 = String.Format("0x{0:X}", stream.ECM);
			return String.Format("ECM={0}, EMM={1},{2}(0x{3:X}", s1, s2, stream.GetCaName(), stream.CaType);
		}
	}
}
