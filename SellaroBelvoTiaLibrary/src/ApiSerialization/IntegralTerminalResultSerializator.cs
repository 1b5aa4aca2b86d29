/*
 * Adds a Serialize extension method that turns an IntegralTerminalResult into a JSON string using
 * Json.NET's default settings.
 */
using Newtonsoft.Json;
using Sellaro.BelvoTia.Payments.Integral;

namespace Sellaro.BelvoTia.Library.ApiSerialization
{
    public static class IntegralTerminalResultSerializator
    {
        public static string Serialize(this IntegralTerminalResult integralTerminalResult)
        {
            return JsonConvert.SerializeObject(integralTerminalResult);
        }
    }
}
