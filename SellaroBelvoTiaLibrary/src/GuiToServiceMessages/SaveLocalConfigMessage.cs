/*
 * GUI-to-service message carrying a LocalAppUserSettings object. The object is set once in the
 * constructor and stored as given, not copied.
 */
using System;

namespace Sellaro.BelvoTia.Library.GuiToServiceMessages
{
    [Serializable]
    public class SaveLocalConfigMessage : GuiToServiceMessage
    {
        private readonly LocalAppUserSettings _userSettings;

        public SaveLocalConfigMessage(LocalAppUserSettings userSettings)
        {
            _userSettings = userSettings;
        }

        public LocalAppUserSettings UserSettings => _userSettings;

        public override void Accept(IGuiToServiceMessageVisitor visitor)
        {
            visitor.Visit(this);
        }
    }
}
