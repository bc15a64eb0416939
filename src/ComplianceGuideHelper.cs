namespace Utils
{
    public class ComplianceGuideHelper
    {
        /// <summary>
        /// Compliance guide doc full path
        /// </summary>
        public string ComplianceGuideFullPath { get; set; }
        /// <summary>
        /// Test case name 
        /// </summary>
        public string TestCaseName { get; set; }
        public string GetComplianceGuideNavigationPath()
        {
            // Gives e.g. "C:\docs\guide.html#TC1"; TestCaseName is appended as is, with no
            // encoding.
            return $"{Configuration.AppConfig.GetAbsolutePath(ComplianceGuideFullPath)}#{TestCaseName}";
        }
    }
}
