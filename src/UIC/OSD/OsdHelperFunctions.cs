/*
 * Static helpers for the OSD: mapping a zoom value to a position, computing the OSD rectangle, and
 * reporting recording or background-update activity.
 */
using TALSALIA.Engines;
using TALSALIA.Engines.ProgEngine;
using UIC.AppWindows;
using UIC.DialogPanels;
using UIC.LeftSide;
using UIC.RightSide;
using UIC.UIElementModels;
using UIC.Actions;

namespace UIC.OSD
{
	public class OsdHelperFunctions
	{
		public static int ZoomCalcPosition(float l, float r, float value)
		{
			// rel is 0 at ZoomMin and 1 at ZoomMax, so the midpoint zoom lands halfway between l
			// and r. Values outside that range land outside l..r, and the cast truncates.
			float rel=(value-Actions.Items.ZoomIn.ZoomMin) / (Actions.Items.ZoomIn.ZoomMax-Actions.Items.ZoomIn.ZoomMin);
			return (int)(l+(r-l)*rel);
		}
		
		public static void CalcRect(float width, float height, out float l, out float t, out float r, out float b)
		{
			int PADDING_RB = 0;
			// For a height of 700, the padding is 100, so t=100 and b=599. The right edge is
			// width-1.
			int PADDING_T = (int) (height / 7);
			
			float w = (float) (width - PADDING_RB * 2);
			float h = (float) (height - PADDING_T * 2);
			
			t = (float) (PADDING_T);
			l = (float) (PADDING_RB);
			
			b = h - (1) + t;
			r = w - (1) + l;
		}

		public static bool IsRecording()
		{
			BaseEngine.Graph graph=Main.GetCurrentGraph();
			return graph!=null && graph.IsAnyRecordingInGraph()!=null;
		}
		
		public static bool IsUpdating(AppWindow wnd)
		{
			if(ExchangeHub.TaskManager._m.bAnyProcessesPresent)
			{
				// Updating is reported only while tasks run, no left side is open and the header
				// is hidden.
				if(wnd.LeftSideManager==null || wnd.LeftSideManager.LeftSideMode == UIC.LeftSide.ELeftSideMode.None)
				{
					return !wnd.AppWindowHeaderApi.IsVisible();
				}
			}
			return false;
		}

	}
}
