/*
 * Describes an image by one of three sources: a UI image ID, a file path, or an in-memory copy of
 * bytes. Disposing releases only the stream.
 */
using System;
using System.IO;

namespace Tools
{
    public class MyImageSource : IDisposable
    {
        public string FileName;
        public string ImageID;
        public Stream Stream;

        public static MyImageSource FromUIImageID(string id)
        {
            return new MyImageSource()
            {
                ImageID = id,
                FileName = null
            };
        }

        public static MyImageSource FromFileName(string fname)
        {
            return new MyImageSource()
            {
                FileName = fname,
                ImageID = null
            };
        }

        /// <summary>
        /// Copies the bytes into a MemoryStream sized to the data and rewinds it to position 0, so
        /// readers start at the first byte.
        /// </summary>
        public static MyImageSource FromStream(byte[] data)
        {
            MyImageSource obj = new MyImageSource()
            {
                FileName = null,
                ImageID = null,
                Stream = new MemoryStream(data.Length)
            };
            obj.Stream.Write(data, 0, data.Length);
            obj.Stream.Position = 0;
            return obj;
        }

        #region IDisposable Members

        /// <summary>
        /// Stream is cleared after disposal, so repeated calls do nothing.
        /// </summary>
        public void Dispose()
        {
            if (Stream != null)
            {
                Stream.Dispose();
            }
            Stream = null;
        }

        #endregion
    }
}
