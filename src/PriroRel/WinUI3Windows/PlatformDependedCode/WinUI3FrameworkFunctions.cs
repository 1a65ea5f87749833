/*
 * Windows framework helpers. One turns a native bitmap buffer into a MAUI image through Win2D; the
 * other creates tooltip helpers that attach a WinUI tooltip to a MAUI view's native element. The
 * image loader is created on first use and then reused. A tooltip needs the view's handler and
 * platform view; until they exist, the text is stored and an event handler calls SetText again
 * later.
 */
using Microsoft.Graphics.Canvas;
using Microsoft.Maui.Graphics.Win2D;
using Microsoft.Maui.Platform;
using PriroRel.MyViews;
using ProgSharedRes;
using System;
using System.IO;
using UIC;
using UIC.PlatformDepended;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;

namespace PriroRel.WinUI3Windows.PlatformDependedCode
{
	public class WinUI3FrameworkFunctions : IFrameworkFunctions
	{
		Microsoft.Maui.Graphics.Win2D.W2DImageLoadingService?  _W2DImageLoadingService = null;

		public override unsafe object ConvertNativeBitmapToPlatform(BaseEngine.BitmapSubtitlesParams p)
		{
			// Null parameters, a missing pointer or a zero size return null without creating the
			// loader.
			if (p== null || p.NativeBitmap == null || p.DataSize==0) return null;
			try
			{
				if (_W2DImageLoadingService == null) _W2DImageLoadingService = new W2DImageLoadingService();
				Microsoft.Maui.Graphics.IImage? img = null;
				// The stream reads straight from the native buffer, so the buffer must stay valid
				// for DataSize bytes until FromStream returns; the data is decoded as BMP.
				byte* bitmap = (byte*)p.NativeBitmap.ToPointer();
				using (UnmanagedMemoryStream? us = new UnmanagedMemoryStream(bitmap, p.DataSize))
					{
						img = _W2DImageLoadingService.FromStream(us,Microsoft.Maui.Graphics.ImageFormat.Bmp);
					}
				return img;
			}
			catch (Exception ex)
			{
				// Any decoding error is logged, and the method returns null.
				TALSALIA.UILog.Log("ConvertNativeBitmapToPlatform Error! " + ex.ToString());
			}
			return null;
		}

		public override ToolTipHelper CreateToolTipHelper()
		{
			return new WinUI3ToolTipHelper();
		}

		public class WinUI3ToolTipHelper : ToolTipHelper
		{
			/// <summary>
			/// Created once per helper; later SetText calls only change its Content.
			/// </summary>
			ToolTip? _ToolTip = null;
			string? _LastText = null;
			public override void SetText(object objView, string? text)
			{
				// Only the first non-empty text can create the tooltip; empty text before that
				// leaves nothing attached.
				if (_ToolTip == null && !string.IsNullOrEmpty(text))
				{
					Microsoft.Maui.Controls.View? BindableView = objView as Microsoft.Maui.Controls.View;
					if (BindableView.Handler != null)
					{
						Microsoft.UI.Xaml.UIElement? native = BindableView.Handler.PlatformView as Microsoft.UI.Xaml.UIElement;
						if (native != null)
						{
							_ToolTip = new ToolTip();
							Microsoft.UI.Xaml.Controls.ToolTipService.SetToolTip(native, _ToolTip);
							_ToolTip.Placement = Microsoft.UI.Xaml.Controls.Primitives.PlacementMode.Bottom;
							_ToolTip.FontSize = Dimentions.Font_Small;

							_ToolTip.UpdateForegroundColor(MyColors.MainColor);
							// The background takes element 1 of the gradient colors that the
							// background manager returns.
							_ToolTip.Background = WFBackgroudManager.CreateGradientBackgroundColor(180)[1].ToPlatform();

						}
						else
						{
							// The handler exists but its platform view is not a UIElement yet, so
							// the text is kept and the retry waits for the view's parent to
							// change.
							BindableView.ParentChanged += View_ParentChanged;
							_LastText = text;
						}
					}
					else
					{
						// With no handler yet, the text is kept and the retry waits for a size
						// change.
						BindableView.SizeChanged += View_ParentChanged;
						_LastText = text;
					}
				}
				if (_ToolTip != null) _ToolTip.Content = text;
			}

			/// <summary>
			/// Detaches the size handler, then, once the view has a parent, calls SetText with the
			/// stored text and clears it, so that the stored text is applied only once.
			/// </summary>
			private void View_ParentChanged(object? sender, EventArgs e)
			{
				Microsoft.Maui.Controls.View? BindableView = sender as Microsoft.Maui.Controls.View;
				BindableView.SizeChanged -= View_ParentChanged;
				if (BindableView.Parent != null && _LastText != null)
				{
					SetText(BindableView, _LastText);
					_LastText = null;
				}
			}
		}
	}
}
