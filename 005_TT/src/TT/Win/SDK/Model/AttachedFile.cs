/*
 * Models file attachments in two directions. AttachedFile carries a file to send: its extension
 * comes from the file name and its mime type from that extension, both worked out lazily and
 * cached. AttachedFileToDownload describes an attachment of a received message. Init builds one
 * per entry in the message's attachments and takes each mime type from the attachment JSON; the
 * extension and file type are then derived from that mime type. Contents are fetched on demand
 * over HTTP, using the global auth token and a URL built from the global API base URL, the
 * message's client_id and the attachment's 1-based position.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using MimeTypes;

namespace TT.Win.SDK.Model
{
    public class AttachedFile
    { 
        /// <summary>
        /// Name of the file to attach.
        /// </summary>
        public string FullFileName { get; set; } 
        /// <summary>
        /// Raw file contents.
        /// </summary>
        public byte[] FileContents { get; set; }
        /// <summary>
        /// Cache behind FileExtension; null or empty means it is derived again from FullFileName on
        /// the next read.
        /// </summary>
        private string _fileExtension = null;
        /// <summary>
        /// Determined by the full filename.
        /// </summary>
        public string FileExtension
        {
            get
            {
                if (string.IsNullOrEmpty(_fileExtension) && !string.IsNullOrEmpty(FullFileName))
                {
                    // The last dot is used and kept in the result, so "report.final.pdf" gives
                    // ".pdf"; a name with no dot leaves the extension null.
                    int dotIndex = FullFileName.LastIndexOf(".");
                    if (dotIndex >= 0)
                    {
                        _fileExtension = FullFileName.Substring(dotIndex);
                    }
                }
                return this._fileExtension;
            }
            // An assigned value takes precedence over the name-derived one, but assigning null or
            // empty makes the next read derive it from FullFileName again.
            set
            {
                if (value != this._fileExtension)
                {
                    this._fileExtension = value;
                }
            }
        }
        private string _mimeType = null;
        /// <summary>
        /// Get the mime type for a given file
        /// </summary>
        public string MimeType
        {
            get
            {
                // Reading FileExtension here may itself derive and cache the extension. Neither
                // cache is cleared when FullFileName changes, so values derived earlier stay until
                // they are reset to null or empty.
                if (string.IsNullOrEmpty(_mimeType) && !string.IsNullOrEmpty(FileExtension))
                {
                    _mimeType = MimeTypeMap.GetMimeType(FileExtension);
                }
                return _mimeType;
            }
            set
            {
                if (value != _mimeType)
                {
                    _mimeType = value;
                }
            }
        }
    }

    /// <summary>
    /// An attachment of a received message, identified by its parent message and 1-based position,
    /// with its mime type set once by Init.
    /// </summary>
    public class AttachedFileToDownload
    {
        public MessageEventData ParentMessage { get; set; }
        public int AttachmentSequence;

        private byte[] _fileContents = null;
        private string _fileExtension = null;
        private string _mimeType = null;

        /// <summary>
        /// Private, so instances come only from Init, which is also the only place the mime type is
        /// set.
        /// </summary>
        private AttachedFileToDownload(MessageEventData parentMessage, int attachmentSequence)
        {
            this.ParentMessage = parentMessage;
            this.AttachmentSequence = attachmentSequence;
        }

        internal static System.Collections.Generic.List<AttachedFileToDownload> Init(MessageEventData parentMessage)
        {
            System.Collections.Generic.List<AttachedFileToDownload> attachedFiles = null;
            // Null or empty attachments produce a null list rather than an empty one, so callers
            // must check for null.
            if (parentMessage.attachments != null && parentMessage.attachments.Count > 0)
            {
                attachedFiles = new System.Collections.Generic.List<AttachedFileToDownload>(parentMessage.attachments.Count);
                for (int attachmentCounter = 0; attachmentCounter < parentMessage.attachments.Count; attachmentCounter++)
                {
                    // Sequence numbers are 1-based: the first attachment (index 0) gets 1, which
                    // is the number used in Url.
                    var attachedFile = new AttachedFileToDownload(parentMessage, attachmentCounter + 1);
                    // Each attachment is turned to text and parsed as a JSON object, and the mime
                    // type is the value of its first property, so {"a":"image/png"} gives
                    // "image/png".
                    var obj = Newtonsoft.Json.Linq.JObject.Parse(parentMessage.attachments[attachmentCounter].ToString());
                    attachedFile._mimeType = obj.First.First.ToString();
                    attachedFiles.Add(attachedFile);
                }
            }
            return attachedFiles;
        }

        public string Url
        {
            get
            {
                // The base URL is joined with no separator, so it must end with a slash; client_id
                // "m1" and sequence 2 give the base followed by "message/m1/attachment/2".
                return string.Format("{0}message/{1}/attachment/{2}", Global.API_Base_Url, this.ParentMessage.client_id, this.AttachmentSequence);
            }
        }

        /// <summary>
        /// Downloads the content of a file from this instance's url, optionally caching it.
        /// </summary>
        /// <param name="cacheFileContents">Cache the fetched file contents asssocaited with this instance.</param>
        /// <returns>Raw byte array contents</returns>
        public async Task<byte[]> GetFileContents(bool cacheFileContents = false)
        {
            // A cached copy is used only when caching is requested on this call; a call with false
            // always downloads and leaves any earlier cache in place.
            if (cacheFileContents && this._fileContents != null)
                return this._fileContents;

            var request = new HttpRequestMessage(HttpMethod.Get, this.Url);
            // The global auth token is passed as the Basic credential exactly as stored, with no
            // encoding here.
            request.Headers.Authorization = new AuthenticationHeaderValue("Basic", Global.AUTH_Token);

            // A new client and handler are created for each call and disposed with the response.
            // ConfigureAwait(false) keeps continuations off the caller's synchronization context,
            // so blocking on the task, as SyncTask does, does not wait on that context.
            using (var client = new HttpClient(new HttpClientHandler()))
            using (var response = await client.SendAsync(request).ConfigureAwait(continueOnCapturedContext: false)){
                // A non-success status code throws, so an error response body is never returned
                // as file contents.
                response.EnsureSuccessStatusCode();
                byte[] result = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                if (cacheFileContents)
                {
                    this._fileContents = result;
                }
                return result;
            }
        }


        public string FileExtension
        {
            get
            {
                // Derived from the mime type Init set and cached once non-null; with no setter, it
                // cannot be overridden.
                if (_fileExtension == null)
                {
                    this._fileExtension = MimeTypeMap.GetExtension(this._mimeType);
                }
                return this._fileExtension;
            }
        }

        public string MimeType
        {
            get
            {
                return _mimeType;
            }
        }

        public FileType AttachedFileType
        {
            get
            {
                // Worked out again on each read, not cached.
                return GetFileTypeFromMime(this._mimeType);
            }
        }

        // MediaTypeMap.Core maps only extensions and mime types, so the file type is read from the mime type here.
        static FileType GetFileTypeFromMime(string mimeType)
        {
            // Null or empty gives Unassigned, while a mime type that matches no rule below gives
            // Unknown.
            if (string.IsNullOrEmpty(mimeType)) return FileType.Unassigned;
            // Prefix tests are case-sensitive, so only lowercase types such as "image/png" match.
            if (mimeType.StartsWith("image/")) return FileType.Image;
            if (mimeType.StartsWith("video/")) return FileType.Video;
            if (mimeType.StartsWith("text/")) return FileType.Text;
            if (mimeType == "application/pdf") return FileType.PDF;
            // The substring tests run in order, so "application/vnd.ms-excel" stops here at Excel.
            // The Office Open XML types match by their "spreadsheet", "wordprocessing" or
            // "presentation" part.
            if (mimeType.Contains("excel") || mimeType.Contains("spreadsheet")) return FileType.Excel;
            if (mimeType.Contains("msword") || mimeType.Contains("wordprocessing")) return FileType.Doc;
            if (mimeType.Contains("powerpoint") || mimeType.Contains("presentation")) return FileType.PPT;
            return FileType.Unknown;
        }

    }
}
