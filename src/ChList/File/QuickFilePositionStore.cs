/*
 * Keeps one channel ID and a 32-bit value in a 20-byte file, QuickPosition.dat under
 * ChannelList._m.CurrentPath, so the value can be applied to that channel later. Write overwrites
 * the whole file and TryReadOrMax decodes it. TryReadAndSetChannelFilePosition stores the decoded
 * value in the channel's m_OriginalChannelNumberOrFilePositionInSeconds. Every file operation here
 * swallows its errors.
 */
using BaseTypes;
using System.IO;

namespace ChList.File
{
    class QuickFilePositionStore
    {
        /// <summary>
        /// Resolved on the first access to FILE_NAME and then cached for the process.
        /// </summary>
        private static string _FILE_NAME = "";
        /// <summary>
        /// Set only by a successful Write in this process, so Delete does nothing otherwise, even
        /// when a file from an earlier run exists.
        /// </summary>
        static bool bFilePresent = false;
        static string FILE_NAME
        {
            get
            {
                if (_FILE_NAME == "")
                {
                    _FILE_NAME = ChannelList._m.CurrentPath.OpenFileInfo("QuickPosition.dat").GetLongFileName();
                }
                return _FILE_NAME;
            }
        }
        public static void Write(ChannelID id, uint v)
        {
            // 2 zero bytes + 4 device ID + 8 transponder + 2 SID + 4 value = 20, which is the
            // exact length TryReadOrMax requires.
            const int HDR = 2 + 4 + 8 + 2 + 4;
            try
            {
                var transponderID = id.m_TransponderID;
                var devId = id.m_DevID.All;
                // Multi-byte fields are stored most significant byte first. Example: device ID
                // 0x01020304 gives bytes 2 to 5 as 01 02 03 04.
                byte[] bytes = new byte[HDR]
                {
                    0, // Modification counter
                    0,
                    (byte)(devId>> 24), // DevID
                    (byte)(devId>> 16),
                    (byte)(devId >> 8),
                    (byte)(devId),
                    (byte)(transponderID>> 56), // TransponderID
                    (byte)(transponderID>> 48),
                    (byte)(transponderID>> 40),
                    (byte)(transponderID>> 32),
                    (byte)(transponderID>> 24), 
                    (byte)(transponderID>> 16), 
                    (byte)(transponderID >> 8), 
                    (byte)(transponderID),
                    (byte)(id.m_SID >> 8), // SID
                    (byte)(id.m_SID),
                    (byte)(v>> 24),  // Value
                    (byte)(v>> 16),  
                    (byte)(v >> 8), 
                    (byte)(v)
                };
                System.IO.File.WriteAllBytes(FILE_NAME,bytes);
                bFilePresent = true;
            }
            catch
            {
            }
        }

        public static void Delete()
        {
            try
            {
                // Deletes the file only if this process wrote it and it still exists.
                if (bFilePresent && System.IO.File.Exists(FILE_NAME))
                {
                    System.IO.File.Delete(FILE_NAME);
                    bFilePresent = false;
                }
            }
            catch
            {
            }
        }

        const int ERROR_VALUE = -1;

        public static void TryReadAndSetChannelFilePosition()
        {
            ChannelID id = default(ChannelID);
            int val = TryReadOrMax(ref id);
            if (val != ERROR_VALUE)
            {
                var ch = ChannelList._m.FindChannel(id);
                if (ch != null)
                {
                    // Only the low 16 bits are kept: 70000 (0x11170) is stored as 4464 (0x1170).
                    ch.m_OriginalChannelNumberOrFilePositionInSeconds=(ushort)val;
                }
            }
        }

        public static int TryReadOrMax(ref ChannelID id)
        {
            try
            {
                if (System.IO.File.Exists(FILE_NAME))
                {
                    var bytes = System.IO.File.ReadAllBytes(FILE_NAME);
                    if(bytes==null || bytes.Length!=20)
                    {
                        return ERROR_VALUE; // error
                    }
                    // The first two bytes must be zero, as Write always stores them.
                    if (bytes[0] != 0 || bytes[1] != 0)
                    {
                        return ERROR_VALUE; // error
                    }
                    int index=2;
                    id.m_DevID.All = 0;
                    for (int i = 0; i < 4; i++)
                    {
                        id.m_DevID.All=(id.m_DevID.All<<8) | bytes[index];
                        index++;
                    }

                    id.m_TransponderID = 0;
                    for (int i = 0; i < 8; i++)
                    {
                        id.m_TransponderID = (id.m_TransponderID<<8) | bytes[index];
                        index++;
                    }

                    id.m_SID = (ushort)((bytes[index]<<8)|bytes[index + 1]);
                    index += 2;

                    int val=0;
                    for (int i = 0; i < 4; i++)
                    {
                        // The value is assembled into a signed int, so a stored 0xFFFFFFFF reads
                        // back as -1, the same as ERROR_VALUE, and values above int.MaxValue come
                        // back negative.
                        val = val << 8 | bytes[index];
                        index++;
                    }
                    return val;
                }
            }
            catch 
            {
            }
            // A missing file or any read error also returns ERROR_VALUE.
            return ERROR_VALUE;
        }
    }
}
