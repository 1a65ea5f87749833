/*
 * Paired getters and setters for three separate identity strings: two device values and a serial
 * number.
 */
namespace Providers.ProviderExtApi
{
    public interface IStalkerDeviceIDProperties
    {
        string IStalkerDeviceIDProperties_GetDevice1();
        string IStalkerDeviceIDProperties_GetDevice2();
        string IStalkerDeviceIDProperties_GetSn();

        void IStalkerDeviceIDProperties_SetDevice1(string v);
        void IStalkerDeviceIDProperties_SetDevice2(string v);
        void IStalkerDeviceIDProperties_SetSn(string v);
    }
}
