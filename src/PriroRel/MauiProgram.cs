using Microsoft.Maui.Hosting;

namespace PriroRel
{
    /// <summary>
    /// The MAUI entry: the platform head fills its registries first, then builds the app here.
    /// </summary>
    public static class MauiProgram
    {
        public static MauiApp CreateMauiApp()
        {
            var builder = MauiApp.CreateBuilder();
            builder.UseMauiApp<App>();
            return builder.Build();
        }
    }
}
