namespace quaravan.ToolBox.Misc
{
    /// <summary>
    /// Twelve actions, implicitly numbered 0 to 11; Delete = 0 is the zero default, so a field of
    /// this type left unassigned holds Delete.
    /// </summary>
    public enum RuleActionType
    {
        Delete,
        MoveTo,
        ChangeUser,
        ConvertToDuplex,
        ConvertToBW,
        ConvertToDuplexBW,
        ConvertToEB,
        ConvertToDuplexEB,
        SetProject,
        SetSubproject,
        SetTeamprintPrivate,
        SetPopupType
    }
}
