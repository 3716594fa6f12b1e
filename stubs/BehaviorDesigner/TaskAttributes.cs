// Stand-in for Behavior Designer's task and field attributes (BehaviorDesigner.Runtime.Tasks): editor metadata only.
using System;

namespace BehaviorDesigner.Runtime.Tasks
{
    public class TaskDescriptionAttribute : Attribute
    {
        public TaskDescriptionAttribute(string description) { Description = description; }
        public string Description { get; }
    }

    public class TaskCategoryAttribute : Attribute
    {
        public TaskCategoryAttribute(string category) { Category = category; }
        public string Category { get; }
    }

    public class TaskIconAttribute : Attribute
    {
        public TaskIconAttribute(string iconPath) { IconPath = iconPath; }
        public string IconPath { get; }
    }

    public class HelpURLAttribute : Attribute
    {
        public HelpURLAttribute(string url) { URL = url; }
        public string URL { get; }
    }

    public class TooltipAttribute : Attribute
    {
        public TooltipAttribute(string tooltip) { Tooltip = tooltip; }
        public string Tooltip { get; }
    }

    public class RequiredFieldAttribute : Attribute { }

    // Base of the object drawer attributes (FloatSlider, IntSlider).
    public class ObjectDrawerAttribute : Attribute { }
}
