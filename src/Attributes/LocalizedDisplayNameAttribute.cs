using System.ComponentModel;

namespace Mivifen.Isp.Attributes
{
    /// <summary>
    /// Display name looked up by resource key in the project's resources.
    /// </summary>
    public class LocalizedDisplayNameAttribute : DisplayNameAttribute
    {
        public LocalizedDisplayNameAttribute(string resourceKey)
            : base(resourceKey)
        {
        }

        public override string DisplayName
        {
            get { return Resources.ResourceManager.GetString(DisplayNameValue); }
        }
    }
}
