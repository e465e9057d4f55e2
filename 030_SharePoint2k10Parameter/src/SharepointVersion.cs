namespace SharepointXmlEntities
{
    /// <summary>
    /// Values of SharePointEntities.SPVersion, the generation a topology file describes.
    /// </summary>
    public static class SharepointVersion
    {
        public const int v3_0 = 102;
    }
}
