/*
 * Holds the static element factory that every model uses to create its view. It also holds the
 * context panels build controls in: root group, buttons control and an optional owner API. Static
 * helpers turn width IDs and panel widths into text-box widths from Dimentions.
 */
namespace UIC.UIElementModels
{
	using Actions;

	using AppWindows;

	using DialogPanels;


	using Managers;



	public class UIElementModelsViewCreator
	{
		/// <summary>
		/// Models call this in their constructors, so it has to be assigned before any model is
		/// created.
		/// </summary>
		public static IUIElementsFactory Factory;

		public IButtonsControl ButtonsControl;
		public IGroup RootGroup;
		public ILeftMenuPageOwnerApi LeftMenuPageOwnerApi;
		public bool bLastControlInBottom;

		#region TextBox Edit width

		/// <summary>
		/// IDs not listed return 0. Screen08 takes 80% of the screen width, capped at twice the
		/// long text-box width and truncated to an integer. Example: screen 1000 dip and long width
		/// 400 gives min(800, 800) = 800.
		/// </summary>
		public static double MinWidthIDParam2Dimen(AppWindow w, ESetMinWidthIDParam p)
		{
			switch (p)
			{
				case ESetMinWidthIDParam.TextBoxExtraLongWidth:
					return Dimentions.TextBoxExtraLongWidth;

				case ESetMinWidthIDParam.TextBoxLongWidth:
					return Dimentions.TextBoxLongWidth;
				case ESetMinWidthIDParam.TextBoxShortWidth:
					return Dimentions.TextBoxShortWidth;
				case ESetMinWidthIDParam.TextBoxWidth:
					return Dimentions.TextBoxWidth;
				case ESetMinWidthIDParam.TextBox2ShortNumber:
					return Dimentions.TextBox2NumberWidth;
				case ESetMinWidthIDParam.TextBoxWidthPlusPswImage2:
					return Dimentions.TextBoxWidth + Dimentions.PosswordVisibleImageWidth;
				case ESetMinWidthIDParam.TextBoxWidthMinusPswImage:
					return Dimentions.TextBoxWidth - Dimentions.PosswordVisibleImageWidth;
				case ESetMinWidthIDParam.TextBox2NumberWidthPlus2MenuCaptionButtonWidth:
					return Dimentions.TextBox2NumberWidth + (2 * Dimentions.MenuCaptionButtonWidth);
				case ESetMinWidthIDParam.TextBoxWidthMinus2MenuCaptionButtonWidth:
					return Dimentions.TextBoxWidth - (2 * Dimentions.MenuCaptionButtonWidth);
				case ESetMinWidthIDParam.Screen08:
					return (int)System.Math.Min(w.DisplayState.ScreenWidthDip * 0.8f, Dimentions.TextBoxLongWidth * 2);
			}
			return 0;
		}

		/// <summary>
		/// Widths at or below the short width stay as they are, and anything above 60% of the panel
		/// is cut to 60%. Narrow panels keep the value, medium panels raise it to at least a third,
		/// and wide panels force half. Example: long width 400, panel 900, old 500: 500 is below
		/// 540, and 900 is not under 800, so the result is 450.
		/// </summary>
		public static double UpdateWidthForLargePanel(double oldValue, double panelWidth)
		{
			if (oldValue <= Dimentions.TextBoxShortWidth)
				return oldValue;
			if (oldValue > panelWidth * 0.6)
				return panelWidth * 0.6;

			if (panelWidth < Dimentions.TextBoxLongWidth)
				return oldValue;

			if (panelWidth < Dimentions.TextBoxLongWidth * 2)
				return System.Math.Max(oldValue, panelWidth / 3);

			return panelWidth / 2;
		}

		#endregion

		public UIElementModelsViewCreator(IGroup parent, IButtonsControl btn, ILeftMenuPageOwnerApi own = null)
		{
			this.LeftMenuPageOwnerApi = own;
			ButtonsControl = btn;
			RootGroup = parent;
		}

		public interface IButtonsControl
		{
			void SetButtonVisible(ELeftSideDialogButton btn, bool visible);
			void SetButtonText(ELeftSideDialogButton btn, string text);
		}

		public interface ILeftMenuPageOwnerApi 
		{
			void ILeftMenuPageOwnerApi_SetFocus(int index);
			void ILeftMenuPageOwnerApi_UpdateAfterVisibleChange();
			void ILeftMenuPageOwnerApi_AddButtonsTo(BaseDlgPanel context, IGroup panel);
			System.IntPtr GetParentWndForDialog();
		}
	}
}
