/*
 * Marks an int field with whole-number bounds for a slider. Writing [IntSlider(0, 10)] runs the
 * constructor, which copies 0 into min and 10 into max, and any code that inspects
 * ObjectDrawerAttribute instances can then read both values.
 */
namespace BehaviorDesigner.Runtime.ObjectDrawers
{
    using BehaviorDesigner.Runtime.Tasks;
    using OPS.Obfuscator.Attribute;
    using UnityEngine;

    /// <summary>
    /// Slider based on Attribute fields.
    /// </summary>
    [NotObfuscatedCauseAttribute("Class: Because of some type skipping settings.")]
    [NotObfuscatedCauseAttribute("Class: Because of compatibility component: .Net Framework - Compatibility : Because of the 'Do not obfuscate serializable classes' settings.")]
    [NotObfuscatedCauseAttribute("Namespace: Because of some type skipping settings.")]
    [NotObfuscatedCauseAttribute("Namespace: Because of compatibility component: .Net Framework - Compatibility : Because of the 'Do not obfuscate serializable classes' settings.")]
    [NotObfuscatedCauseAttribute("Namespace: Because of the global Namespace obfuscation settings.")]
    public class IntSliderAttribute : ObjectDrawerAttribute
    {
        /// <summary>
        /// Lower bound. Attribute arguments must be compile-time constants, so each marked field
        /// has one fixed range.
        /// </summary>
        [NotObfuscatedCauseAttribute("Because of some type skipping settings.")]
        [NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : The field is serializable and the settings 'Obfuscate SerializeAble fields' got deactivated.")]
        public int min;
        /// <summary>
        /// Upper bound, kept as given even when it is below min.
        /// </summary>
        [NotObfuscatedCauseAttribute("Because of some type skipping settings.")]
        [NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : The field is serializable and the settings 'Obfuscate SerializeAble fields' got deactivated.")]
        public int max;

        /// <summary>
        /// Arguments are assigned in order, so (0, 10) gives min 0 and max 10.
        /// </summary>
        public IntSliderAttribute(int min, int max)
        {
            this.min = min;
            this.max = max;
        }
    }
}
