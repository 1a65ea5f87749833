/*
 * Reports battery state to the shared platform layer through the MAUI Battery API, and turns any
 * exception from it into a neutral result.
 */
using Microsoft.Maui.Devices;
namespace PriroRel.PlatformDependedCode
{
    class FtvEssentialsBatteryPlatformDepended : FtvPlatformDepended.IBatteryLevel
    {
        public override bool IsNeedBattery()
        {
            try
            {
                // True while running on battery power or while charging, so a device on mains
                // power that is still charging counts too.
                return Battery.PowerSource == BatteryPowerSource.Battery || Battery.State == BatteryState.Charging;
            }
            catch
            {
                return false;
            }
        }

        public override float GetBatteryLevelF()
        {
            try
            {
                // The MAUI charge level is a fraction (1.0 is full), not a percentage; on
                // exceptions the level is reported as 0.
                return (float)Battery.ChargeLevel;
            }
            catch
            {
                return 0;
            }
        }
    }
}
