// Stand-in for Behavior Designer's BehaviorDesigner.Runtime.Behavior: the component that runs a tree of tasks on its
// GameObject each frame, with variables by name. There are no tree assets: the root tasks are set in code with
// SetTasks (or come from an ExternalBehavior) and run as a sequence: in one frame a task that succeeds hands over to
// the next; a Failure, or the end of the list, completes the tree, which starts again from the first task on the
// next frame while RestartWhenComplete is true. Enabling the component starts the tree, disabling it stops it
// (DisableBehavior(true) pauses it instead).
using System;
using System.Collections.Generic;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace BehaviorDesigner.Runtime
{
    public abstract class Behavior : MonoBehaviour, ISerializationCallbackReceiver
    {
        // Not copied field by field by Object.Instantiate: a copy gets its own copy of the tree (OnAfterDeserialize).
        [NonSerialized] private List<Task> tasks = new List<Task>();
        [NonSerialized] private List<SharedVariable> variables = new List<SharedVariable>();
        [NonSerialized] private ExternalBehavior externalBehavior;
        [NonSerialized] private List<Task> running;  // the tasks of the loaded tree
        [NonSerialized] private int index, generation;
        [NonSerialized] private bool active, loaded, paused, restartPending;
        private static Behavior copying;

        // Heroes' and monsters' trees run for as long as they live, so this stand-in restarts by default.
        public bool RestartWhenComplete { get; set; } = true;

        public ExternalBehavior ExternalBehavior
        {
            get { return externalBehavior; }
            set { externalBehavior = value; StopTree(); }
        }

        // Not in Behavior Designer (its trees come from assets): the root tasks, run in order.
        public void SetTasks(params Task[] rootTasks)
        {
            tasks = new List<Task>(rootTasks);
            StopTree();
        }

        public SharedVariable GetVariable(string name) { return variables.Find(v => v.Name == name); }

        public void SetVariable(string name, SharedVariable item) { SharedVariable.Put(variables, name, item); }

        public void SetVariableValue(string name, object value)
        {
            var variable = GetVariable(name);
            if (variable != null) variable.SetValue(value is SharedVariable shared ? shared.GetValue() : value);
            else if (value is SharedVariable shared) SetVariable(name, shared);
            else Debug.LogError("Error: No variable exists with name " + name);
        }

        public List<SharedVariable> GetAllVariables() { return variables; }

        public void EnableBehavior()
        {
            if (paused)
            {
                paused = false;
                if (loaded) Task.Walk(running, t => { if (t.IsRunning) t.OnPause(false); });
            }
            active = true;
        }

        public void DisableBehavior() { DisableBehavior(false); }

        public void DisableBehavior(bool pause)
        {
            if (!pause) { StopTree(); active = paused = false; }
            else if (active && !paused)
            {
                paused = true;
                if (loaded) Task.Walk(running, t => { if (t.IsRunning) t.OnPause(true); });
            }
        }

        protected void OnEnable() { EnableBehavior(); }

        protected void OnDisable() { DisableBehavior(); }

        protected void Update()
        {
            if (!active || paused) return;
            if (!loaded) Load();
            else if (restartPending) { restartPending = false; index = 0; Task.Walk(running, t => t.OnBehaviorRestart()); }
            int run = generation;
            while (index < running.Count)
            {
                var status = running[index].Tick();
                if (run != generation || !active || paused || status == TaskStatus.Running) return;
                if (status == TaskStatus.Failure) break;
                index++;
            }
            Task.Walk(running, t => t.OnBehaviorComplete());
            if (run != generation) return;
            if (RestartWhenComplete) restartPending = true;
            else { loaded = false; active = false; }
        }

        private void Load()
        {
            running = Expand(externalBehavior != null ? Adopt(externalBehavior) : tasks);
            Task.Walk(running, t => t.Init(this));
            Task.Walk(running, t => t.OnAwake());
            index = 0;
            loaded = true;
            restartPending = false;
        }

        // Stops the running tasks (OnEnd); the tree loads again when it next runs.
        private void StopTree()
        {
            if (loaded) foreach (var t in running) t.Stop();
            loaded = restartPending = false;
            generation++;
        }

        // BehaviorReference tasks are replaced by copies of their external behaviors' tasks.
        private List<Task> Expand(List<Task> list)
        {
            var result = new List<Task>();
            foreach (var t in list)
            {
                if (t is BehaviorReference reference)
                {
                    foreach (var external in reference.GetExternalBehaviors() ?? new ExternalBehavior[0])
                        if (external != null) result.AddRange(Expand(Adopt(external)));
                    continue;
                }
                if (t is ParentTask parent) parent.Children = Expand(parent.Children);
                result.Add(t);
            }
            return result;
        }

        // A copy of an external behavior's tasks for this Behavior; its variables that this one lacks are added.
        private List<Task> Adopt(ExternalBehavior external)
        {
            var map = new Dictionary<object, object>();
            foreach (var v in external.variables)
                if (GetVariable(v.Name) == null) variables.Add(v.Clone(map));
            return external.tasks.ConvertAll(t => Task.Clone(t, map));
        }

        // Object.Instantiate: the copy gets its own copy of the tasks and variables, as a deserialised Behavior does.
        void ISerializationCallbackReceiver.OnBeforeSerialize() { copying = this; }

        void ISerializationCallbackReceiver.OnAfterDeserialize()
        {
            var from = copying;
            copying = null;
            if (from == null || from == this) return;
            var map = new Dictionary<object, object>();
            variables = from.variables.ConvertAll(v => v.Clone(map));
            tasks = from.tasks.ConvertAll(t => Task.Clone(t, map));
            externalBehavior = from.externalBehavior;
        }
    }
}
