using System;
using System.Globalization;

namespace BelvoTia.Common.Data
{
    /// <summary>
    /// An amount of money in pounds; TinyValue is the same amount in pennies.
    /// </summary>
    [Serializable]
    public struct Money
    {
        private readonly decimal _value;

        private Money(decimal value)
        {
            _value = value;
        }

        public long TinyValue => (long)decimal.Round(_value * 100, MidpointRounding.AwayFromZero);

        /// <summary>
        /// Two decimal places with a full stop, for example "12.50".
        /// </summary>
        public string ToStringWithoutCurrencySymbol()
        {
            return _value.ToString("0.00", CultureInfo.InvariantCulture);
        }

        public static implicit operator Money(decimal value) => new Money(value);

        public static explicit operator decimal(Money money) => money._value;
    }
}
