// Stand-in for Microsoft.Xaml.Behaviors (the package Microsoft.Xaml.Behaviors.Wpf, not served by the package
// registry): a behavior attaches to one element through the attached property Interaction.Behaviors, gets
// OnAttached then, and OnDetaching when it is removed. Behaviors and their collection are freezables, so a
// binding on a behavior's property takes the element's DataContext. Only what the AutoTest add-on's (002)
// behaviours use.
using System;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Media.Animation;

namespace Microsoft.Xaml.Behaviors
{
	public abstract class Behavior : Animatable
	{
		internal abstract void attach(DependencyObject a_associatedObject);
		internal abstract void detach();

		protected override Freezable CreateInstanceCore()
		{
			return (Freezable)Activator.CreateInstance(GetType());
		}
	}

	public abstract class Behavior<T> : Behavior where T : DependencyObject
	{
		protected T AssociatedObject { get; private set; }

		internal override void attach(DependencyObject a_associatedObject)
		{
			AssociatedObject = (T)a_associatedObject;
			OnAttached();
		}

		internal override void detach()
		{
			OnDetaching();
			AssociatedObject = null;
		}

		protected virtual void OnAttached()
		{
		}

		protected virtual void OnDetaching()
		{
		}
	}

	/// <summary>The behaviors of one element: added ones are attached to it, removed ones detached.</summary>
	public class BehaviorCollection : FreezableCollection<Behavior>
	{
		private readonly DependencyObject m_owner;

		internal BehaviorCollection(DependencyObject a_owner)
		{
			m_owner = a_owner;
			((INotifyCollectionChanged)this).CollectionChanged += (a_sender, a_args) =>
			{
				if (a_args.OldItems != null)
					foreach (Behavior behavior in a_args.OldItems)
						behavior.detach();
				if (a_args.NewItems != null)
					foreach (Behavior behavior in a_args.NewItems)
						behavior.attach(m_owner);
			};
		}

		protected override Freezable CreateInstanceCore()
		{
			return new BehaviorCollection(m_owner);
		}
	}

	public static class Interaction
	{
		private static readonly DependencyProperty BehaviorsProperty =
			DependencyProperty.RegisterAttached("ShadowBehaviors", typeof(BehaviorCollection), typeof(Interaction));

		public static BehaviorCollection GetBehaviors(DependencyObject a_element)
		{
			BehaviorCollection behaviors = (BehaviorCollection)a_element.GetValue(BehaviorsProperty);
			if (behaviors == null)
			{
				behaviors = new BehaviorCollection(a_element);
				a_element.SetValue(BehaviorsProperty, behaviors);
			}
			return behaviors;
		}
	}
}
