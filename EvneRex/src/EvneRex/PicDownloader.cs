using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using Veltelio;

namespace EvneRex
{
    /// <summary>
    /// Fetches one image file of a project from the web service and keeps it in the image store
    /// under its file name, where the callers look first.
    /// </summary>
    public class PicDownloader
    {
        public readonly string _name;
        private readonly Project _project;
        private readonly Token _token;

        public PicDownloader(string image, Project project, Token token)
        {
            _name = image;
            _project = project;
            _token = token;
        }

        public async Task<byte[]> DownloadAsyncAsBytes()
        {
            byte[] data;
            // Our own client stays open until the body is read; the one GetZoneImageAsync would
            // make is disposed when it returns.
            using (var httpClient = new HttpClient())
            using (var response = await _token.GetZoneImageAsync(_project.Id, _name, httpClient).ConfigureAwait(false))
            using (var memoryStream = new MemoryStream())
            {
                await response.Stream.CopyToAsync(memoryStream).ConfigureAwait(false);
                data = memoryStream.ToArray();
            }
            new ZoneImageManager().Add(_name, data);
            return data;
        }
    }
}
