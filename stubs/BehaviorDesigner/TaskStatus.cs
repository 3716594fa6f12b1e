// Stand-in for Behavior Designer's BehaviorDesigner.Runtime.Tasks.TaskStatus: what a task's OnUpdate returns.
namespace BehaviorDesigner.Runtime.Tasks
{
    public enum TaskStatus { Inactive, Failure, Success, Running }
}
