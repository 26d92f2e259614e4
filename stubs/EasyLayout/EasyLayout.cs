// Stand-in for the EasyLayout plug-in's layout group (EasyLayout.EasyLayout): it holds its settings;
// like the stand-in's other layout groups, it does no layout maths.
using UnityEngine;

namespace EasyLayout
{
    public class EasyLayout : UnityEngine.UI.LayoutGroup
    {
        public enum Anchors { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
        public enum Stackings { Horizontal, Vertical }
        public enum LayoutTypes { Compact, Grid }
        public enum HorizontalAligns { Left, Center, Right }
        public enum InnerAligns { Top, Middle, Bottom }
        public enum CompactConstraints { Flexible, MaxColumnCount, MaxRowCount }
        public enum GridConstraints { Flexible, FixedColumnCount, FixedRowCount }
        public enum ChildrenSize { DoNothing, SetPreferred, SetMaxFromPreferred, FitContainer, ShrinkOnOverflow }

        /// <summary>
        /// Setting any of these properties here only stores the value, whereas in the plug-in a
        /// changed setting marks the layout for rebuilding.
        /// </summary>
        public Anchors GroupPosition { get; set; }
        public Stackings Stacking { get; set; }
        public LayoutTypes LayoutType { get; set; }
        public HorizontalAligns RowAlign { get; set; }
        public InnerAligns InnerAlign { get; set; }
        public CompactConstraints CompactConstraint { get; set; }
        public int CompactConstraintCount { get; set; } = 1;
        public Anchors CellAlign { get; set; }
        public GridConstraints GridConstraint { get; set; }
        public int GridConstraintCount { get; set; } = 1;
        public Vector2 Spacing { get; set; } = new Vector2(5, 5);
        public bool Symmetric { get; set; } = true;
        public Vector2 Margin { get; set; }
        public float MarginTop { get; set; }
        public float MarginBottom { get; set; }
        public float MarginLeft { get; set; }
        public float MarginRight { get; set; }
        public bool SkipInactive { get; set; } = true;
        public bool RightToLeft { get; set; }
        public bool TopToBottom { get; set; } = true;
        public ChildrenSize ChildrenWidth { get; set; }
        public ChildrenSize ChildrenHeight { get; set; }
    }
}
