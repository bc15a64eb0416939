namespace Utils.ICC
{
    /// <summary>
    /// Holds integer settings only; it has no behaviour of its own.
    /// </summary>
    public class BCLKSettings
    {
        public int FreqChangeAllowed { get; set; }

        public int ChangeAllowed { get; set; }

        public int Min_BCLKFrequency { get; set; }

        public int BCLK_SSC_Percent { get; set; }
    }
}
