// Stand-in for the native DVB engine's registration answers on this host (the engine itself is
// EmptyDirectEngineAPI): the registration status always says "not registered" (freeware licence,
// no trial days, no hardware ID, as the engine's empty about info already reports), and every key
// given to it is refused (Dialogs_Set answers ParamsNotCorrect, as the empty engine does).
// Nothing here can register the program.
using TALSALIA.Engines.ProgEngine;
using static BaseEngine.EngineRegistrationState;

namespace Host
{
    class HostLicenceEngineAPI : EngineWrapper.ProgEngine.EmptyDirectEngineAPI
    {
        public override string Dialogs_Get(IEnginePlatformApi.ECPDialogs dialogID, BaseTypes.DeviceID devID) =>
            dialogID == IEnginePlatformApi.ECPDialogs.Reg
                ? "lt" + (int)BaseEngine.ELicenseType.Freeware + "||st" + (int)ELongRegistrationState.sIsNotRegistered + "||tr0||id"
                : base.Dialogs_Get(dialogID, devID);
    }
}
