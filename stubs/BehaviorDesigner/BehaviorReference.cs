// Stand-in for Behavior Designer's BehaviorDesigner.Runtime.Tasks.BehaviorReference: a task that stands for other
// trees. When its Behavior starts, it is replaced by copies of the tasks of its external behaviors, in order.
namespace BehaviorDesigner.Runtime.Tasks
{
    public abstract class BehaviorReference : Action
    {
        public ExternalBehavior[] externalBehaviors;

        public virtual ExternalBehavior[] GetExternalBehaviors() { return externalBehaviors; }
    }
}
