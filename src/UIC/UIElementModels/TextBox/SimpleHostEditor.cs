/*
 * A free-text editor for an OTT provider's API server URL. On OK the text is normalized and
 * written to the provider only if it differs from the current URL.
 */
using System;
using System.Collections.Generic;
using System.Text;

using static TALSALIA.Loc;
using Providers.OTTBase;
using UIC.DialogPanels;
using UIC.Managers;
using UIC.UIElementModels;

namespace UIC.UIElementModels.TextBox
{
    class SimpleHostEditor : TextBoxModel
    {
        /// <summary>
        /// The provider passed as the last base constructor argument is read back here through
        /// _InitParam.
        /// </summary>
        private OTTBaseProviderType _ProvType
        {
            get
            {
                return (OTTBaseProviderType)_InitParam;
            }
        }

        public SimpleHostEditor(BaseDlgPanel context, IGroup group, OTTBaseProviderType prov)
        : base(context, group,
               g.GetString("Host"), prov.GetApiServerUrlOrNull(),
               "host", prov)
        {
        }

        public override EApplyDialogResult OnOK()
        {
            string s = GetValueFromUI();

            if (s.IndexOf("://") < 0)
            {
                s = "http://" + s;
            }

            if (s.Length > 0 && s[s.Length - 1] == '/')
            {
                s = s.Remove(s.Length - 1);
            }

            if (_ProvType.GetApiServerUrlOrNull() == s)
            {
                return EApplyDialogResult.NoChanged;
            }
            else
            {
                _ProvType.SetApiServerUrl(s);
                return EApplyDialogResult.Changed;
            }
        }
    }
}
