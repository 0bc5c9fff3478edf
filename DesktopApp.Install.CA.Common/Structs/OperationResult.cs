/*
 * Pairs a success flag with error text so that a method can return both in a single value.
 */
namespace DesktopApp.Install.CA.Common.Structs
{
    public struct OperationResult
    {
        public OperationResult(bool result, string errorText)
        {
            Result = result;
            ErrorText = errorText;
        }

        public bool Result { get; set; }
        public string ErrorText { get; set; }
    }
}
