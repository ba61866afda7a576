// Stand-in for WF3 (System.Workflow.ComponentModel and System.Workflow.Activities), whose Mono
// assemblies hold no types: only the members that the project calls. A sequence runs its children
// in order, then completes; a child's exception goes to the sequence's HandleFault.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace System.Workflow.ComponentModel
{
    /// <summary>
    /// Only Closed is defined here, unlike WF3, which also has Initialized, Executing, Canceling,
    /// Faulting and Compensating.
    /// </summary>
    public enum ActivityExecutionStatus { Closed }

    public class ActivityExecutionContext { }

    public class DependencyProperty
    {
        /// <summary>
        /// All three arguments are ignored, and each call gives a new, nameless property, unlike
        /// WF3, which registers it by name for the owner type.
        /// </summary>
        public static DependencyProperty Register(string name, Type propertyType, Type ownerType)
        {
            return new DependencyProperty();
        }
    }

    public class ActivityBind
    {
        public string Name { get; set; }
        public string Path { get; set; }
    }

    public class Activity
    {
        readonly Dictionary<DependencyProperty, object> values = new Dictionary<DependencyProperty, object>();
        readonly Dictionary<DependencyProperty, ActivityBind> bindings = new Dictionary<DependencyProperty, ActivityBind>();

        public string Name { get; set; }
        public CompositeActivity Parent { get; internal set; }

        public object GetValue(DependencyProperty property)
        {
            object value;
            values.TryGetValue(property, out value);
            return value;
        }

        // A bound property writes to the member named by the bind's Path, on the nearest enclosing activity of the bind's Name.
        public void SetValue(DependencyProperty property, object value)
        {
            ActivityBind bind;
            if (!bindings.TryGetValue(property, out bind))
            {
                values[property] = value;
                return;
            }
            Activity target = this;
            while (target.Name != bind.Name)
                target = target.Parent ?? throw new InvalidOperationException("No activity named " + bind.Name);
            var field = target.GetType().GetField(bind.Path);
            if (field != null)
                field.SetValue(target, value);
            else
                target.GetType().GetProperty(bind.Path).SetValue(target, value);
        }

        public void SetBinding(DependencyProperty property, ActivityBind bind)
        {
            bindings[property] = bind;
        }

        protected internal virtual ActivityExecutionStatus Execute(ActivityExecutionContext executionContext)
        {
            return ActivityExecutionStatus.Closed;
        }

        protected internal virtual ActivityExecutionStatus HandleFault(ActivityExecutionContext executionContext, Exception exception)
        {
            return ActivityExecutionStatus.Closed;
        }
    }

    public class CompositeActivity : Activity
    {
        public CompositeActivity()
        {
            Activities = new ActivityCollection(this);
        }

        public ActivityCollection Activities { get; private set; }
        protected bool CanModifyActivities { get; set; }
    }

    public class ActivityCollection : Collection<Activity>
    {
        readonly CompositeActivity owner;

        internal ActivityCollection(CompositeActivity owner)
        {
            this.owner = owner;
        }

        protected override void InsertItem(int index, Activity item)
        {
            item.Parent = owner;
            base.InsertItem(index, item);
        }
    }
}

namespace System.Workflow.Activities
{
    using System.Workflow.ComponentModel;

    public class SequenceActivity : CompositeActivity
    {
        /// <summary>
        /// Children run one after another within this call, unlike WF3, where the sequence
        /// schedules each child through the execution context.
        /// </summary>
        protected internal override ActivityExecutionStatus Execute(ActivityExecutionContext executionContext)
        {
            try
            {
                foreach (Activity child in Activities)
                    child.Execute(executionContext);
            }
            catch (Exception ex)
            {
                return HandleFault(executionContext, ex);
            }
            OnSequenceComplete(executionContext);
            return ActivityExecutionStatus.Closed;
        }

        protected virtual void OnSequenceComplete(ActivityExecutionContext executionContext)
        {
        }
    }
}
