/*
 * Tests of WPFUtils helpers. One test writes a small zip with SharpZipLib in the temp folder and
 * reads it back as a dictionary from entry name to bytes, deleting the file in a finally block.
 * Another checks file-name sanitising. A third checks building a data URL from a file extension
 * and bytes.
 */
using System.IO;
using System.Text;
using Galrador.WPF;
using ICSharpCode.SharpZipLib.Zip;
using Xunit;

namespace PelteDex.Tests
{
    public class GalradorWpfTests
    {
        [Fact]
        public void GetZipContentsReadsTemplatePackageByEntryName()
        {
            string zipFile = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".zip");
            try
            {
                using (ZipOutputStream zip = new ZipOutputStream(File.Create(zipFile)))
                {
                    // A directory entry with no data; the count of 2 below shows GetZipContents
                    // leaves directories out.
                    zip.PutNextEntry(new ZipEntry("images/"));
                    zip.PutNextEntry(new ZipEntry("recipe.spark"));
                    byte[] template = Encoding.UTF8.GetBytes("<h1>${Name}</h1>");
                    zip.Write(template, 0, template.Length);
                    zip.PutNextEntry(new ZipEntry("images/logo.png"));
                    // A second file entry inside the directory, keyed below by its full path
                    // "images/logo.png".
                    zip.Write(new byte[] { 1, 2 }, 0, 2);
                }

                var contents = WPFUtils.GetZipContents(zipFile);

                Assert.Equal(2, contents.Count);
                // The template text comes back byte for byte and decodes as UTF-8 to the same
                // string.
                Assert.Equal("<h1>${Name}</h1>", Encoding.UTF8.GetString(contents["recipe.spark"]));
                Assert.Equal(new byte[] { 1, 2 }, contents["images/logo.png"]);
            }
            finally
            {
                // The finally block removes the zip even when an assertion fails.
                File.Delete(zipFile);
            }
        }

        [Fact]
        public void SanitizeFilenameReplacesCharactersWindowsForbids()
        {
            // The colon, the slash and both double quotes each become "_", while spaces and "&"
            // are kept.
            Assert.Equal("Mac & Cheese_ 1_2 _big_", WPFUtils.SanitizeFilename("Mac & Cheese: 1/2 \"big\""));
        }

        [Fact]
        public void GetDataUrlTakesMimeTypeFromExtension()
        {
            // The upper-case ".PNG" still gives image/png, so the extension is matched without
            // regard to case; the bytes follow in base64.
            Assert.Equal("data:image/png;base64,AQI=", WPFUtils.GetDataURL(".PNG", new byte[] { 1, 2 }));
        }
    }
}
