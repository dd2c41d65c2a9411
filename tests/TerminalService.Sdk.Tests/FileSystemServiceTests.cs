/*
 * Runs each test in a fresh temporary root, which Dispose removes because xUnit disposes every
 * test instance. One test covers creating, writing, partial and short reads, a text round trip,
 * and creating and deleting an empty file. Another compares flat and recursive listing. A third
 * checks recursive clearing of read-only flags and failure on a missing folder.
 */
using System;
using System.IO;
using System.Linq;
using Autofac;
using TerminalService.Sdk.Interfaces;
using Xunit;

namespace TerminalService.Sdk.Tests
{
    public class FileSystemServiceTests : IDisposable
    {
        private readonly IFileSystemService _service = StandIn.Container().Resolve<IFileSystemService>();
        private readonly string _root = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());

        public void Dispose()
        {
            if (Directory.Exists(_root)) Directory.Delete(_root, true);
        }

        [Fact]
        public void FilesAreWrittenReadAndDeleted()
        {
            var folder = Path.Combine(_root, "a", "b");
            _service.CreateDirectory(folder);
            Assert.True(_service.DirectoryExists(folder));

            var data = Path.Combine(folder, "data.bin");
            Assert.True(_service.WriteFile(data, new byte[] { 1, 2, 3, 4 }));
            Assert.Equal(new byte[] { 1, 2 }, _service.ReadByteArray(data, 2));
            // Asking for more bytes than the file holds returns only the four it has.
            Assert.Equal(new byte[] { 1, 2, 3, 4 }, _service.ReadByteArray(data, 10));
            // The missing parent folder makes WriteFile return false instead of throwing.
            Assert.False(_service.WriteFile(Path.Combine(_root, "missing", "data.bin"), new byte[1]));

            var text = Path.Combine(folder, "text.txt");
            _service.SaveFile(text, "hello");
            _service.GetFileStream(text, out var stream);
            // Disposing the reader also closes the stream GetFileStream opened.
            using (var reader = new StreamReader(stream)) Assert.Equal("hello", reader.ReadToEnd());

            var empty = Path.Combine(folder, "empty");
            _service.CreateFile(empty);
            Assert.True(_service.FileExists(empty));
            _service.DeleteFile(empty);
            Assert.False(_service.FileExists(empty));

            // Deleting the parent also removes the nested folder, showing the delete is recursive.
            _service.DeleteDirectory(Path.Combine(_root, "a"));
            Assert.False(_service.DirectoryExists(folder));
        }

        [Fact]
        public void FilesAndFoldersAreListed()
        {
            _service.CreateDirectory(Path.Combine(_root, "sub", "deeper"));
            _service.CreateFile(Path.Combine(_root, "top.txt"));
            _service.CreateFile(Path.Combine(_root, "sub", "inner.txt"));
            _service.CreateFile(Path.Combine(_root, "sub", "other.log"));

            // The top-level search sees only top.txt. AllDirectories adds inner.txt but never
            // other.log, whose extension does not match.
            Assert.Equal(new[] { "top.txt" }, Names(_service.GetFiles(_root, "*.txt")));
            Assert.Equal(new[] { "inner.txt", "top.txt" }, Names(_service.GetFiles(_root, "*.txt", SearchOption.AllDirectories)));
            Assert.Equal(new[] { "sub" }, Names(_service.GetDirectories(_root, "*")));
            Assert.Equal(new[] { "deeper", "sub" }, Names(_service.GetDirectories(_root, "*", SearchOption.AllDirectories)));
        }

        [Fact]
        public void ReadOnlyFlagIsClearedInTheWholeFolder()
        {
            var deeper = Path.Combine(_root, "sub", "deeper");
            _service.CreateDirectory(deeper);
            // One file per level, so clearing has to reach two levels down.
            var files = new[] { _root, Path.Combine(_root, "sub"), deeper }.Select(folder => Path.Combine(folder, "file.txt")).ToList();
            files.ForEach(file => _service.SaveFile(file, "text"));
            files.ForEach(file => File.SetAttributes(file, FileAttributes.ReadOnly));

            Assert.True(_service.DisableReadOnlyFlag(_root));
            Assert.All(files, file => Assert.False(File.GetAttributes(file).HasFlag(FileAttributes.ReadOnly)));
            // A missing folder gives false rather than an exception.
            Assert.False(_service.DisableReadOnlyFlag(Path.Combine(_root, "missing")));
        }

        private static string[] Names(string[] paths)
        {
            // Names are sorted because Directory.GetFiles and GetDirectories guarantee no order.
            return paths.Select(Path.GetFileName).OrderBy(name => name).ToArray();
        }
    }
}
