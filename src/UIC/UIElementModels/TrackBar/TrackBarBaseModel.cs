/*
 * Track-bar models. The base class passes values to its view and receives user changes through
 * OnChange. The video-color variant binds one color parameter to a slider from -100 to 100, writes
 * each change back to the parameter, and Reset restores the parameter and shows its new value.
 */
namespace UIC.UIElementModels.TrackBar
{
	using Helpers;

	using Managers;

	public class TrackBarBaseModel
	{
		protected ITrackBarView _TrackBarView;

		public virtual void OnChange(int v)
		{
		}

		/// <summary>
		/// Only moves the view's slider; the parameter changes when the view reports back through
		/// OnChange.
		/// </summary>
		public void Set(int v)
		{
			_TrackBarView.ITrackBarView_SetValue(v);
		}

		#region 

		public enum EID
		{
			Brightness,
			Contrast,
			Saturation,
			Hue
		}

		#endregion
	}

	public class TrackBarVideoColorParameterModel : TrackBarBaseModel
	{
		VideoColorsController.ColorParameter _ColorParameter;

		public TrackBarVideoColorParameterModel(DialogPanels.BaseDlgPanel context, VideoColorsController.ColorParameter p)
		{
			_ColorParameter = p;
			_TrackBarView = UIElementModelsViewCreator.Factory.CreateTrackBarBarView(context.Creator.RootGroup, this, p.Caption, -100, 100, p.GetValue());
		}

		public override void OnChange(int v)
		{
			_ColorParameter.SetValue(v);
		}

		public void Reset()
		{
			_ColorParameter.Reset();
			_TrackBarView.ITrackBarView_SetValue(_ColorParameter.GetValue());
		}
	}
}
