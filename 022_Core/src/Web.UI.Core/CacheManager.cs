/*
 * Stores byte arrays as files under the configured cache directory, one subdirectory per group
 * key, and reads them back. IsCached compares a file's write time with a caller-supplied date,
 * while Get does no freshness check, so pairing the two is up to the caller. Each I/O failure is
 * rethrown wrapped in a resource-string message.
 */
using System;
using System.IO;
using System.Security.Cryptography;

using Tridion.Web.UI.Core.Resources;

namespace Tridion.Web.UI.Core
{
    public class CacheManager
    {
		public void AddToCache(string groupKey, string fileName, byte[] fileBuffer)
		{
			string dirPath = GetDirectoryPath(groupKey);
			try
			{
				if (!Directory.Exists(dirPath))
				{
					Directory.CreateDirectory(dirPath);
				}
				string cachePath = GetFilePath(groupKey, fileName);
				// The old entry is deleted first because FileMode.CreateNew throws when the file
				// exists.
				if (File.Exists(cachePath))
				{
					File.Delete(cachePath);
				}
				using (FileStream fs = new FileStream(cachePath, FileMode.CreateNew, FileAccess.Write))
				{
					fs.Write(fileBuffer, 0, fileBuffer.Length);
					fs.Flush();
					fs.Close();
				}
			}
			catch (Exception ex)
			{
				throw new Exception(string.Format(Tridion.Web.UI.Core.Resources.Tridion_Web_Core_Strings.CouldNotAddToCacheException, fileName, dirPath),ex);
			}
		}

		public bool IsCached(string groupKey, string fileName, DateTime lastModified)
		{
			string cachePath = GetFilePath(groupKey, fileName);
			try
			{
				// An entry written at 10:00 counts as cached for lastModified 09:59 and as stale
				// for 10:01.
				return File.Exists(cachePath) && File.GetLastWriteTime(cachePath) >= lastModified;
			}
			catch (Exception ex)
			{
				throw new Exception(string.Format(Tridion.Web.UI.Core.Resources.Tridion_Web_Core_Strings.CouldNotCheckCacheException, cachePath),ex);
			}
		}

		public byte[] Get(string groupKey, string fileName)
		{
			string cachePath = GetFilePath(groupKey, fileName);
			try
			{
				return File.ReadAllBytes(cachePath);
			}
			catch (Exception ex)
			{
				throw new Exception(string.Format(Tridion.Web.UI.Core.Resources.Tridion_Web_Core_Strings.CouldNotGetFileFromCacheException, cachePath),ex);
			}
		}

		private string GetDirectoryPath(string groupKey)
		{
			return Path.Combine(ConfigurationManager.CacheDirectory, groupKey);
		}

		private string GetFilePath(string groupKey, string fileName)
		{
			return Path.Combine(GetDirectoryPath(groupKey), EscapeFileName(fileName));
		}

		/// <summary>
		/// Only the file name is escaped: "a:b" becomes "a%3Ab"; groupKey is used as given.
		/// </summary>
		private string EscapeFileName(string fileName)
		{
			// Replace colon as it shouldn't be in file pathes
			return fileName.Replace(":", @"%3A");
		}
	}
}
