// Замена System.Windows.Interactivity (Blend SDK, в NuGet не раздаётся): поведение, присоединяемое к элементу
// через Interaction.Behaviors, — только то, чем пользуется QuareRix (WindowBehavior).
using System.Collections.Specialized;

namespace System.Windows.Interactivity
{
	public abstract class Behavior : Freezable
	{
		protected DependencyObject AssociatedObjectCore { get; private set; }

		public void Attach(DependencyObject dependencyObject)
		{
			AssociatedObjectCore = dependencyObject;
			OnAttached();
		}

		public void Detach()
		{
			OnDetaching();
			AssociatedObjectCore = null;
		}

		protected virtual void OnAttached()
		{
		}

		protected virtual void OnDetaching()
		{
		}

		protected override Freezable CreateInstanceCore()
		{
			return (Freezable)Activator.CreateInstance(GetType());
		}
	}

	public abstract class Behavior<T> : Behavior where T : DependencyObject
	{
		protected T AssociatedObject
		{
			get { return (T)AssociatedObjectCore; }
		}
	}

	public sealed class BehaviorCollection : FreezableCollection<Behavior>
	{
		private readonly DependencyObject _owner;

		public BehaviorCollection(DependencyObject owner)
		{
			_owner = owner;
			((INotifyCollectionChanged)this).CollectionChanged += OnCollectionChanged;
		}

		private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			if (e.OldItems != null)
				foreach (Behavior behavior in e.OldItems)
					behavior.Detach();
			if (e.NewItems != null)
				foreach (Behavior behavior in e.NewItems)
					behavior.Attach(_owner);
		}
	}

	public static class Interaction
	{
		private static readonly DependencyProperty BehaviorsProperty =
			DependencyProperty.RegisterAttached("ShadowBehaviors", typeof(BehaviorCollection), typeof(Interaction), new PropertyMetadata(null));

		public static BehaviorCollection GetBehaviors(DependencyObject obj)
		{
			var behaviors = (BehaviorCollection)obj.GetValue(BehaviorsProperty);
			if (behaviors == null)
			{
				behaviors = new BehaviorCollection(obj);
				obj.SetValue(BehaviorsProperty, behaviors);
			}
			return behaviors;
		}
	}
}
