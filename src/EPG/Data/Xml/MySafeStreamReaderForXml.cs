/*
 * A StreamReader for XML import that turns every character below a space, including tab, CR and
 * LF, into a space as it is read, and adds the count of characters returned to ReadedCouinter.
 */
using System.IO;
using System.Xml;


namespace EPG.Data.Xml
{
    internal class MySafeStreamReaderForXml : StreamReader
    {
        public int ReadedCouinter = 0;

        public MySafeStreamReaderForXml(string fname, System.Text.Encoding en) : base(fname, en)
        {
        }

        /// <summary>
        /// Uses a 50000-character buffer, skips byte-order-mark detection and leaves the stream
        /// open on dispose.
        /// </summary>
        protected MySafeStreamReaderForXml(Stream s, System.Text.Encoding enc) : base(s, enc, false, 50000, true)
        {
        }


        /// <summary>
        /// A null enc becomes UTF-8. For streams other than XZStream it is instead detected from
        /// the XML header, and the stream is then rewound. Both parameters are ref, so the caller
        /// gets the chosen encoding and any replacement stream.
        /// </summary>
        public static MySafeStreamReaderForXml FromStream(ref Stream stream, ref System.Text.Encoding enc)
        {
            if (enc == null)
            {
                enc = System.Text.Encoding.UTF8;// Default for XmlTV
                if (!(stream is SharpCompress.Compressors.Xz.XZStream))
                {
                    try
                    {
                        enc = XmlTVImportBase.DetectXmlEncode(stream);
                        SetStreamPositionTo0(ref stream);
                    }
                    catch
                    {
                    }
                }
            }

            return new MySafeStreamReaderForXml(stream, enc);
        }

        public static void SetStreamPositionTo0(ref Stream stream)
        {
            var str = stream as System.IO.Compression.GZipStream;
            // A GZipStream cannot seek, so its base stream is reset to 0 and a new decompressor is
            // built over it.
            if (!stream.CanSeek && (str != null))
            {
                str.BaseStream.Position = 0;
                stream = new System.IO.Compression.GZipStream(str.BaseStream, System.IO.Compression.CompressionMode.Decompress);
            }
            else
                stream.Position = 0;
        }

        public override int Read(char[] buffer, int index, int count)
        {
            var ret = base.Read(buffer, index, count);

            for (int i = 0; i < ret; ++i)
            {
                if (buffer[index + i] < ' ')
                    buffer[index + i] = ' ';
            }

            this.ReadedCouinter += ret;
            return ret;
        }
    }
}
