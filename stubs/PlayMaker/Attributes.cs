// Stand-in for PlayMaker's action attributes (HutongGames.PlayMaker): editor hints that the actions carry.
using System;

namespace HutongGames.PlayMaker
{
    /// <summary>
    /// This attribute takes only a category name here, while PlayMaker's also has a constructor
    /// that takes its ActionCategory enum.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActionCategoryAttribute : Attribute
    {
        public string Category { get; private set; }
        public ActionCategoryAttribute(string category) { Category = category; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class RequiredFieldAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class CheckForComponentAttribute : Attribute
    {
        public Type Type0 { get; private set; }
        public Type Type1 { get; private set; }
        public Type Type2 { get; private set; }
        public CheckForComponentAttribute(Type type0, Type type1 = null, Type type2 = null) { Type0 = type0; Type1 = type1; Type2 = type2; }
    }

    [AttributeUsage(AttributeTargets.All)]
    public sealed class TooltipAttribute : Attribute
    {
        public string Text { get; private set; }
        public TooltipAttribute(string text) { Text = text; }
    }
}
