/*
 * Internal contract that starts a payment from an amount, transaction code, callback and presence
 * flag.
 */
using BelvoTia.Common.Data;
using System;

namespace ZaldeVel.ChipAndPin.Interface
{
	interface ICommunicator
	{
		void DoPayment(Money amount, string transactionCode, Guid callback, bool customerNotPresent);
	}
}
