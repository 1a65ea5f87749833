/*
 * Routes keyboard keys, remote-control key names and command-line switches to a list of action
 * objects and to a table of menu hotkey actions keyed by key code, and saves each action's key
 * bindings to a binary file. Nothing can be found until Init has built the action list for the
 * current platform and customization flags. Load then applies saved bindings to those same
 * instances by ID, and both Load and LoadBackup end by passing every bound key to
 * MyKeycodes.UpdateBindedList. Key presses come in through TryExecuteByKeycode, which tries
 * ordinary actions before menu hotkeys, and remote keys come in through the constructor's
 * subscription to ExecuteActionByCommandLineOrRc. Lookups scan the list in order and take the
 * first match, so list order decides which action wins a shared key or name.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace UIC.Actions
{
    /// <summary>
    /// Основной класс управления горячими клавишами, в выпадающих меню и.т.д.
    /// </summary>
    public class ActionsManager
    {
        /// <summary>
        /// Зарезервированный событие для перехвата следующей нажатой клавиши, например, для установки горячей клавиши в настройках
        /// </summary>
        public static GlobalKeyHookEventHandler GlobalKeyHookEvent = null;
        /// <summary>
        /// Ловит дублирующие события от пульта
        /// </summary>
        public static GlobalRcKeyHookEventHandler GlobalRcKeyHookEvent = null;
        /// <summary>
        /// Returns true only when a hook is installed and the hook reports that it consumed the
        /// key; with no hook every key falls through as unhandled.
        /// </summary>
        public static bool DoGlobalKeyHookEvent(MyKeycode code, bool isDown)
        {
            if (GlobalKeyHookEvent != null && GlobalKeyHookEvent(code, isDown))
                return true;
            return false;
        }

        public delegate bool     GlobalKeyHookEventHandler(MyKeycode code, bool isDown);
        /// <summary>
        /// The remote hook receives the key name already trimmed and lowercased by
        /// ExecuteActionByCommandLineOrRc, and a true return stops any action from running for that
        /// key.
        /// </summary>
        public delegate bool  GlobalRcKeyHookEventHandler(string rckey);
        public delegate void         UiZoomHandler(bool plus);
        public static event UiZoomHandler UiZoom = null;
        /// <summary>
        /// Returns false when nothing is subscribed, so the caller can tell whether anyone handled
        /// the zoom; otherwise it raises the event with the direction and returns true.
        /// </summary>
        public static bool TryDoUiZoom(bool plus)
        {
            if (UiZoom == null)
                return false;
            UiZoom(plus);
            return true;
        }

        /// <summary>
        /// Shared instance that BaseAction.SetBindUserKeyAndUpdateCodes uses to refresh the bound
        /// key list; creating it already subscribes it to remote-control events.
        /// </summary>
        public static ActionsManager _m = new ActionsManager();
        /// <summary>
        /// File name resolved inside the data folder by both Save and Load.
        /// </summary>
        protected static string FILE_NAME = "ActionsKeys.bin";

        public List<BaseAction> ActionsList
        {
            get { return _ActionsList; }
        }
        /// <summary>
        /// Order here matters: every lookup below returns the first matching action, so an earlier
        /// action wins when two share a key, remote key or command string.
        /// </summary>
        protected List<BaseAction> _ActionsList = new List<BaseAction>();
        /// <summary>
        /// Лист горячих клавиш ассоциированных с меню, например - открыть файл, открыть url, второй выбор предпочтительного ТВ-тюнера
        /// </summary>
        protected SortedDictionary<MyKeycode , UIC.Actions.MenuHotKeysActions.BaseMenuHotKeyAction> _MenuActionList = new SortedDictionary<MyKeycode , UIC.Actions.MenuHotKeysActions.BaseMenuHotKeyAction>();

        /// <summary>
        /// Init creates it only when it is null, so calling Init again keeps the same instance.
        /// </summary>
        private PlaybackErrorHandling _PlaybackErrorHandling;//не сохраняется по Reload

        /// <summary>
        /// Snapshot of one action's user key, OS key and remote key, taken by SaveBackup and
        /// written back by LoadBackup.
        /// </summary>
        class BackupKeys
        {public MyKeycode UserKey, OsKey; public string RcKey;
            public BackupKeys(BaseAction a)
            {UserKey = a.BindUserKey; OsKey = a.BindKey_OS; RcKey = a.RcKey;}
        }
        /// <summary>
        /// Keyed by the action instance itself, so a backup restores only onto the objects that
        /// were in the list when SaveBackup ran.
        /// </summary>
        Dictionary<BaseAction, BackupKeys> _BackupTable = new Dictionary<BaseAction,BackupKeys>();

        /// <summary>
        /// Создает менеджер и подписывается на события пульта
        /// </summary>
        public ActionsManager()
        {
            // Each remote-control key name is routed in remote mode with an empty parameter, so it
            // is matched against RcKey and never reaches the static "ch" command.
            TALSALIA.Engines.StaticEngineEvents.OnRemoteControl += delegate(string key)
            {
                ExecuteActionByCommandLineOrRc(key, "", true);
            };
        }
        protected virtual void InitList()
        {
            // Guard that makes the list build only once; a second call leaves both the action list
            // and the menu hotkey table untouched.
            if (_ActionsList.Count > 0)
                return;

            // Reduced mode: only seven basic actions are registered, and the method returns before
            // the menu hotkey table is filled, so TryExecuteByKeycode finds no menu hotkeys in
            // this mode.
            if (TALSALIA.Customization.GlobalUI.bNoProgTVUI)
            {
                _ActionsList.Add(new Actions.Items.TogglePause());
                _ActionsList.Add(new Actions.Items.Mute());
                _ActionsList.Add(new Actions.Items.VolumeDown());
                _ActionsList.Add(new Actions.Items.VolumeUp());
                _ActionsList.Add(new Actions.Items.ChannelPlus());
                _ActionsList.Add(new Actions.Items.ChannelMinus());
                _ActionsList.Add(new Actions.Items.ContextMenu());
                return;
            }

            // True unless the customization sets the HideTvModeOnlyRadio flag; it gates subtitles,
            // the zoom, ratio and brightness group, and the channel-info and guide group below.
            bool bF_TVMode = !TALSALIA.Customization.Manager.Current.IsHide(TALSALIA.Customization.BaseCustom.EHideFlags.HideTvModeOnlyRadio);

            _ActionsList.Add(new Actions.Items.TogglePause());
            _ActionsList.Add(new Actions.Items.SetPause());
            _ActionsList.Add(new Actions.Items.SetPlay());
            _ActionsList.Add(new Actions.Items.TimeshiftStart());
            _ActionsList.Add(new Actions.Items.TimeshiftLeft());
            _ActionsList.Add(new Actions.Items.TimeshiftRight());
            _ActionsList.Add(new Actions.Items.TimeshiftEnd());
            _ActionsList.Add(new Actions.Items.Stop());
            _ActionsList.Add(new Actions.Items.Mute());
            _ActionsList.Add(new Actions.Items.VolumeDown());
            _ActionsList.Add(new Actions.Items.VolumeUp());
            _ActionsList.Add(new Actions.Items.SwitchAudioTrack());
            if( bF_TVMode )
                _ActionsList.Add(new Actions.Items.SubtitlesAction());
            _ActionsList.Add(new Actions.Items.FavoriteStateSwitch());
            _ActionsList.Add(new Actions.Items.ToggleDislike());
            _ActionsList.Add(new Actions.Items.ChannelPlus());
            _ActionsList.Add(new Actions.Items.ChannelMinus());
            _ActionsList.Add(new Actions.Items.LastChannel());
            if(TALSALIA.Customization.GlobalCPC.bSupportMultiChannel2)
                _ActionsList.Add(new Actions.Items.PIP());
            _ActionsList.Add(new Actions.Items.PageUp());
            _ActionsList.Add(new Actions.Items.PageDown());

            if (bF_TVMode)
            {
                _ActionsList.Add(new Actions.Items.ZoomIn());
                _ActionsList.Add(new Actions.Items.ZoomOut());
                _ActionsList.Add(new Actions.Items.Zoom());
                _ActionsList.Add(new Actions.Items.SwitchRatio());
                _ActionsList.Add(new Actions.Items.SwitchLetterBox());

                if (TALSALIA.Customization.GlobalUI.bIsBrightnessPossible)
                {
                    _ActionsList.Add(new Actions.Items.BrightnessPlus());
                    _ActionsList.Add(new Actions.Items.BrightnessMinus());
                }
            }

            // The recording group needs both conditions; DownloadVOD and ScreenShot are gated by
            // the same test as the record actions.
            if (TALSALIA.Customization.GlobalCPC.IsProgDVBEnginePossible && TALSALIA.Customization.GlobalCPC.bRecordPossible)
            {
                _ActionsList.Add(new Actions.Items.SwitchRecord());
                _ActionsList.Add(new Actions.Items.StartRecord());
                _ActionsList.Add(new Actions.Items.DownloadVOD());
                _ActionsList.Add(new Actions.Items.StopRecord());
                _ActionsList.Add(new Actions.Items.ScreenShot());
            }

            if (bF_TVMode)
            {
                _ActionsList.Add(new Actions.Items.ChannelInfo());
                _ActionsList.Add(new Actions.Items.SwitchToGuide());
                _ActionsList.Add(new Actions.Items.GuideDescriptionInfo());
                _ActionsList.Add(new Actions.Items.ChannelList());
                _ActionsList.Add(new Actions.Items.ContextMenu());
                _ActionsList.Add(new Actions.Items.SwitchToHistory());
                if (TALSALIA.Customization.GlobalCPC.IsProgDVBEnginePossible)
                    _ActionsList.Add(new Actions.Items.Tetelext());
            }

            _ActionsList.Add(new Actions.Items.UpdateCurrentChannelList());
            _ActionsList.Add(new Actions.Items.Exit());
            if (TALSALIA.Customization.GlobalUI.bPossibleSleep)
                _ActionsList.Add(new Actions.Items.Sleep());
            if (TALSALIA.Customization.GlobalUI.bPossiblePowerOff)
                _ActionsList.Add(new Actions.Items.PowerOff());

            // ProgDVBSwitch is offered on the WPF and ProgDVB Windows platforms only.
            if (TALSALIA.Customization.GlobalCPC.CpcPlatform == TALSALIA.Customization.ECpcPlatform.Windows_WPF ||
                TALSALIA.Customization.GlobalCPC.CpcPlatform == TALSALIA.Customization.ECpcPlatform.Windows_ProgDVB)
                _ActionsList.Add(new Actions.Items.ProgDVBSwitch());

            // All four Windows desktop platforms get fullscreen; maximize and minimize are added
            // only on WinUI3, and the two TV-window actions are left out on Windows_UWP_Win.
            if (TALSALIA.Customization.GlobalCPC.CpcPlatform == TALSALIA.Customization.ECpcPlatform.Windows_WPF ||
                TALSALIA.Customization.GlobalCPC.CpcPlatform == TALSALIA.Customization.ECpcPlatform.Windows_UWP_Win||
                TALSALIA.Customization.GlobalCPC.CpcPlatform == TALSALIA.Customization.ECpcPlatform.Windows_ProgDVB ||
                TALSALIA.Customization.GlobalCPC.CpcPlatform == TALSALIA.Customization.ECpcPlatform.Windows_WinUI3)
            {
                _ActionsList.Add(new Actions.Items.MainAppWindowFullscreen());

                if (TALSALIA.Customization.GlobalCPC.CpcPlatform == TALSALIA.Customization.ECpcPlatform.Windows_WinUI3)
                {
                    _ActionsList.Add(new Actions.Items.MainAppWindowMaximization());
                    _ActionsList.Add(new Actions.Items.MainAppWindowMinimization());
                }

                if (TALSALIA.Customization.GlobalCPC.CpcPlatform != TALSALIA.Customization.ECpcPlatform.Windows_UWP_Win)
                {
                    _ActionsList.Add(new Actions.Items.MainAppWindowTvWindow());
                    _ActionsList.Add(new Actions.Items.MainAppWindowTvWindowFullScreenNormal());
                }
            }

            if (TALSALIA.Customization.GlobalCPC.CpcPlatform == TALSALIA.Customization.ECpcPlatform.Android)
                _ActionsList.Add(new Actions.Items.AndroidPip());

            // TryExecuteByKeycode rejects arrow, page, back and OK keys before searching, so
            // binding these navigation actions to those keys has no effect through that method.
            if (TALSALIA.Customization.GlobalCPC.CpcPlatform == TALSALIA.Customization.ECpcPlatform.Windows_WPF ||
                TALSALIA.Customization.GlobalCPC.CpcPlatform == TALSALIA.Customization.ECpcPlatform.Windows_WinUI3)
            {
                _ActionsList.Add(new Actions.Items.OkAction());
                _ActionsList.Add(new Actions.Items.CancelAction());
                _ActionsList.Add(new Actions.Items.UpAction());
                _ActionsList.Add(new Actions.Items.DownAction());
                _ActionsList.Add(new Actions.Items.LeftAction());
                _ActionsList.Add(new Actions.Items.RightAction());
            }


            //menu action

            List<UIC.Actions.MenuHotKeysActions.BaseMenuHotKeyAction> menuActionList = new List<UIC.Actions.MenuHotKeysActions.BaseMenuHotKeyAction>();
            // The open-file, open-URL and find-channel hotkeys are left out on the ProgDVB
            // platform.
            if (TALSALIA.Customization.GlobalCPC.CpcPlatform != TALSALIA.Customization.ECpcPlatform.Windows_ProgDVB)
            {
                menuActionList.Add(new UIC.Actions.MenuHotKeysActions.OpenFileMenuHotKeyAction());
                menuActionList.Add(new UIC.Actions.MenuHotKeysActions.OpenURLMenuHotKeyAction());
                menuActionList.Add(new UIC.Actions.MenuHotKeysActions.FindChannelInListMenuHotKeyAction());
            }

            menuActionList.Add(new UIC.Actions.MenuHotKeysActions.UicTVSourcesMenuHotKeyAction());
            menuActionList.Add(new UIC.Actions.MenuHotKeysActions.UicOptionsMenuHotKeyAction());
            menuActionList.Add(new UIC.Actions.MenuHotKeysActions.UicCurrentDeviceOptionsHotKeyAction());
            menuActionList.Add(new UIC.Actions.MenuHotKeysActions.SchedulerMenuHotKeyAction());
            menuActionList.Add(new UIC.Actions.MenuHotKeysActions.UicRecordInfoMenuHotKeyAction());
		    menuActionList.Add(new UIC.Actions.MenuHotKeysActions.UpdateMenuHotKeyAction());//совместно с процедурой определения версии в APP
            menuActionList.Add(new UIC.MenuModels.TopMenus.UicHelpMenu.OnlineHelpMenuHotKeyAction());

            if (TALSALIA.Customization.GlobalCPC.CpcPlatform == TALSALIA.Customization.ECpcPlatform.Windows_WPF)
                menuActionList.Add(new UIC.Actions.MenuHotKeysActions.SwitchToProgDVBMenuHotKeyAction());
            menuActionList.Add(new UIC.Actions.MenuHotKeysActions.VodMenuHotKeyAction());
            menuActionList.Add(new UIC.MenuModels.TopMenus.UicEditTopMenu.RenameMenuHotKeyAction());
            menuActionList.Add(new UIC.Actions.MenuHotKeysActions.UndoMenuHotKeyAction());
            menuActionList.Add(new UIC.Actions.MenuHotKeysActions.RedoMenuHotKeyAction());
            menuActionList.Add(new UIC.Actions.MenuHotKeysActions.CopyMenuHotKeyAction());
            menuActionList.Add(new UIC.Actions.MenuHotKeysActions.CutMenuHotKeyAction());
            menuActionList.Add(new UIC.Actions.MenuHotKeysActions.PasteMenuHotKeyAction());
            menuActionList.Add(new UIC.Actions.MenuHotKeysActions.DeleteMenuHotKeyAction());
            menuActionList.Add(new UIC.Actions.MenuHotKeysActions.SelectAllMenuHotKeyAction());

            if (TALSALIA.Customization.GlobalUI.bPossibleAutoFitAppWindow)
            {
                menuActionList.Add(new UIC.Actions.MenuHotKeysActions.AppWndSize50HotKeyAction());
                menuActionList.Add(new UIC.Actions.MenuHotKeysActions.AppWndSize100HotKeyAction());
                menuActionList.Add(new UIC.Actions.MenuHotKeysActions.AppWndSize150HotKeyAction());
                menuActionList.Add(new UIC.Actions.MenuHotKeysActions.AppWndSize200HotKeyAction());
                if (TALSALIA.Customization.GlobalCPC.CpcPlatform != TALSALIA.Customization.ECpcPlatform.Windows_WPF)
                {
                    menuActionList.Add(new UIC.Actions.MenuHotKeysActions.AppWndSize2WidthHotKeyAction());
                    menuActionList.Add(new UIC.Actions.MenuHotKeysActions.AppWndSize2HeightHotKeyAction());
                }
                menuActionList.Add(new UIC.Actions.MenuHotKeysActions.AppWndSizeAudoModeHotKeyAction());
            }
            // The table is keyed by each menu action's Key; when two actions share a key only the
            // later one is kept, and a lookup needs an exact key match.
            foreach (var act in menuActionList)
                _MenuActionList[act.Key] = act;
        }
        /// <summary>
        /// Ищет действие по его идентификатору
        /// </summary>
        /// <param name="id">Идентификатор</param>
        /// <returns>Действие или null</returns>
        private BaseAction FindAction(EAction id)
        {
            // Linear scan in list order; returns the first action with this ID, or null.
            foreach (BaseAction act in _ActionsList)
            {
                if (act.GetID() == id)
                    return act;
            }
            return null;
        }
        /// <summary>
        /// Matches through the virtual IsGoodKeyCode, by default the user or OS key, and applies no
        /// playback filter, unlike TryExecuteByKeycode.
        /// </summary>
        public BaseAction FindActionByKeycode(MyKeycode code)
        {
            foreach (BaseAction act in _ActionsList)
            {
                if (act.IsGoodKeyCode(code))
                    return act;
            }
            return null;
        }
        /// <summary>
        /// Выполняет действие по его идентификатору и конкретному графу
        /// </summary>
        /// <param name="id">Идентификатор</param>
        /// <param name="graphID">Граф (куда примодится действие)</param>
        /// <returns>true - найдено и выполнено</returns>
        public bool Execute(EAction id, BaseEngine.GraphID graphID)
        {
            // Returns false only when the ID is not in the list; once the action is found it runs,
            // and true is returned whatever the action itself reports.
            BaseAction act = FindAction(id);
            if (act == null)
                return false;

            TALSALIA.UILog.Log("Action: " + act.GetCaption());

            BaseEngine.Graph g = TALSALIA.Engines.Main.GetGraph(graphID);
            // A graph ID the engine cannot resolve falls back to whatever it reports as the
            // current graph.
            if (g == null)
                g = TALSALIA.Engines.Main.GetCurrentGraph();
            act.Execute(new BaseAction.ExecuteParam("") { Graph = g });

            return true;
        }
        /// <summary>
        /// Выполняет действие
        /// </summary>
        /// <param name="id">Идентификатор</param>
        public void Execute(EAction id)
        {
            // Unlike the overload above, a missing ID is only logged and the caller gets no
            // result; the action runs with an empty string parameter and no graph.
            BaseAction act = FindAction(id);

            if (act == null)
            {
                TALSALIA.UILog.Log("Action: Execute not found " + id.ToString());
                return;
            }
            TALSALIA.UILog.Log("Action: " + act.GetCaption());
            act.Execute(new BaseAction.ExecuteParam(""));
            return;
        }
        /// <summary>
        /// Выполняет действие по алиасу, с возможностью определения, что метод отработал нормально (и не было сообщщений)
        /// </summary>
        /// <param name="id">алиас</param>
        /// <returns>false - если действия нет или были сообщения о неудаче при открытии</returns>
        public bool ExecuteByAlias(string id, string param = "")
        {
            // ObjectResult starts as true, so an action that never sets a result counts as
            // success; false means that no command string matched (case-insensitive) or that the
            // action set a false result.
            BaseAction act = FindByAlias(id);

            if (act == null)
                return false;
            TALSALIA.UILog.Log("Action: " + act.GetCaption());
            var p = new BaseAction.ExecuteParam(param);
            act.Execute(p);
            return p.BoolResult;
        }
        /// <summary>
        /// Выполняет действие по алиасу, с возможностью определения, что метод отработал нормально (и не было сообщщений)
        /// </summary>
        /// <param name="id">алиас</param>
        /// <returns>false - если действия нет или были сообщения о неудаче при открытии</returns>
        public bool ExecuteByAlias(string id, BaseAction.ExecuteParam p)
        {
            // The caller's parameter object is passed through as is, so its Graph and any preset
            // result reach the action, and the returned flag is read from that same object.
            BaseAction act = FindByAlias(id);

            if (act == null)
                return false;
            TALSALIA.UILog.Log("Action: " + act.GetCaption());
            act.Execute(p);
            return p.BoolResult;
        }
        /// <summary>
        /// Выполняет командную строку: ключи как действия по алиасу, остальное как файлы
        /// </summary>
        public void ExecuteCommandLine(ProvidersEngine.MyDialogOwner parent, string[] args, bool is_external)
        {
            // Starts as the external flag and is cleared by any switch, so the main window comes
            // to the front only for an external call in which no argument was taken as a switch.
            bool bf = is_external;
            List<string> files = new List<string>();
            foreach (var f in args)
            {
                TALSALIA.UILog.Log("Exec cmd line: " + f);
                // Arguments of zero or one character are skipped entirely: they are neither run as
                // switches nor opened as files.
                if (f.Length > 1)
                {
                    // A path that names a file or folder is no switch (a Linux path starts with '/').
                    if ((f[0] == '-' || f[0] == '/') && !File.Exists(f) && !Directory.Exists(f))
                    {
                        // Example: "-name:abc" gives s = "name" and param = "abc"; the split is at
                        // the first colon, so "-x:a:b" passes "a:b", and an argument without a
                        // colon passes an empty parameter.
                        string s = f.Substring(1).Trim();
                        int i = s.IndexOf(':');
                        string param = "";
                        if (i >= 0)
                        {
                            param = s.Substring(i + 1);
                            s = s.Substring(0, i);
                        }
                        bf = false;
                        // Switches go straight to FindByAlias and bypass the remote hook and the
                        // static "ch" command; an unknown alias is ignored but has still cleared
                        // the foreground flag, and the action's result is not checked.
                        var act = FindByAlias(s);
                        if (act != null)
                            act.Execute(new BaseAction.ExecuteParam(param));
                    }
                    else
                        files.Add(f);
                }
            }

            // Files are opened together in one batch after every switch has run, in argument
            // order.
            if (files.Count > 0)
                UIC.Managers.OpenFilesManager.Do(parent, files);

            // Both the main window and its platform API must exist; otherwise the foreground
            // request is dropped without notice.
            if (bf)
                if (UIC.AppWindows.AppWindowsManager.MainWindow != null && UIC.AppWindows.AppWindowsManager.MainWindow.PlatformDependedWindowApi != null)
                    UIC.AppWindows.AppWindowsManager.MainWindow.PlatformDependedWindowApi.IAppMainWindow_ForegroundMainWindow();
        }

        /// <summary>
        /// Returns true when the input was consumed and false when nothing matched. Order: a
        /// pending exit swallows everything, then (command-line mode only) the static commands,
        /// then the global remote hook, then a lowercase match on each action's RcKey in remote
        /// mode or on its command string otherwise.
        /// </summary>
        public bool ExecuteActionByCommandLineOrRc(string act, string param, bool rcMode)
        {
            if (act == null)
                return false;

            if (TALSALIA.Engines.Settings.CpcEnginesOptions.LogEnabled == BaseEngine.ELogMode.Verbose)
                TALSALIA.UILog.Log("keys: RC " + act);
            // While a total exit is pending, every request is reported as handled without anything
            // running, so callers do not go on to other handling.
            if (UIC.LifeCycle.MainLifeCycle._m != null && UIC.LifeCycle.MainLifeCycle._m.bForceTotalExit)//warning если приложение собирается закрыться, то все запросы от телеприёмника игнорируются
            {
                if (TALSALIA.Engines.Settings.CpcEnginesOptions.LogEnabled == BaseEngine.ELogMode.Verbose)
                    TALSALIA.UILog.Log("keys: res=bForceTotalExit");
                return true;
            }
            // Normalized once here, so both the hook and the comparisons below see " Red " as
            // "red".
            act = act.Trim().ToLower();
            if (!rcMode)
                if (DoStaticCommandLinesCmd(act, param))
                    return true;
            if (GlobalRcKeyHookEvent != null)
                if (GlobalRcKeyHookEvent(act))
                    return true;
            if (param != null)
                param = param.Trim();
            var prm = new BaseAction.ExecuteParam(param);

            // Called on the current window for every input that reaches this point, matched or
            // not; CurrentWindow must be set by then.
            UIC.AppWindows.AppWindowsManager.CurrentWindow.IUIMainApi_AnyEventForNotSleep();

            if (rcMode)
            {
                // Only the first action with a matching RcKey runs; later actions with the same
                // remote key are never reached.
                foreach (BaseAction act2 in _ActionsList)
                {
                    if (act2.RcKey.ToLower() == act)
                    {
                        act2.Execute(prm);
                        return true;
                    }
                }
            }
            else
            {
                foreach (BaseAction act2 in _ActionsList)
                {
                    if (act2.GetECommandString().ToLower() == act)
                    {
                        act2.Execute(prm);
                        return true;
                    }
                }
            }

            return false;
        }
        /// <summary>
        /// UIC.Controls.KeyHookCtrl кидает исключение, если обрабатывает UIC.Controls.FormattedChannelListWidget
        /// Это для него
        /// </summary>
        private bool DoStaticCommandLinesCmd(string cmd, string param)//хак для UIC.Controls.KeyHookCtrl
        {
            // Lowercased again so direct callers need not normalize; only "ch" is recognized, and
            // anything else returns false so normal lookup continues.
            cmd = cmd.ToLower();
            if (cmd == "ch")
            {
                System.Diagnostics.Debug.WriteLine("rc key select ch: " + param);
                BaseTypes.ChannelID cid = new BaseTypes.ChannelID();
                // A parameter that does not parse as a channel ID is still reported as handled, so
                // no action lookup follows for "ch".
                if (!cid.PutFromString(param))
                {
                    System.Diagnostics.Debug.WriteLine("rc key select ch: error channel id");
                    return true;
                }
                TALSALIA.Engines.Main.SetCurrentChannel(TALSALIA.Engines.SetChannelParams.ParamsForChannelID(cid, true));
                return true;
            }
            return false;
        }

        /// <summary>
        /// Простое решение любой клавиши для ассоциированного с горячей клавишей события
        /// </summary>
        public bool TryExecuteByKeycode(MyKeycode key, bool isDown, bool playback)
        {
            // Unknown, arrow and page, back and OK keys are refused before any lookup; returning
            // false leaves them to the caller.
            if (key == MyKeycode.Unknown)
                return false;
            if (MyKeycodes.IsArrowKeyAndPage(key))
                return false;
            if (MyKeycodes.IsBackKey(key))
                return false;
            if (MyKeycodes.IsOKKey(key))
                return false;

            foreach (BaseAction act in _ActionsList)
            {
                // During playback every action qualifies; otherwise only actions with
                // bGoodForNotPlayback set are considered.
                if (playback ? true : act.bGoodForNotPlayback)
                {
                    if (act.IsGoodKeyCode(key))
                    {
                        // The matching key-up is also reported as handled, but only key-down runs
                        // the action, so one press executes it once.
                        if (isDown)
                        {
                            if (TALSALIA.UILog.IsLogEnabled)
                                TALSALIA.UILog.Log(" >Actions " + act.GetCaption());
                            // VolumeSecondFunctions.OnAction gets the first chance at the action's
                            // ID; when it returns true the action itself is not executed.
                            if (!VolumeSecondFunctions.OnAction(act.GetID()))
                                act.Execute(new BaseAction.ExecuteParam(""));
                        }
                        return true;
                    }
                }
            }

            UIC.Actions.MenuHotKeysActions.BaseMenuHotKeyAction menuHotKeyAction;
            // Menu hotkeys are tried only after no ordinary action matched, and without the
            // playback filter; a failed Execute plays the error sound, while key-up is consumed
            // silently.
            if (_MenuActionList.TryGetValue(key, out menuHotKeyAction))
            {
                if (isDown)
                {
                    TALSALIA.UILog.Log(" >Actions " + menuHotKeyAction.Caption);
                    if (!menuHotKeyAction.Execute())
                        UIC.PlatformDepended.API.UiSounds.PlayError();
                }
                return true;
            }
            return false;
        }
        /// <summary>
        /// Возвращает надпись к действию по его идентификатору
        /// </summary>
        /// <param name="ac">Идентификатор</param>
        /// <returns>Надпись</returns>
        public string GetActionCaption(EAction ac)
        {
            foreach (BaseAction act in _ActionsList)
            {
                if (act.GetID() == ac)
                    return act.GetCaption();
            }

            // Empty string when no action has this ID.
            return "";
        }
        public bool DoFirstLeftRight(UIC.AppWindows.AppWindow wnd, MyKeycode code)
        {
            EAction action = EAction.None;

            // While any popup dialog is open nothing is mapped and false is returned.
            if (wnd.DispatchKeyEventBack.DispatchKeyEvent_IsAnyPopupDialog(false))
                return false;

            // In VOD playback mode the key code is ignored and any key, left included, maps to
            // TimeShiftRight.
            if (TALSALIA.Engines.CurrentChannelStore.IsVodPlaybackMode)
            {
                action = EAction.TimeShiftRight;
            } else
            switch (code)
            {
                case MyKeycode.DpadLeft:
                    // Options.LeftRightActions picks the pair for left and right: Zoom gives
                    // ZoomOut/ZoomIn, Volume gives VolumeDown/VolumeUp, List_Properties gives
                    // ChannelList/ContextMenu, Timeshift gives TimeShiftLeft/TimeShiftRight; any
                    // other option leaves None.
                    switch (Options.LeftRightActions)
                    {
                        case Options.ELeftRightActions.Zoom:
                            action = EAction.ZoomOut;
                            break;

                        case Options.ELeftRightActions.Volume:
                            action = EAction.VolumeDown;
                            break;

                        case Options.ELeftRightActions.List_Properties:
                            action = EAction.ChannelList;
                            break;

                        case Options.ELeftRightActions.Timeshift:
                            action = EAction.TimeShiftLeft;
                            break;
                    }
                    break;
                case MyKeycode.DpadRight:
                    switch (Options.LeftRightActions)
                    {
                        case Options.ELeftRightActions.Zoom:
                            action = EAction.ZoomIn;
                            break;

                        case Options.ELeftRightActions.Volume:
                            action = EAction.VolumeUp;
                            break;

                        case Options.ELeftRightActions.List_Properties:
                            action = EAction.ContextMenu;
                            break;

                        case Options.ELeftRightActions.Timeshift:
                            action = EAction.TimeShiftRight;
                            break;
                    }
                    break;
            }

            // True is returned once an action is chosen, even if Execute then finds no such action
            // in the list and only logs it; other key codes, or an option with no mapping, give
            // false.
            if (action != EAction.None)
            {
                Execute(action);
                return true;
            }

            return false;
        }
        /// <summary>
        /// инициализация
        /// </summary>
        public void Init()
        {
            // The list must exist before Load, because Load applies each saved binding to an
            // action found by its ID and skips entries for IDs that are not in the list.
            if (_ActionsList.Count == 0)
                InitList();
            Load();
            if (_PlaybackErrorHandling == null)
                _PlaybackErrorHandling = new PlaybackErrorHandling();
        }
        public void LoadBackup()
        {
            // Restores each snapshot through SimpleSetBindUserKey, which bypasses any override of
            // the virtual SetBindUserKey, then refreshes bound codes once; with no earlier
            // SaveBackup the table is empty and only the refresh happens.
            foreach (KeyValuePair<BaseAction, BackupKeys> backupedVal in _BackupTable)
            {
                var key = backupedVal.Key;
                var backupVal = backupedVal.Value;
                key.SimpleSetBindUserKey(backupVal.UserKey, backupVal.OsKey, backupVal.RcKey);
            }
            UpdateKeysCodes();
        }
        public void SaveBackup()
        {
            // Cleared first so the snapshot holds exactly the current list, with one entry per
            // action instance.
            _BackupTable.Clear();
            foreach (BaseAction act in _ActionsList)
            {
                _BackupTable[act] = new BackupKeys(act);
            }
        }


        /// <summary>
        /// Both signatures are five ASCII characters, so Load reads FILE_SIGN.Length bytes and can
        /// recognize either one; keysA files carry no OS key or remote key fields.
        /// </summary>
        static string FILE_SIGN_A = "keysA";
        static string FILE_SIGN = "keysB";
        public virtual void Save()
        {
            // Layout: the signature bytes with no length prefix, an Int32 action count, then for
            // each action one UInt64 followed by the remote key as an Int16 character count and
            // its UTF-16 little-endian bytes.
            NoPCL.PclFile fi = Tools.MyFolders.GetDataPath().OpenFileInfo(FILE_NAME);
            int n = _ActionsList.Count;
            System.IO.Stream fs = null;
            System.IO.BinaryWriter bw = null;
            try
            {
                System.Text.UnicodeEncoding unicod = new System.Text.UnicodeEncoding();
                fs = fi.CreateStreamForWrite();
                bw = new System.IO.BinaryWriter(fs);
                bw.Write(System.Text.Encoding.UTF8.GetBytes(FILE_SIGN));
                bw.Write(n);
                for (int i = 0; i < n; ++i)
                {
                    var act = _ActionsList[i];
                    // Packs the ID into bits 48 and up, the user key into bits 0-15 and the OS key
                    // into bits 16-31; for example ID 5, user key 0x41 and OS key 0x20 give
                    // 0x0005000000200041.
                    ulong dat = ((ulong)(int)act.GetID()) << 48;
                    dat |= ((ulong)act.BindUserKey) | (((ulong)act.BindKey_OS) << 16);
                    bw.Write(dat);
                    string s = act.RcKey;
                    // The length is written in characters and Load reads twice that many bytes, so
                    // "Red" writes 3 and then 6 bytes; UnicodeEncoding.GetBytes adds no byte-order
                    // mark.
                    bw.Write((short)s.Length);
                    if (s.Length > 0)
                        bw.Write(unicod.GetBytes(s));
                }
            }
            catch (Exception er)
            {
                // A write failure is only logged and not rethrown, so callers of Save get no
                // signal.
                ChList.ChannelList.g_Log.WriteLine("ActionsSave Exeption " + er.ToString());
            }
            finally
            {
                // Cleanup errors are swallowed; AfterCloseLastStream runs only after the stream
                // has closed without error.
                try
                {
                    if (bw != null)
                        bw.Dispose();
                    if (fs != null)
                    {
                        fs.Close();
                        fi.AfterCloseLastStream();
                    }
                }
                catch { }
            }
        }
        /// <summary>
        /// загрузка
        /// </summary>
        public void Reload()
        {
            Load(); 
        }
        public virtual void Load()
        {
            NoPCL.PclFile fi = Tools.MyFolders.GetDataPath().OpenFileInfo(FILE_NAME);
            System.IO.Stream fs = null;
            System.IO.BinaryReader br = null;
            try
            {
                System.Text.UnicodeEncoding unicod = new System.Text.UnicodeEncoding();
                if (fi.IsExists())
                {
                    fs = fi.OpenExistsStreamForRead();
                    br = new System.IO.BinaryReader(fs);
                    // Reads FILE_SIGN.Length bytes, five, which covers both signatures; any other
                    // signature leaves all current bindings unchanged.
                    string fileSign = System.Text.Encoding.UTF8.GetString(br.ReadBytes(FILE_SIGN.Length));
                    bool bCompatibilityOldFile = (fileSign == FILE_SIGN_A);
                    if (fileSign == FILE_SIGN || bCompatibilityOldFile)
                    {
                        int n = br.ReadInt32();
                        for (int i = 0; i < n; ++i)
                        {
                            ulong dat = br.ReadUInt64();
                            // Unpacks the layout written by Save: bits 48 and up give the ID, bits
                            // 16-31 the OS key and bits 0-15 the user key.
                            EAction action = (EAction)(int)(dat >> 48);
                            string rcKey;
                            MyKeycode code0;
                            var act = FindAction(action);
                            // keysA entries hold no OS key or remote key, so the action's current
                            // values are kept; for an unknown ID placeholders are set and then
                            // discarded.
                            if (bCompatibilityOldFile)
                            {
                                            if (act != null)
                                            {
                                                rcKey = act.RcKey;
                                                code0 = act.BindKey_OS;
                                            } else
                                            {
                                                rcKey = "";
                                                code0 = MyKeycode.Unknown;
                                            }
                            } else
                            {
                                code0 = (MyKeycode)(int)((dat >> 16) & 0xffff);
                                // The remote key bytes are read even for an unknown ID, so the
                                // stream stays aligned with the next entry.
                                int len = 2 * br.ReadInt16();
                                rcKey = (len == 0) ? string.Empty : unicod.GetString(br.ReadBytes(len));
                            }
                            // Applied through the virtual SetBindUserKey, so subclass overrides
                            // run for loaded bindings.
                            if (act != null)
                            {
                                var code1 = (MyKeycode)(int)(dat & 0xffff);
                                act.SetBindUserKey(code1, code0, rcKey);
                            }
                        }
                    }
                }
            }
            catch { }
            finally
            {
                if (br != null)
                    br.Dispose();
                if (fs != null)
                {
                    fs.Dispose();
                    fi.AfterCloseLastStream();
                }
            }

            // Runs whether or not the file existed or parsing failed; entries applied before an
            // exception are kept.
            UpdateKeysCodes();
        }
        public void UpdateKeysCodes()
        {
            // Gathers every OS and user key that is not Unknown, duplicates included, and passes
            // the whole list to MyKeycodes.UpdateBindedList; call it after any batch of binding
            // changes.
            List<MyKeycode> tmp = new List<MyKeycode>();
            foreach (BaseAction act in _ActionsList)
            {
                if (act.BindKey_OS != MyKeycode.Unknown)
                    tmp.Add(act.BindKey_OS);
                if (act.BindUserKey != MyKeycode.Unknown)
                    tmp.Add(act.BindUserKey);
            }
            MyKeycodes.UpdateBindedList(tmp);
        }
        /// <summary>
        /// Запрос действия по алиасу
        /// </summary>
        /// <param name="alias">алиас</param>
        /// <returns>Действие</returns>
        public BaseAction FindByAlias(string alias)
        {
            // Case-insensitive match on GetECommandString that returns the first hit; alias must
            // not be null, since ToLower is called on it.
            foreach (BaseAction act in _ActionsList)
            {
                if (act.GetECommandString().ToLower() == alias.ToLower())
                    return act;
            }

            return null;
        }
        public BaseAction FindByCaption(string caption)
        {
            // Same case-insensitive first-match rule, applied to the displayed caption; caption
            // must not be null.
            foreach (BaseAction act in _ActionsList)
            {
                if (act.GetCaption().ToLower() == caption.ToLower())
                    return act;
            }

            return null;
        }
        /// <summary>
        /// Same first-match scan by ID as the private FindAction, exposed publicly.
        /// </summary>
        public BaseAction FintByID(EAction id)
        {
            foreach (BaseAction act in _ActionsList)
            {
                if (act.GetID() == id)
                    return act;
            }

            return null;
        }
        public UIC.Actions.MenuHotKeysActions.BaseMenuHotKeyAction FindMenuHotkeyAction(MyKeycode key)
        {
            UIC.Actions.MenuHotKeysActions.BaseMenuHotKeyAction ret = null;
            // Returns null when no menu hotkey is bound to this exact key, which includes every
            // key in reduced mode, where the table stays empty.
            _MenuActionList.TryGetValue(key, out ret);
            return ret;
        }
    }
}
