/*
 * Thin wrappers over System.IO file and directory calls. Only WriteFile and DisableReadOnlyFlag
 * catch exceptions, logging them and returning false; the other methods let IO errors reach the
 * caller.
 */
using System;
using System.IO;
using Serilog;
using TerminalService.Sdk.Extensions;
using TerminalService.Sdk.Interfaces;

namespace TerminalService.Sdk.Services
{
    public class FileSystemService : IFileSystemService
    {
        private readonly ILogger _logger;

        public FileSystemService(ILogger logger)
        {
            _logger = logger;
        }

        public bool WriteFile(string filePath, byte[] data)
        {
            try
            {
                // Overwrites an existing file. A missing parent folder makes the write fail and
                // return false; the folder is not created.
                File.WriteAllBytes(filePath, data);
                return true;
            }
            catch (Exception ex)
            {
                _logger?.Error(ex, "[{Client}] {ExceptionMessage}", nameof(FileSystemService), ex.Message);
                return false;
            }
        }

        public byte[] ReadByteArray(string filePath, int byteCount)
        {
            using var reader = new BinaryReader(File.OpenRead(filePath));
            // ReadBytes stops at end of file, so asking for 10 bytes of a 4-byte file returns 4. A
            // missing file throws.
            return reader.ReadBytes(byteCount);
        }

        public void SaveFile(string filename, string content)
        {
            File.WriteAllText(filename, content);
        }

        public void GetFileStream(string path, out Stream stream)
        {
            // The caller owns the opened stream and must dispose it to release the file.
            stream = File.OpenRead(path);
        }

        public bool DirectoryExists(string path)
        {
            return Directory.Exists(path);
        }

        public bool FileExists(string path)
        {
            return File.Exists(path);
        }

        public void CreateDirectory(string path)
        {
            // Creates any missing parent folders; the tests expect an empty path to throw
            // ArgumentException.
            DirectoryHelper.CreateDirectoryRecursively(path);
        }

        public void CreateFile(string path)
        {
            // File.Create truncates an existing file and returns an open stream. Disposing it at
            // once releases the handle, so the file can be used or deleted next.
            File.Create(path).Dispose();
        }

        public void DeleteFile(string path)
        {
            // File.Delete treats a file that does not exist as no error.
            File.Delete(path);
        }

        public void DeleteDirectory(string path)
        {
            // Recursive: removes all contents, and a missing folder throws.
            Directory.Delete(path, true);
        }

        public string[] GetFiles(string path, string searchPattern)
        {
            return Directory.GetFiles(path, searchPattern);
        }

        public string[] GetFiles(string path, string searchPattern, SearchOption searchOption)
        {
            return Directory.GetFiles(path, searchPattern, searchOption);
        }

        public string[] GetDirectories(string path, string searchPattern)
        {
            return Directory.GetDirectories(path, searchPattern);
        }

        public string[] GetDirectories(string path, string searchPattern, SearchOption searchOption)
        {
            return Directory.GetDirectories(path, searchPattern, searchOption);
        }

        public bool DisableReadOnlyFlag(string path)
        {
            try
            {
                // Clears read-only flags in the folder and its subfolders. A missing folder ends
                // in a caught exception and false.
                DirectoryHelper.ClearReadOnlyDeep(new DirectoryInfo(path));
                return true;
            }
            catch (Exception ex)
            {
                _logger?.Error(ex, "[{Client}] {ExceptionMessage}", nameof(FileSystemService), ex.Message);
                return false;
            }
        }
    }
}
