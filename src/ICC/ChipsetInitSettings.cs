using System;
using System.Collections.Generic;

namespace Utils.ICC
{
    /// <summary>
    /// Plain data holder; the lists stay null unless assigned.
    /// </summary>
    public class ChipsetInitSettings
    {
        public UInt32 CRC { get; set; }

        public UInt32 Version { get; set; }

        public string Product { get; set; }

        public UInt32 Stepping { get; set; }

        public Double Length { get; set; }

        public List<string> GroupTable { get; set; }

        public List<string> Entries { get; set; }



    }
}
