/*
 * Item-related text in one nested class. Fixed strings are consts; the rest are getter properties
 * that call Strings.StringTable on every read, so they follow that table's values and cannot be
 * used where a compile-time constant is required.
 */
using Strings;

// ItemManager's strings, by their obfuscated names in the string pool (aa). Where Strings.StringTable holds the same
// string (same name, or the same key under another name), it is read from there.
public static class ContentTemp
{
    public static class aa
    {
        public static string ewy => StringTable.ewy();
        public static string jfu => StringTable.hkn();
        public const string ek = "0";
        public const string jfv = "无";
        public const string jfw = "0";
        public const string jfx = "Dropped decoration not found: ";
        public const string awm = "_";
        public const string jfy = "DecorateMenu_RedDot_";
        public static string jfz => StringTable.DecorateRedDotType();
        public const string jga = "Red dot set for decoration ";
        public const string jgb = " unlocked by a drop";
        /// <summary>
        /// Composite format with three slots: monster, decoration and unlock flag, in that order.
        /// </summary>
        public const string jgc = "Monster {0} dropped decoration {1}: is_unlock = {2}";
        public const string jgd = "decorate_unlock_by_drop";
        /// <summary>
        /// A const may only copy another const, so this compiles only while MessageColor.Green
        /// stays a const.
        /// </summary>
        public const string jge = MessageColor.Green;
        public static string jgh => StringTable.GetString114();
        public const string flq = "1001";
        public const string flr = "上银币动画";
        public const string jgl = "item_pickup";
        public const string jgm = "Body";
        public const string jgn = "Shine";
        public const string jgo = "item_shine";
        public static string sw => StringTable.sw();
        public static string bnd => StringTable.StringAt1017();
        public static string hkq => StringTable.hkq();
        public static string hkr => StringTable.StringAt7817();
        public const string jgp = "No collect effect for this kind of item";
        public const string jgq = "Body";
    }
}
