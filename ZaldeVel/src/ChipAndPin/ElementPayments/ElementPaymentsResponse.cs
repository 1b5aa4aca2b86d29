/*
 * Sale reply that ElementClient deserializes from the TriPos body; the response and receipt maps
 * read it.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace ZaldeVel.ChipAndPin.ElementPayments
{
    public class ElementPaymentsResponse
    {
        /// <summary>
        /// IsApproved and HasErrors, not the HTTP status, carry the outcome of the sale.
        /// </summary>
        public bool IsApproved { get; set; }
        public double ApprovedAmount { get; set; }
        public double TotalAmount { get; set; }
        public string ApprovalNumber { get; set; }
        public string TransactionId { get; set; }
        public string MerchantId { get; set; }
        public string AccountNumber { get; set; }
        public string CardLogo { get; set; }
        public string CardHolderName { get; set; }
        public string StatusCode { get; set; }
        public string TerminalId { get; set; }
        public DateTime TransactionDateTime { get; set; }
        public PaymentType PaymentType { get; set; }
        public EntryMode EntryMode { get; set; }

        /// <summary>
        /// JSON names that begin with an underscore are bound explicitly; the other properties
        /// match by name.
        /// </summary>
        [JsonProperty("_hasErrors")]
        public bool HasErrors { get; set; }
        [JsonProperty("_errors")]
        public IEnumerable<ApiError> Errors { get; set; }
        [JsonProperty("_processor")]
        public Processor Processor { get; set; }
        public Emv Emv { get; set; }
        public Signature Signature { get; set; }
    }
}
