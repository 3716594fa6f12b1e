// Stand-in for Behavior Designer's BehaviorDesigner.Runtime.ExternalBehavior: a tree asset (tasks and variables) that
// Behaviors and BehaviorReference tasks use; each user runs its own copy. There are no tree assets here: the tree is
// put together in code with SetTasks and SetVariable.
using System.Collections.Generic;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace BehaviorDesigner.Runtime
{
    public abstract class ExternalBehavior : ScriptableObject
    {
        internal List<Task> tasks = new List<Task>();
        internal List<SharedVariable> variables = new List<SharedVariable>();

        // Not in Behavior Designer (its trees come from assets): the root tasks, run in order.
        public void SetTasks(params Task[] rootTasks) { tasks = new List<Task>(rootTasks); }

        public void SetVariable(string name, SharedVariable item) { SharedVariable.Put(variables, name, item); }
    }
}
