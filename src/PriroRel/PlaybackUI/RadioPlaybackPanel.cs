using PriroRel.FtvAppWindows;

namespace PriroRel.PlaybackUI
{
	/// <summary>
	/// Playback panel of a radio channel: the same video place (for visualisations and cover
	/// pictures) without subtitles; it reports itself as not TV.
	/// </summary>
	public class RadioPlaybackPanel : SimpleTvPlaybackPanel, UIC.MultiChannel.ProgTVMultiChannelManager.IPlaybackPanelBase
	{
		public RadioPlaybackPanel(AppWindowForms o) : base(o)
		{
		}

		public new bool IsTV()
		{
			return false;
		}
	}
}
