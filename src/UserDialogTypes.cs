/*
 * Kinds of user dialog; Message is 0, the default value.
 */
namespace Utils
{
    public enum UserDialogTypes
    {
        Message,
        yesNoQuestion,
        Warning,
        Error,
        Form,
        FileDialog,
        CustomForm,
        ImageMessage,
        FolderDialog
    }
}
