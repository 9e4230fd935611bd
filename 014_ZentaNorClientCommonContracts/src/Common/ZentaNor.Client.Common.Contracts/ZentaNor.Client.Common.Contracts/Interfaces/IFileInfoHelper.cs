using System;
using System.Collections.Generic;
using System.IO;

namespace ZentaNor.Client.Common.Contracts.Interfaces;

/// <summary>
/// Timestamp members are all in UTC, and any conversion to local time is left to the caller.
/// </summary>
public interface IFileInfoHelper
{
    DateTime GetLastWriteTimeUtc(string fileName);
    DateTime GetCreationTimeUtc(string fileName);
    void SetLastWriteTimeUtc(string path, DateTime lastWriteTimeUtc);
    long GetLastWriteTimeTicksUtc(string fileName);
    void ResetReadOnlyAttribute(string fileName);
    void SetReadOnlyAttribute(string fileName);
    bool Exists(string path);
    void Copy(string sourceFileName, string destFileName, bool overwrite);
    void Move(string sourceFileName, string destFileName);
    void Delete(string fileName);
    bool FolderExists(string path);
    void IORetry(Action action);
    long GetFileSize(string filePath);
    string GetTempFileName(bool createFile = true);
    DateTime GetLastAccessTimeUtc(string filePath);
    string GetTempFileName(string fileExtension, bool createFile = true);
    string GetFileExtension(string filePath);
    /// <summary>
    /// The returned FileStream is the caller's to dispose. Until then the file stays open.
    /// </summary>
    FileStream OpenRead(string path);
    bool HasExtension(string path);
    IEnumerable<string> GetFileSystemEntries(string folderPath);
    string GetFileNameWithoutExtension(string filePath);
    string GetFileName(string filePath);
    string GetParentFolder(string filePath);
    /// <summary>
    /// Because fileValidationError is an out parameter, it is assigned on every return, including
    /// when the check passes.
    /// </summary>
    bool CheckFileCanBeUploaded(string path, out string fileValidationError);
    void WriteAllLines(string path, IEnumerable<string> lines);
    void CreateDirectoryIfDoesNotExist(string directoryPath);
    void DeleteDirectory(string path, bool recursive);
    string CreateDirectoryInTemp(string directoryName);
    /// <summary>
    /// Create empty file with specified name and location.
    /// The file have unique name and created in specified directory.
    ///
    /// if file with specified name is exists new file will be created with (X) is next to the name, where X indicate new file number.
    /// </summary>
    /// <param name="directory">where to create new file</param>
    /// <param name="fileName">indicates single file name without extension</param>
    string CreateFile(string directory,string fileName);
}
