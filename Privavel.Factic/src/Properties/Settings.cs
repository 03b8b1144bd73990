using System;
using System.Collections.Specialized;
using System.Configuration;
using System.IO;
using System.Xml;

namespace Privavel.Factic.Properties
{
    /// <summary>
    /// The settings are read from the applicationSettings section of the AppDomain's configuration
    /// file (web.config, or a host's app config), falling back to the defaults. Mono's
    /// LocalFileSettingsProvider looks only in the entry assembly's config, which a web
    /// application does not have, and Mono's web configuration fails on a ClientSettingsSection
    /// asked for a second time, so the file is read as XML.
    /// </summary>
    [SettingsProvider(typeof(ApplicationConfigSettingsProvider))]
    internal sealed partial class Settings
    {
    }

    internal class ApplicationConfigSettingsProvider : SettingsProvider
    {
        public override string ApplicationName { get { return "Privavel.Factic"; } set { } }

        public override void Initialize(string name, NameValueCollection config)
        {
            base.Initialize(name ?? GetType().Name, config);
        }

        public override SettingsPropertyValueCollection GetPropertyValues(SettingsContext context, SettingsPropertyCollection properties)
        {
            XmlDocument config = new XmlDocument();
            string file = AppDomain.CurrentDomain.SetupInformation.ConfigurationFile;
            if (File.Exists(file)) config.Load(file);
            SettingsPropertyValueCollection values = new SettingsPropertyValueCollection();
            foreach (SettingsProperty property in properties)
            {
                SettingsPropertyValue value = new SettingsPropertyValue(property);
                XmlNode element = config.SelectSingleNode("/configuration/applicationSettings/" + context["GroupName"] + "/setting[@name='" + property.Name + "']/value");
                if (element != null) value.SerializedValue = element.InnerText;
                values.Add(value);
            }
            return values;
        }

        public override void SetPropertyValues(SettingsContext context, SettingsPropertyValueCollection collection)
        {
        }
    }
}
