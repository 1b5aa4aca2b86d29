/*
 * Turns incoming text messages into typed message objects and hands each one to the handler
 * registered for its type. Dispatch first normalises the payload with ParsableMessage, then reads
 * its "Type" field, deserializes the matching message class and calls SendToHandler. Handlers must
 * be registered with AddHandler before messages arrive. They are stored as plain objects keyed by
 * message type and cast back at dispatch time. Failures at any stage are logged rather than
 * rethrown to the caller.
 */
using log4net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using BelvoTia.Messages;
using BelvoTia.MessagesHandlers;
using BelvoTia.Services;
using System;
using System.Collections.Generic;
using System.Linq;

namespace BelvoTia.MessagesDispatching
{
    public class MessageDispatcher : IMessageDispatcher
    {
        private readonly ILog _logger;
        /// <summary>
        /// Each value must implement IMessageHandler&lt;T&gt; for its key type T, because
        /// SendToHandler casts it that way.
        /// </summary>
        private readonly Dictionary<Type, object> _handlers = new Dictionary<Type, object>();
        private readonly IZipHandler _zipHandler;

        public MessageDispatcher(ILog logger, IZipHandler zipHandler)
        {
            _logger = logger;
            _zipHandler = zipHandler;
        }

        public void AddHandler(Type messageType, object handler)
        {
            // Dictionary.Add throws if a second handler is added for the same type, so each
            // message type maps to one handler.
            _handlers.Add(messageType, handler);
        }

        public void Dispatch(string message)
        {
            try
            {
                var parsableMessage = ParsableMessage(message);
                var deserialized = JObject.Parse(parsableMessage);
                var messageType = deserialized["Type"].ToString();

                switch (messageType)
                {
                    // These two types are sent as new empty instances; any other fields in the
                    // JSON are ignored.
                    case "InstallUpdate":
                        SendToHandler(new InstallUpdateMessage());
                        break;
                    case "RequestLogs":
                        SendToHandler(new RequestLogsMessage());
                        break;
                    case "CashDrawer":
                        var cashDrawerMessage = JsonConvert.DeserializeObject<CashDrawerMessage>(parsableMessage);
                        SendToHandler(cashDrawerMessage);
                        break;
                    case "ChipAndPinRequest":
                        var chipAndPinRequestMessage = JsonConvert.DeserializeObject<ChipAndPinRequestMessage>(parsableMessage);
                        SendToHandler(chipAndPinRequestMessage);
                        break;
                    case "Print":
                        // The converter is passed so that DocumentElement values inside the
                        // message resolve to their concrete classes.
                        var printMessage = JsonConvert.DeserializeObject<PrintMessage>(parsableMessage,
                            new DocumentElementConverter());
                        SendToHandler(printMessage);
                        break;
                    case "MultiPagePrint":
                        var multiPagePrintMessage = JsonConvert.DeserializeObject<MultiPagePrintMessage>(
                            parsableMessage,
                            new DocumentElementConverter());
                        SendToHandler(multiPagePrintMessage);
                        break;
                    default:
                        // An unknown type throws here and ends up in the catch below as a logged
                        // error.
                        throw new NotImplementedException();
                }
            }
            catch (Exception exception)
            {
                // The raw input is logged, which may be the compressed form rather than the JSON.
                _logger.Error("Error dispatching message " + message, exception);
            }
        }

        /// <summary>
        /// Text wrapped in braces is treated as JSON and returned unchanged. Anything else is read
        /// as a JSON value for a byte array, such as a quoted base64 string, and then unzipped; the
        /// unzipped text is then parsed as JSON by Dispatch. A null message throws on StartsWith,
        /// which Dispatch catches and logs.
        /// </summary>
        public string ParsableMessage(string message)
        {
            if (message.StartsWith("{") && message.EndsWith("}"))
            {
                return message;
            }

            var bytedMessage = JsonConvert.DeserializeObject<byte[]>(message);
            return _zipHandler.Unzip(bytedMessage);
        }

        private void SendToHandler<T>(T message) where T : ISellaroToAppMessage
        {
            // The lookup uses typeof(T), the compile-time type. A handler registered under a base
            // type or interface is therefore not found.
            if (!_handlers.Any(k => k.Key == typeof(T)))
            {
                _logger.Error("Error when dispatching message, no handler configured for type " + message.GetType().Name);
                return;
            }

            // If the stored object is not an IMessageHandler<T>, the cast throws outside the try
            // below. The exception then reaches Dispatch's catch.
            var handler = (IMessageHandler<T>)_handlers.FirstOrDefault(k => k.Key == typeof(T)).Value;

            try
            {
                _logger.Debug("Dispatching message " + message.GetType().Name + " to handler " + handler.GetType().Name);
                // Handler exceptions are logged under the message's type name and do not reach
                // Dispatch.
                handler.Handle(message);
            }
            catch (Exception exception)
            {
                _logger.Error("Error when handling message " + message.GetType().Name, exception);
            }
        }
    }
}
