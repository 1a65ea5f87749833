namespace UIC.DialogPanels.DlgPanelsMetaParams
{
    /// <summary>
    /// What the popup host asks of a dialog before the dialog exists (DlgPanelsFactory.CreateMetaDlgPanel):
    /// by default the normal width.
    /// </summary>
    public class BaseMetaDlgPanel
    {
        public virtual bool IsNeedWideDialog()
        {
            return false;
        }
    }
}
