using System;
using System.Configuration;
using System.ServiceModel.Channels;
using System.ServiceModel.Configuration;

namespace LandaTia.DirectPTZ.Adapters.Cameras.Onvif
{
    /// <summary>
    /// A custom binding loaded by name from the system.serviceModel/bindings/customBinding section
    /// of the application configuration. It is here because Mono's CustomBinding(string)
    /// constructor ignores the configuration and leaves the binding empty (the first call then
    /// fails with "There is no more available binding element"). It reads the elements itself,
    /// so it behaves the same on .NET Framework.
    /// </summary>
    public class CustomBinding : System.ServiceModel.Channels.CustomBinding
    {
        public CustomBinding(string configurationName)
        {
            var section = (BindingsSection)ConfigurationManager.GetSection("system.serviceModel/bindings");
            var element = section == null ? null : section.CustomBinding.Bindings[configurationName];
            if (element == null)
            {
                throw new ConfigurationErrorsException(String.Format("No customBinding named '{0}' in the application configuration.", configurationName));
            }

            foreach (BindingElementExtensionElement ext in element)
            {
                var be = (BindingElement)Activator.CreateInstance(ext.BindingElementType);
                ext.ApplyConfiguration(be);
                Elements.Add(be);
            }
        }
    }
}
