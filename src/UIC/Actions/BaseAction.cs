using System;

namespace UIC.Actions
{
    /// <summary>
    /// Базовый класс для горячих клавиш
    /// </summary>
    public abstract class BaseAction
    {
        public enum EParamType
        {
            None,
            Channel,
            FileNAme,
            Param,
            ChannelList
        }
        public static UIC.AppWindows.AppWindow ActionsWindow
        {
            get { return UIC.AppWindows.AppWindowsManager.CurrentWindow; }
        }
        //retired
        public static UIC.AppWindows.AppWindow WinActionsWindow
        {
            get { return UIC.AppWindows.AppWindowsManager.CurrentWindow; }
        }
        /// <summary>
        /// Класс параметров запуска горячей клавиши
        /// </summary>
        public class ExecuteParam
        {
            /// <summary>
            /// The getter casts ObjectResult, so it throws if an action stored a non-bool result.
            /// </summary>
            public bool BoolResult
            {
                get { return (bool)ObjectResult; }
                set { ObjectResult = value; }
            }
            public ExecuteParam(string s)
            {
                String = s;
            }
            /// <summary>
            /// Строковый отдельный параметр
            /// </summary>
            public string String = "";
            /// <summary>
            /// Существующий граф
            /// </summary>
            public BaseEngine.Graph Graph = null;
            /// <summary>
            /// Выходной флаг завершения
            /// </summary>
            public object ObjectResult = true;
        }

        public abstract EAction GetID();
        public abstract EActionType GetActionType();
        public abstract string GetECommandString();
        /// <summary>
        /// Выполнит действие
        /// </summary>
        public abstract void Execute(ExecuteParam prm);
        /// <summary>
        /// Подпись в настройках
        /// </summary>
        public abstract string GetCaption();
        /// <summary>
        /// Правая клавиша, например варианты: key для TV: '2','Red' для Multimedia "Key+Alt" Для стандартного пульта UIC (Windows: MS-Mediacenter rc)
        /// </summary>
        public string RcKey
        {
            get { return _RcKey; }
        }
        protected string _RcKey = string.Empty;
        /// <summary>
        /// Клавиша для действия определённая пользователем
        /// </summary>
        public MyKeycode BindUserKey
        {
            get { return _BindKey_User; }
        }
        /// <summary>
        /// Клавиша для действия определённая ОС (media ol 101)
        /// </summary>
        public MyKeycode BindKey_OS
        {
            get { return _BindKey_OS; }
        }
        /// <summary>
        /// Клавиша приоритета для ctrl, prefer bind user to os
        /// </summary>
        public MyKeycode GuiHotKey
        {
            get
            {
                // The user binding wins; when both are Unknown the result is Unknown.
                if (_BindKey_User != MyKeycode.Unknown)
                    return _BindKey_User;
                // No need to check for MyKeycode.Unknown
                return _BindKey_OS;
            }
        }
        /// <summary>
        /// Use this for a single change; SimpleSetBindUserKey skips the refresh so batch updates
        /// refresh once.
        /// </summary>
        public void SetBindUserKeyAndUpdateCodes(MyKeycode userKey, MyKeycode osKey, string rc)
        {
            SetBindUserKey(userKey, osKey, rc);
            ActionsManager._m.UpdateKeysCodes();
        }
        protected MyKeycode _BindKey_User, _BindKey_OS;
        /// <summary>
        /// Virtual so an action can react to a rebinding; Load goes through this override.
        /// </summary>
        public virtual void SetBindUserKey(MyKeycode useKey, MyKeycode osKey, string rcKey)
        {
            _BindKey_User = useKey;
            _BindKey_OS = osKey;
            _RcKey = rcKey;

        }
        /// <summary>
        /// simple set  bind key without UpdateKeysCodes after
        /// </summary>
        public void SimpleSetBindUserKey(MyKeycode key, MyKeycode osKey, string rcKey)
        {
            _BindKey_User = key;
            _BindKey_OS = osKey;
            _RcKey = rcKey;
        }
        /// <summary>
        /// Проверка на совпадении клавиши
        /// </summary>
        public virtual bool IsGoodKeyCode(MyKeycode key)
        {
            // An Unknown argument matches any action with an empty slot, so callers filter Unknown
            // first.
            return (_BindKey_User == key) || (_BindKey_OS == key);
        }
        /// <summary>
        /// Вернет имя класса
        /// </summary>
        public virtual string GetCaption2()
        {
            // Type name without its namespace, e.g. "UIC.Actions.Items.Mute" gives "Mute".
            string s = this.ToString();
            int p = s.LastIndexOf('.');
            if (p > 0)
                s = s.Substring(p + 1);
            return s;
        }
        public virtual string GetParamHint()
        {
            return "";
        }
        public virtual EParamType GetParamType()
        {
            return EParamType.None;
        }

        public virtual bool IsSchedulerAction()
        {
            return false; 
        }
        /// <summary>
        /// Важная команда, например запуск программы, сразу после запуска программы выполнение командной строки будет завершено
        /// </summary>
        public virtual bool IsImportantCommandLineAction()
        {
            return false;
        }
        #region help procs
        /// <summary>
        /// if minimal format "" " then
        /// </summary>
        protected string ParseStrParam(string cmd)
        {
            // Returns the text between the first two double quotes: say "x \"abc\" y" gives abc;
            // without a closing quote the input is returned unchanged.
            if (cmd.Length < 1)
                return "";
            int n = cmd.IndexOf('\"');
            if (n > -1)
            {
                int d = cmd.IndexOf('\"', n + 1);
                if (d > n)
                    cmd = cmd.Substring(n + 1, d - n - 1);
            }
            return cmd;
        }
        #endregion

        public bool bGoodForNotPlayback = false;
    }
}
