/*
 * Tracks fullscreen and need-header flags for the main window and passes header updates to the
 * forms implementation registered in _IAppMainWindowFormsImp, reached through the shared instance
 * _m. Each setter ignores unchanged values. It then asks the implementation to apply the header
 * state and raises OnVisibleAppHeaderChanged only when that call returns true. Because
 * bVisibleAppHeader is fixed at false, the flags only trigger updates, and the header is always
 * requested hidden.
 */
namespace UIC.PlatformDepended
{
    public class AppMainWindowManager
    {
        public interface IAppMainWindowFormsImp
        {
            bool IAppMainWindowFormsImp_UpdateAppHeaderState(bool v);
            void IAppMainWindowFormsImp_SetTitle(string s);
        }

        public delegate void SimpleBoolEventHandler(bool headerVisible);
        public static AppMainWindowManager _m = new AppMainWindowManager();
        bool _bNeedAppHeader = false;
        bool _bFullscreen = false;
        public SimpleBoolEventHandler OnVisibleAppHeaderChanged;
        public IAppMainWindowFormsImp _IAppMainWindowFormsImp;

        public bool bVisibleAppHeader => false;
        public void OnFullscreen(bool en)
        {
            if (_bFullscreen != en)
            {
                _bFullscreen = en;
                if(_IAppMainWindowFormsImp != null)
                {
                    if (_IAppMainWindowFormsImp.IAppMainWindowFormsImp_UpdateAppHeaderState(bVisibleAppHeader))
                    {
                        OnVisibleAppHeaderChanged?.Invoke(bVisibleAppHeader);
                    }
                }
            }
        }
        public void SetNeedAppHeader(bool en)
        {
            if(_bNeedAppHeader != en)
            {
                _bNeedAppHeader = en;
                if (_IAppMainWindowFormsImp != null)
                {
                    if (_IAppMainWindowFormsImp.IAppMainWindowFormsImp_UpdateAppHeaderState(bVisibleAppHeader))
                    {
                        OnVisibleAppHeaderChanged?.Invoke(bVisibleAppHeader);
                    }
                }
            }
        }
    }
}
