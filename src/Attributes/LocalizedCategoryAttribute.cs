using System.ComponentModel;

namespace Mivifen.Isp.Attributes
{
    /// <summary>
    /// Category looked up by resource key in the project's resources.
    /// </summary>
    public class LocalizedCategoryAttribute : CategoryAttribute
    {
        public LocalizedCategoryAttribute(string resourceKey)
            : base(resourceKey)
        {
        }

        protected override string GetLocalizedString(string value)
        {
            return Resources.ResourceManager.GetString(value);
        }
    }
}
