// Stand-in for Behavior Designer's BehaviorDesigner.Runtime.SharedVariable and SharedVariable<T>: a value that tasks
// and their Behavior share by name.
using System;
using System.Collections.Generic;

namespace BehaviorDesigner.Runtime
{
    [Serializable]
    public abstract class SharedVariable
    {
        public string Name { get; set; }
        public abstract object GetValue();
        public abstract void SetValue(object value);

        internal SharedVariable Clone(Dictionary<object, object> map)
        {
            if (map.TryGetValue(this, out var done)) return (SharedVariable)done;
            var copy = (SharedVariable)MemberwiseClone();
            map[this] = copy;
            return copy;
        }

        // Puts item under name in a variable list, replacing one of the same name.
        internal static void Put(List<SharedVariable> list, string name, SharedVariable item)
        {
            item.Name = name;
            int i = list.FindIndex(v => v.Name == name);
            if (i >= 0) list[i] = item; else list.Add(item);
        }
    }

    [Serializable]
    public abstract class SharedVariable<T> : SharedVariable
    {
        protected T mValue;
        public T Value { get { return mValue; } set { mValue = value; } }
        public override object GetValue() { return mValue; }
        public override void SetValue(object value) { mValue = (T)value; }
        public override string ToString() { return mValue == null ? "(null)" : mValue.ToString(); }
    }
}
