/*
 * Holds a story quest and its highlight targets. The FullInspector InspectorShowIf attributes on
 * TargetProps depend on its three computed properties. HasProps needs at least one prop, and
 * HighlightProps needs props or tutorial place names. ShowPanel needs showPanel plus something to
 * highlight, and it gates the panel key and button fields.
 */
using UnityEngine;
using Balance;
using FullInspector;
public class TargetStoryQuest
{
    public TargetStoryQuest()
    {

    }
    public StoryQuest Quest { get; private set; }
    public TargetProps[] Targets { get; private set; }

    public class TargetProps
    {
        public CommonProps[] props;
        public string[] tutorialPlaceNames;
        [InspectorShowIf("HighlightProps")]
        public bool showPanel;
        [InspectorShowIf("ShowPanel")]
        public string panelTextKey;
        [InspectorShowIf("ShowPanel")]
        public bool showButton;
        [InspectorShowIf("HasProps")]
        public Vector3 tooltipWorldOffset;
        [InspectorShowIf("HasProps")]
        public Vector3 tooltipScreenOffset;
        [InspectorShowIf("HasProps")]
        public DescriptionToolTip.PivotHorizontalType HorizontalPivotType = DescriptionToolTip.PivotHorizontalType.Center;
        [InspectorShowIf("HasProps")]
        public DescriptionToolTip.PivotVerticalType VerticalPivotType;
        public bool ShowPanel
        {
            get { return showPanel && HighlightProps; }
        }
        public bool HasProps
        {
            get { return props != null && props.Length > 0; }
        }
        public bool HighlightProps
        {
            // With no props but one tutorial place name this is still true, so the panel settings
            // apply.
            get { return HasProps || (tutorialPlaceNames != null && tutorialPlaceNames.Length > 0); }
        }
    }
}
