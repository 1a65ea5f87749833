/*
 * Combo box model for choosing a playback engine. The constructor builds the offered engines from
 * the platform customization flags in a fixed order and starts from EnginesSettings.UsedEngine.
 * Each change maps the shown caption back to an engine, refreshes the tooltip and raises
 * ValueChanged. Callers read the choice through GetCurrentMode; this class does not write it to
 * settings itself.
 */
using TALSALIA.Engines;
using TALSALIA.Engines.Settings;
using UIC.DialogPanels;

namespace UIC.UIElementModels.ComboBox
{
    public class Engines : BaseModel
    {
        #region EngineCombobox

        public delegate void OnValueChangedHandler(EnginesSettings.EEngine engine);
        /// <summary>
        /// Raised after every OnChanged with the newly resolved engine, even when it equals the
        /// previous one.
        /// </summary>
        public event OnValueChangedHandler ValueChanged;
        /// <summary>
        /// Holds only the engines whose platform flag was true at construction; it is empty if none
        /// were.
        /// </summary>
        private EnginesSettings.EEngine[] _Engines;
        private EnginesSettings.EEngine _Current;

        public Engines(BaseDlgPanel context)
            : base(context)
        {
            System.Collections.Generic.List<EnginesSettings.EEngine> available = new System.Collections.Generic.List<EnginesSettings.EEngine>();
            if (TALSALIA.Customization.GlobalCPC.IsProgDVBEnginePossible)
            {
                available.Add(EnginesSettings.EEngine.ProgDVBEngine);
            }
            if(TALSALIA.Customization.GlobalCPC.IsLibVlcPossible)
            {
                available.Add(EnginesSettings.EEngine.LibVLC);
            }
            if (TALSALIA.Customization.GlobalCPC.IsExoplayerPossible)
            {
                available.Add(EnginesSettings.EEngine.ExoPlayer);
            }
            if (TALSALIA.Customization.GlobalCPC.IsMediaPlayerPossible)
            {
                available.Add(EnginesSettings.EEngine.MediaPlayer);
            }
            if (TALSALIA.Customization.GlobalCPC.IsExternalPossible)
            {
                available.Add(EnginesSettings.EEngine.ExternalPlayer);
            }
            _Engines = available.ToArray();

            // UsedEngine is taken as-is even if it is not among _Engines; GetValue still shows its
            // caption.
            _Current = EnginesSettings.UsedEngine;
            CreateView(context);
            SetMinWidthID(ESetMinWidthIDParam.TextBoxWidth);
        }

        public EnginesSettings.EEngine GetCurrentMode()
        {
            return _Current;
        }

        /// <summary>
        /// Compares the UI text with the caption of each available engine. Text that matches none
        /// of them yields EnginesSettings' fallback engine rather than keeping _Current.
        /// </summary>
        private EnginesSettings.EEngine GetCurrentModeFromText()
        {
            string val = GetValueFromUI();
            foreach (EnginesSettings.EEngine it in _Engines)
            {
                if (PlaybackModesConsts.GetEngineCaption(it) == val)
                {
                    return it;
                }
            }
            return EnginesSettings.GetDefaultEngineIfProgDVBEngineNotPossible();
        }

        public override void OnChanged(string v)
        {
            _Current = GetCurrentModeFromText();
            // The tooltip depends on _Current, so it must be refreshed after _Current changes.
            UpdateTooltip();

            if (ValueChanged != null)
            {
                ValueChanged(GetCurrentMode());
            }
        }
        protected override string GetValue()
        {
            return PlaybackModesConsts.GetEngineCaption(_Current);
        }

        protected override string GetValueName()
        {
            return "Options_Engine";
        }

        protected override string GetCaption()
        {
            return TALSALIA.Loc.g.GetString("Engine");
        }

        /// <summary>
        /// LibVLC, and any other engine without a case, gets an empty tooltip.
        /// </summary>
        protected override string GetToolTip()
        {
            switch (_Current)
            {
                case EnginesSettings.EEngine.ExoPlayer:
                    return TALSALIA.Loc.g.GetString("ExoPlayer tooltip");
                case EnginesSettings.EEngine.ProgDVBEngine:
                    return TALSALIA.Loc.g.GetString("ProgEngine tooltipn1");
                case EnginesSettings.EEngine.MediaPlayer:
                    return TALSALIA.Loc.g.GetString("MediaPlayer tooltip");
                case EnginesSettings.EEngine.ExternalPlayer:
                    return TALSALIA.Loc.g.GetString("ExternalPlayer tooltip");
            }
            return "";
        }

        /// <summary>
        /// Entries follow the order of _Engines; current is left unchanged when currentValue
        /// matches no caption.
        /// </summary>
        public override void OpenPopupMenuHelper(string currentValue, System.Collections.Generic.List<string> list, ref int current)
        {
            foreach (EnginesSettings.EEngine key in _Engines)
            {
                string caption = PlaybackModesConsts.GetEngineCaption(key);
                if (caption == currentValue)
                {
                    current = list.Count;
                }
                list.Add(caption);
            }
        }

        #endregion
    }
}
