/*
 * Callback that receives a provider's generated URL and its parameters; the flags argument picks
 * which fields to update and defaults to Url.
 */
using BaseTypes;
using Channel = BaseTypes.Channel;
using System.Web;

namespace Providers.OTTBase
{
    /// <summary>
    /// Результат комманды генерации URL.
    /// </summary>
    public interface IGetUrlBaseCommandResult
    {
        void IGetUrlBaseCommandResult_OnFinish(Provider prov, GetUrlBaseParams prms, string url, EGetUrlBaseCommandResultUpdateFields updateFields = EGetUrlBaseCommandResultUpdateFields.Url);
    }
}
