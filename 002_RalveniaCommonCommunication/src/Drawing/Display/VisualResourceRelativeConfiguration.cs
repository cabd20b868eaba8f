namespace Ralvenia.Common.Communication.Drawing.Display
{
    /// <summary>
    /// Names the frame a visual resource's transform is expressed in. World is 0, the default.
    /// </summary>
    public enum VisualResourceRelativeConfiguration
    {
        World, // transform is in world frame
        ResourceLink, // transform is in frame relative to the related resource's location
        GpoLocation, // transform is world transform of the GPO location
        GpoFrame // transform is in the frame for the GPO area
    }
}
