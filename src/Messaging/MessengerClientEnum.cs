/*
 * Three int-backed client kinds numbered 0 to 2, with Service as the zero default.
 */
namespace Utils.Messaging
{
    public enum MessengerClientEnum
    {
        Service = 0,
        UserInterface = 1,
        TrayIcon = 2,
    }
}
