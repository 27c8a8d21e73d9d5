using System.IO;
using Xunit;

namespace FENROBEX.Tests
{
    public class CommonFilesMapTests
    {
        [Fact]
        public void RepeatedFilesAreMovedToCommonFilesAndMapped()
        {
            string root = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(Path.Combine(root, "a"));
            Directory.CreateDirectory(Path.Combine(root, "b"));
            // Twice 60 KB reaches the 100 KB aggregate; twice 10 bytes and a single 200 KB file do not qualify.
            File.WriteAllBytes(Path.Combine(root, "a", "big.bin"), new byte[61440]);
            File.WriteAllBytes(Path.Combine(root, "b", "big.bin"), new byte[61440]);
            File.WriteAllText(Path.Combine(root, "a", "small.txt"), "0123456789");
            File.WriteAllText(Path.Combine(root, "b", "small.txt"), "0123456789");
            File.WriteAllBytes(Path.Combine(root, "b", "single.bin"), new byte[204800]);

            Assert.Equal(0, CommonFilesMap.CommonFilesMap.Main(new[] { root }));

            string common = Path.Combine(root, "CommonFiles");
            Assert.Equal(61440, new FileInfo(Path.Combine(common, "big_61440.bin")).Length);
            Assert.False(File.Exists(Path.Combine(root, "a", "big.bin")));
            Assert.False(File.Exists(Path.Combine(root, "b", "big.bin")));
            Assert.True(File.Exists(Path.Combine(root, "a", "small.txt")));
            Assert.True(File.Exists(Path.Combine(root, "b", "single.bin")));
            using (var stream = File.OpenRead(Path.Combine(common, "CommonFiles.xml")))
            {
                var map = CommonFilesMap.CommonFilesMap.GetMappingFiles(stream);
                Assert.Equal(new[] { "big_61440.bin" }, map.Keys);
                Assert.Equal(new[] { Path.Combine("a", "big.bin"), Path.Combine("b", "big.bin") }, new System.Collections.Generic.SortedSet<string>(map["big_61440.bin"]));
            }
            Directory.Delete(root, true);
        }

        [Fact]
        public void ASecondRunKeepsTheCopiesOfTheFirst()
        {
            string root = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(Path.Combine(root, "a"));
            Directory.CreateDirectory(Path.Combine(root, "b"));
            File.WriteAllBytes(Path.Combine(root, "a", "big.bin"), new byte[61440]);
            File.WriteAllBytes(Path.Combine(root, "b", "big.bin"), new byte[61440]);

            Assert.Equal(0, CommonFilesMap.CommonFilesMap.Main(new[] { root }));
            Assert.Equal(0, CommonFilesMap.CommonFilesMap.Main(new[] { root }));

            // The originals went in the first run, so the shared copy is the only one left.
            Assert.Equal(61440, new FileInfo(Path.Combine(root, "CommonFiles", "big_61440.bin")).Length);
            Directory.Delete(root, true);
        }

        [Fact]
        public void WithACommonFilesFolderTheMapGoesToTheMappedFoldersCommonFiles()
        {
            string root = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            string shared = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(Path.Combine(root, "a"));
            Directory.CreateDirectory(Path.Combine(root, "b"));
            File.WriteAllBytes(Path.Combine(root, "a", "big.bin"), new byte[61440]);
            File.WriteAllBytes(Path.Combine(root, "b", "big.bin"), new byte[61440]);

            Assert.Equal(0, CommonFilesMap.CommonFilesMap.Main(new[] { root, shared }));

            Assert.Equal(61440, new FileInfo(Path.Combine(shared, "big_61440.bin")).Length);
            using (var stream = File.OpenRead(Path.Combine(root, "CommonFiles", "CommonFiles.xml")))
                Assert.Equal(new[] { "big_61440.bin" }, CommonFilesMap.CommonFilesMap.GetMappingFiles(stream).Keys);
            Directory.Delete(root, true);
            Directory.Delete(shared, true);
        }
    }
}
