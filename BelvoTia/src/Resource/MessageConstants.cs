/*
 * Header names that identify the app in requests; AppPinger writes the same strings as literals.
 */
namespace BelvoTia.Resource
{
    public static class MessageConstants
    {
        public const string Secret = "secret";
        public const string AppId = "appId";
        public const string ClientName = "clientName";
        public const string OsVersion = "osVersion";
        public const string FrameworkVersion = "frameworkVersion";
    }
}
