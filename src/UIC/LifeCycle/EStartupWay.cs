namespace UIC.LifeCycle
{
    /// <summary>
    /// Начальный метод запуска при инициализации
    /// Basic startup method at initialization
    /// </summary>
    public enum EStartupWay
    {
        /// <summary>
        /// The app opens straight onto one channel for watching.
        /// </summary>
        SetChannel,       ///< On canal  for single watch mode on canal  for single watch mode 
        SetOneOfMenus, ///< Menu or representation of window for different systems in accordance with them is initialized  Menu or representation of window for different systems in accordance with them is initialized 
        /// <summary>
        /// No start target; for example when resuming on the saved channel.
        /// </summary>
        None,                 ///< Not established - for example at the resumption on the saved channel  Not established - for example at the resumption on the saved channel 
    }
}
