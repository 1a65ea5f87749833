using System.Collections.Generic;
using BaseTypes;
using VOD;

namespace Providers.OTTBase
{
	/// <summary>
	/// Base of the VOD catalogues of OTT services: their requests go through the service's API
	/// manager; the owner receives the replies.
	/// </summary>
	public abstract class VodSourceBase : IVodSource
	{
		internal ApiManagerBase ApiManagerBase;
		protected IVodSourceOwner Owner;
		protected DeviceIDWT m_DeviceID;

		internal VodSourceBase(ApiManagerBase manager, DeviceIDWT deviceID)
		{
			ApiManagerBase = manager;
			m_DeviceID = deviceID;
		}

		public virtual void IVodSource_BeforeDestroy()
		{
			Owner = null;
		}

		public abstract bool IVodSource_RequestInitData(IVodSourceOwner owner, VodRequestParams req);

		public abstract bool IVodSource_RequestFilms(VodRequestParams req, VodAdditionRequestParams arp);

		public abstract bool IVodSource_RequestDetails(VodNode vn, ERequestDetailsTag tag);

		public virtual void IVodSource_StopCurrentDownloadProcess()
		{
		}

		public virtual string IVodSource_GetCaption()
		{
			var pt = ApiManagerBase == null ? null : ApiManagerBase.GetProviderType();
			return pt == null ? "" : pt.GetCaption();
		}

		public virtual VodSortType.Types IVodSource_GetDefaultSortType()
		{
			return VodSortType.Types.ByCaption;
		}

		public virtual List<VodSortType> IVodSource_GetSortTypes(bool isAfterFinish)
		{
			return new List<VodSortType>() { new VodSortType(VodSortType.Types.ByCaption) };
		}

		public virtual List<VodGenre> IVodSource_GetGenres(VodGenre.ELevel level)
		{
			return new List<VodGenre>();
		}

		public virtual bool IVodSource_IsAnyProcesses()
		{
			return false;
		}

		public virtual EVodSourceFlags IVodSource_VodSourceFlags()
		{
			return EVodSourceFlags.None;
		}

		public virtual string IVodSource_GetDefaultExtForDownload()
		{
			return ".mp4";
		}

		public DeviceID IVodSource_GetDeviceID2()
		{
			return m_DeviceID.m_ID;
		}

		public virtual bool IVodSource_IsPreventCaching()
		{
			return false;
		}

		public virtual bool IVodSource_ForecastFilmsRequestBounds(int index, ref int begin, ref int end, int count)
		{
			return false;
		}
	}
}
