using System;
using System.Collections.Generic;
using Microsoft.Maui.Graphics;
#if WINDOWS
using Microsoft.Maui.Graphics.Win2D;
#endif

using UIC;
using UIC.Actions;
using TALSALIA.Engines;
using Tools;
using ProgSharedRes;

namespace PriroRel.MyViews
{
	/// <summary>
	/// Draws a volume wedge whose filled part grows from the left with the current value from 0 to
	/// 1.
	/// </summary>
	internal class VolumeView : BaseCustomTouchView
	{
		public float _CurrentValue = 0;

		public VolumeView()
		{
		}

		public void SetValume(float v)
		{
			if (v < 0) v = 0;
			if (v > 1) v = 1;
			_CurrentValue = v;

			MyInvalidate();
		}

        /// <summary>
        /// In mute, the frame and fill use the mute colours.
        /// </summary>
        public virtual bool IsDisabledColor()
		{
			return Audio._m.bMute;
		}

		public override void Draw(ICanvas canvas, RectF dirtyRect)
		{
			try {
				base.Draw(canvas, dirtyRect);


				if (dirtyRect.Width <= 0 || dirtyRect.Height <= 0) return;

				bool bMute = IsDisabledColor();

				var frameColor = bMute ? ProgSharedRes.MyColors.VolumeFrameInMute : ProgSharedRes.MyColors.VolumeFrame;


				float w = (float)Width;
				float hV = (float)Height;

				

				// The vertical margin is a tenth of the height, and the horizontal margin is one
				// unit.
				int lw1 = (int)(hV / 10);
				int lw = 1;

				float topMin = lw, topMaj = lw1;
				float btMin = w - lw, btMaj = hV - lw1;

				float koef = _CurrentValue;

				// This is the x of the filled edge and its y on the slope. With height 50 and
				// value 0.5, the margins are 5 and 45, so y is 25.
				float majTop = (btMin - topMin) * koef + topMin;
				float minTop = (btMaj - topMaj) * (1 - koef) + topMaj;

				List<PointF> el = new List<PointF>{
			new PointF(topMin, btMaj),
			new PointF(btMin, topMaj),
			new PointF(btMin, btMaj),
			new PointF(topMin, btMaj)};

				List<PointF> el2 = new List<PointF>{
			new PointF(topMin, btMaj),
			new PointF(majTop, minTop),
			new PointF(majTop, btMaj),
			new PointF(topMin, btMaj)};

				


				canvas.FillColor = ProgSharedRes.MyColors.VolumeBackground;
				canvas.StrokeColor = frameColor;
				using (PathF pth = new PathF(el[0]))
				{
					for (int i = 1; i < el.Count; i++)
					{
						pth.LineTo(el[i]);
					}
					canvas.DrawPath(pth);
					canvas.FillPath(pth);
				}

				var kk = bMute ? ProgSharedRes.MyColors.VolumeBackgroundInMuteState : ProgSharedRes.MyColors.VolumeValueBackground;
				canvas.FillColor = kk;
				canvas.StrokeColor = frameColor;
				using (PathF pth = new PathF(el2[0]))
				{
					for (int i = 1; i < el2.Count; i++)
					{
						pth.LineTo(el2[i]);
					}
					canvas.DrawPath(pth);
					canvas.FillPath(pth);
				}
			}
			catch(Exception ex)
			{
				TALSALIA.UILog.Log("VolumeView.Draw Error! " + ex.ToString());
			}
		}

		public delegate void VolumeManualChangingHandler(double v, bool up);

		public event VolumeManualChangingHandler VolumeManualChanging;

		protected override bool OnTouch(float v)
		{
			// Values within 5% of either end snap to the end. Changes of 0.002 or less are
			// ignored.
			if (v > 0.95) v = 1;
			if (v < 0.05) v = 0;

			if (Math.Abs(_CurrentValue - v) > 0.002)
			{
				_CurrentValue = v;
				MyInvalidate();

				Audio._m.SetFloat100VolumeToIndex(v * 100);

				// While dragging, the event reports up as false. OnEndTouch reports the final
				// value with up as true.
				if (VolumeManualChanging != null) VolumeManualChanging(v, false);
			}

			return true;
		}
		protected override bool OnEndTouch()
		{
			if (VolumeManualChanging != null) VolumeManualChanging(_CurrentValue, true);
			return true;
		}
	}
}
