// Stand-in for the maker's updater library: reads the update list (config.cfg) of a release folder over HTTP.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace Jalmenex.Updater
{
    /// <summary>
    /// The update list is text, one program file per line: "&lt;file path relative to the install
    /// folder&gt;;&lt;version&gt;", e.g. "FenleLix.exe;3.2.8.0". Blank lines and lines starting with '#'
    /// are skipped. The first file is the program itself.
    /// </summary>
    public class LoaderOfUpdates
    {
        private static readonly HttpClient Http = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

        private readonly string _updatesAddress;
        private readonly string _tempPath;
        private List<ExecutableParameters> _executables = new List<ExecutableParameters>();

        /// <param name="updatesAddress">Address of the release folder, ending with '/'.</param>
        /// <param name="tempPath">Folder that holds downloaded files while they are read.</param>
        public LoaderOfUpdates(string updatesAddress, string tempPath)
        {
            _updatesAddress = updatesAddress;
            _tempPath = tempPath;
        }

        /// <summary>
        /// Starts downloading the file of the release folder; EndOpenFile gives it as a stream.
        /// An address that is not an absolute http(s) one throws UpdaterException at once.
        /// </summary>
        public IAsyncResult BeginOpenFile(string fileName, AsyncCallback callback, object state)
        {
            if (!Uri.TryCreate(_updatesAddress, UriKind.Absolute, out var folder) || (folder.Scheme != Uri.UriSchemeHttp && folder.Scheme != Uri.UriSchemeHttps))
            {
                throw new UpdaterException($"Wrong updates address: {_updatesAddress}");
            }
            var task = OpenFileAsync(new Uri(folder, fileName));
            var result = new TaskCompletionSource<Stream>(state);
            task.ContinueWith(t =>
            {
                if (t.IsFaulted)
                {
                    result.TrySetException(t.Exception.InnerExceptions);
                }
                else
                {
                    result.TrySetResult(t.Result);
                }
                callback?.Invoke(result.Task);
            }, TaskScheduler.Default);
            return result.Task;
        }

        public Stream EndOpenFile(IAsyncResult asyncResult)
        {
            return ((Task<Stream>)asyncResult).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Reads the update list and closes the stream; GetExecutableParameters then gives its files.
        /// </summary>
        public void AnalyzeConfigFile(Stream stream)
        {
            var executables = new List<ExecutableParameters>();
            using (var reader = new StreamReader(stream))
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    line = line.Trim();
                    if (line.Length == 0 || line.StartsWith("#"))
                    {
                        continue;
                    }
                    var fields = line.Split(';');
                    if (fields.Length != 2 || fields[0].Trim().Length == 0 || !Version.TryParse(fields[1].Trim(), out var version))
                    {
                        throw new UpdaterException($"Wrong line in the update list: {line}");
                    }
                    executables.Add(new ExecutableParameters(fields[0].Trim(), version));
                }
            }
            _executables = executables;
        }

        public IEnumerable<ExecutableParameters> GetExecutableParameters()
        {
            return _executables;
        }

        /// <summary>
        /// True when a file of the read list is missing from the install folder or has an older file
        /// version there. False when no list has been read.
        /// </summary>
        public bool ExistUpdates(string installPath)
        {
            return _executables.Any(executable =>
            {
                var path = Path.Combine(installPath, executable.FileName);
                if (!File.Exists(path))
                {
                    return true;
                }
                var info = FileVersionInfo.GetVersionInfo(path);
                var installed = new Version(info.FileMajorPart, info.FileMinorPart, info.FileBuildPart, info.FilePrivatePart);
                return installed < Complete(executable.Version);
            });
        }

        /// <summary>
        /// Missing parts count as 0, so "3.2" and "3.2.0.0" are the same version.
        /// </summary>
        private static Version Complete(Version version)
        {
            return new Version(version.Major, version.Minor, Math.Max(version.Build, 0), Math.Max(version.Revision, 0));
        }

        private async Task<Stream> OpenFileAsync(Uri address)
        {
            Directory.CreateDirectory(_tempPath);
            var path = Path.Combine(_tempPath, Path.GetRandomFileName());
            try
            {
                using (var response = await Http.GetAsync(address, HttpCompletionOption.ResponseHeadersRead).ConfigureAwait(false))
                {
                    response.EnsureSuccessStatusCode();
                    using (var file = File.Create(path))
                    {
                        await response.Content.CopyToAsync(file).ConfigureAwait(false);
                    }
                }
            }
            catch (Exception e) when (e is HttpRequestException || e is TaskCanceledException)
            {
                File.Delete(path);
                throw new UpdaterException($"Cannot get {address}", e);
            }
            // The downloaded copy goes away when the stream is closed.
            return new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read, 4096, FileOptions.DeleteOnClose);
        }
    }
}
