// Stand-in for the Blend SDK's System.Windows.Interactivity (not served by the package registry): a
// behavior attaches to one element through the attached property Interaction.Behaviors, gets
// OnAttached then, and OnDetaching when it is removed. Only what LorraVia's behaviours use.
using System.Collections.ObjectModel;
using System.Collections.Specialized;

namespace System.Windows.Interactivity
{
	public abstract class Behavior : DependencyObject
	{
		internal abstract void attach(DependencyObject a_associatedObject);
		internal abstract void detach();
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
	public class BehaviorCollection : ObservableCollection<Behavior>
	{
		private readonly DependencyObject m_owner;

		internal BehaviorCollection(DependencyObject a_owner)
		{
			m_owner = a_owner;
		}

		protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs a_args)
		{
			if (a_args.OldItems != null)
				foreach (Behavior behavior in a_args.OldItems)
					behavior.detach();
			if (a_args.NewItems != null)
				foreach (Behavior behavior in a_args.NewItems)
					behavior.attach(m_owner);
			base.OnCollectionChanged(a_args);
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
