/*
 * Nests one enumeration of step names inside a static class, under a Manageable region, so each
 * step can be referred to by a fixed name and number.
 */
namespace Utils.FIT
{

    /// <summary>
    /// This is for FileSystemStorageParameters
    ///  for 1 - Dynamic Partitioning use the FIT step names.  
    /// </summary>
    public static class FitStepsName
    {
        # region Manageable

        /// <summary>
        /// Every member has an explicit value, running without gaps from 1 to 31, so
        /// default(StepsName) is 0 and matches no member, and Enum.IsDefined returns false for it.
        /// </summary>
        public enum StepsName
        {
            /// <summary>
            /// Because values are explicit, moving members around keeps each name's integer; a new
            /// member needs an unused number, and the next free one is 32.
            /// </summary>
            IntelIntegratedLan =1,
            WakeOnWirelessLAN =2,
            FlexibleIOTestPCIeController1 =3,
            FlexibleIOTestPCIeController2 =4,
            FlexibleIOTestPCIeController3 =5,
            FlexibleIOTestPCIeController4 =6,
            SATAPCIeComboPort0 = 7,
            SATAPCIeComboPort1 = 8,
            SATAPCIeComboPort2 =9,
            SATAPCIeComboPort3 =10,
            BiosBlockSize =11,
            SMBusASDAddress =12,
            PowerStateDeepSx = 13,
            TPMOnSPI = 14,
            sSATAPCIeComboPort0 = 15,
            USB3PCIeComboPort0 = 16,
            USB3PCIeComboPort1 = 17,
            USB3PCIeComboPort2 = 18,
            USB3PCIeComboPort3 = 19,
            FlexibleIOTestPCIeController5 = 20,
            UsePCHPCIePort1AsUSB3Port7 = 21,
            UsePCHPCIePort2AsUSB3Port8 = 22,
            UsePCHPCIePort3AsUSB3Port9 = 23,
            UsePCHPCIePort3AsUSB3Port10 = 24,
            SATAPCIeComboPort4 = 25,
            FlexibleIOTestPCIeController6 = 26,
            USB3PCIeComboPort4 = 27,
            USB3PCIeComboPort5 = 28,      
            SingleInputDualQuadOutput = 29,      
            DualQuadIOFastRead = 30,      
            PAVP = 31
        }
        #endregion
    }
}
