/*
 * Handles cash drawer messages by looking up the drawer ID under the message's drawer name in the
 * user's settings and acting on it. Only opening is handled; any other type, including
 * GetDrawerStatus, throws NotImplementedException after the drawer object is built.
 */
using System;
using System.Linq;
using BelvoTia.CashDrawers;
using BelvoTia.Messages;
using Sellaro.BelvoTia.Library;

namespace BelvoTia.MessagesHandlers
{
    public class CashDrawerMessageHandler : IMessageHandler<CashDrawerMessage>
    {
        public CashDrawerMessageHandler(LocalAppConfig config)
        {
            _config = config ?? throw new ArgumentNullException("config");
        }
        public void Handle(CashDrawerMessage message)
        {
            // Single throws if no configured drawer or more than one has this name; the comparison
            // is exact and case-sensitive.
            var drawer = new MSCashDrawer(_config.UserSettings.SellaroCashDrawers.Single(c => c.Name.Equals(message.CashDrawerName)).ID);
            switch (message.CashDrawerType)
            {
                case CashDrawerMessage.CashDrawerTypes.OpenDrawer:
                    drawer.OpenDrawer();
                    break;
                default:
                    throw new NotImplementedException();
            }
        }

        private readonly LocalAppConfig _config;
    }
}
