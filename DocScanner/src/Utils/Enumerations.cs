/*
 * Declares file-kind and autofill-field choices; Images implicitly equals zero.
 */
namespace DocScanner.Utils
{
    public enum FileType
    {
        None = -1,
        Images,
        Documents = 2
    }

    public enum AutofillContentType
    {
        None,
        Username,
        Password
    }
}
