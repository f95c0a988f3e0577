/*
 * Holds a text value as a gzip-compressed byte array and turns it back into text on demand. Text
 * is packed by copying its raw UTF-16 code units into bytes and gzipping them. Reading runs the
 * matching decompressor over the stored bytes and reads the output as UTF-16 code units again.
 * Bytes from elsewhere may be wrapped as gzip or as zlib; zlib data is decoded by skipping its
 * two-byte header and inflating the raw deflate data that follows.
 */
using System;
using System.IO.Compression;
using System.IO;

namespace DalroTo.MMC.AutoConnect.Data.Retriever
{
    public class Compressed
    {
        public enum DecompressType { GZip, Zlib}

        // creation
        public static Compressed FromUncompressed(string source) { return new Compressed() { compressed_ = CompressString(source) }; }
        /// <summary>
        /// A source that is not a byte array leaves the stored bytes null, so ToString then gives
        /// an empty string and AsBytes gives null.
        /// </summary>
        public static Compressed FromCompressed(object source, DecompressType decomp = DecompressType.GZip) {
            var compressed = new Compressed();
            if (source is byte[])
            {
                compressed.decompressType_ = decomp;
                compressed.compressed_ = (byte[])source;
            }

            return compressed; 
        }

        /// <summary>
        /// Defaults to GZip, which FromUncompressed relies on because it never sets this field.
        /// </summary>
        private DecompressType decompressType_;
        private byte[] compressed_;

        // human readable
        public override string ToString()
        {
            if (compressed_ == null)
                return string.Empty;

            return DecompressBytesToString(compressed_);
        }

        // opaque
        public byte[] AsBytes() { return compressed_; }

        // implementation .................................
        private string DecompressBytesToString(byte[] compressed)
        {
            Stream memStr = null;
                
            // Zlib data starts with a two-byte header that DeflateStream does not read, so for
            // that case the stream starts at offset 2 and covers Length - 2 bytes.
            if (decompressType_ == DecompressType.GZip)
                memStr = new GZipStream(new MemoryStream(compressed), CompressionMode.Decompress);
            else if (decompressType_ == DecompressType.Zlib)
                memStr = new DeflateStream(new MemoryStream(compressed, 2, compressed.Length - 2), CompressionMode.Decompress);

            var decompressed = GetString(ReadWholeStream(memStr));
            return decompressed;
        }

        private static byte[] CompressString(string uncompressed)
        {
            var memStr = new MemoryStream();
            // leaveOpen is true so that closing the gzip stream, which writes its last block and
            // trailer, leaves memStr readable afterwards.
            var gzipStr = new GZipStream(memStr, CompressionMode.Compress, true);
            var tmpStr = new MemoryStream(GetBytes(uncompressed));
      
            tmpStr.WriteTo(gzipStr);
            gzipStr.Flush();
            gzipStr.Close();

            // After Close, Position equals the compressed length, while GetBuffer can be larger
            // than that, so only size bytes are copied out.
            int size = (int)memStr.Position;
            memStr.Position = 0;

            byte[] comp = new byte[size];
            Buffer.BlockCopy(memStr.GetBuffer(), 0, comp, 0, comp.Length);

            return comp;
        }
       

        public static byte[] GetBytes(string str)
        {
            // Copies each char's two bytes in the machine's byte order with no encoding step, so
            // "AB" gives 4 bytes; GetString reverses this.
            byte[] bytes = new byte[str.Length * sizeof(char)];
            Buffer.BlockCopy(str.ToCharArray(), 0, bytes, 0, bytes.Length);
            return bytes;
        }

        public static string GetString(byte[] bytes, int index = 0, int count = -1)
        {
            // A count of -1 takes the whole array length, so 6 bytes give 3 chars.
            count = count == -1 ? bytes.Length : count;
            // An odd byte count leaves a partly filled last char.
            char[] chars = new char[(count + 1) / sizeof(char)];
            Buffer.BlockCopy(bytes, index, chars, 0, count);
            return new string(chars);
        }

        public static byte[] ReadWholeStream(Stream stream)
        {
            MemoryStream ms = new MemoryStream();

            byte[] data = new byte[0x2000];

            int bytesRead = 0;
            do
            {
                // Read returns 0 only at the end of the stream; that last pass writes nothing
                // before the loop ends.
                bytesRead = stream.Read(data, 0, data.Length);
                ms.Write(data, 0, bytesRead);
            } while (bytesRead > 0);

            // ToArray returns only the bytes written, without unused space past the data length.
            return ms.ToArray();
        }
    }
}
