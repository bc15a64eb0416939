/*
 * WCF contract named WMIInfoSearcher that returns one field's text from WMI. A field can be found
 * by class plus a search criterion and its expected value, by a free query string, or from an
 * object collection by key, and a version can also be looked up by file path.
 */
using System.ServiceModel;

namespace Utils.Wmi
{
    [ServiceContract(Namespace = "http://namespaces.pets.example")]
    [ContractServiceName(ServiceName = "WMIInfoSearcher")]
    public interface IWmi
    {
        [OperationContract]
        string GetFieldFromWMIQuery(string scope,
                                    string queryClassName,
                                    string searchCratiria,
                                    string expectedSearchCratiria,
                                    string fieldNameToReterive);

        /// <summary>
        /// The caller supplies the whole query text, for example a SELECT over Win32_BIOS, with
        /// fieldNameToReterive naming the property to return.
        /// </summary>
        [OperationContract]
        string GetWMIFreeQuery(string scope,
                               string fullQueryString,
                               string fieldNameToReterive);

        [OperationContract]
        string FindVersionByFilePath(string fullPath);

        /// <summary>
        /// Has the same parameter shape as GetFieldFromWMIQuery but searches by key within an
        /// object collection.
        /// </summary>
        [OperationContract]
        string GetFieldFromWMIObjectCollection(string scope,
                                               string queryClassName,
                                               string searchKey,
                                               string expectedSearchKey,
                                               string fieldNameToReterive);
    }
}
