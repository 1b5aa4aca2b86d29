using System;
using System.Linq;
using System.Reflection;
using BelvoTia.Common.Messages;
using Sellaro.BelvoTia.Library.GuiToServiceMessages;
using Sellaro.Common.ChipAndPin;
using Xunit;

namespace SellaroBelvoTiaLibrary.Tests
{
    public class MessageConversionTests
    {
        /// <summary>
        /// Gives every settable property a value of its own, so a field copied into the wrong place
        /// shows as well as one left out.
        /// </summary>
        private static T Filled<T>(T message)
        {
            var seed = 1;
            foreach (var property in typeof(T).GetProperties().Where(p => p.CanWrite))
            {
                seed++;
                var type = property.PropertyType;
                object value =
                    type == typeof(string) ? "value" + seed :
                    type == typeof(int) ? seed :
                    type == typeof(decimal) ? seed + 0.25m :
                    type == typeof(bool) ? (object)true :
                    type == typeof(Guid) ? Guid.NewGuid() :
                    type == typeof(DateTime) ? new DateTime(2026, 1, seed % 28 + 1) :
                    type == typeof(Version) ? new Version(1, seed) :
                    type.IsEnum ? Enum.GetValues(type).GetValue(1) : null;
                property.SetValue(message, value);
            }
            return message;
        }

        private static void AssertCopied(object source, IServiceToSellaroMessage converted)
        {
            foreach (var property in source.GetType().GetProperties().Where(p => p.DeclaringType != typeof(Sellaro.IPC.Messages.IpcMessage)))
            {
                var target = converted.GetType().GetProperty(property.Name);
                Assert.True(target != null, property.Name + " has no place in " + converted.GetType().Name);
                Assert.Equal(property.GetValue(source).ToString(), target.GetValue(converted).ToString());
            }
        }

        [Fact]
        public void EachGuiMessageIsCopiedWholeIntoTheCloudMessage()
        {
            var element = Filled(new Sellaro.BelvoTia.Library.GuiToServiceMessages.PrintElementReceiptMessage());
            AssertCopied(element, element.ConvertToAppToSellaroMessage());

            var integral = Filled(new Sellaro.BelvoTia.Library.GuiToServiceMessages.PrintIntegralReceiptMessage());
            AssertCopied(integral, integral.ConvertToAppToSellaroMessage());

            var receipt = Filled(new Sellaro.BelvoTia.Library.GuiToServiceMessages.PrintRecieptMessage());
            AssertCopied(receipt, receipt.ConvertToAppToSellaroMessage());

            var open = Filled(new OpenAppGuiMainFormMessage());
            var authenticate = open.ConvertToAppToSellaroMessage();
            Assert.IsType<AuthenticateAndOpenGuiMessage>(authenticate);
            AssertCopied(open, authenticate);

            var response = Filled(new Sellaro.BelvoTia.Library.GuiToServiceMessages.ChipAndPinResponseMessage(
                Guid.NewGuid(), ChipAndPinResponseStatus.Ok, ChipAndPinProvider.Element, "{\"Status\":1}", "v1"));
            AssertCopied(response, response.ConvertToAppToSellaroMessage());
        }

        [Fact]
        public void TheShortResponseFormLeavesTheTerminalFieldsEmpty()
        {
            var callback = Guid.NewGuid();
            var converted = (BelvoTia.Common.Messages.ChipAndPinResponseMessage)
                new Sellaro.BelvoTia.Library.GuiToServiceMessages.ChipAndPinResponseMessage(callback, ChipAndPinResponseStatus.NotConfigured)
                    .ConvertToAppToSellaroMessage();

            Assert.Equal(callback, converted.Callback);
            Assert.Equal(ChipAndPinResponseStatus.NotConfigured, converted.Status);
            Assert.Null(converted.Provider);
            Assert.Null(converted.TerminalResponse);
        }
    }
}
