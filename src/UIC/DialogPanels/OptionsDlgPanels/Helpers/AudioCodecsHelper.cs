/*
 * Builds the audio part of a codec options page. It adds plain combos for the AAC, MPEG and AC3
 * decoders, then two renderer pairs, each a type combo and a device combo for one renderer codec.
 * An AudioRenderersHelper is bound to each pair: it copies the device list, replaces the type list
 * with three synthetic type IDs (prog, progwas, sys) and refills the device combo with only the
 * devices of the selected type. UpdateSettingsOnUI refreshes the decoder combos directly and the
 * renderer pairs through their helpers, which reselect type and device from the codec's current
 * ID.
 */
using System;
using System.Collections.Generic;
using System.Text;
using TALSALIA;
using TALSALIA.Engines.ProgEngine;
using TALSALIA.Engines.Settings;

using UIC.UIElementModels;
using UIC.UIElementModels.ComboBox;

namespace UIC.DialogPanels.OptionsDlgPanels.Helpers
{
	internal class AudioCodecsHelper
	{
		#region local data
		CodecCombobox _AudioAAC;
		CodecCombobox _AudioMPG;
		CodecCombobox _AudioAC3;

		AudioRenderersHelper _AudioRenderersHelper;
		CodecCombobox _AudioRendererType;
		CodecCombobox _AudioRendererDevice;

		AudioRenderersHelper _Ac3AudioRenderersHelper;
		CodecCombobox _AudioAc3RendererType;
		CodecCombobox _AudioAc3RendererDevice;
		#endregion
		#region creator
		public AudioCodecsHelper(BaseDlgPanel context, UIElementModelsViewCreator Creator)
		{
			_AudioAAC = new CodecCombobox(context, WinCodec.AudioAAC, "AAC", "");
			_AudioMPG = new CodecCombobox(context, WinCodec.AudioMPG, "mpeg", "");
			_AudioAC3 = new CodecCombobox(context, WinCodec.AudioAC3, "AC3", "");

			UIElementModelsViewCreator.Factory.CreateDivLiveView(Creator.RootGroup);

			_AudioRendererType = new CodecCombobox(context, WinCodec.AudioRenderer, TALSALIA.Loc.g.GetString("Audio output"), "");
			_AudioRendererDevice = new CodecCombobox(context, WinCodec.AudioRenderer, "", "");

			UIElementModelsViewCreator.Factory.CreateDivLiveView(Creator.RootGroup);

			_AudioAc3RendererType = new CodecCombobox(context, WinCodec.AudioAC3Renderer, TALSALIA.Loc.g.GetString("Audio output") + " [AC3]", "");
			_AudioAc3RendererDevice = new CodecCombobox(context, WinCodec.AudioAC3Renderer, "", "");

			// The helpers are created after both combos of each pair exist, because they read the
			// device list and rewrite the type list.
			_AudioRenderersHelper = new AudioRenderersHelper(_AudioRendererType, _AudioRendererDevice, WinCodec.AudioRenderer);
			_Ac3AudioRenderersHelper = new AudioRenderersHelper(_AudioAc3RendererType, _AudioAc3RendererDevice, WinCodec.AudioAC3Renderer);
		}
		#endregion
		#region UpdateSettingsOnUI
		public void UpdateSettingsOnUI(AllSettings s)
		{
			_AudioAAC.UpdateValue();
			_AudioMPG.UpdateValue();
			_AudioAC3.UpdateValue();

			// Renderer pairs are refreshed through the helper instead of UpdateValue, since each
			// type combo holds only the synthetic type IDs.
			_AudioRenderersHelper.UpdateValueFromCurrentID();
			_Ac3AudioRenderersHelper.UpdateValueFromCurrentID();
		}
		#endregion
	}

	internal class AudioRenderersHelper
	{
		#region local data
		WinCodec m_Current;
		/// <summary>
		/// Full copy of the device combo's list, keyed by codec ID with display names as values;
		/// the device combo is refilled from it on every type change.
		/// </summary>
		Dictionary<string, string> m_SourceList;	//ИД, название
		CodecCombobox DeviceComboBox;
		CodecCombobox TypeComboBox;
		#endregion
		#region internal funcs
		/// <summary>
		/// Case-insensitive prefix check; the name must be longer than the seven-character prefix,
		/// so progar: on its own is not a match.
		/// </summary>
		private bool IsProgRender(string name)
		{
			if (name.Length > 7 && name.Substring(0, 7).ToLower() == "progar:")
				return true;
			return false;
		}
		private bool IsProgRenderWasApi(string name)
		{
			if (name.Length > 14 && name.Substring(0, 14).ToLower() == "progar:wasapi:")
				return true;
			return false;
		}
		private string GetTypeID(string name)
		{
			if (IsProgRender(name))
			{
				if (IsProgRenderWasApi(name)) return "progwas";  //wasapi или directsound
				return "prog";
			}
			return "sys";
		}
		/// <summary>
		/// Everything up to and including the first '*' is dropped before the prefix tests.
		/// Example: x*ProgAR:WASAPI:Out becomes ProgAR:WASAPI:Out, passes both checks and gives
		/// progwas; null, empty or unprefixed IDs give sys.
		/// </summary>
		private string GetTypeIDFromCodecID(string name)
		{
			if (!string.IsNullOrEmpty(name))
			{
				int p = name.IndexOf("*");
				if (p >= 0) name = name.Substring(p + 1);

				if (IsProgRender(name))
				{
					if (IsProgRenderWasApi(name)) return "progwas";
					return "prog";
				}
			}
			return "sys";
		}
		/// <summary>
		/// The longer prefix is tested first; for example both progar:wasapi:Out and progar:Out
		/// yield Out.
		/// </summary>
		private string GetNameWithoutType(string name)
		{
			if (IsProgRenderWasApi(name)) return name.Substring(14);
			if (IsProgRender(name)) return name.Substring(7);
			return name;
		}
		#endregion
		#region этот вспомогательный WinCodec в программе не используется
		List<string> m_Renders = new List<string>();	//ИД в той последовательности как и названия в DeviceComboBox
		#endregion
		#region creator
		public AudioRenderersHelper(CodecCombobox type, CodecCombobox device, WinCodec codec)
		{
			m_Current = codec;
			m_SourceList = new Dictionary<string, string>();

			// The device list is copied before anything clears it, since UpdateDeviceListForID
			// empties the device combo's list.
			foreach (string k in device._CodecsList.Keys)
			{
				m_SourceList[k] = device._CodecsList[k];
			}
			type._CodecsList.Clear();
			// These three keys are in the same order as the array in
			// ComboBox_SelectedIndexChanged, which maps a selected index back to an ID by
			// position.
			type._CodecsList["prog"] = "Prog Audio Renderer";
			type._CodecsList["progwas"] = "Prog Audio Renderer(WASAPI)";
			type._CodecsList["sys"] = "System";

			m_Renders.Clear();

			DeviceComboBox = device;
			TypeComboBox = type;
			type.bNotSetValueInOK = true;
			// Field initializers run before the constructor body, so the flag is true here and the
			// handler is attached.
			if (m_bFirstInitOfComboBoxs)
				TypeComboBox.OnChangeEvent += new CodecCombobox.OnChangeEventHandler(ComboBox_SelectedIndexChanged);
			UpdateValueFromCurrentID();
		}
		#endregion
		#region FirstInitOfComboBoxs
		private bool m_bFirstInitOfComboBoxs = true;
		#endregion

		#region update func-s
		public void UpdateValueFromCurrentID()
		{
			UpdateComoboxs();
			if (m_Current != null)
			{
				// With no current ID, the type just chosen by UpdateComoboxs is used; otherwise
				// the type is derived from the current ID.
				string current_type = string.IsNullOrEmpty(m_Current.ID) ? TypeComboBox.GetID() : GetTypeIDFromCodecID(m_Current.ID);
				UpdateDeviceListForID(current_type);
			}
		}
		private void UpdateComoboxs()
		{
			// Takes the type of the first source entry when no current ID is set, or else the type
			// of the entry equal to the current ID. With no match, an empty ID is passed to the
			// type combo.
			string s = "";
			foreach (string ID in m_SourceList.Keys)
				if (string.IsNullOrEmpty(m_Current.ID) || m_Current.ID == ID)
				{
					s = GetTypeIDFromCodecID(ID);
					break;
				}
			TypeComboBox.SetValueByID(s);
		}

		private void ComboBox_SelectedIndexChanged(int index, String value)
		{
			String[] ids = new String[] { "prog", "progwas", "sys" };
			// An index outside 0 to 2 throws IndexOutOfRangeException.
			String type = ids[index];

			UpdateDeviceListForID(type);
		}
		private void UpdateDeviceListForID(string currentTypeID)
		{
			// The device combo list and m_Renders are both rebuilt from scratch, with names shown
			// without their renderer prefix. If no device has this type, the combo is set with an
			// empty ID.
			DeviceComboBox._CodecsList.Clear();
			m_Renders.Clear();
			string current = "";
			foreach (string id in m_SourceList.Keys)
			{
				string val = m_SourceList[id];
				if (GetTypeIDFromCodecID(id) == currentTypeID)
				{
					DeviceComboBox._CodecsList[id] = GetNameWithoutType(val);
					m_Renders.Add(id);
					// The current ID is preferred; otherwise the first device of this type is
					// picked. The combo is set by the ID.
					if (m_Current.ID == id) current = id;
					// Example: with matching IDs A then B and current ID B, A is taken first and B
					// then replaces it; with current ID C, A stays.
					if (string.IsNullOrEmpty(current)) current = id;
				}
			}
			DeviceComboBox.SetValueByID(current);
		}
		#endregion
		#region GetValue
		internal string GetValue() 
		{
			// Gives the codec ID selected in the device combo, not the type ID.
			return DeviceComboBox.GetID(); 
		}
		#endregion
	}
}
