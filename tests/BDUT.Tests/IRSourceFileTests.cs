/*
 * Checks that IRSourceFile.FileSizeStr shows a file's length in units that step by 1000.
 */
using System.Globalization;
using System.IO;
using System.Threading;
using BDUT.Backend;
using Xunit;

namespace BDUT.Tests
{
    public class IRSourceFileTests
    {
        [Theory]
        [InlineData(512, "512 bytes")]
        [InlineData(2500, "2.5 KB")]
        [InlineData(2500000, "2.5 MB")]
        [InlineData(1200000000, "1.2 GB")]
        public void FileSizeStrShowsTheSizeInDecimalUnits(long length, string expected)
        {
            // Invariant culture keeps the decimal separator a dot, so "2.5" matches whatever the
            // machine's culture.
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            string path = Path.GetTempFileName();
            try
            {
                using (FileStream file = File.OpenWrite(path))
                {
                    // SetLength alone gives the file its size without writing data.
                    file.SetLength(length);
                }

                Assert.Equal(expected, new IRSourceFile(path).FileSizeStr);
            }
            finally
            {
                File.Delete(path);
            }
        }
    }
}
