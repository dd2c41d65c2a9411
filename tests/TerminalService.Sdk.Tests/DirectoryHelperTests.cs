/*
 * Checks that an empty path throws ArgumentException. Then checks that
 * TryCreateDirectoryWithFullAccess creates a nested folder under a fresh temporary folder, which
 * the test deletes afterwards.
 */
using System;
using System.IO;
using Serilog;
using TerminalService.Sdk.Extensions;
using Xunit;

namespace TerminalService.Sdk.Tests
{
    public class DirectoryHelperTests
    {
        [Fact]
        public void DirectoriesAreCreated()
        {
            Assert.Throws<ArgumentException>(() => DirectoryHelper.CreateDirectoryRecursively(""));

            var folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString(), "full");
            DirectoryHelper.TryCreateDirectoryWithFullAccess(folder, Log.Logger);
            Assert.True(Directory.Exists(folder));
            Directory.Delete(Path.GetDirectoryName(folder), true);
        }
    }
}
