// Stand-in for the WinSCP .NET assembly (it drives winscp.exe, which does not run here): the members the program
// calls, for the SFTP protocol, handed on to SSH.NET, and uploads over FTP, handed on to FtpWebRequest (plain FTP: the
// FTPS options are taken and not applied, as this machine's FTP server has no TLS). SSH host keys are kept per user.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using Renci.SshNet;

namespace WinSCP
{
    /// <summary>
    /// Runs the program's SFTP work through SSH.NET and its FTP uploads through FtpWebRequest. Open
    /// chooses the path from Protocol: it keeps a connected SftpClient for SFTP, or just the
    /// options for FTP. Each transfer call then returns a TransferOperationResult, whose Check
    /// throws for the first failed file. Protocol has only Sftp and Ftp here, unlike WinSCP, which
    /// also offers SCP, WebDAV and S3.
    /// </summary>
    public enum Protocol
    {
        Sftp,
        Ftp
    }

    public enum FtpSecure
    {
        None,
        Implicit,
        Explicit
    }

    public enum TransferMode
    {
        Binary,
        Ascii,
        Automatic
    }

    public enum SshHostKeyPolicy
    {
        Check,
        AcceptNew
    }

    public enum TransferResumeSupportState
    {
        Default,
        Off
    }

    public class SessionOptions
    {
        public Protocol Protocol { get; set; }
        public string HostName { get; set; }
        public int PortNumber { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
        public SshHostKeyPolicy SshHostKeyPolicy { get; set; }
        public FtpSecure FtpSecure { get; set; }
        public string TlsHostCertificateFingerprint { get; set; }
    }

    public class TransferResumeSupport
    {
        public TransferResumeSupportState State { get; set; }
    }

    public class TransferOptions
    {
        public bool PreserveTimestamp { get; set; } = true;
        public TransferMode TransferMode { get; set; }
        public TransferResumeSupport ResumeSupport { get; } = new TransferResumeSupport();
    }

    public class RemoteFileInfo
    {
        public string Name { get; set; }
        public DateTime LastWriteTime { get; set; }
        public bool IsDirectory { get; set; }
    }

    public class RemoteDirectoryInfo
    {
        public List<RemoteFileInfo> Files { get; } = new List<RemoteFileInfo>();
    }

    public class TransferEventArgs
    {
        public string FileName { get; set; }
        public Exception Error { get; set; }
    }

    public class TransferOperationResult
    {
        public List<TransferEventArgs> Transfers { get; } = new List<TransferEventArgs>();

        public bool IsSuccess
        {
            get { return Transfers.All(t => t.Error == null); }
        }

        public void Check()
        {
            var failed = Transfers.FirstOrDefault(t => t.Error != null);
            // Throws InvalidOperationException in this stub, where WinSCP throws its
            // SessionRemoteException.
            if (failed != null) throw new InvalidOperationException("Transfer of " + failed.FileName + " failed: " + failed.Error.Message, failed.Error);
        }
    }

    public class Session : IDisposable
    {
        private SftpClient client;
        private SessionOptions ftpOptions;

        public void Open(SessionOptions sessionOptions)
        {
            // With FTP, Open connects nothing in this stub, unlike WinSCP, whose Open connects and
            // logs in, so a wrong host or password shows only at PutFiles.
            if (sessionOptions.Protocol == Protocol.Ftp)
            {
                ftpOptions = sessionOptions;
                return;
            }
            client = new SftpClient(sessionOptions.HostName, sessionOptions.PortNumber, sessionOptions.UserName, sessionOptions.Password);
            client.HostKeyReceived += (sender, e) => e.CanTrust = TrustHostKey(sessionOptions, e.HostKeyName + " " + e.FingerPrintSHA256);
            client.Connect();
        }

        public RemoteDirectoryInfo ListDirectory(string path)
        {
            var directory = new RemoteDirectoryInfo();
            directory.Files.AddRange(client.ListDirectory(path).Select(f => new RemoteFileInfo { Name = f.Name, LastWriteTime = f.LastWriteTime, IsDirectory = f.IsDirectory }));
            return directory;
        }

        public RemoteFileInfo GetFileInfo(string path)
        {
            var file = client.Get(path);
            // IsDirectory stays false here even for a folder, unlike WinSCP, which sets it.
            return new RemoteFileInfo { Name = file.Name, LastWriteTime = file.LastWriteTime };
        }

        /// <summary>
        /// Downloads one remote file; a local path ending in a separator (or naming a folder) receives it under its own name.
        /// </summary>
        public TransferOperationResult GetFiles(string remotePath, string localPath, bool remove, TransferOptions options)
        {
            var result = new TransferOperationResult();
            var transfer = new TransferEventArgs { FileName = remotePath };
            try
            {
                string target = IsFolder(localPath) ? Path.Combine(localPath, Path.GetFileName(remotePath)) : localPath;
                using (var stream = File.Create(target))
                {
                    client.DownloadFile(remotePath, stream);
                }
                if (options == null || options.PreserveTimestamp)
                {
                    File.SetLastWriteTime(target, client.GetLastWriteTime(remotePath));
                }
                if (remove) client.DeleteFile(remotePath);
            }
            catch (Exception ex)
            {
                transfer.Error = ex;
            }
            result.Transfers.Add(transfer);
            return result;
        }

        /// <summary>
        /// Uploads one local file; a remote path ending in '/' receives it under its own name.
        /// </summary>
        public TransferOperationResult PutFiles(string localPath, string remotePath, bool remove, TransferOptions options)
        {
            var result = new TransferOperationResult();
            var transfer = new TransferEventArgs { FileName = localPath };
            try
            {
                string target = remotePath.EndsWith("/") ? remotePath + Path.GetFileName(localPath) : remotePath;
                if (ftpOptions != null)
                {
                    var request = (FtpWebRequest)WebRequest.Create("ftp://" + ftpOptions.HostName + ":" + ftpOptions.PortNumber + target);
                    request.Method = WebRequestMethods.Ftp.UploadFile;
                    request.Credentials = new NetworkCredential(ftpOptions.UserName, ftpOptions.Password);
                    request.UseBinary = options == null || options.TransferMode != TransferMode.Ascii;
                    using (var stream = request.GetRequestStream())
                        stream.Write(File.ReadAllBytes(localPath), 0, (int)new FileInfo(localPath).Length);
                    request.GetResponse().Close();
                    if (remove) File.Delete(localPath);
                    result.Transfers.Add(transfer);
                    return result;
                }
                using (var stream = File.OpenRead(localPath))
                {
                    client.UploadFile(stream, target);
                }
                if (options == null || options.PreserveTimestamp)
                {
                    client.SetLastWriteTime(target, File.GetLastWriteTime(localPath));
                }
                if (remove) File.Delete(localPath);
            }
            catch (Exception ex)
            {
                transfer.Error = ex;
            }
            result.Transfers.Add(transfer);
            return result;
        }

        public void Close()
        {
            if (client != null && client.IsConnected) client.Disconnect();
        }

        public void Dispose()
        {
            Close();
            if (client != null) client.Dispose();
        }

        /// <summary>
        /// A host's key is trusted when it is the one kept for that host and port; a host with no kept key has its key
        /// kept and trusted under AcceptNew only.
        /// </summary>
        private static bool TrustHostKey(SessionOptions options, string hostKey)
        {
            string file = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "WinSCP", "HostKeys.txt");
            string host = options.HostName + ":" + options.PortNumber + " ";
            string kept = File.Exists(file) ? File.ReadLines(file).FirstOrDefault(l => l.StartsWith(host)) : null;
            if (kept != null) return kept == host + hostKey;
            if (options.SshHostKeyPolicy != SshHostKeyPolicy.AcceptNew) return false;
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.AppendAllText(file, host + hostKey + Environment.NewLine);
            return true;
        }

        private static bool IsFolder(string path)
        {
            return path.EndsWith("/") || path.EndsWith("\\") || Directory.Exists(path);
        }
    }
}
