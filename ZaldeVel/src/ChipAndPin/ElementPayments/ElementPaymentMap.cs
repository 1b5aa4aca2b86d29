/*
 * Converts a terminal response into the payment result, keeping the approval number and
 * transaction id as the merchant reference and handing status and card-logo translation to two
 * mappers created once per instance.
 */
using Sellaro.BelvoTia.Payments.ElementPayments;

namespace ZaldeVel.ChipAndPin.ElementPayments
{
    public class ElementPaymentMap : IMap<ElementPaymentsResponse, ElementPaymentsPaymentResult>
    {
        private readonly CardTypeMapper _cardTypeMapper;
        private readonly TransactionStatusMapper _transactionStatusMapper;

        public ElementPaymentMap()
        {
            _cardTypeMapper = new CardTypeMapper();
            _transactionStatusMapper = new TransactionStatusMapper();
        }

        /// <summary>
        /// Maps a terminal response into the result reported to the background service.
        /// </summary>
        public ElementPaymentsPaymentResult Map(ElementPaymentsResponse source)
        {
            // The masked number keeps only the last four characters, so "4111111111111111" gives
            // "1111"; Math.Max keeps the start index from going negative for a shorter value such
            // as "12", and a null account number gives null.
            return new ElementPaymentsPaymentResult
            {
                MerchantRef = new ElementPaymentsReference
                {
                    AuthorisationCode = source.ApprovalNumber,
                    TransactionType = Sellaro.BelvoTia.Payments.TransactionType.Payment,
                    TransactionId = source.TransactionId
                },
                Status = _transactionStatusMapper.Map(source.StatusCode),
                MaskedCardNumber = source.AccountNumber?.Substring(System.Math.Max(0, source.AccountNumber.Length - 4)),
                CardHolderName = source.CardHolderName,
                CardType = _cardTypeMapper.Map(source.CardLogo),
                StatusCode = source.StatusCode
            };
        }
    }
}
