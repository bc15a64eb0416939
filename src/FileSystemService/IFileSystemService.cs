/*
 * WCF contract, published under the service name FileSystemService, for moving files between the
 * caller and the SUT and for creating or deleting directories on it.
 */
using System.ServiceModel;

namespace Utils.FileSystemService
{
    [ServiceContract(Namespace = "http://namespaces.pets.example")]
    [ContractServiceName(ServiceName = "FileSystemService")]
    public interface IFileSystemService
    {
        [OperationContract]
        RemoteFileInformation GetFileFromSUT(DownloadRequest request);

        [OperationContract]
        void CopyFileToSUT(RemoteFileInformation request);

        [OperationContract]
        void CreateDirectoryOnSUT(string directoryPathOnAgent);

        /// <summary>
        /// The force flag is passed along with the path.
        /// </summary>
        [OperationContract]
        void DeleteDirectoryFromSUT(string directoryPathOnAgent, bool force);
    }
}
