using System;
using BaseTypes;

namespace Providers.LocalFiles
{
	/// <summary>
	/// The audio files of a folder the user picks (by default the system music folder) as a list.
	/// </summary>
	public class MyMusicFolderProvider : LocalFilesProviderBase
	{
		public string m_Folder;
		protected string m_Caption = "";

		public MyMusicFolderProvider(DeviceIDWT devID, ProviderType pt)
			: base(devID, pt)
		{
			m_Folder = GetDefaultFolder();
		}

		protected virtual string GetDefaultFolder()
		{
			return Environment.GetFolderPath(Environment.SpecialFolder.MyMusic);
		}

		protected virtual string GetExts()
		{
			return AUDIO_EXT;
		}

		public override string GetRootFolder()
		{
			return m_Folder ?? "";
		}

		protected override bool IsGoodFileNameExt(string ext)
		{
			return !string.IsNullOrEmpty(ext) && GetExts().IndexOf(ext.ToLowerInvariant(), StringComparison.Ordinal) >= 0;
		}

		public override bool IsRadioOrAudioFilesOnly()
		{
			return GetExts() == AUDIO_EXT;
		}

		public override bool IsRequestSetup()
		{
			return string.IsNullOrEmpty(m_Folder);
		}

		public override string GetCaption()
		{
			return string.IsNullOrEmpty(m_Caption) ? base.GetCaption() : m_Caption;
		}

		public void SetUserCaption(string caption, bool save)
		{
			m_Caption = caption ?? "";
			if (save)
				TvSourcesManager._m.SaveTree(null, null);
		}

		internal override void Save(ProvidersConfigFile ini, string key)
		{
			base.Save(ini, key);
			ini.WriteString(key, "Folder", m_Folder);
			ini.WriteString(key, "Caption", m_Caption);
		}

		internal override void Load(ProvidersConfigFile ini, string key)
		{
			base.Load(ini, key);
			m_Folder = ini.ReadString(key, "Folder", m_Folder);
			m_Caption = ini.ReadString(key, "Caption", m_Caption);
		}
	}

	public class MyMusicFolderProviderType : LocalFilesProviderTypeBase
	{
		public MyMusicFolderProviderType(DeviceIDWT devID)
			: base(devID)
		{
			m_SingleProvider = new MyMusicFolderProvider(devID, this);
		}
	}

	/// <summary>
	/// The video files of a folder (by default the system videos folder).
	/// </summary>
	public class MyVideoFolderProvider : MyMusicFolderProvider
	{
		public MyVideoFolderProvider(DeviceIDWT devID, ProviderType pt) : base(devID, pt) { }

		protected override string GetDefaultFolder()
		{
			return Environment.GetFolderPath(Environment.SpecialFolder.MyVideos);
		}

		protected override string GetExts()
		{
			return VIDEO_EXT;
		}
	}

	public class MyVideoFolderProviderType : LocalFilesProviderTypeBase
	{
		public MyVideoFolderProviderType(DeviceIDWT devID)
			: base(devID)
		{
			m_SingleProvider = new MyVideoFolderProvider(devID, this);
		}
	}

	/// <summary>
	/// Audio books: the audio files of a folder the user picks; the play position is kept.
	/// </summary>
	public class AudioBooksProvider : MyMusicFolderProvider
	{
		public AudioBooksProvider(DeviceIDWT devID, ProviderType pt) : base(devID, pt) { }

		protected override string GetDefaultFolder()
		{
			return "";
		}
	}

	public class AudioBooksProviderType : LocalFilesProviderTypeBase
	{
		public AudioBooksProviderType(DeviceIDWT devID)
			: base(devID)
		{
			m_SingleProvider = new AudioBooksProvider(devID, this);
		}
	}
}
