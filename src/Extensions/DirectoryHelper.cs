/*
 * Windows directory utilities: clearing read-only attributes across a tree, creating nested
 * directories, and creating a directory that grants the world group full control.
 * TryCreateDirectoryWithFullAccess chains creation, an access-rule check and attribute removal.
 * Any exception from those steps is logged and not thrown.
 */
using Serilog;
using System;
using System.IO;
using System.Linq;
using System.Security.AccessControl;
using System.Security.Principal;

namespace TerminalService.Sdk.Extensions
{
    public static class DirectoryHelper
    {
        /// <summary>
        /// Recurses depth-first, resetting each directory before its subdirectories; nothing here
        /// catches access errors.
        /// </summary>
        public static void ClearReadOnlyDeep(DirectoryInfo parentDirectory)
        {
            ClearReadOnly(parentDirectory);
            parentDirectory.GetDirectories().ToList().ForEach(ClearReadOnlyDeep);
        }

        private static void ClearReadOnly(DirectoryInfo parentDirectory)
        {
            // Assigning Normal replaces every attribute, so hidden or system flags are cleared
            // too; RemoveAttribute, by contrast, clears ReadOnly alone.
            parentDirectory.Attributes = FileAttributes.Normal;
            parentDirectory.GetFiles().ToList().ForEach(i => i.Attributes = FileAttributes.Normal);
        }

        /// <summary>
        /// Walks up through Path.GetDirectoryName to the first existing ancestor or a root, then
        /// creates each level on the way back; for C:\a\b with only C:\ present, it recurses to
        /// C:\a, then C:\, which exists, then creates C:\a and C:\a\b.
        /// </summary>
        public static void CreateDirectoryRecursively(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                throw new ArgumentException("Path cannot be null or empty.", nameof(path));
            }

            // Check if the directory exists
            if (Directory.Exists(path))
            {
                return;
            }

            // Get the parent directory
            string parentDirectory = Path.GetDirectoryName(path);

            // Recursively create parent directories if they don't exist
            if (!string.IsNullOrEmpty(parentDirectory))
            {
                CreateDirectoryRecursively(parentDirectory);
            }

            // Create the current directory
            Directory.CreateDirectory(path);
        }

        // Метод для создания директории и назначения прав доступа для Everyone
        public static void TryCreateDirectoryWithFullAccess(string directoryPath, ILogger logger)
        {
            try
            {
                if (!Directory.Exists(directoryPath))
                {
                    Directory.CreateDirectory(directoryPath);
                }

                SetFullAccessRights(directoryPath);

                // Убедимся, что атрибут "Только чтение" удален
                RemoveReadOnlyAttribute(directoryPath);
            }
            catch (Exception ex)
            {
                // A failure stops the remaining steps; if access rights cannot be set, read-only
                // attributes are left as they were.
                logger.Error(ex, ex.Message);
            }
        }

        // Метод для установки прав полного доступа для "Everyone"
        private static void SetFullAccessRights(string directoryPath)
        {
            var directorySecurity = Directory.GetAccessControl(directoryPath);

            // Проверяем, есть ли уже права для Everyone
            bool accessExists = false;
            // Includes explicit and inherited rules translated to account names, so the match
            // compares the literal name "Everyone"; the rule added below uses the world SID
            // instead.
            foreach (FileSystemAccessRule rule in directorySecurity.GetAccessRules(true, true, typeof(NTAccount)))
            {
                if (rule.AccessControlType == AccessControlType.Allow &&
                    rule.FileSystemRights.HasFlag(FileSystemRights.FullControl) &&
                    rule.IdentityReference.Value == "Everyone")
                {
                    accessExists = true;
                    break;
                }
            }

            // Если права для Everyone ещё не установлены, добавляем их
            if (!accessExists)
            {
                // ContainerInherit plus ObjectInherit with no propagation flags applies the rule
                // to the directory, its subdirectories and its files.
                directorySecurity.AddAccessRule(new FileSystemAccessRule(
                    new SecurityIdentifier(WellKnownSidType.WorldSid, null),
                    FileSystemRights.FullControl,
                    InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit,
                    PropagationFlags.None,
                    AccessControlType.Allow));

                // The added rule only takes effect once the security object is written back.
                Directory.SetAccessControl(directoryPath, directorySecurity);
            }
        }

        // Метод для снятия атрибута "Только чтение"
        private static void RemoveReadOnlyAttribute(string directoryPath)
        {
            var dirInfo = new DirectoryInfo(directoryPath);

            RemoveAttribute(dirInfo);

            // Удаляем "Только чтение" с всех файлов и поддиректорий
            foreach (var file in dirInfo.GetFiles("*", SearchOption.AllDirectories))
            {
                RemoveAttribute(file);
            }

            foreach (var subDir in dirInfo.GetDirectories("*", SearchOption.AllDirectories))
            {
                RemoveAttribute(subDir);
            }
        }

        // Вспомогательный метод для снятия атрибута "Только чтение"
        private static void RemoveAttribute(FileSystemInfo fileSystemInfo)
        {
            // Only ReadOnly is removed, so Hidden|ReadOnly becomes Hidden, and the attributes are
            // written only when the flag is actually set.
            if ((fileSystemInfo.Attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
            {
                fileSystemInfo.Attributes &= ~FileAttributes.ReadOnly;
            }
        }
    }
}
