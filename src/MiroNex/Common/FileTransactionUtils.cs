/*
 * Writes a byte array to a file while holding a named mutex derived from the path, so writers of
 * the same path run one at a time. It first writes a side file beside the target, holding a fixed
 * GUID marker and then the length and payload twice, flushed to disk. Only then is the target
 * overwritten with the raw bytes, and the side file is deleted. Errors are logged and never
 * thrown: the caller gets true on success and false on a wait timeout or a failed step.
 */
using System;
using System.IO;
using System.Threading;

namespace MiroNex.Common
{
    internal class FileTransactionUtils
    {
        public static bool WriteAllBytes(string filePath, byte[] bytes)
        {
            try
            {
                // An empty path or null bytes writes nothing and still returns true.
                if (string.IsNullOrEmpty(filePath) || bytes == null)
                    return true;
                using (var mut = new Mutex(false, GetMutexStr(filePath)))
                {
                    bool hasHandle = false;

                    try
                    {
                        try
                        {
                            // Waits up to 30 seconds. On a timeout, hasHandle stays false, nothing
                            // is written and the method ends with false.
                            if (mut.WaitOne(TimeSpan.FromSeconds(30), false))
                                hasHandle = true;
                            else
                                MonitoringLogger.ErrorLogger.Error("Failed to block mutex file " + filePath);
                        }
                        catch (AbandonedMutexException amex)
                        {
                            MonitoringLogger.ErrorLogger.Error(amex, "Abandonedmutexexception mutex, file " + filePath);
                            // An abandoned mutex still passes ownership to this thread, so the
                            // write goes ahead and the finally block must release it.
                            hasHandle = true;
                        }
                        if (hasHandle)
                        {
                            try
                            {
                                // The side file takes the target's name plus ".tr", so
                                // "data/a.bin" gives "data/a.bin.tr".
                                var tmpfile = filePath + ".tr";

                                if (!Directory.Exists(Path.GetDirectoryName(tmpfile)))
                                    Directory.CreateDirectory(Path.GetDirectoryName(tmpfile));

                                using (var fs = new FileStream(tmpfile, FileMode.Create, FileAccess.Write, FileShare.ReadWrite))
                                {
                                    using (var bw = new BinaryWriter(fs))
                                    {
                                        // BinaryWriter writes each Int32 length as 4 little-endian
                                        // bytes. A 10-byte payload therefore gives 16 + 4 + 10 + 4
                                        // + 10 = 44 bytes.
                                        bw.Write(new Guid("5CE032DA-6A50-4B8E-BCF2-C84CEE8CC574").ToByteArray());
                                        bw.Write(bytes.Length);
                                        bw.Write(bytes);
                                        bw.Write(bytes.Length);
                                        bw.Write(bytes);
                                        bw.Flush();
                                        // Flush(true) also asks the OS to flush its buffers, so
                                        // the side copy is on disk before the target is truncated.
                                        fs.Flush(true);
                                    }
                                }

                                if (!Directory.Exists(Path.GetDirectoryName(filePath)))
                                    Directory.CreateDirectory(Path.GetDirectoryName(filePath));

                                // If this write throws, the side file is left in place and the
                                // method returns false.
                                WriteAndFlushBytesToFile(filePath, bytes);

                                try
                                {
                                    File.Delete(tmpfile);
                                }
                                catch (Exception ex)
                                {
                                    // A failed delete is only logged, and the method still returns
                                    // true because the target was written.
                                    MonitoringLogger.ErrorLogger.Error(ex, "");
                                }

                                return true;
                            }
                            catch (Exception ex)
                            {
                                MonitoringLogger.ErrorLogger.Error(ex, "Error writing to a file with a transaction " + filePath);
                            }
                        }
                    }
                    catch (Exception exm)
                    {
                        MonitoringLogger.ErrorLogger.Error(exm, "Failed to block mutex file " + filePath);
                    }
                    finally
                    {
                        // ReleaseMutex throws if the thread does not own the mutex, hence the
                        // check.
                        if (hasHandle)
                            mut.ReleaseMutex();
                    }
                }
            }
            catch (Exception ex)
            {
                MonitoringLogger.ErrorLogger.Error(ex, "Error writing to a file with a transaction " + filePath);
            }

            return false;
        }

        /// <summary>
        /// FileMode.Create truncates any existing file. Only the payload is written here, with no
        /// marker or length.
        /// </summary>
        private static void WriteAndFlushBytesToFile(string filePath, byte[] bytes)
        {
            using (var fs = new FileStream(filePath, FileMode.Create, FileAccess.Write, FileShare.ReadWrite))
            {
                using (var bw = new BinaryWriter(fs))
                {
                    bw.Write(bytes);
                    bw.Flush();
                    fs.Flush(true);
                }
            }
        }

        /// <summary>
        /// "C:\data\a.bin" becomes "C_/data/a.bin". On Windows that turns into
        /// "Global\C_/data/a.bin", and elsewhere into "C__data_a.bin".
        /// </summary>
        private static string GetMutexStr(string filePath)
        {
            var mutexName = filePath.Replace(":", "_");
            mutexName = mutexName.Replace("\\", "/");

            if (OperatingSystem.IsWindows())
            {
                mutexName = "Global\\" + mutexName;
            }
            else
            {
                mutexName = mutexName.Replace("/", "_");
            }

            return mutexName;
        }
    }
}
