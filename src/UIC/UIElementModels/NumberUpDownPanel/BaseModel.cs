/*
 * Holds an integer setting that is changed with left and right steps, and connects it to a
 * platform view made by UIElementModelsViewCreator. Derived classes supply the range, the step, an
 * optional lower border, a persistence key, a caption and a tooltip through virtual getters. They
 * react to user steps through OnChanged or through the OnLeftClick and OnRightClick hooks. Key
 * presses arrive in row_KeyPress2, which steps at once, or, in right-options mode on the Main
 * window, only after Enter has activated the row. Reads through GetValueFromUI and writes through
 * SetValue or SetValueAndOnChange clamp to the range.
 */
using System;
using UIC.DialogPanels;
using UIC.UIElementModels;

using UIC.Actions;
using UIC.Helpers;
using static UIC.PlatformDepended.API;

namespace UIC.UIElementModels.NumberUpDownPanel
{
    public class BaseModel: UIElementBaseModel
    {
        private INumberUpDownPanelView _View = null;

        public delegate void StringEventHandler(object sender, string text);
        public event StringEventHandler TextChanged;

        public virtual void OnTextChanged(string s)
        {
            if (TextChanged != null)
            {
                TextChanged(this, s);
            }
        }

        /// <summary>
        /// True outside right-options mode, or on any window whose class ID is not Main. In that
        /// case arrows step at once and Enter and Back are left unhandled.
        /// </summary>
        private bool IsAlways
        {
            get
            {
                return !_Context.bRightOptionsMode || (OwnerAppWindow.WindowClassID != AppWindows.MultiAppWindow.EWCID.Main);
            }
        }

        /// <summary>
        /// The virtual getters run here, during base construction, so overrides must not rely on
        /// anything a derived constructor body assigns.
        /// </summary>
        public BaseModel(BaseDlgPanel context, IGroup group)
            :base(context)
        {
            _View = UIElementModelsViewCreator.Factory.CreateNumberUpDownPanelView(group, this);
            // A value saved by OnSaveInstanceState under GetValueName takes priority over the live
            // setting, and GetValue is the fallback when the key is absent. The value reaches the
            // view unclamped; clamping happens when it is read back.
            int v = context.State == null ? GetValue() : context.State.GetInt(GetValueName(), GetValue());
            _View.SetValue( v);

            _View.SetToolTip(GetToolTip());
            UpdateCaption();

            
        }

        public override void OnChangeLocalization()
        {
            int v = _View.GetValue();
            _View.SetCaption(GetCaption(v));
            _View.SetToolTip(GetToolTip());
        }

        public override void OnSkinChanged()
        {
            _View.OnSkinChanged();
        }

        public void UpdateCaption()
        {
            int v = _View.GetValue();
            _View.SetCaption(GetCaption(v));
        }

        public void UpdateValue()
        {
            _View.SetValue(GetValue());
        }

        public override void SetVisible(bool v)
        {
            _View.SetVisible(v);
        }

        public void Enable(bool en)
        {
            _View.SetEnabled(en);
        }
        

        public override void SetEnabled(bool en)
        {
            _View.SetEnabled(en);
        }

        public void RequestFocus()
        {
            if (_View != null)
            {
                _View.RequestFocus();
            }
        }

        protected void OnChangeMaxValue()
        {
            _View.OnChangeMaxValue();
        }

        /// <summary>
        /// Returns true when the key is consumed. For a handled key both the down and the up event
        /// return true, but only the down event acts. Example in right-options mode on the Main
        /// window: DpadLeft is ignored until Enter sets bActive, and Back clears it again.
        /// </summary>
        public bool row_KeyPress2(UICKeyEventArgs args)
        {
            bool res = false;

            switch (args.UpdatedKey)
            {
                case MyKeycode.DpadLeft:
                    if (bActive || IsAlways)
                    {
                        if (args.bIsDown)
                        {
                            UiSounds.PlayLeft();
                            Left_Click(null, null);
                        }
                        res = true;
                    }
                    break;

                case MyKeycode.DpadRight:
                    if (bActive || IsAlways)
                    {
                        if (args.bIsDown)
                        {
                            UiSounds.PlayRight();
                            Right_Click(null, null);
                        }
                        res = true;
                    }
                    break;

                case MyKeycode.Enter:
                    if (!IsAlways)
                    {
                        if (args.bIsDown)
                        {
                            bActive = !bActive;
                            _View.OnChangeActive(bActive);
                        }
                        res = true;
                    }
                    break;

                case MyKeycode.Back:
                    if (bActive && !IsAlways)
                    {
                        if (args.bIsDown)
                        {
                            bActive = false;
                            _View.OnChangeActive(bActive);
                        }
                        res = true;
                    }
                    break;
            }
            return res;
        }

        /// <summary>
        /// Losing focus drops the active state, so arrows stop changing the value once the row is
        /// left.
        /// </summary>
        public void OnFocus(bool f)
        {
            if (!f && bActive)
            {
                bActive = false;
                _View.OnChangeActive(false);
            }
        }

        /// <summary>
        /// Returning true from either hook cancels the default step in Left_Click or Right_Click.
        /// </summary>
        protected virtual bool OnLeftClick()
        {
            return false;
        }

        protected virtual bool OnRightClick()
        {
            return false;
        }

        /// <summary>
        /// Toggled by Enter and cleared by Back or by focus loss; the view is told of each change
        /// through OnChangeActive.
        /// </summary>
        public bool bActive = false;

        public void Left_Click(object sender, EventArgs e)
        {
            if (OnLeftClick())
            {
                return;
            }
            // A step that lands below the border jumps straight to the minimum and skips the
            // values in between. Example with min 0, border 7, step 5: 10 becomes 5, which is
            // below 7, so the result is 0.
            int v = GetValueFromUI();
            v -= GetStepValue();
            if (v < GetMinBorderValue())
            {
                v = GetMinValue();
            }
            
            SetValueAndOnChange(v);
        }

        public void Right_Click(object sender, EventArgs e)
        {
            if (OnRightClick())
            {
                return;
            }

            int v = GetValueFromUI();
            // From the minimum, the next value is the border rounded up to a multiple of the step:
            // border 7 with step 5 gives (7+4)/5*5 = 10. Any other value just adds the step, and
            // SetValueAndOnChange then bounds it by the maximum.
            if (v == GetMinValue() && GetMinBorderValue() != GetMinValue())
            {
                int s = GetStepValue();
                v = ((GetMinBorderValue() + s - 1) / s) * s;
            }
            else
            {
                v += GetStepValue();
            }

            SetValueAndOnChange(v);
        }
        
        protected virtual void OnChanged(int v)
        {
        }


        protected virtual int GetStepValue()
        {
            return 1;
        }

        
        public override void OnSaveInstanceState(MyBundle state)
        {
            // Stores the clamped value so that the constructor can restore it when the element is
            // recreated.
            state.PutInt(GetValueName(), GetValueFromUI());
        }

        /// <summary>
        /// Clamps the raw view value: anything under the border becomes the minimum, and the result
        /// is then bounded to [min, max]. With min 0 and border 7, a view value of 4 reads back as
        /// 0.
        /// </summary>
        public int GetValueFromUI()
        {
            int v = _View.GetValue();
            if (v < GetMinBorderValue())
            {
                v = GetMinValue();
            }
            if (v < GetMinValue())
            {
                v = GetMinValue();
            }
            if (v > GetMaxValue())
            {
                v = GetMaxValue();
            }
            return v;
        }

        /// <summary>
        /// Clamps only to [min, max]. The border is not applied and OnChanged is not raised.
        /// </summary>
        public void SetValue( int v)
        {
            if (v < GetMinValue())
            {
                v = GetMinValue();
            }
            if (v > GetMaxValue())
            {
                v = GetMaxValue();
            }
            _View.SetValue(v);
        }

        /// <summary>
        /// Applies the same clamping as SetValue, then passes the stored value to OnChanged so
        /// derived classes can react to it.
        /// </summary>
        public void SetValueAndOnChange(int v)
        {
            if (v < GetMinValue())
            {
                v = GetMinValue();
            }
            if (v > GetMaxValue())
            {
                v = GetMaxValue();
            }
            _View.SetValue(v);
            OnChanged( v);
        }

        protected virtual int GetValue()
        {
            return 0;
        }

        protected virtual int GetMaxValue()
        {
            return 0;
        }

        public int MinValue
        {
            get
            {
                return GetMinValue();
            }
        }

        public int MaxValue
        {
            get
            {
                return GetMaxValue();
            }
        }

        public int Step
        {
            get
            {
                return GetStepValue();
            }
        }

        protected virtual int GetMinValue()
        {
            return 0;
        }                                       

        /// <summary>
        /// Defaults to the minimum, which leaves no gap between the minimum and the border.
        /// </summary>
        protected virtual int GetMinBorderValue()
        {
            return GetMinValue();
        }

        protected virtual string GetValueName()
        {
            return "";
        }

        protected virtual string GetCaption(int v)
        {
            return "";
        }

        protected virtual string GetToolTip()
        {
            return null;

        }

        public void SetMinWidthID(ESetMinWidthIDParam param)
        {
            _View.SetMinWidthID(param);
        }
    }
}
