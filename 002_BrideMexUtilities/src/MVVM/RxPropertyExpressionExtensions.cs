using System;
using System.ComponentModel;
using System.Linq.Expressions;

namespace BrideMex.Utilities.MVVM
{
    /// <summary>
    /// Property sequences named by a property expression (vm => vm.Name) instead of a getter and
    /// the property's name.
    /// </summary>
    public static class RxPropertyExpressionExtensions
    {
        public static IObservable<T> ObserveProperty<TThis, T>(this TThis obj, Expression<Func<TThis, T>> property)
            where TThis : INotifyPropertyChanged
        {
            // The expression is compiled again on every call.
            return obj.ObserveProperty(property.Compile(), PropertyName(property));
        }

        public static IObservable<T> ObservePropertyWithInitial<TThis, T>(this TThis obj, Expression<Func<TThis, T>> property)
            where TThis : INotifyPropertyChanged
        {
            return obj.ObservePropertyWithInitial(property.Compile(), PropertyName(property));
        }

        private static string PropertyName<TThis, T>(Expression<Func<TThis, T>> property)
        {
            // When T differs from the property's type, for example an int property read as object,
            // the body is a Convert around the member access, so that wrapper is unwrapped first.
            var body = property.Body is UnaryExpression unary ? unary.Operand : property.Body;
            // Anything other than a member access throws InvalidCastException. For vm.A.B, only
            // "B" is returned.
            return ((MemberExpression)body).Member.Name;
        }
    }
}
