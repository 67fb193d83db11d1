/*
 * Declares a single contract exposing a parameterless Commit call.
 */
using DocScanner.Utils;

namespace DocScanner.Utils
{
    public interface ICrossAutofillManager
    {
        void Commit();
    }
}
