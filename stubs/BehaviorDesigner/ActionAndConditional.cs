// Stand-in for Behavior Designer's BehaviorDesigner.Runtime.Tasks.Action and Conditional: the bases of the tasks
// that act and of the tasks that test something.
namespace BehaviorDesigner.Runtime.Tasks
{
    public abstract class Action : Task { }

    public abstract class Conditional : Task { }
}
