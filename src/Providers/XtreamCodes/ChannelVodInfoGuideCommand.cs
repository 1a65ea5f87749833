/*
 * Runs the VOD info fetch for a single channel instead of for all stored channels, and asks to run
 * on the fast stack.
 */
using Providers.OTTBase;


namespace Providers.XtreamCodes
{	
	class ChannelVodInfoGuideCommand : VodInfoGuideCommand
	{
		BaseTypes.Channel m_CopyChannel;

		internal ChannelVodInfoGuideCommand(OTTBaseProvider p, BaseTypes.Channel ch) : base(p)
		{
			this.m_CopyChannel = ch;
		}
		internal override bool IsForFastStack()
		{
			return true;
		}
		
		/// <summary>
		/// Looks the channel up again in the current list by its ID. If it is no longer there, the
		/// list stays empty and no URL is built; otherwise the command has exactly one step.
		/// </summary>
		protected override void FirstStep()
		{
			OldEpgChannels.Clear();

			BaseTypes.Channel ch = ChList.ChannelList._m.FindChannel(m_CopyChannel.m_ID);
			if (ch != null)
			{
			    EPG.Data.EpgChannel epgCh = EPG.EpgInstance.MainStorage.FindGlobal(ch.m_ID);
				OTTBase.GuideBaseCommand.EpgChannelItem newItem = new EpgChannelItem(ch.m_ID.OttID.AsString(), epgCh);
				newItem.Channel = ch;
				OldEpgChannels.Add(newItem);
			}
		}

	}
}
