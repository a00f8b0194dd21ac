/*
 * Delivers messages by type to subscriber methods named HandleEvent, holding subscribers only by
 * weak reference. Subscribe registers every public HandleEvent method under its first parameter's
 * type. Publish looks up the message's exact runtime type and invokes each registered handler,
 * pruning those whose target is gone.
 */
using System.Collections.Generic;
using System;
using System.Reflection;

public static class NotificationSystem
{
    private class WeakNotificationHandler
    {
        private readonly WeakReference _weakReference;
        private readonly MethodInfo _method;

        public WeakNotificationHandler(object handler, MethodInfo method, bool anyMessage)
        {
            _weakReference = new WeakReference(handler);
            _method = method;
        }

        public bool Handle(object message)
        {
            var target = _weakReference.Target;

            // Equals(null) also catches destroyed Unity objects, which report equal to null while
            // the managed object is still alive.
            if (target == null || target.Equals(null))
            {
                return false;
            }

            var result = _method.Invoke(target, new[] { message });

            if (result != null)
            {
                // Void handlers return null, so only handlers that return a value reach
                // HandlerResultProcessing.
                HandlerResultProcessing(target, result);
            }

            return true;
        }
    }

    private static readonly Dictionary<Type, List<WeakNotificationHandler>> _handlers =
        new Dictionary<Type, List<WeakNotificationHandler>>();

    public static Action<object, object> HandlerResultProcessing = delegate { };

    public static void Subscribe(object subscriber)
    {
        if (subscriber == null)
        {
            throw new ArgumentNullException("subscriber");
        }

        lock (_handlers)
        { 
            // GetMethods returns public methods only, so a private HandleEvent is never
            // registered.
            var subscriberMethods = subscriber.GetType().GetMethods();

            foreach (var method in subscriberMethods)
            {
                if (method.Name == "HandleEvent")
                {
                    var paramType = method.GetParameters()[0].ParameterType;

                    List<WeakNotificationHandler> weakNotificationHandlers = null;

                    if (!_handlers.ContainsKey(paramType))
                    {
                        weakNotificationHandlers = new List<WeakNotificationHandler>();
                        _handlers.Add(paramType, weakNotificationHandlers);
                    }
                    else
                    {
                        weakNotificationHandlers = _handlers[paramType];
                    }

                    // Subscribing the same object twice adds its handlers twice, and each message
                    // then reaches it twice.
                    weakNotificationHandlers.Add(new WeakNotificationHandler(subscriber, method, false));
                }
            }
        }
    }

    public static void Publish(object message)
    {
        if (message == null)
        {
            throw new ArgumentNullException("message");
        }

        var messageType = message.GetType();
        List<WeakNotificationHandler> weakNotificationHandlers;

        // Keys are exact runtime types, so a handler for a base type does not receive derived
        // messages.
        if (_handlers.TryGetValue(messageType, out weakNotificationHandlers))
        {     
            lock (_handlers)
            {     
                // Walking backward lets RemoveAt drop dead handlers without skipping the next
                // entry.
                for (int i = weakNotificationHandlers.Count - 1; i >= 0; i--)
                {
                    var handler = weakNotificationHandlers[i];

                    if (!handler.Handle(message))
                    {
                        weakNotificationHandlers.RemoveAt(i);
                    }
                }
            }
        }
    }

};
