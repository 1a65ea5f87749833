/*
 * Registers the code-page encoding provider at start-up, so code-page encodings are available
 * before the shared start-up logic in the base class runs.
 */
using System.Text;
using PriroRel.MainLifeCycle;

namespace PriroRel.WinUI3.MainLifeCycle
{
	internal class MainLifeCycleWinUI3 : MainLifeCycleForms
	{
		public override void OnStart()
		{
			Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);

			base.OnStart();
		}

		protected override void Stop()
		{
			base.Stop();
		}
	}
}
