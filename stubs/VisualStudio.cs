// Stand-in for the parts of Visual Studio's SDK that ToolsOptions uses (DialogPage, Package's global
// services, SDTE and DTE2), not Visual Studio itself: the real DialogPage needs the running IDE. Here
// the host program offers its services through Package.OfferGlobalService, and the settings store
// that Visual Studio keeps for a page is not rebuilt.
using System;
using System.Collections.Generic;

namespace Microsoft.VisualStudio.Shell
{
    /// <summary>
    /// A page of Tools &gt; Options; the host shows its public browsable properties in a grid.
    /// </summary>
    public class DialogPage : System.ComponentModel.Component
    {
    }

    /// <summary>
    /// The host's global services, looked up by service type.
    /// </summary>
    public abstract class Package
    {
        static readonly Dictionary<Type, object> _services = new Dictionary<Type, object>();

        /// <summary>
        /// The host offers a service for a type; null withdraws it.
        /// </summary>
        public static void OfferGlobalService(Type serviceType, object service)
        {
            _services[serviceType] = service;
        }

        public static object GetGlobalService(Type serviceType)
        {
            object service;
            _services.TryGetValue(serviceType, out service);
            return service;
        }
    }
}

namespace Microsoft.VisualStudio.Shell.Interop
{
    /// <summary>
    /// The service type under which the host offers its DTE.
    /// </summary>
    public interface SDTE
    {
    }
}

namespace EnvDTE80
{
    /// <summary>
    /// The IDE's automation object.
    /// </summary>
    public interface DTE2
    {
        /// <summary>
        /// Full path of the IDE's executable.
        /// </summary>
        string FullName { get; }
    }
}
