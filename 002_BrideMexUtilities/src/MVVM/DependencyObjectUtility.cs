using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Media;

using System.ComponentModel;
using System.Reactive.Disposables;
using System.Reactive.Linq;

namespace BrideMex.Utilities.MVVM {
	public static class DependencyObjectUtility {

		#region Callbacks

		#region CoerceValueCallback

		/// <summary>
		/// Wraps an action into <see cref="CoerceValueCallback"/>.
		/// </summary>
		/// <typeparam name="TObject">The object type to which dependency property attatches to.</typeparam>
		/// <typeparam name="TValue">The value type of that dependency property.</typeparam>
		/// <param name="action">The action to handle the value being coerced, input arguments are both casted to desired types.</param>
		/// <returns>A closure which invokes the <paramref name="action"/> and satisfies the signature of <see cref="CoerceValueCallback"/>.</returns>
		public static CoerceValueCallback ToCoerce<TObject, TValue>(Action<TObject, TValue> action) where TObject : class {
			return (o, e) => {
				// A value of the wrong type is coerced to null rather than passed through, so the
				// action only ever sees correctly typed arguments.
				if (o is TObject && e is TValue) {
					action(o as TObject, (TValue)e);
					return e;
				} else return null;
			};
		}

		#endregion
		#region PropertyChanged

		/// <summary>
		/// Wraps an action into <see cref="PropertyChangedCallback"/>.
		/// </summary>
		/// <typeparam name="TObject">The object type to which dependency property attatches to.</typeparam>
		/// <typeparam name="TValue">The value type of that dependency property.</typeparam>
		/// <param name="action">The action to handle property value change event, input arguments are both casted to desired types.</param>
		/// <returns>A closure which invokes the <paramref name="action"/> and satisfies the signature of <see cref="PropertyChangedCallback"/>.</returns>
		public static PropertyChangedCallback From<TObject, TValue>(Action<TObject, TValue> action) where TObject : class {
			return (o, e) => {
				// A null new value fails the type test, so clearing the property never reaches the
				// action, even for reference types.
				if (o is TObject && e.NewValue is TValue) {
					action(o as TObject, (TValue)e.NewValue);
				} else return;
			};
		}

		#endregion
		#endregion

		#region FindParent

		/// <summary>
		/// Finds the parent of specified type of given element. 
		/// </summary>
		/// <returns>A sequence holding the parent of given element which is of specified type, or an empty sequence if not found.</returns>
		public static IEnumerable<T> FindParent<T>(this DependencyObject dependencyObject) {
			var parent = VisualTreeHelper.GetParent(dependencyObject);
			// The walk starts at the element's parent, so the element itself is never returned
			// even when it is a T.
			while ((parent is T) == false && parent != null) {
				parent = VisualTreeHelper.GetParent(parent);
			}
			if (parent is T) {
				yield return (T)(object)parent;
			} else yield break;
		}
		#endregion
		#region FindChildren

		/// <summary>
		/// The stack or queue is picked once, then every step goes through the same delegates, so
		/// the loop body serves both orders.
		/// </summary>
		private static IEnumerable<T> Traverse<T>(T root, Func<T, IEnumerable<T>> inputChildrenGetter, bool isDFS = true) {
			Func<bool> IsEmpty = () => true;
			Func<T> Pop = () => default;
			Action<T> Push = _ => { };
			Func<T, IEnumerable<T>> GetChildren = _ => Enumerable.Empty<T>();


			if (isDFS) {
				Stack<T> stack = new Stack<T>();
				IsEmpty = () => stack.Count == 0;
				Pop = () => stack.Pop();
				Push = i => stack.Push(i);
				// Children are reversed before pushing so the stack pops them in their original
				// order, making the depth-first visit left to right.
				GetChildren = i => inputChildrenGetter(i).Reverse();
			} else {
				Queue<T> queue = new Queue<T>();
				IsEmpty = () => queue.Count == 0;
				Pop = () => queue.Dequeue();
				Push = i => queue.Enqueue(i);
				GetChildren = i => inputChildrenGetter(i);
			}
			Push(root);
			while (!IsEmpty()) {
				var node = Pop();
				// Nodes are yielded lazily, so a caller that stops early never expands the rest of
				// the tree.
				yield return node;
				// ToList forces the children before any push, so the getter runs once per node.
				GetChildren(node).ToList().ForEach(child => {
					Push(child);
				});
			}

		}

		public static IEnumerable<T> FindChildren<T>(this DependencyObject dependencyObject, bool isDFS = true) where T : DependencyObject {
			if (dependencyObject == null) {
				return Enumerable.Empty<T>();
			}

			// The traversal includes the root, so the object itself is returned when it is already
			// a T.
			return Traverse<DependencyObject>(dependencyObject, root => {
					var d = VisualTreeHelper.GetChildrenCount(root);
					// The child count and children are read during enumeration, so the result
					// follows the tree as it is when enumerated.
					return Enumerable.Range(0, d)
						.Select(i => VisualTreeHelper.GetChild(root, i));
				}, isDFS)
				.Select(i => i as T)
				.Where(i => i != null);
		}
		#endregion

		#region LoadedSequence

		/// <summary>
		/// Starts with the <see cref="FrameworkElement.Loaded"/> of given <see cref="FrameworkElement"/>.
		/// </summary>
		public static IObservable<T> LoadedSequence<T>(this T elt) where T : FrameworkElement {
			// StartWith supplies the current IsLoaded, so an element that is already loaded emits
			// at once instead of waiting for a Loaded that has passed.
			return Observable
				.FromEventPattern(elt, nameof(FrameworkElement.Loaded))
				.Select(_ => true)
				.StartWith(elt.IsLoaded)
				.Where(i => i)
				.Select(_ => elt);
		}

		public static IObservable<T> FirstLoaded<T>(this T elt) where T : FrameworkElement {
			// Take(1) ends the sequence after the first load, so a later unload and reload emits
			// nothing.
			return elt.LoadedSequence().Take(1);
		}

		#endregion
		#region PropertySequence

		/// <summary>
		/// Get the dependency property value in given instance.
		/// </summary>
		public static T GetProperty<T>(this DependencyObject source, DependencyProperty property) {
			// The null delegate only selects the generic overload so that TObject becomes
			// DependencyObject.
			return GetProperty(source, property, default(Func<DependencyObject, T>));
		}

		public static T GetProperty<TObject, T>(this TObject source, DependencyProperty property, Func<TObject,T> typeIndicator=default) where TObject:DependencyObject {
			// The typeIndicator is never called; it exists only so T can be inferred from a
			// lambda.
			return (T)source.GetValue(property);
		}

		/// <summary>
		/// Monitor the change of specified dependency property on given <typeparamref name="TSource"/> instance.
		/// </summary>
		public static IObservable<T> PropertySequence<TSource, T>(this TSource source, DependencyProperty property,Func<TSource,T> typeIndicator, bool containsInitValue=true) where TSource:DependencyObject {
			return InnerPropertySequence<TSource, T>(source, property, containsInitValue);
		}

		public static IObservable<object> PropertySequence<TSource>(this TSource source, DependencyProperty property) where TSource : DependencyObject {
			return InnerPropertySequence<TSource, object>(source, property,true);
		}

		private static IObservable<T> InnerPropertySequence<TSource, T>(this TSource source, DependencyProperty property, bool containsInitValue=true) where TSource:DependencyObject {
			return Observable.Create<T>(o => {
				Type type = typeof(TSource);
				// The descriptor is looked up for the static type TSource, not the runtime type of
				// the source.
				var dpd = DependencyPropertyDescriptor.FromProperty(property, type);
				if (dpd == null) {
					o.OnError(new InvalidOperationException("Can not register change handler for this dependency property."));
					// After OnError there is nothing to unhook, so an empty disposable is
					// returned.
					return Disposable.Empty;
				}
				EventHandler handler = (a, e) => {
					void OnNext()
						=> o.OnNext(source.GetProperty<T>(property));
					OnNext();
				};
				dpd.AddValueChanged(source, handler);
				if (containsInitValue) {
					// The handler is attached before the first value is read, so a change between
					// the two steps is not lost.
					o.OnNext(source.GetProperty<T>(property));
				}

				return Disposable.Create(() => {
					// Removing the handler on disposal is what releases the source's reference to
					// this subscription.
					dpd.RemoveValueChanged(source, handler);
				});
			});
		}

		#endregion



	}
}
