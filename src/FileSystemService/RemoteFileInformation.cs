using System;
using System.IO;
using System.ServiceModel;

namespace Utils.FileSystemService
{
    /// <summary>
    /// A file streamed to or from the SUT; the counterpart of DownloadRequest.
    /// </summary>
    [MessageContract]
    public class RemoteFileInformation : IDisposable
    {
        [MessageHeader(MustUnderstand = true)]
        public string FileName;

        [MessageHeader(MustUnderstand = true)]
        public long Length;

        [MessageBodyMember(Order = 1)]
        public Stream FileByteStream;

        public void Dispose()
        {
            if (FileByteStream != null)
            {
                FileByteStream.Close();
                FileByteStream = null;
            }
        }
    }
}
