namespace UIC
{
    /// <summary>
    /// Формат отображения интерфейса
    /// Interface Display Format
    /// </summary>
    public enum EDisplayFormat
    {
        /// <summary>
        /// The layout chosen depends on this value.
        /// </summary>
        Phone, ///< для мобильных устройств  in for mobile devices
        Tab,  ///< для планшетов  in for tablets
        TV2, ///< для телевизионных экранов  for TV screens
        PC, ///< для ПК для ПК
        /// <summary>a 4:3 screen (larger posters and buttons)</summary>
        Format4To3,
        Landscape_4x3 = Format4To3,
    }
}
