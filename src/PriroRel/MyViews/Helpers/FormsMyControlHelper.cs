using Microsoft.Maui.Controls;
using ProgSharedRes;
using UIC.Actions;
using UIC.Helpers;
using UIC.UIElementModels.List;

namespace PriroRel.MyViews.Helpers
{
	/// <summary>
	/// The input side of one view: focus, press and focus effects, clicks, keys, touches and
	/// context-menu requests. The platform layer (or the focus manager) feeds it; the views and
	/// panels subscribe to its events.
	/// </summary>
	public class FormsMyControlHelper
	{
		readonly VisualElement _View;
		Color _BackgroundBeforeEffect;
		bool _bEffectColorSet;

		public string DebugName;
		public bool IsFocusable;
		public bool IsFocusEffect;
		public bool IsPressEffect;
		/// <summary>The Left key acts as Back on this view.</summary>
		public bool bLeftToBack;
		/// <summary>Clicks come from the view's own gesture handling, not from the platform.</summary>
		public bool bClickMyGesture;
		public bool HasFocus { get; private set; }
		public bool IsPressed { get; private set; }

		public event System.Action Click;
		public event System.Action<EClickSource> CallContextMenu;
		public event MyKeyPressEventHandler MyKeyPress;
		public event MyFocusEventHandler FocusChanged;
		public MyTouchEventHandler MyTouchDip;

		public FormsMyControlHelper(VisualElement view)
		{
			_View = view;
		}

		public VisualElement View => _View;
		public bool IsTouchNeeded => MyTouchDip != null;
		public bool IsClickable => Click != null;
		public bool IsCallContextMenu => CallContextMenu != null;

		public void CallClick()
		{
			if (_View != null && !_View.IsEnabled)
				return;
			Click?.Invoke();
		}

		/// <summary>A click from the pointer: the press effect ends first.</summary>
		public void CallClick2()
		{
			OnReleased(false);
			CallClick();
		}

		public void RaiseCallContextMenu(EClickSource source)
		{
			CallContextMenu?.Invoke(source);
		}

		/// <summary>
		/// The subscribers see the key first. An OK key left unhandled clicks the view (a long OK
		/// asks for the context menu when there is one); Left is Back where bLeftToBack is set.
		/// </summary>
		public bool CallKeyPress(UICKeyEventArgs args)
		{
			bool handled = false;
			MyKeyPress?.Invoke(_View, args, ref handled);
			if (handled)
				return true;
			MyKeycode k = args.UpdatedKey != MyKeycode.Unknown ? args.UpdatedKey : args.Key;
			if (MyKeycodes.IsOKKey(k) && (IsClickable || IsCallContextMenu))
			{
				if (args.bIsDown)
				{
					if (IsPressEffect)
						OnPressed(true);
					if (args.bIsLongPress && IsCallContextMenu)
						RaiseCallContextMenu(EClickSource.KeyboardLongOK);
				}
				else if (IsPressed || !IsPressEffect)
				{
					OnReleased(true);
					CallClick();
				}
				return true;
			}
			if (bLeftToBack && k == MyKeycode.Left)
			{
				args.UpdatedKey = MyKeycode.Back;
			}
			return false;
		}

		public bool CallTouch(float x, float y, EMyTouchAction action)
		{
			if (MyTouchDip == null)
				return false;
			return MyTouchDip(x, y, action);
		}

		public void OnPressed(bool fromKey)
		{
			IsPressed = true;
			if (IsPressEffect)
				SetEffectColor(MyColors.PressedColor);
		}

		public void OnReleased(bool fromKey)
		{
			if (!IsPressed)
				return;
			IsPressed = false;
			UpdateEffect();
		}

		public void OnFocus(bool hasFocus)
		{
			if (HasFocus == hasFocus)
				return;
			HasFocus = hasFocus;
			if (!hasFocus)
				IsPressed = false;
			UpdateEffect();
			FocusChanged?.Invoke(hasFocus);
		}

		public void OnLostFocus()
		{
			OnFocus(false);
		}

		/// <summary>True while the mouse pointer is over the view (see MouseOverHandler).</summary>
		public bool IsMouseOver { get; private set; }

		/// <summary>
		/// The mouse-over colour shows while the pointer is over the view, below the pressed and
		/// focus effects.
		/// </summary>
		public void OnMouseOver(bool over)
		{
			if (IsMouseOver == over)
				return;
			IsMouseOver = over;
			UpdateEffect();
		}

		void UpdateEffect()
		{
			if (IsPressed && IsPressEffect)
				SetEffectColor(MyColors.PressedColor);
			else if (HasFocus && (IsFocusEffect || IsPressEffect || IsFocusable))
				SetEffectColor(MyColors.FocusedColor);
			else if (IsMouseOver && MyColors.MouseOverColor != null)
				SetEffectColor(MyColors.MouseOverColor);
			else if (_bEffectColorSet)
			{
				_bEffectColorSet = false;
				SetBackground(_BackgroundBeforeEffect);
			}
		}

		void SetEffectColor(Color c)
		{
			if (_View == null || c == null)
				return;
			if (!_bEffectColorSet)
			{
				_BackgroundBeforeEffect = _View is IChangeColor cc ? cc.GetTempBackgroundColor() : _View.BackgroundColor;
				_bEffectColorSet = true;
			}
			SetBackground(c);
		}

		void SetBackground(Color c)
		{
			if (_View is IChangeColor cc)
				cc.MySetBackgroundColor(c);
			else
				_View.BackgroundColor = c;
		}
	}
}
