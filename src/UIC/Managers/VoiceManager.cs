using System;
using System.Text;
using static TALSALIA.Loc;
using TALSALIA.Customization;
using TALSALIA.Engines;
#if ANDROID
#endif
using UIC.AppWindows;
using UIC.PopupDialogs;
using UIC.UIElementModels;
using UIC.LeftSide;
using UIC.RightSide;
using UIC.DialogPanels;
using UIC.Actions;
using UIC.Managers;
using static UIC.PlatformDepended.API;
using UIC.UIElementModels.SearchPanel;

namespace UIC.Managers
{
	public class VoiceManager
	{

		public bool InProcess{get{return _InProcess;}}

		private void SetInProcess(bool inProcess)
		{
			if (_InProcess == inProcess) return;
			_InProcess = inProcess;

			if(inProcess)
				AppWindowsManager.MainWindow.AutoHideLeftSide.BeginSomeProcess(this);
			else
			{
				AppWindowsManager.MainWindow.AutoHideLeftSide.EndSomeProcess(this);
				AppWindowsManager.MainWindow.AutoHideLeftSide.OnKeyEvent();
			}
		}

		bool _InProcess = false;
		bool _OldMuteValue = false;

		UIC.UIElementModels.SearchPanel.SearchTextPanelModel2 _SearchTextPanelModel;
		
		public bool RequestVoiceToText(SearchTextPanelModel2 searchTextPanelModel)
		{
			if (_InProcess) return false;

			_SearchTextPanelModel = searchTextPanelModel;

			SetInProcess(true);

			_OldMuteValue = Audio._m.bMute;
			Audio._m.bMute = true;

			try
			{
				bool bOkRecognize=UIC.PlatformDepended.API.VoiceToText.Request();
				if (bOkRecognize)
				{
					if (GlobalCPC.CpcPlatform != ECpcPlatform.Android)
					{
						searchTextPanelModel.SetVoiceSearchModeForTextBox(true);
					}
				}
				else 
				{
					if(!_OldMuteValue)
					{
						Audio._m.bMute = false;
					}
					
					SetInProcess(false);
				}
			}
			catch(Exception ex)
			{
				if(!_OldMuteValue)
				{
					Audio._m.bMute = false;
				}
				SetInProcess(false);

				MessageBox.ShowErrorMessageBox(g.GetString("No microphone present"), AppWindowsManager.DefaultDialogWindow);
				
				TALSALIA.UILog.Log("RequestVoiceToText Error!\r\n"+ex.ToString());
			}

			return true;
		}

		public void Stop()
		{
			UIC.PlatformDepended.API.VoiceToText.Request();

			if(_InProcess && !_OldMuteValue)
			{
				Audio._m.bMute = false;
			}

			if(GlobalCPC.CpcPlatform!=ECpcPlatform.Android)
			{
				_SearchTextPanelModel.SetVoiceSearchModeForTextBox(false);
			}
			
			SetInProcess(false);
		}

		public void OnVoiceRecognizedText(ERecognizedResult result, string text)
		{
			if(!_InProcess)
			{
				TALSALIA.UILog.Log("OnVoiceRecognizedText in second time?");
			}
			else
			{
				//на окончательное распознование
				if(result!=ERecognizedResult.Intermediate)
				{
					if(!_OldMuteValue)
					{
						TALSALIA.PlatformDepended.Sync.UIRunAsync(
							()=>{
								Audio._m.bMute = false;
							});
					}

					SetInProcess(false);

					if(GlobalCPC.CpcPlatform!=ECpcPlatform.Android)
					{
						var panelModel = _SearchTextPanelModel;
						TALSALIA.PlatformDepended.Sync.UIRunAsync(
							()=>{
								if(panelModel!=null)
								{
									panelModel.SetVoiceSearchModeForTextBox(false);
								}
							});
					}
				}

				if(_SearchTextPanelModel!=null)
				{
					_SearchTextPanelModel.OnVoiceRecognizedText(result, text==null ? "" : text);
				}
			}

			if(result!=ERecognizedResult.Intermediate)
			{
				_SearchTextPanelModel = null;
			}

		}

		public delegate void OnReceiveRecognizedTextHandler(ERecognizedResult result, string text);

		public enum ERecognizedResult
		{
			Final,
			Intermediate,
			Error,
		}

		public static VoiceManager _m = new VoiceManager();
		public static bool IsPossible(){return UIC.PlatformDepended.API.VoiceToText.IsPossible();}
	}	
}
