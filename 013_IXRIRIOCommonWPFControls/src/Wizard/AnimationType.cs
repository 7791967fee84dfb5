namespace IXRIRIO.CommonWPFControls.Wizard
{
    /// <summary>How a CWizardControl shows the page it moves to.</summary>
    public enum AnimationType
    {
        None,
        Fade,
    }
}
