/*
 * Factory contract that builds an AppWindowForms from a window handler, window id and content
 * page.
 */
using UIC.AppWindows;
using UIC;
using Microsoft.Maui.Controls;

namespace PriroRel.FtvAppWindows;

public interface IAppWindowFormsFactory
{
	AppWindowForms CreateAppWindow(IAppWindowHandler windowHandler, MultiAppWindow.EWCID id, AppWindowContentPage cp);
}
