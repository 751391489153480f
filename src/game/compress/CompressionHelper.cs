/*
 * Gzip-compresses and decompresses whole byte arrays in memory. A global switch can turn both
 * methods into pass-throughs. On any exception, each method returns the array it was given, so the
 * caller cannot tell whether the bytes were transformed.
 */
using System;
using System.IO;
using System.IO.Compression;

namespace game.compress
{
    public static class CompressionHelper
    {
        /// <summary>
        /// Read on every call. When false, both methods return the given array reference as it is.
        /// </summary>
        public  static bool USE_COMPRESSION = true;
        
        public static byte[] Compress(byte[] data)
        {
            if (!USE_COMPRESSION)
            {
                return data;
            }
            
            byte[] result = null;
            try
            {
                using (MemoryStream outputStream = new MemoryStream())
                {
                    // The gzip stream is disposed before ToArray so that its last block and
                    // trailer are written into the memory stream.
                    using (GZipStream gzipStream = new GZipStream(outputStream, CompressionMode.Compress))
                    {
                        gzipStream.Write(data, 0, data.Length);
                    }
                    result = outputStream.ToArray();
                }
            }
            catch (Exception exception)
            {
                return data;
            }

            return result;
        }

        public static byte[] Decompress(byte[] data)
        {
            if (!USE_COMPRESSION)
            {
                return data;
            }
            
            byte[] result = null;
            try
            {
                using (MemoryStream outputStream = new MemoryStream())
                {
                    using (MemoryStream inputStream = new MemoryStream(data))
                    {
                        using (GZipStream gzipStream = new GZipStream(inputStream, CompressionMode.Decompress))
                        {
                            gzipStream.CopyTo(outputStream);
                        }
                    }

                    result = outputStream.ToArray();
                }
            }
            catch (Exception exception)
            {
                // Data that is not valid gzip ends here, so bytes that were never compressed pass
                // through unchanged.
                return data;
            }

            return result;
        }
    }
}
