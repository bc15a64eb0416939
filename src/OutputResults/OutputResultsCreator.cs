using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Utils.OutputResults
{
    /// <summary>
    /// Keys are rendered with ToString as result names; once SetError is called the XML holds only
    /// the error element and the entries are left out.
    /// </summary>
    public class OutputResultsCreator<T> : Dictionary<T, string>, IDictionary
    {
        private const string ROOT_ELEMENT_NAME = "TestBlockResult";
        private const string RESULT_ELEMENT_NAME = "result";
        private const string RESULT_NAME_ATTRIBUTE_NAME = "name";
        private const string ERROR_ELEMENT_NAME = "error";
        private const string ERROR_ID_ATTRIBUTE_NAME = "id";

        private int? _errorId;
        private string _errorMsg;

        public string Xml
        {
            get
            {
                XElement resultsElement;
                // Entries follow the dictionary's enumeration order.
                if (!_errorId.HasValue)
                {
                    resultsElement = new XElement(ROOT_ELEMENT_NAME,
                          from c in this
                          select new XElement(RESULT_ELEMENT_NAME,
                                 new XAttribute(RESULT_NAME_ATTRIBUTE_NAME, c.Key.ToString()),
                                    c.Value));
                }
                else
                {
                    //error element
                    resultsElement = new XElement(ROOT_ELEMENT_NAME,
                        new XElement(ERROR_ELEMENT_NAME, new XAttribute(ERROR_ID_ATTRIBUTE_NAME, _errorId.Value), _errorMsg));
                }
                return resultsElement.ToString();
            }
        }

        public bool IsReadOnly
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// No way to clear the error after setting it.
        /// </summary>
        public void SetError(int id, string msg)
        {
            _errorId = id;
            _errorMsg = msg;
        }
    }
}
