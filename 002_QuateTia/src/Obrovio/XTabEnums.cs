using System;

namespace Obrovio
{
    /// <summary>A scroll button of the tab strip.</summary>
    public enum XScrollButton
    {
        None,
        Left,
        Right,
        Both
    }

    /// <summary>The state the scroll buttons are painted in.</summary>
    public enum XScrollButtonState
    {
        Normal,
        LeftButtonIsHot,
        LeftButtonIsPressed,
        RightButtonIsHot,
        RightButtonIsPressed
    }

    /// <summary>Where the scroll buttons stand.</summary>
    public enum XTabScrollButtonType
    {
        LeftAndRight,
        BothOnTheRight,
        Custom
    }

    /// <summary>The direction of a scroll.</summary>
    public enum XTabScrollType
    {
        Left,
        Right
    }

    /// <summary>When the close button of a tab shows.</summary>
    public enum XTabCloseButtonVisibleType
    {
        Never,
        Always,
        SelectedTabOnly,
        MoreThanOneTab,
        SelectedTabOnlyAndMoreThanOneTab
    }

    /// <summary>Where close buttons are drawn; the values combine.</summary>
    [Flags]
    public enum XTabCloseButtonPositions
    {
        None = 0,
        InTabs = 1
    }

    /// <summary>The theme the tab control paints with.</summary>
    public enum XTabAppearance
    {
        Default,
        XP,
        VS2008,
        Ribbon,
        IE8,
        FF35,
        Custom
    }

    /// <summary>A page of the tab control, or the button that adds a new tab.</summary>
    public enum XTabPageType
    {
        Normal,
        NewTabButton
    }
}
