using System.Collections.Generic;
using System.Linq;

using BaseTypes;
using Providers.Satellite.Objects;
using Providers;
using static Providers.ProviderType;
using ProvidersEngine;

namespace ProvidersEngine
{
    /// <summary>
        /// интерфейс, который необходимо реализовать провайдерам, 
        /// которых переносят из основного проекта в библиотеку. такой метод обусловлен тем, 
        /// что диалоговые окна, вызываемые в процессе работы провайдера, должны быть 
        /// созданы на платформе
        /// IDialogsInterface - interface that needs to be implemented by providers 
        /// which are transported from the main project to the library. this method is due 
        /// to the fact that the dialog box, called during the operation of the provider should be 
        /// created at the platform
        /// </summary>
        public interface IDialogsInterface
        {
            /// <summary>
            /// Dialogs run on the platform side because the library cannot create windows itself.
            /// </summary>
            void ProviderPropertiesDlg(ProviderPropertiesDlgParams prms);
            /// <summary>
            /// Shows the scan result as the new and the old channel lists; the bool is the user's
            /// answer.
            /// </summary>
            bool ScannerReportDlg(MyDialogOwner parent , List<Channel> new_channel_list, List<Channel> old_channel_list);
            /// <summary>
            /// The outcome is reported through result_action, so the dialog does not block its
            /// caller.
            /// </summary>
            void LnbSettingDlg(MyDialogOwner owner , Lnb lnb, DialogResultAction result_action);
            void DiseqPositionerDlg(MyDialogOwner owner, Positioner obj, DialogResultAction result_action);
            void SwitchSettingsDlg(MyDialogOwner owner, Providers.Satellite.Objects.Switch p, DialogResultAction result_action);
            /// <summary>
            /// Asks for the parental password only when the settings require it; otherwise nothing
            /// is shown.
            /// </summary>
            void AskParentPasswordDlgIfNeed(ShowBasicDialogParams p);
        }

      /// <summary>
      /// Lets start-up code report progress after each initialization step.
      /// </summary>
      public interface IInitProgress
      {
          /// <summary>
          /// additionDelay asks the receiver to pause a little longer after this step.
          /// </summary>
          void InitProgress_AfterStep(bool additionDelay);
      }
}
