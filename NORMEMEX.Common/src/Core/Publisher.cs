using System;
using System.Diagnostics.CodeAnalysis;

namespace NORMEMEX.Common.Core
{
    /// <summary>
    /// Forwards each DataArrival to all EventHappened handlers synchronously on the caller's
    /// thread.
    /// </summary>
    public class Publisher<T>
    {
        /// <summary>
        /// Event happened.
        /// </summary>
        public event Notify<T>? EventHappened;

        /// <summary>
        /// Invoke notification of Subscriber.
        /// </summary>
        /// <param name="data">Data deliver.</param>
        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicProperties, typeof(byte[]))]
        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicProperties, typeof(string))]
        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicProperties, typeof(int))]
        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicProperties, typeof(double))]
        public void DataArrival(T data)
        {
            // With no subscribers the data is silently dropped.
            EventHappened?.Invoke(data);
        }
    }

    /// <summary>
    /// Holds one callback; SetAction replaces rather than adds to it.
    /// </summary>
    public class Subscriber<T>
    {
        /// <summary>
        /// The callback function.
        /// </summary>
        public Action<T>? Action;

        public Subscriber()
        {
        }

        public Subscriber(Action<T> action)
        {
            Action = action;
        }

        /// <summary>
        /// The topic (a TopicManager name) tells which publisher the caller attaches this to.
        /// </summary>
        public Subscriber(string topic, Action<T> action) : this(action)
        {
        }

        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicProperties, typeof(byte[]))]
        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicProperties, typeof(string))]
        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicProperties, typeof(int))]
        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicProperties, typeof(double))]
        public void SetAction(Action<T> action)
        {
            Action = action;
        }

        /// <summary>
        /// Notified by Publisher.
        /// </summary>
        /// <param name="data"></param>
        public void OnEventHappened(T data)
        {
            // Does nothing until SetAction has been called.
            Action?.Invoke(data);
        }
    }
}
