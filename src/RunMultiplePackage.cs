/*
 * Lists packages by name with an integer Order, serialized under a RunMultiplePackages root
 * element.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Utils
{
    [Serializable]
    public class RunMultiplePackage
    {
        public string Name { get; set; }
        public int Order { get; set; }
    }

    [XmlRoot("RunMultiplePackages")]
    public class RunMultiplePackages : List<RunMultiplePackage>
    {
    }
}
