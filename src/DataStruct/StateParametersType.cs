namespace Utils.DataStruct
{
    /// <summary>
    /// An enum for state parameters type.
    /// </summary>
    public enum StateParametersType
    {
        /// <summary>
        /// Explicit values 0 to 8, so the numbers stay stable if members are reordered.
        /// </summary>
        S3Offset = 0,
        S4Offset = 1,
        S5Offset = 2,
        S3DCBit = 3,
        S3ACBit = 4,
        S4DCBit = 5,
        S4ACBit = 6,
        S5DCBit = 7,
        S5ACBit = 8
    }
}
