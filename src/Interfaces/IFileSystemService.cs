/*
 * File and directory operations behind an interface; TerminalClient uses GetFileStream to attach
 * task result files.
 */
using System.IO;

namespace TerminalService.Sdk.Interfaces;

public interface IFileSystemService
{
    public bool WriteFile(string filePath, byte[] data);
    public byte[] ReadByteArray(string filePath, int byteCount);
    public void SaveFile(string filename, string content);
    /// <summary>
    /// The stream comes back through an out parameter; TerminalClient wraps it in StreamContent for
    /// a multipart upload.
    /// </summary>
    public void GetFileStream(string path, out Stream stream);

    public bool DirectoryExists(string path);
    public bool FileExists(string path);
    public void CreateDirectory(string path);
    public void CreateFile(string path);
    public void DeleteFile(string path);
    public void DeleteDirectory(string path);

    public string[] GetFiles(string path, string searchPattern);
    public string[] GetFiles(string path, string searchPattern, SearchOption searchOption);

    public string[] GetDirectories(string path, string searchPattern);
    public string[] GetDirectories(string path, string searchPattern, SearchOption searchOption);

    bool DisableReadOnlyFlag(string path);
}
