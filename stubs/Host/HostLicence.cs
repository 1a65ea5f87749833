// Stand-in for the native DVB engine's registration answers on this host (the engine itself is
// EmptyDirectEngineAPI): the program's licence (Pro, the kind it registers) is not registered and
// its trial has no days left, and every key given to it is refused (Dialogs_Set answers
// ParamsNotCorrect, as the empty engine does). Nothing here can register the program.
using TALSALIA.Engines.ProgEngine;
using static BaseEngine.EngineRegistrationState;

namespace Host
{
    class HostLicenceEngineAPI : EngineWrapper.ProgEngine.EmptyDirectEngineAPI
    {
        const int Licence = (int)BaseEngine.ELicenseType.Pro;

        public override string GetAboutEngineInfo() =>
            "lt" + Licence + "||rs" + (int)BaseEngine.ERegistrationState.Trial + "||rt0";

        public override string Dialogs_Get(IEnginePlatformApi.ECPDialogs dialogID, BaseTypes.DeviceID devID) =>
            dialogID == IEnginePlatformApi.ECPDialogs.Reg
                ? "lt" + Licence + "||st" + (int)ELongRegistrationState.sIsNotRegistered + "||tr0||id"
                : base.Dialogs_Get(dialogID, devID);
    }
}
