/*
 * Registers the connectable with a CompositeConnector and returns it unchanged, so subscribers
 * chain now while connecting waits for connector.Connect.
 */
using System;
using System.Reactive.Subjects;

namespace BrideMex.Utilities.MVVM
{
    public static class CompositeConnectorExtension
    {
        public static IObservable<T> Connect<T>(this IConnectableObservable<T> connectable, CompositeConnector connector)
        {
            connector.Add(connectable);
            return connectable;
        }
    }
}
