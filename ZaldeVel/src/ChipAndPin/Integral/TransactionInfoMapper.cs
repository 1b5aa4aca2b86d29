/*
 * Converts a transaction result from either Integral client, the older TTransactionInfo with its
 * prefixed fields or the V14 TransactionInfo, into one IntegralTransactionInfo made of strings and
 * plain values. The older client's response and verification enums are translated by two private
 * switches, while the V14 enums are turned into strings by their names.
 */
using IntegralCcAddin;
using Integral.Library.GuardianClient;

namespace Sellaro.BelvoTia.Payments.Integral
{
    /// <summary>
    /// Takes what either Integral client library reports of a transaction into one form, with the
    /// V14 library's names: response Authorised, Declined, Cancelled, Referred or None, and
    /// verification None, Pin, Signature or PinAndSignature.
    /// </summary>
    public static class TransactionInfoMapper
    {
        /// <summary>
        /// Response and verification go through the switches below, but the data entry method keeps
        /// its own ToString text, so it doesn't take on the V14 names.
        /// </summary>
        public static IntegralTransactionInfo Map(TTransactionInfo info)
        {
            return new IntegralTransactionInfo
            {
                ResponseCode = ResponseCode(info.lResponseCode),
                AuthorisationCode = info.strAuthorisationCode,
                PanLast4Digits = info.strPanLast4Digits,
                MerchantNumber = info.strMerchantNo,
                TransactionReference = info.lTransactionRefNo,
                CustomerVerification = CustomerVerification(info.lCustomerVerification),
                DataEntryMethod = info.lDataEntryMethod.ToString(),
                ApplicationId = info.strEmvAppicationId
            };
        }

        /// <summary>
        /// The V14 ResponseCode and CustomerVerification become their enum names as they stand;
        /// only NoResponse is renamed, to "None", so both forms use the same word for no answer.
        /// </summary>
        public static IntegralTransactionInfo Map(TransactionInfo info)
        {
            return new IntegralTransactionInfo
            {
                ResponseCode = info.ResponseCode == TransactionInfo.TRANSINFO_RESPONSECODE.NoResponse ? "None" : info.ResponseCode.ToString(),
                AuthorisationCode = info.AuthorisationCode,
                PanLast4Digits = info.PanLast4Digits,
                MerchantNumber = info.MerchantNo,
                TransactionReference = info.TransactionRefNo,
                CustomerVerification = info.CustomerVerification.ToString(),
                DataEntryMethod = info.DataEntryMethod.ToString(),
                ApplicationId = info.EmvAppicationId
            };
        }

        /// <summary>
        /// Any code other than the four listed yields "None".
        /// </summary>
        private static string ResponseCode(TRANSINFO_RESPONSECODE code)
        {
            switch (code)
            {
                case TRANSINFO_RESPONSECODE.TRANSINFO_RC_AUTHORISED:
                    return "Authorised";
                case TRANSINFO_RESPONSECODE.TRANSINFO_RC_DECLINED:
                    return "Declined";
                case TRANSINFO_RESPONSECODE.TRANSINFO_RC_CANCELLED:
                    return "Cancelled";
                case TRANSINFO_RESPONSECODE.TRANSINFO_RC_REFERRED:
                    return "Referred";
                default:
                    return "None";
            }
        }

        /// <summary>
        /// As in ResponseCode, unlisted values fall to "None", so no verification and an
        /// unrecognised one look the same to callers.
        /// </summary>
        private static string CustomerVerification(TRANSINFO_CUSTOMERVERIFICATION verification)
        {
            switch (verification)
            {
                case TRANSINFO_CUSTOMERVERIFICATION.TRANSINFO_CV_PIN:
                    return "Pin";
                case TRANSINFO_CUSTOMERVERIFICATION.TRANSINFO_CV_SIGNATURE:
                    return "Signature";
                case TRANSINFO_CUSTOMERVERIFICATION.TRANSINFO_CV_PINANDSIGNATURE:
                    return "PinAndSignature";
                default:
                    return "None";
            }
        }
    }
}
