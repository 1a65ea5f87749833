/*
 * A set of options-dialog checkbox models, most of which mirror one boolean setting held in a
 * static settings store. GetValue reads the stored value to show it, GetCaption supplies a
 * localized label, and OnOK compares the checkbox with the store, writes back only on a difference
 * and reports NoChanged, Changed or ChangedNeedRefreshChannel. A few models act before OK: some
 * write the setting or update linked controls in OnChanged2, and those models keep a value
 * captured at construction as the baseline for OnOK. Several models also offer UpdateValue, which
 * loads the checkbox from a given AllSettings object instead of the live EnginesSettings.
 */
using System;
using System.Linq;
using System.Text;
using TALSALIA.Engines.Settings;
using Loc = TALSALIA.Loc;
using UIC.DialogPanels;
using UIC.UIElementModels.CheckBox;
using UIC.UIElementModels.NumberUpDownPanel;
using UIC.OptionsElements;
using System.Timers;
using static TALSALIA.PlatformDepended;
using UIC.AppWindows;
using UIC.Managers;
using TALSALIA.Managers;

namespace UIC.UIElementModels.CheckBox
{
    /// <summary>
    /// This model is disabled in its constructor unless the used engine is the ProgDVBEngine value.
    /// It also drives an optional transparency scale so that the scale is enabled only while the
    /// rectangle is checked.
    /// </summary>
    class SubtitlesBackRect : BaseModel
    {
        /// <summary>
        /// The panel that creates both controls assigns this field; while it is null, toggling the
        /// checkbox affects nothing else.
        /// </summary>
        public SubtitlesBackTransparencyScale _SubtitlesBackTransparencyScale = null;

        public SubtitlesBackRect(BaseDlgPanel context)
            : base(context)
        {
            if (TALSALIA.Engines.Settings.EnginesSettings.UsedEngine != TALSALIA.Engines.Settings.EnginesSettings.EEngine.ProgDVBEngine)
                SetEnabled(false);
        }

        public override void OnChanged2(bool v)
        {
            base.OnChanged2(v);
            if (_SubtitlesBackTransparencyScale != null)
                _SubtitlesBackTransparencyScale.Enable(v);
        }


        /// <summary>
        /// On a real change, this also raises AVSettings.g_OptionsHelperChanged and requests a
        /// channel refresh; when the value is unchanged, neither the setting nor the flag is
        /// touched.
        /// </summary>
        public override EApplyDialogResult OnOK()
        {
            bool value = GetValueFromUI();
            if (value != AVSettings.bSubtititlesBackRect)
            {
                AVSettings.bSubtititlesBackRect = value;
                AVSettings.g_OptionsHelperChanged = true;
                return EApplyDialogResult.ChangedNeedRefreshChannel;
            }

            return EApplyDialogResult.NoChanged;
        }


        protected override bool GetValue()
        {
            return AVSettings.bSubtititlesBackRect;
        }

        protected override string GetValueName()
        {
            return "Options_SubsBlackRect";
        }

        protected override string GetCaption()
        {
            return Loc.g.GetString("Rectangular background");
        }
    }

    class OpenGLRenderer : BaseModel
    {
        public OpenGLRenderer(BaseDlgPanel context)
            : base(context)
        {
        }

        /// <summary>
        /// The comparison comes first so that a channel refresh is requested only when the renderer
        /// choice actually flips.
        /// </summary>
        public override EApplyDialogResult OnOK()
        {
            if (VideoOptionsManager.bUseOpenGl == GetValueFromUI())
                return EApplyDialogResult.NoChanged;

            VideoOptionsManager.bUseOpenGl = GetValueFromUI();
            return EApplyDialogResult.ChangedNeedRefreshChannel;
        }

        protected override bool GetValue()
        {
            return VideoOptionsManager.bUseOpenGl;
        }

        protected override string GetValueName()
        {
            return "Options_OpenGL";
        }

        protected override string GetCaption()
        {
            return Loc.g.GetString("Use OpenGL renderer");
        }

        protected override string GetToolTip()
        {
            return Loc.g.GetString("OpenGL renderer tooltip");
        }
    }


    class VideoRendererX32 : BaseModel
    {
        public VideoRendererX32(BaseDlgPanel context)
            : base(context)
        {
        }

        /// <summary>
        /// As with the OpenGL option, the channel is refreshed only when the stored 32 bpp mode
        /// differs from the checkbox.
        /// </summary>
        public override EApplyDialogResult OnOK()
        {
            if (EnginesSettings.VideoRenderer32bppMode == GetValueFromUI())
                return EApplyDialogResult.NoChanged;
            EnginesSettings.VideoRenderer32bppMode = GetValueFromUI();
            return EApplyDialogResult.ChangedNeedRefreshChannel;
        }

        protected override bool GetValue()
        {
            return EnginesSettings.VideoRenderer32bppMode;
        }

        protected override string GetValueName()
        {
            return "Options_VideoRendererX32";
        }

        protected override string GetCaption()
        {
            return Loc.g.GetString("32 BPP Video renderer");
        }

        protected override string GetToolTip()
        {
            return Loc.g.GetString("Only for FFmpeg and MediaCodec modes");
        }
    }


    class AndroidMediaStoreMode : BaseModel
    {
        public AndroidMediaStoreMode(BaseDlgPanel context)
            : base(context)
        {
        }

        /// <summary>
        /// This shows the value from the passed settings object, while OnOK and IsChanged still
        /// compare against the live EnginesSettings.Record. A loaded value that differs from the
        /// live one therefore counts as a change on OK.
        /// </summary>
        public void UpdateValue(AllSettings s)
        {
            SetValue(s.Record.m_AndroidMediaStoreMode);
        }

        /// <summary>
        /// This returns Changed rather than ChangedNeedRefreshChannel, so applying this option does
        /// not ask for the channel to be reopened.
        /// </summary>
        public override EApplyDialogResult OnOK()
        {
            if (!IsChanged())
                return EApplyDialogResult.NoChanged;

            EnginesSettings.Record.m_AndroidMediaStoreMode = GetValueFromUI();

            return EApplyDialogResult.Changed;
        }

        /// <summary>
        /// The comparison is against the live record, so it is true exactly when OnOK would write
        /// something.
        /// </summary>
        public bool IsChanged()
        {
            return EnginesSettings.Record.m_AndroidMediaStoreMode != GetValueFromUI();
        }


        protected override bool GetValue()
        {
            return EnginesSettings.Record.m_AndroidMediaStoreMode;
        }

        protected override string GetValueName()
        {
            return "Options_MediaStore";
        }

        protected override string GetCaption()
        {
            return "MediaStore";
        }
    }






    class AndroidUseExternalDialog : BaseModel
    {
        /// <summary>
        /// This holds the setting as it was when the model was created. Because OnChanged2 writes
        /// each toggle straight into the record, this captured value is the only baseline IsChanged
        /// has left.
        /// </summary>
        bool _OldValue = EnginesSettings.Record.m_AndroidUseExternalDialog;

        public AndroidUseExternalDialog(BaseDlgPanel context)
            : base(context)
        {
        }

        public void UpdateValue(AllSettings s)
        {
            SetValue(s.Record.m_AndroidUseExternalDialog);
        }

        public override EApplyDialogResult OnOK()
        {
            if (!IsChanged())
                return EApplyDialogResult.NoChanged;

            EnginesSettings.Record.m_AndroidUseExternalDialog = GetValueFromUI();

            return EApplyDialogResult.Changed;
        }

        /// <summary>
        /// The comparison is with the construction-time value, not the checkbox. For example, if
        /// the setting starts false and is toggled on, it reports true; if it is toggled on and
        /// back off, it reports false and OnOK returns NoChanged.
        /// </summary>
        public bool IsChanged()
        {
            return EnginesSettings.Record.m_AndroidUseExternalDialog != _OldValue;
        }


        protected override bool GetValue()
        {
            return EnginesSettings.Record.m_AndroidUseExternalDialog;
        }

        protected override string GetValueName()
        {
            return "ExtDialog";
        }

        protected override string GetCaption()
        {
            return Loc.g.GetString("Use external dialog");
        }

        /// <summary>
        /// The record follows the checkbox on every toggle, before OK is pressed; OnOK's write then
        /// only repeats the same value.
        /// </summary>
        public override void OnChanged2(bool v)
        {
            base.OnChanged2(v);
            EnginesSettings.Record.m_AndroidUseExternalDialog = v;
        }
    }


    class RecordAllStream : BaseModel
    {
        public RecordAllStream(BaseDlgPanel context)
            : base(context)
        {
        }

        /// <summary>
        /// This loads the checkbox from the given settings object, while OnOK compares with and
        /// writes to the live EnginesSettings.Record.
        /// </summary>
        public void UpdateValue(AllSettings s)
        {
            SetValue(s.Record.m_bAllAudioStreams);
        }

        public override EApplyDialogResult OnOK()
        {
            if (EnginesSettings.Record.m_bAllAudioStreams == GetValueFromUI())
                return EApplyDialogResult.NoChanged;

            EnginesSettings.Record.m_bAllAudioStreams = GetValueFromUI();

            return EApplyDialogResult.Changed;
        }

        protected override bool GetValue()
        {
            return EnginesSettings.Record.m_bAllAudioStreams;
        }

        protected override string GetValueName()
        {
            return "Options_RecordAll";
        }

        protected override string GetCaption()
        {
            return Loc.g.GetString("Record all");
        }
    }


    /// <summary>
    /// The timeshift option's flag lives in EnginesSettings.TimeShift, and a change to it asks for
    /// a channel refresh.
    /// </summary>
    class TimeshiftEvenIfArchive : BaseModel
    {
        public TimeshiftEvenIfArchive(BaseDlgPanel context)
            : base(context)
        {
        }


        public override EApplyDialogResult OnOK()
        {
            if (EnginesSettings.TimeShift.m_bUseTimershitEventIfArchive == GetValueFromUI())
                return EApplyDialogResult.NoChanged;

            EnginesSettings.TimeShift.m_bUseTimershitEventIfArchive = GetValueFromUI();

            return EApplyDialogResult.ChangedNeedRefreshChannel;
        }




        /// <summary>
        /// This reads from the passed settings object, so a differing value here becomes a change
        /// when OnOK compares it with the live timeshift settings.
        /// </summary>
        public void UpdateValue(TALSALIA.Engines.Settings.AllSettings s)
        {
            SetValue(s.TimeShift.m_bUseTimershitEventIfArchive);
        }

        protected override bool GetValue()
        {
            return EnginesSettings.TimeShift.m_bUseTimershitEventIfArchive;
        }

        protected override string GetValueName()
        {
            return "Options_TimeshiftEVA";
        }

        protected override string GetCaption()
        {
            return Loc.g.GetString("Timeshift even if archive");
        }
    }

    class TimeshiftForAllMux : BaseModel
    {
        public TimeshiftForAllMux(BaseDlgPanel context)
            : base(context)
        {
        }


        /// <summary>
        /// The checkbox maps to m_TsMode: checked means AllChannels and unchecked means
        /// CurrentOnly. If the stored mode is any value other than AllChannels, the checkbox reads
        /// unchecked, and an unchecked box leaves that mode as it is because the comparison sees no
        /// change. Only a flip writes CurrentOnly or AllChannels.
        /// </summary>
        public override EApplyDialogResult OnOK()
        {
            if ((EnginesSettings.TimeShift.m_TsMode == BaseEngine.ETimeShiftMode.AllChannels) == GetValueFromUI())
                return EApplyDialogResult.NoChanged;

            EnginesSettings.TimeShift.m_TsMode = GetValueFromUI() ? BaseEngine.ETimeShiftMode.AllChannels : BaseEngine.ETimeShiftMode.CurrentOnly;

            return EApplyDialogResult.ChangedNeedRefreshChannel;
        }


        /// <summary>
        /// This applies the same mapping as GetValue, but to the passed settings object instead of
        /// the live EnginesSettings.
        /// </summary>
        public void UpdateValue(AllSettings s)
        {
            SetValue(s.TimeShift.m_TsMode == BaseEngine.ETimeShiftMode.AllChannels);
        }

        protected override bool GetValue()
        {
            return EnginesSettings.TimeShift.m_TsMode == BaseEngine.ETimeShiftMode.AllChannels;
        }

        protected override string GetValueName()
        {
            return "Options_TimeshiftAllS";
        }

        protected override string GetCaption()
        {
            return Loc.g.GetString("Timeshift all");
        }
    }



    /// <summary>
    /// This is a plain mirror of Options.bMultiWindow; a change reports Changed without a channel
    /// refresh.
    /// </summary>
    class MultiWindow : BaseModel
    {
        public MultiWindow(BaseDlgPanel context)
            : base(context)
        {
        }

        public override EApplyDialogResult OnOK()
        {
            if (Options.bMultiWindow == GetValueFromUI())
                return EApplyDialogResult.NoChanged;

            Options.bMultiWindow = GetValueFromUI();

            return EApplyDialogResult.Changed;
        }

        protected override bool GetValue()
        {
            return Options.bMultiWindow;
        }

        protected override string GetValueName()
        {
            return "MultiWindow";
        }

        protected override string GetCaption()
        {
            return Loc.g.GetString("Multi-window");
        }
    }

    /// <summary>
    /// This mirrors Options.bShowAppMenuHeader and follows the usual pattern of comparing, writing
    /// on difference, and reporting Changed.
    /// </summary>
    class AppHeaderMainMenu : BaseModel
    {
        public AppHeaderMainMenu(BaseDlgPanel context)
            : base(context)
        {
        }

        public override EApplyDialogResult OnOK()
        {
            if (Options.bShowAppMenuHeader == GetValueFromUI())
                return EApplyDialogResult.NoChanged;

            Options.bShowAppMenuHeader = GetValueFromUI();

            return EApplyDialogResult.Changed;
        }

        protected override bool GetValue()
        {
            return Options.bShowAppMenuHeader;
        }

        protected override string GetValueName()
        {
            return "MainMenu";
        }

        protected override string GetCaption()
        {
            return Loc.g.GetString("App header menu");
        }
    }

    class StartAppAfterBoot : BaseModel
    {
        public StartAppAfterBoot(BaseDlgPanel context)
            : base(context)
        {
        }

        /// <summary>
        /// The option is stored first and then passed to
        /// SystemFunctions.SetStartApplicationAfterBoot, so the system call gets the new value. The
        /// call is skipped entirely when the checkbox matches the stored option.
        /// </summary>
        public override EApplyDialogResult OnOK()
        {
            if (Options.bStartApplicationAfterBoot == GetValueFromUI())
                return EApplyDialogResult.NoChanged;

            Options.bStartApplicationAfterBoot = GetValueFromUI();
            SystemFunctions.SetStartApplicationAfterBoot(Options.bStartApplicationAfterBoot);

            return EApplyDialogResult.Changed;
        }

        protected override bool GetValue()
        {
            return Options.bStartApplicationAfterBoot;
        }

        protected override string GetValueName()
        {
            return "OptionsStartAppAfterBoot";
        }

        protected override string GetCaption()
        {
            return Loc.g.GetString("Start application after boot");
        }
    }



    /// <summary>
    /// This mirrors Options.bLeftKeyForBack; it has no side effects beyond storing the flag.
    /// </summary>
    class LeftKeyForBack : BaseModel
    {
        public LeftKeyForBack(BaseDlgPanel context)
            : base(context)
        {
        }

        public override EApplyDialogResult OnOK()
        {
            if (Options.bLeftKeyForBack == GetValueFromUI())
                return EApplyDialogResult.NoChanged;

            Options.bLeftKeyForBack = GetValueFromUI();

            return EApplyDialogResult.Changed;
        }

        protected override bool GetValue()
        {
            return Options.bLeftKeyForBack;
        }

        protected override string GetValueName()
        {
            return "Options_bLeftKeyForBack";
        }

        protected override string GetCaption()
        {
            return Loc.g.GetString("Left for back from folder");
        }
    }

    /// <summary>
    /// This mirrors Options.bRightChannelDescriptioPanel, whose name differs from the class name;
    /// GetValue and OnOK both use that same field.
    /// </summary>
    class RightKeyForGuide : BaseModel
    {
        public RightKeyForGuide(BaseDlgPanel context)
            : base(context)
        {
        }

        public override EApplyDialogResult OnOK()
        {
            if (Options.bRightChannelDescriptioPanel == GetValueFromUI())
                return EApplyDialogResult.NoChanged;

            Options.bRightChannelDescriptioPanel = GetValueFromUI();

            return EApplyDialogResult.Changed;
        }

        protected override bool GetValue()
        {
            return Options.bRightChannelDescriptioPanel;
        }

        protected override string GetValueName()
        {
            return "Options_bRightForGuide";
        }

        protected override string GetCaption()
        {
            return Loc.g.GetString("Right for show guide");
        }
    }





    class CloseListAfterSetChannel : BaseModel
    {
        public CloseListAfterSetChannel(BaseDlgPanel context)
            : base(context)
        {
        }

        /// <summary>
        /// The checkbox maps to an enum: checked means Close and unchecked means NoClose. A stored
        /// mode other than Close reads as unchecked and is kept while the box stays unchecked,
        /// because the comparison sees no change.
        /// </summary>
        public override EApplyDialogResult OnOK()
        {
            if ((Options.CloseListAfterSetChannel == Options.ECloseListAfterSetChannelMode.Close) == GetValueFromUI())
                return EApplyDialogResult.NoChanged;

            Options.CloseListAfterSetChannel = GetValueFromUI() ? Options.ECloseListAfterSetChannelMode.Close : Options.ECloseListAfterSetChannelMode.NoClose;

            return EApplyDialogResult.Changed;
        }

        protected override bool GetValue()
        {
            return Options.CloseListAfterSetChannel == Options.ECloseListAfterSetChannelMode.Close;
        }

        protected override string GetValueName()
        {
            return "Options_bCloseListAfterSetCH";
        }

        protected override string GetCaption()
        {
            return Loc.g.GetString("Close list after open channel");
        }
    }




    class DoubleClickVolumeButtonsToSwitch : BaseModel
    {
        public DoubleClickVolumeButtonsToSwitch(BaseDlgPanel context)
            : base(context)
        {
        }

        public override EApplyDialogResult OnOK()
        {
            if (Options.bDoubleClickVolumeButtonsToSwitch == GetValueFromUI())
                return EApplyDialogResult.NoChanged;

            Options.bDoubleClickVolumeButtonsToSwitch = GetValueFromUI();

            return EApplyDialogResult.Changed;
        }

        protected override bool GetValue()
        {
            return Options.bDoubleClickVolumeButtonsToSwitch;
        }

        protected override string GetValueName()
        {
            return "Options_DblVolume";
        }

        protected override string GetCaption()
        {
            return Loc.g.GetString("Double click volume buttons to switch");
        }
    }

    /// <summary>
    /// The flag lives in InputTypeManager rather than Options; it is read for display and written
    /// back on OK only when it differs.
    /// </summary>
    class RemoteControlOptions : BaseModel
    {
        public RemoteControlOptions(BaseDlgPanel context)
            : base(context)
        {
        }

        public override EApplyDialogResult OnOK()
        {
            if (InputTypeManager.bRcPressent == GetValueFromUI())
                return EApplyDialogResult.NoChanged;

            InputTypeManager.bRcPressent = GetValueFromUI();

            return EApplyDialogResult.Changed;
        }

        protected override bool GetValue()
        {
            return InputTypeManager.bRcPressent;
        }

        protected override string GetValueName()
        {
            return "Options_RemoteControl";
        }

        protected override string GetCaption()
        {
            return Loc.g.GetString("UseRemoteControlLabel");
        }
    }

    /// <summary>
    /// This is the touch counterpart of RemoteControlOptions and uses
    /// InputTypeManager.bTouchPressent in the same compare-then-write way.
    /// </summary>
    class TouchControlOptions : BaseModel
    {
        public TouchControlOptions(BaseDlgPanel context)
            : base(context)
        {
        }

        public override EApplyDialogResult OnOK()
        {
            if (InputTypeManager.bTouchPressent == GetValueFromUI())
                return EApplyDialogResult.NoChanged;

            InputTypeManager.bTouchPressent = GetValueFromUI();

            return EApplyDialogResult.Changed;
        }

        protected override bool GetValue()
        {
            return InputTypeManager.bTouchPressent;
        }

        protected override string GetValueName()
        {
            return "Options_TouchControl";
        }

        protected override string GetCaption()
        {
            return Loc.g.GetString("UseTouchControlLabel");
        }
    }

    /// <summary>
    /// This mirrors Options.bCyclicMoving and reports Changed when the checkbox and the stored flag
    /// differ.
    /// </summary>
    class CyclicMoving : BaseModel
    {
        public CyclicMoving(BaseDlgPanel context)
            : base(context)
        {
        }

        public override EApplyDialogResult OnOK()
        {
            if (Options.bCyclicMoving == GetValueFromUI())
                return EApplyDialogResult.NoChanged;

            Options.bCyclicMoving = GetValueFromUI();

            return EApplyDialogResult.Changed;
        }

        protected override bool GetValue()
        {
            return Options.bCyclicMoving;
        }

        protected override string GetValueName()
        {
            return "Options_bCyclicMoving";
        }

        protected override string GetCaption()
        {
            return Loc.g.GetString("CyclicMovingLabel");
        }
    }
    /// <summary>
    /// This mirrors Options.bNextChannelByUpKey with the usual compare, write and report-Changed
    /// steps.
    /// </summary>
    class NextChannelByUpKey : BaseModel
    {
        public NextChannelByUpKey(BaseDlgPanel context)
            : base(context)
        {
        }

        public override EApplyDialogResult OnOK()
        {
            if (Options.bNextChannelByUpKey == GetValueFromUI())
                return EApplyDialogResult.NoChanged;

            Options.bNextChannelByUpKey = GetValueFromUI();

            return EApplyDialogResult.Changed;
        }

        protected override bool GetValue()
        {
            return Options.bNextChannelByUpKey;
        }

        protected override string GetValueName()
        {
            return "Options_bCyclicMoving";
        }

        protected override string GetCaption()
        {
            return Loc.g.GetString("NextChannelByUpKey");
        }
    }


    class HiContrastFocusOptions : BaseModel
    {
        /// <summary>
        /// This is captured when the model is created. OnChanged2 has already written every toggle
        /// into Options.bHiContrastFocus, so OnOK must compare against this value to detect a net
        /// change.
        /// </summary>
        bool _OldValue = Options.bHiContrastFocus;

        public HiContrastFocusOptions(BaseDlgPanel context)
            : base(context)
        {
        }

        /// <summary>
        /// OnOK writes the setting again, although OnChanged2 has already applied it. The result is
        /// Changed only if the final checkbox differs from the value at construction.
        /// </summary>
        public override EApplyDialogResult OnOK()
        {
            if (_OldValue == GetValueFromUI())
                return EApplyDialogResult.NoChanged;

            Options.bHiContrastFocus = GetValueFromUI();

            return EApplyDialogResult.Changed;
        }

        /// <summary>
        /// The setting takes effect at once. The new value is stored, and reapplying skin and theme
        /// is queued through Sync.UIRunAsync, so the cursor style updates while the dialog is still
        /// open.
        /// </summary>
        public override void OnChanged2(bool v)
        {
            base.OnChanged2(v);

            Options.bHiContrastFocus = v;
            Sync.UIRunAsync(() =>
            {
                AppWindowsManager._m.ApplySkinAndTheme();
            });
        }


        protected override bool GetValue()
        {
            return Options.bHiContrastFocus;
        }

        protected override string GetValueName()
        {
            return "Options_bHiContrastFocus";
        }

        protected override string GetCaption()
        {
            return Loc.g.GetString("High visible cursor");
        }
    }

    /// <summary>
    /// Options.RightMenuMode is a plain boolean, so the checkbox value is stored directly without
    /// mapping.
    /// </summary>
    class RightMenuOptions : BaseModel
    {

        public RightMenuOptions(BaseDlgPanel context)
            : base(context)
        {
        }

        public override EApplyDialogResult OnOK()
        {
            if (Options.RightMenuMode == GetValueFromUI())
                return EApplyDialogResult.NoChanged;

            Options.RightMenuMode = GetValueFromUI();

            return EApplyDialogResult.Changed;
        }

        protected override bool GetValue()
        {
            return Options.RightMenuMode;
        }

        protected override string GetValueName()
        {
            return "Options_RightMenuMode";
        }

        protected override string GetCaption()
        {
            return Loc.g.GetString("RightMenuLabel");
        }
    }

    /// <summary>
    /// This mirrors Options.Is24HTimeFormat; a change reports Changed without a channel refresh.
    /// </summary>
    class Is24HTimeFormatOptions : BaseModel
    {
        public Is24HTimeFormatOptions(BaseDlgPanel context)
            : base(context)
        {
        }

        public override EApplyDialogResult OnOK()
        {
            if (Options.Is24HTimeFormat == GetValueFromUI())
                return EApplyDialogResult.NoChanged;

            Options.Is24HTimeFormat = GetValueFromUI();

            return EApplyDialogResult.Changed;
        }

        protected override bool GetValue()
        {
            return Options.Is24HTimeFormat;
        }

        protected override string GetValueName()
        {
            return "Options_24HTime";
        }

        protected override string GetCaption()
        {
            return Loc.g.GetString("24HTimeFormatLabel");
        }
    }
    /// <summary>
    /// The state is held in AnimationManager.IsEnabled rather than Options; it is written back only
    /// on a difference.
    /// </summary>
    class AnimationOptions : BaseModel
    {
        public AnimationOptions(BaseDlgPanel context)
           : base(context)
        {
        }

        public override EApplyDialogResult OnOK()
        {
            if (AnimationManager.IsEnabled == GetValueFromUI())
                return EApplyDialogResult.NoChanged;

            AnimationManager.IsEnabled = GetValueFromUI();

            return EApplyDialogResult.Changed;
        }

        protected override bool GetValue()
        {
            return AnimationManager.IsEnabled;
        }

        protected override string GetValueName()
        {
            return "Options_Animation";
        }

        protected override string GetCaption()
        {
            return Loc.g.GetString("Animation");
        }
    }

    class TopmostOptions : BaseModel
    {
        public TopmostOptions(BaseDlgPanel context)
           : base(context)
        {
        }

        /// <summary>
        /// This never assigns TopMostOptions.bTopmost itself. On a difference, it passes the new
        /// value to the owning window's platform API through _Context and reports Changed.
        /// </summary>
        public override EApplyDialogResult OnOK()
        {
            bool v = GetValueFromUI();
            if (v != TopMostOptions.bTopmost)
            {
                _Context.OwnerAppWindow.PlatformDependedWindowApi.IAppMainWindow_SetTopmost(v);
                return EApplyDialogResult.Changed;
            }

            return EApplyDialogResult.NoChanged;
        }

        protected override bool GetValue()
        {
            return TopMostOptions.bTopmost;
        }

        protected override string GetValueName()
        {
            return "Options_Topmost";
        }

        protected override string GetCaption()
        {
            return Loc.g.GetString("Topmost");
        }
    }

    /// <summary>
    /// This mirrors Options.bAlwaysToShowTime using the standard compare-then-write OnOK.
    /// </summary>
    class AlwaysToShowTime : BaseModel
    {
        public AlwaysToShowTime(BaseDlgPanel context)
            : base(context)
        {
        }

        public override EApplyDialogResult OnOK()
        {
            if (Options.bAlwaysToShowTime == GetValueFromUI())
                return EApplyDialogResult.NoChanged;

            Options.bAlwaysToShowTime = GetValueFromUI();

            return EApplyDialogResult.Changed;
        }

        protected override bool GetValue()
        {
            return Options.bAlwaysToShowTime;
        }

        protected override string GetValueName()
        {
            return "Options_AlwaysToShowTime";
        }

        protected override string GetCaption()
        {
            return Loc.g.GetString("Always to show time");
        }
    }

    /// <summary>
    /// This mirrors Options.bMoreFormatInformation; the class name and the field name differ, but
    /// both refer to the same flag.
    /// </summary>
    class ChannelFormatInChannelInfo : BaseModel
    {
        public ChannelFormatInChannelInfo(BaseDlgPanel context)
            : base(context)
        {
        }

        public override EApplyDialogResult OnOK()
        {
            if (Options.bMoreFormatInformation == GetValueFromUI())
                return EApplyDialogResult.NoChanged;

            Options.bMoreFormatInformation = GetValueFromUI();

            return EApplyDialogResult.Changed;
        }

        protected override bool GetValue()
        {
            return Options.bMoreFormatInformation;
        }

        protected override string GetValueName()
        {
            return "Options_MoreFormat";
        }

        protected override string GetCaption()
        {
            return Loc.g.GetString("More format information");
        }
    }

    /// <summary>
    /// This mirrors Options.bShowChannelParameters and reports Changed only when the checkbox
    /// differs from it.
    /// </summary>
    class ShowChannelParamsOptions : BaseModel
    {
        public ShowChannelParamsOptions(BaseDlgPanel context)
            : base(context)
        {
        }

        public override EApplyDialogResult OnOK()
        {
            if (Options.bShowChannelParameters == GetValueFromUI())
                return EApplyDialogResult.NoChanged;

            Options.bShowChannelParameters = GetValueFromUI();

            return EApplyDialogResult.Changed;
        }

        protected override bool GetValue()
        {
            return Options.bShowChannelParameters;
        }

        protected override string GetValueName()
        {
            return "Options_ShowChannelParams";
        }

        protected override string GetCaption()
        {
            return Loc.g.GetString("ShowChannelParamsLabel");
        }
    }

    /// <summary>
    /// This mirrors Options.bShowGuideDescriptionInChannelList with the standard compare-then-write
    /// OnOK.
    /// </summary>
    class ShowChannelGuideDescrOption : BaseModel
    {
        public ShowChannelGuideDescrOption(BaseDlgPanel context)
            : base(context)
        {
        }

        public override EApplyDialogResult OnOK()
        {
            if (Options.bShowGuideDescriptionInChannelList == GetValueFromUI())
                return EApplyDialogResult.NoChanged;

            Options.bShowGuideDescriptionInChannelList = GetValueFromUI();

            return EApplyDialogResult.Changed;
        }

        protected override bool GetValue()
        {
            return Options.bShowGuideDescriptionInChannelList;
        }

        protected override string GetValueName()
        {
            return "Options_ChannelGuideDescr";
        }

        protected override string GetCaption()
        {
            return Loc.g.GetString("ShowChannelGuideDescr");
        }
    }

    /// <summary>
    /// The value is read and written through OwnerAppWindow, so the checkbox shows and changes the
    /// setting for the window that owns this dialog, not a single global flag.
    /// </summary>
    class ChListOnAllScreenOption : BaseModel
    {
        public ChListOnAllScreenOption(BaseDlgPanel context)
            : base(context)
        {
        }

        public override EApplyDialogResult OnOK()
        {
            if (Options.GetChListOnAllScreen(OwnerAppWindow) == GetValueFromUI())
                return EApplyDialogResult.NoChanged;

            Options.SetChListOnAllScreen(OwnerAppWindow, GetValueFromUI());

            return EApplyDialogResult.Changed;
        }

        protected override bool GetValue()
        {
            return Options.GetChListOnAllScreen(OwnerAppWindow);
        }

        protected override string GetValueName()
        {
            return "Options_ChListOnAllScreen";
        }

        protected override string GetCaption()
        {
            return Loc.g.GetString("ChList on all screen");
        }
    }
}
