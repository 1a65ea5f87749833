/*
 * Extra provider operations: request settings through a callback, change server settings, log out,
 * and report whether a login or password is needed.
 */
using Providers.OTTBase;

namespace Providers.ProviderExtApi
{
    public interface IProviderExtApi
    {
        bool ProviderExtApi_RequestSettings(OTTBaseProvider.OnReceiveSettinsEventHandler proc);
        bool ProviderExtApi_ChangeServerSettingsIfNeed(SessionSettings ss);
        bool ProviderExtApi_Logout();
        ENeedLogin ProviderExtApi_GetNeedLogin();
        bool ProviderExtApi_IsNeedPassword();
        bool ProviderExtApi_ClearStackAfterLoginCancel();
    }
}
