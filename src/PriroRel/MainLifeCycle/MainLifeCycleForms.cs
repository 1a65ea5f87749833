namespace PriroRel.MainLifeCycle
{
    /// <summary>
    /// The life cycle of the MAUI program. StartApp runs on the loading thread and starts the
    /// core: engines, providers, guide and tasks.
    /// </summary>
    public class MainLifeCycleForms : UIC.LifeCycle.MainLifeCycle
    {
        public override bool StartApp(TALSALIA.UicCPCMainManager.Parameters p, ProvidersEngine.IInitProgress ip)
        {
            InitPresetsFile();
            TALSALIA.UicCPCMainManager.Start2(p, ip);
            return base.StartApp(p, ip);
        }
    }
}
