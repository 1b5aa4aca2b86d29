/*
 * Thrown by ElementClient when TriPos answers with a non-success HTTP status; the message names
 * the callback, status and reason.
 */
using System;
using System.Net;

namespace ZaldeVel.ChipAndPin.ElementPayments
{
    public class ElementPaymentException : Exception
    {
        public ElementPaymentException(string callback, HttpStatusCode statusCode, string reason) 
            : base($"Element payment: {callback} failed with status: {statusCode}, {reason}")
        {
        }
    }
}
