// Stand-in for Behavior Designer's BehaviorDesigner.Runtime.Tasks.ParentTask, Decorator and Interrupt: Interrupt runs
// its child and, when PerformInterruption calls DoInterrupt, stops the child and returns the status given.
using System.Collections.Generic;

namespace BehaviorDesigner.Runtime.Tasks
{
    public abstract class ParentTask : Task
    {
        public List<Task> Children { get; internal set; } = new List<Task>();

        internal override void Stop()
        {
            foreach (var child in Children) child.Stop();
            base.Stop();
        }
    }

    public abstract class Decorator : ParentTask { }

    public class Interrupt : Decorator
    {
        private TaskStatus interruptStatus = TaskStatus.Inactive;

        public void DoInterrupt(TaskStatus status)
        {
            if (!IsRunning) return;
            interruptStatus = status;
            foreach (var child in Children) child.Stop();
        }

        internal override TaskStatus Run()
        {
            var status = TaskStatus.Success;
            if (interruptStatus == TaskStatus.Inactive && Children.Count > 0) status = Children[0].Tick();
            if (interruptStatus != TaskStatus.Inactive) { status = interruptStatus; interruptStatus = TaskStatus.Inactive; }
            return status;
        }
    }
}
