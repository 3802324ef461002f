namespace GardeRel.Classes
{
    /// <summary>
    /// Designer data saved by DesignerSerializer.
    /// </summary>
    public class PreviewInfo
    {
    }
}
