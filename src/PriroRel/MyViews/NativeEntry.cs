using Microsoft.Maui.Controls;
using PriroRel.MyViews.Helpers;
using UIC;
using UIC.Actions;
using UIC.Helpers;

namespace PriroRel.MyViews
{
	/// <summary>
	/// The text entry of the options and dialogs. Keys reach MyKeyPress first; the keyboard's
	/// Done/Next/Previous keys (Enter, Tab) are MyEditAction. The Back key leaves the entry unless
	/// bNeedBackKey asks to handle it. The platform renderer (INativeEntryRender) supplies the
	/// native box for the on-screen keyboard and the selection.
	/// </summary>
	public class NativeEntry : Entry, IMyFocusable
	{
		public enum EImeAction { Done, Next, Previous }
		public delegate bool MyEditActionHandler(EImeAction act, bool isDown);

		public interface INativeEntryRender
		{
			object GetKeyboardObject();
			void SetSelection(int start, int stop);
			void OnDestroy();
		}

		public readonly UIC.AppWindows.AppWindow OwnerAppWindow;
		public readonly FormsMyControlHelper _FormsMyControlHelper;
		public INativeEntryRender Renderer;
		public bool bNeedBackKey;
		public event MyExtKeyPressEventHandler MyKeyPress;
		public event MyEditActionHandler MyEditAction;
		public event MyFocusEventHandler MyFocusChange;

		public NativeEntry(UIC.AppWindows.AppWindow wnd)
		{
			OwnerAppWindow = wnd;
			_FormsMyControlHelper = new FormsMyControlHelper(this) { IsFocusable = true, IsFocusEffect = true };
			_FormsMyControlHelper.FocusChanged += f => MyFocusChange?.Invoke(f);
			if (ProgSharedRes.MyColors.EditorTextColor != null)
				TextColor = ProgSharedRes.MyColors.EditorTextColor;
			if (ProgSharedRes.MyColors.EditorBackColor != null)
				BackgroundColor = ProgSharedRes.MyColors.EditorBackColor;
		}

		public object GetKeybordObject()
		{
			return Renderer != null ? Renderer.GetKeyboardObject() : this;
		}

		public void SetSelection(int start, int stop = 0)
		{
			if (Renderer != null)
			{
				Renderer.SetSelection(start, stop);
				return;
			}
			int len = Text?.Length ?? 0;
			CursorPosition = System.Math.Clamp(start, 0, len);
			SelectionLength = stop < 0 ? len - CursorPosition : System.Math.Max(0, System.Math.Min(stop, len - CursorPosition));
		}

		/// <summary>A press on the entry: it takes the focus.</summary>
		public void CallTouch()
		{
			(OwnerAppWindow as FtvAppWindows.AppWindowForms)?.FocusManager?.DoRequestFocus(this);
		}

		public void CallKeyPress(MyExtKeyPressEventArgs args)
		{
			MyKeyPress?.Invoke(this, args);
			if (args.Handled)
				return;
			MyKeycode k = args.UicArgs.UpdatedKey != MyKeycode.Unknown ? args.UicArgs.UpdatedKey : args.UicArgs.Key;
			EImeAction? act = k == MyKeycode.Enter || k == MyKeycode.NumpadEnter ? EImeAction.Done : k == MyKeycode.Tab ? EImeAction.Next : null;
			if (act != null && MyEditAction != null)
				args.Handled = MyEditAction(act.Value, args.UicArgs.bIsDown);
		}

		public bool IMyFocusable_IsFocusable() => IsVisible && IsEnabled;
		public void IMyFocusable_OnFocus(bool hasFocus) => _FormsMyControlHelper.OnFocus(hasFocus);
		public UICRect IMyFocusable_GetCurrentFocusRectOrBounds() => FrameworkConverter.ToUICRect(Bounds);
		public FormsMyControlHelper IMyFocusable_Get() => _FormsMyControlHelper;

		/// <summary>
		/// Keys that the focus manager routes here; text keys stay with the entry. Back leaves the
		/// entry (unhandled) unless bNeedBackKey is set.
		/// </summary>
		public bool IMyFocusable_OnMyKeyCode(UICKeyEventArgs args)
		{
			var a = new MyExtKeyPressEventArgs() { UicArgs = args };
			CallKeyPress(a);
			if (a.Handled)
				return true;
			if (MyKeycodes.IsBackKey(args.UpdatedKey))
				return bNeedBackKey;
			return false;
		}
	}
}
