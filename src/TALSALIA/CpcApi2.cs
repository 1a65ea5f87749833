/*
 * Holds a static owner interface set through Init, and shows the provider permission error. The
 * message box is queued on the UI thread, and its callback opens the provider's properties dialog;
 * the provider must be a Providers.CustomListProvider, or the cast throws when the callback runs.
 */
using System.Collections.Generic;
using NoPCL;
using ProvidersEngine;


using TALSALIA;

namespace TALSALIA
{
    public class CpcApi2
    {
        public interface ICpcOwnerApi
        {
            bool GetChannelListStateIsAllChannels();
            void DoScanProviders(List<Providers.Provider> providers);
        }

        public static ICpcOwnerApi Owner;
        public static void Init(ICpcOwnerApi api)
        {
            CpcApi2.Owner = api;
        }
        
		public static void AsyncShowProviderLoginErrorMessageBox(Providers.Provider prov)
		{
			PlatformDepended.Sync.UIRunAsync(() =>
			{
				PlatformDepended.Dialogs.MessageBox(prov.GetCaption(), Loc.g.GetString("Permission problem msg"), () =>
				{
					PEMain.st.Dialogs.ProviderPropertiesDlg(
						new ProvidersEngine.ProviderPropertiesDlgParams(
							new Providers.ProviderType.ShowBasicDialogParams(null, null),
							(Providers.CustomListProvider)prov));
				});
			});
		}
	}
}
