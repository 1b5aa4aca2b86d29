namespace IntegralCcAddin
{
	// Summary:
	//     Receipt Types
	[global::System.Runtime.InteropServices.Guid("5BDACDC5-C58B-4663-BF3A-E2BB3A204F11")]
	[global::System.Runtime.InteropServices.TypeIdentifier("67be9e70-9a2b-4448-ba51-291e292bba59", "IntegralCcAddin.INTEGRAL_RECEIPTTYPE")]
	public enum INTEGRAL_RECEIPTTYPE
	{
		// Summary:
		//     Receipt type Unknown
		RECEIPTTYPE_UNKNOWN = 0,
		// Summary:
		//     Merchant Authorised Receipt
		RECEIPTTYPE_MERCHANTAUTHORISED = 1,
		// Summary:
		//     Merchant Declined Receipt
		RECEIPTTYPE_MERCHANTDECLINED = 2,
		// Summary:
		//     Merchant Cancelled Receipt
		RECEIPTTYPE_MERCHANTCANCELLED = 3,
		// Summary:
		//     Customer Authorised Receipt
		RECEIPTTYPE_CUSTOMERAUTHORISED = 4,
		// Summary:
		//     Customer Declined Receipt
		RECEIPTTYPE_CUSTOMERDECLINED = 5,
		// Summary:
		//     Customer Cancelled Receipt
		RECEIPTTYPE_CUSTOMERCANCELLED = 6,
	}

	// Summary:
	//     The Type Of Transaction
	[global::System.Runtime.InteropServices.Guid("A90EDAFF-F2F2-4E05-8D1E-71CF3CC60EA0")]
	[global::System.Runtime.InteropServices.TypeIdentifier("67be9e70-9a2b-4448-ba51-291e292bba59", "IntegralCcAddin.INTEGRAL_TRANSACTIONTYPE")]
	public enum INTEGRAL_TRANSACTIONTYPE
	{
		/// <summary>
		/// Numeric values cross the COM boundary as integers, so they must not be renumbered.
		/// </summary>
		INT_TT_SALE = 0,
		INT_TT_REFUND = 1,
		/// <summary>
		/// A preauthorisation reserves funds; a final authorisation later completes that reserved
		/// amount.
		/// </summary>
		INT_TT_PREAUTH = 2,
		INT_TT_FINALAUTH = 3,
	}

	// Summary:
	//     Customer Verification
	[global::System.Runtime.InteropServices.Guid("12C7261D-B88C-4284-B221-C077A009869B")]
	[global::System.Runtime.InteropServices.TypeIdentifier("67be9e70-9a2b-4448-ba51-291e292bba59", "IntegralCcAddin.TRANSINFO_CUSTOMERVERIFICATION")]
	public enum TRANSINFO_CUSTOMERVERIFICATION
	{
		// Summary:
		//     None
		TRANSINFO_CV_NONE = 0,
		// Summary:
		//     Pin
		TRANSINFO_CV_PIN = 1,
		// Summary:
		//     Signature
		TRANSINFO_CV_SIGNATURE = 2,
		// Summary:
		//     Pin And Signature
		TRANSINFO_CV_PINANDSIGNATURE = 3,
	}

	// Summary:
	//     Response Code From The Transaction
	[global::System.Runtime.InteropServices.Guid("CCDE7812-993A-4333-9F6C-ACB68E9DAEEF")]
	[global::System.Runtime.InteropServices.TypeIdentifier("67be9e70-9a2b-4448-ba51-291e292bba59", "IntegralCcAddin.TRANSINFO_RESPONSECODE")]
	public enum TRANSINFO_RESPONSECODE
	{
		// Summary:
		//     None
		TRANSINFO_RC_NONE = 0,
		// Summary:
		//     Authorised
		TRANSINFO_RC_AUTHORISED = 1,
		// Summary:
		//     Declined
		TRANSINFO_RC_DECLINED = 2,
		// Summary:
		//     Cancelled
		TRANSINFO_RC_CANCELLED = 3,
		// Summary:
		//     Referred
		TRANSINFO_RC_REFERRED = 4,
	}

	// Summary:
	//     The till's merchant details, printed on receipts
	public interface TTillInformation
	{
		string strMerchantName { get; set; }
		string strAddressLine1 { get; set; }
		string strAddressLine2 { get; set; }
		string strAddressLine3 { get; set; }
		string strTillNumber { get; set; }
	}

	// Summary:
	//     What the terminal reports of a transaction
	public interface TTransactionInfo
	{
		string strEmvAppicationId { get; set; }
		string strPanLast4Digits { get; set; }
		string strAuthorisationCode { get; set; }
		string strMerchantNo { get; set; }
		TRANSINFO_RESPONSECODE lResponseCode { get; set; }
		TRANSINFO_CUSTOMERVERIFICATION lCustomerVerification { get; set; }
		int lTransactionRefNo { get; set; }
		int lDataEntryMethod { get; set; }
	}

	// Summary:
	//     Runs one transaction on the terminal, filling the till and transaction details
	public interface TTransactionHook
	{
		bool Process3(INTEGRAL_TRANSACTIONTYPE transactionType, int amount, string reference, ref TTillInformation tillInformation, ref TTransactionInfo transactionInfo);
	}

	// Summary:
	//     The receipts of the current transaction, by index
	public interface TReceiptProvider
	{
		int GetReceiptCount();
		string GetReceiptText(int index);
		INTEGRAL_RECEIPTTYPE GetReceiptType(int index);
		bool IsSignatureRequired(int index);
	}
}
