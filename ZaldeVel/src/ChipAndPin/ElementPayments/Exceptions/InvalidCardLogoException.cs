using System;

namespace ZaldeVel.ChipAndPin.ElementPayments.Exceptions
{
    /// <summary>
    /// The terminal named a card logo that has no card type.
    /// </summary>
    public class InvalidCardLogoException : Exception
    {
        public InvalidCardLogoException(string message) : base(message)
        {
        }
    }
}
