using ExchangeHub;

using UIC.AppWindows;
using UIC.Helpers;
using UIC.LeftSide;

using BaseTypes;


namespace UIC.OSD
{
    /// <summary>
    /// Lifecycle shared by all OSD panels: created, ticked by the timer, destroyed.
    /// </summary>
    public interface IBaseOSDPanel
    {
        void AfterCreate();        
        void OnDestroy();

        /// <summary>
        /// Вызывается из главного класса через определенные интервалы.
        /// Методу можно отправлять сообщения
        /// </summary>
        void OnTimer();
    }

}
