/*
 * Holds one error entry from the _errors list of an Element response.
 */
namespace ZaldeVel.ChipAndPin.ElementPayments
{
    public class ApiError
    {
        public string DeveloperMessage { get; set; }
    }
}
