/*
 * Enumerations for machine role, firmware table provider signature and display preview format.
 */
namespace Utils
{
    public enum MachineType
    {
        Unknown,
        Any,
        Console,
        Sut
    }

    public enum Provider
    {
        ACPI = 0x41435049, // ACPI Table
        FIRM = 0x4649524D, // Firmware Table
        RSMB = 0x52534D42  // SMBIOS Table
    }

    public enum DisplayPreviewType
    {
        Text,
        Image
    }
}
