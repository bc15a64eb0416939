namespace Utils
{
    /// <summary>
    /// Wrapper class of image path, size and MessageBox ext.
    /// </summary>
    public class ImageMessageParameters
    {
        /// <summary>
        /// Message string
        /// </summary>
        public string Message { get; set; }
        /// <summary>
        /// Absoult image path
        /// </summary>
        public string ImagePath { get; set; }
        /// <summary>
        /// Relative image size
        /// </summary>
        public double Scale { get; set; }
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="Message"></param>
        /// <param name="ImagePath"></param>
        /// <param name="Scale"></param>
        public ImageMessageParameters(string Message,string ImagePath,double Scale)
        {
            // Comparing ToString results treats 0 and -0 as zero in the current culture, but lets
            // a negative scale through.
            if (string.IsNullOrEmpty(ImagePath) || Scale.ToString() == 0.ToString())
                throw new System.Exception("Invalid paramters - image path or scale are invalid");
            // A literal backslash followed by n in the text becomes a real line break; a null
            // message stays null.
            this.Message = Message?.Replace("\\n", System.Environment.NewLine); 
            this.ImagePath = ImagePath;
            this.Scale = Scale;
        }
    }
}
