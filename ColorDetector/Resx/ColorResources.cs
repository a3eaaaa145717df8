namespace ColorDetector.Resx
{
    /// <summary>Names the ColorResources.resx resources for the ResourceManager of NamedColor.</summary>
    class ColorResources
    {
    }
}
