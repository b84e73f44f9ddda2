// Stand-in for InstrumentStudio's SDK: the outcome of a check, success or a message saying what failed.
namespace NationalInstruments.InstrumentFramework
{
    public sealed class ValidationResult
    {
        public static readonly ValidationResult Success = new ValidationResult(null);

        public ValidationResult(string errorMessage)
        {
            ErrorMessage = errorMessage;
        }

        public string ErrorMessage { get; }

        public bool IsValid => ErrorMessage == null;
    }
}
