/*
 * View that hosts a teletext renderer: it hands out the renderer, redraws on request and reports
 * whether a first render has happened.
 */
namespace UIC.Teletext
{
    public interface ITeletextRenderView
    {
        TeletextRenderBase ITeletextRenderView_GetRenderer ();

        void ITeletextRenderView_Invalidate ();
        bool IsFirstRendered ();
    }
}
