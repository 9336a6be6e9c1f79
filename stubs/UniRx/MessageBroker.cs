// Stands in for UniRx's MessageBroker: messages published by type reach the receivers of that
// exact type, in the publisher's call.
using System;
using System.Collections.Generic;

namespace UniRx
{
    public interface IMessagePublisher { void Publish<T>(T message); }
    public interface IMessageReceiver { IObservable<T> Receive<T>(); }
    public interface IMessageBroker : IMessagePublisher, IMessageReceiver { }

    /// <summary>
    /// Unlike UniRx's MessageBroker, this one is not IDisposable, so it cannot be shut down.
    /// </summary>
    public class MessageBroker : IMessageBroker
    {
        public static readonly IMessageBroker Default = new MessageBroker();

        readonly Dictionary<Type, object> _subjects = new Dictionary<Type, object>();

        public void Publish<T>(T message)
        {
            object subject;
            lock (_subjects) { _subjects.TryGetValue(typeof(T), out subject); }
            if (subject != null) ((Subject<T>)subject).OnNext(message);
        }

        public IObservable<T> Receive<T>()
        {
            lock (_subjects)
            {
                object subject;
                if (!_subjects.TryGetValue(typeof(T), out subject)) _subjects[typeof(T)] = subject = new Subject<T>();
                return Observable.AsObservable((Subject<T>)subject);
            }
        }
    }
}
