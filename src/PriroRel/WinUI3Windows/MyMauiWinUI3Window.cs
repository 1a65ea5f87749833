/*
 * Wraps a MAUI Window so that a handler object created at construction is initialised with the
 * underlying WinUI 3 window once MAUI attaches a platform handler.
 */
using Microsoft.Maui;
using Microsoft.Maui.Handlers;
using Microsoft.UI.Input;

namespace PriroRel.WinUI3Windows;

internal class MyMauiWinUI3Window : Microsoft.Maui.Controls.Window
{
	MyMauiWinUI3WindowHandler _MyMauiWinUI3WindowHandler;

	public MyMauiWinUI3WindowHandler MyMauiWinUI3WindowHandler => _MyMauiWinUI3WindowHandler;

	public MyMauiWinUI3Window(Microsoft.Maui.Controls.Page p, bool isMain) : base(p)
	{
		_MyMauiWinUI3WindowHandler = new MyMauiWinUI3WindowHandler(isMain);
	}

	protected override void OnHandlerChanged()
	{
		// Init receives null when the platform view is not a WinUI Window, and nothing runs when
		// the handler is detached.
		if (Handler != null)
			_MyMauiWinUI3WindowHandler.Init(Handler.PlatformView as Microsoft.UI.Xaml.Window);

		base.OnHandlerChanged();
	}
}
