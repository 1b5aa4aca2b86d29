/*
 * Turns a card logo name into a CardType, ignoring case. A null or empty name gives the enum's
 * default value, and any name outside the listed ones throws InvalidCardLogoException.
 */
using System;
using Sellaro.BelvoTia.Payments;
using ZaldeVel.ChipAndPin.ElementPayments.Exceptions;

namespace ZaldeVel.ChipAndPin.ElementPayments
{
    public class CardTypeMapper : IMap<string, CardType>
    {
        public CardType Map(string source)
        {
            if (string.IsNullOrEmpty(source))
            {
                return default(CardType);
            }

            // Matching uses the lowercased text, so "VISA" and "Visa" both give Visa. The text is
            // not trimmed, so " visa" throws. "diners club" and "carte blanche" both give Diners.
            switch (source.ToLower())
            {
                case "amex":
                    return CardType.American;
                case "visa":
                    return CardType.Visa;
                case "mastercard":
                    return CardType.Mastercard;
                case "diners club":
                case "carte blanche":
                    return CardType.Diners;
                case "jcb":
                    return CardType.JCB;
                case "discover":
                    return CardType.UnionPay;
                default:
                    throw new InvalidCardLogoException($"{source} is not a supported card logo");
            }
        }
    }
}
