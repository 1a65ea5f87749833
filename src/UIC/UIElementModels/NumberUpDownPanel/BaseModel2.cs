
using UIC.AppWindows;
using UIC.DialogPanels;

namespace UIC.UIElementModels.NumberUpDownPanel
{
	/// <summary>
	/// A general picker that keeps its value, range and caption in fields. The caption also serves
	/// as the value name.
	/// </summary>
	class BaseModel2 : BaseModel
	{
		int _Min;
		int _Vaule;
		string _Capption = "";
		int _Max = int.MaxValue;

		public BaseModel2(BaseDlgPanel context, IGroup group ,string caption, int current, int min, int max) : base(context, group)
		{
			_Min = min;
			_Max = max;
			// The base constructor reads the saved state before the caption (the value name) is set,
			// so a saved dialog state under the caption is taken here, over the passed value.
			_Vaule = context.State == null ? current : context.State.GetInt(caption, current);
			_Capption = caption;
			// Caption and value are pushed to the control only after all fields are set.
			UpdateCaption();
			UpdateValue();
		}

		protected override int		GetValue() { return _Vaule; }
		protected override int		GetMaxValue() { return _Max; }
		protected override int		GetMinValue() { return _Min; }
		protected override int		GetStepValue() { return 1; }
		protected override string	GetValueName() { return _Capption; }
		protected override string	GetCaption(int p) { return _Capption; }
	}
}
