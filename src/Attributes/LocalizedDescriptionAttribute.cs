using System.ComponentModel;

namespace Mivifen.Isp.Attributes
{
    /// <summary>
    /// Description looked up by resource key in the project's resources.
    /// </summary>
    public class LocalizedDescriptionAttribute : DescriptionAttribute
    {
        public LocalizedDescriptionAttribute(string resourceKey)
            : base(resourceKey)
        {
        }

        public override string Description
        {
            get { return Resources.ResourceManager.GetString(DescriptionValue); }
        }
    }
}
