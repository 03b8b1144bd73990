using System.Collections.Specialized;
using System.Configuration;

namespace Privavel.Factic.Properties
{
    /// <summary>
    /// The settings are read from the applicationSettings section of the AppDomain's configuration
    /// file (web.config, or a host's app config), falling back to the defaults. Mono's
    /// LocalFileSettingsProvider looks only in the entry assembly's config, which a web
    /// application does not have.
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
            ClientSettingsSection section = ConfigurationManager.GetSection("applicationSettings/" + context["GroupName"]) as ClientSettingsSection;
            SettingsPropertyValueCollection values = new SettingsPropertyValueCollection();
            foreach (SettingsProperty property in properties)
            {
                SettingsPropertyValue value = new SettingsPropertyValue(property);
                SettingElement element = section == null ? null : section.Settings.Get(property.Name);
                if (element != null) value.SerializedValue = element.Value.ValueXml.InnerText;
                values.Add(value);
            }
            return values;
        }

        public override void SetPropertyValues(SettingsContext context, SettingsPropertyValueCollection collection)
        {
        }
    }
}
