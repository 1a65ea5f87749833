/*
 * Shows one equalizer band control per frequency that the engine's equalizer reports, as
 * equal-width columns of this grid. Init builds the columns and bands, then calls UpdateValues,
 * which copies the engine's current levels and level range into the bands. When a remote control
 * is present, the first and last bands catch Left and Right presses and hand focus back to the
 * owner. SaveUserValues reads the bands back, in column order, into the user preset option.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Maui.Controls;
using PriroRel.MyViews;
using PriroRel.MyViews.Helpers;
using UIC.AppWindows;
using UIC.Helpers;
using UIC.Managers;


namespace PriroRel.RightSideForms.Equalizer
{
    class EqualizerBandsPanel : Grid
    {
        /// <summary>
        /// Owner that receives focus when it leaves the bands; it is null until Init runs, and the
        /// edge key handlers call it.
        /// </summary>
        IEqualizerIternalApi _Owner = null;
        UIC.AppWindows.AppWindow OwnerAppWindow;

        public EqualizerBandsPanel(UIC.AppWindows.AppWindow wnd)
        {
            OwnerAppWindow = wnd;
            SizeChanged += (object sender, EventArgs e) =>
            {
                OnLayoutChange();
            };
        }

        /// <summary>
        /// Band views in column order; index i matches frequency bfs[i] in Init and level
        /// bandLevels[i] in UpdateValues.
        /// </summary>
        List<PriroRel.MyViews.EqBandView> _Bands = new List<PriroRel.MyViews.EqBandView>();

        /// <summary>
        /// Sets column spacing to a tenth of the per-band width, capped at 80. For example, width
        /// 500 with padding 10 on each side and 6 bands gives 480 / 6 = 80, so spacing is 8; width
        /// 1000 gives about 163, which is capped to 80, so spacing is still 8.
        /// </summary>
        private void OnLayoutChange()
        {
            // Before any band exists or before the first layout pass, there is nothing to space.
            if (_Bands.Count == 0) return;
            if (Width <= 0) return;
            double bandsWidth = (Width - Padding.Left - Padding.Right) / _Bands.Count;

            bandsWidth = Math.Min(80, bandsWidth);

            ColumnSpacing = bandsWidth / 10;
        }
        public void FocusOnFirstBand()
        {
            if (_Bands.Count > 0)
            {
                (OwnerAppWindow as PriroRel.FtvAppWindows.AppWindowForms).FocusManager.DoRequestFocus(_Bands[0]);
            }
        }
        public void Init(IEqualizerIternalApi own)
        {
            _Owner = own;
            bool bFakeInstance;
            // The fake-instance flag is ignored here; only a null result skips building the bands.
            BaseEngine.IEqualizerImplementation eqImpl = TALSALIA.Engines.Main.GetEqualizer(false, out bFakeInstance);
            ColumnDefinitions.Clear();
            if (eqImpl != null)
            {
                List<int> bfs = eqImpl.GetBandsFreq();
                if (bfs != null)
                {
                    // The band index is passed to each EqBandView as a short, so the count is
                    // narrowed to match.
                    short nBandsCount = (short)bfs.Count;

                    for (short i = 0; i < nBandsCount; i++)
                    {
                        ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                        EqBandView ebv = new PriroRel.MyViews.EqBandView(bfs[i], own, i, OwnerAppWindow);
                        ebv.VerticalOptions = LayoutOptions.FillAndExpand;
                        ebv.IsVisible = true;
                        ebv.Margin = new Thickness(0, UIC.Dimentions.VerticalGroupsDiv, 0, UIC.Dimentions.LeftRightBorder);

                        FrameworkConverter.GridAdd(this, ebv, i, 0);
                        _Bands.Add(ebv);
                    }
                    // Edge handlers are attached only when a remote control is present; with a
                    // pointer there is no focus to hand off.
                    if ((UIC.Managers.InputTypeManager.bRcPressent) && _Bands.Count > 0)
                    {
                        _Bands[0]._FormsMyControlHelper.MyKeyPress += FirstBandMyKeyPress;
                        _Bands[_Bands.Count - 1]._FormsMyControlHelper.MyKeyPress += LastBandMyKeyPress;
                    }
                    // Spacing is applied now because a SizeChanged that fired earlier found no
                    // bands and returned early.
                    OnLayoutChange();
                    if (_Bands.Count > 0) UpdateValues(own);
                }
            }
        }

        /// <summary>
        /// Every Left press on the first band is marked handled, including repeats and key-up. Only
        /// the initial key-down plays a sound and moves focus out of the bands, so holding the key
        /// does not keep re-triggering it.
        /// </summary>
        public void FirstBandMyKeyPress(object sender, UIC.Helpers.UICKeyEventArgs args, ref bool handled)
        {
            if (args.Key == UIC.Actions.MyKeycode.DpadLeft)
            {
                if ((args.RepeatCount0ForFirst == 0) && args.bIsDown)
                {
                    UIC.PlatformDepended.API.UiSounds.PlayLeft();
                    _Owner.IEqualizerIternalApi_FocusFromBands(false);
                }
                handled = true;
            }
        }
        /// <summary>
        /// Every Right press on the last band is marked handled. Unlike the first band, each
        /// key-down, including repeats, asks the owner to move focus out.
        /// </summary>
        public void LastBandMyKeyPress(object sender, UIC.Helpers.UICKeyEventArgs args, ref bool handled)
        {
            if (args.Key == UIC.Actions.MyKeycode.DpadRight)
            {
                if (args.bIsDown)
                {
                    UIC.PlatformDepended.API.UiSounds.PlayLeft();
                    _Owner.IEqualizerIternalApi_FocusFromBands(true);
                }
                handled = true;
            }
        }


        public void OnDestroy()
        {
        }

        /// <summary>
        /// If the engine has levels but no bands have been built yet, Init runs first, and it calls
        /// back here once the bands exist. When the level list is missing or its length differs
        /// from the band count, each band is set to 0 in the range -1..1. Otherwise each band gets
        /// its own level together with the engine's minimum and maximum, converted to float.
        /// </summary>
        public void UpdateValues(IEqualizerIternalApi own)
        {
            short minBandLevel = 0;
            short maxBandLevel = 0;
            List<short> bandLevels = null;
            bool bFakeInstance;
            BaseEngine.IEqualizerImplementation eqImpl = TALSALIA.Engines.Main.GetEqualizer(false, out bFakeInstance);
            if (eqImpl != null)
            {
                bandLevels = eqImpl.GetBandsValues(out minBandLevel, out maxBandLevel);
            }
            if (bandLevels != null && _Bands.Count == 0)
            {
                Init(own);
            }
            if ((bandLevels == null) || bandLevels.Count != _Bands.Count)
            {
                for (int i = 0; i < _Bands.Count; i++) _Bands[i].SetValue(0, -1, 1);
            }
            else
            {
                float subminus = minBandLevel;
                float maxLevel = maxBandLevel;

                for (int i = 0; i < _Bands.Count; i++)
                {
                    _Bands[i].SetValue(bandLevels[i], subminus, maxLevel);
                }
            }
        }
        /// <summary>
        /// Values are refreshed only when the panel is being shown; with a remote control present,
        /// the first band takes focus either way.
        /// </summary>
        public void Show(IEqualizerIternalApi own, bool v)
        {
            IsVisible = v;
            if (v) UpdateValues(own);
            if (UIC.Managers.InputTypeManager.bRcPressent)
            {
                if (_Bands.Count > 0) _Bands[0].Focus();
            }
        }

        /// <summary>
        /// The preset stores one short per band in column order, so it lines up with bandLevels by
        /// index.
        /// </summary>
        public void SaveUserValues()
        {
            List<short> v = new List<short>();
            foreach (PriroRel.MyViews.EqBandView b in _Bands) v.Add(b.GetValue());
            UIC.Options.UserPresetValues = v;
        }

        /// <summary>
        /// The two edge keys move focus to the first or last band; with no bands they do nothing.
        /// </summary>
        public void DoLeftKey()
        {
            if (_Bands.Count > 0) _Bands[0].Focus();
        }
        public void DoRightKey()
        {
            if (_Bands.Count > 0) _Bands[_Bands.Count - 1].Focus();
        }
    }
}
