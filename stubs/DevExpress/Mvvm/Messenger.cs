// Stand-in for the DevExpress MVVM/XAML surface used by the parts: messages between view models.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace DevExpress.Mvvm
{
    /// <summary>
    /// Delivers each sent message, on the sender's thread and in registration order, to the actions
    /// registered for exactly its type. A registration lives as long as its recipient: the recipient
    /// is not kept alive by it.
    /// </summary>
    public class Messenger
    {
        private readonly object _sync = new object();
        private readonly List<Registration> _registrations = new List<Registration>();
        // Keeps each action alive exactly as long as its recipient.
        private readonly ConditionalWeakTable<object, List<Delegate>> _actionsByRecipient =
            new ConditionalWeakTable<object, List<Delegate>>();

        public static Messenger Default { get; } = new Messenger();

        public void Register<TMessage>(object recipient, Action<TMessage> action)
        {
            lock (_sync)
            {
                _actionsByRecipient.GetOrCreateValue(recipient).Add(action);
                _registrations.Add(new Registration(typeof(TMessage), action));
            }
        }

        public void Send<TMessage>(TMessage message)
        {
            var actions = new List<Action<TMessage>>();
            lock (_sync)
            {
                _registrations.RemoveAll(r => !r.Action.TryGetTarget(out _));
                foreach (var registration in _registrations)
                {
                    if (registration.MessageType == typeof(TMessage) && registration.Action.TryGetTarget(out var action))
                    {
                        actions.Add((Action<TMessage>)action);
                    }
                }
            }

            foreach (var action in actions)
            {
                action(message);
            }
        }

        private sealed class Registration
        {
            public Registration(Type messageType, Delegate action)
            {
                MessageType = messageType;
                Action = new WeakReference<Delegate>(action);
            }

            public Type MessageType { get; }

            public WeakReference<Delegate> Action { get; }
        }
    }
}
