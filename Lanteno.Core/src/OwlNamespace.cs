/*
 * Holds one XML namespace declaration as a prefix, a name and a value. ToXml writes it as an
 * attribute whose text is an entity reference. It then reaches into the writer's private namespace
 * stack by reflection and sets every entry with this name to Value. ID and Modified carry
 * persistence state.
 */
using System;
using System.Xml;
using System.Reflection;

namespace Lanteno.Core
{
    public class OwlNamespace : IXmlNode, IPersistable
    {
        #region Members
        private string prefix;
        private string name;
        private string value;
        private long persistId;
        private bool modified;
        #endregion

        #region Construction
        /// <summary>
        /// With the two-argument form the prefix is xmlns, so the attribute written is xmlns:name.
        /// </summary>
        public OwlNamespace(string name, string value)
            : this("xmlns", name, value)
        {
        }

        public OwlNamespace(string prefix, string name, string value)
        {
            this.prefix = prefix;
            this.name = name;
            this.value = value;
        }
        #endregion

        #region Properties
        public string Prefix
        {
            get { return prefix; }
        }

        public string Name
        {
            get { return name; }
        }

        public string Value
        {
            get { return value; }
        }

        /// <summary>
        /// Value with all trailing '#' characters removed, e.g. "B#" gives "B".
        /// </summary>
        public string BaseNamespace
        {
            get
            {
                return value.TrimEnd('#');
            }
        }
        #endregion

        #region IXmlNode
        public override string ToString()
        {
            // A null or empty prefix drops the colon part, e.g. name a and value v give a="v".
            if (!string.IsNullOrEmpty(prefix))
                return string.Format("{0}:{1}=\"{2}\"", prefix, name, value);
            
            return string.Format("{0}=\"{1}\"", name, value);
        }

        public void ToXml(System.Xml.XmlWriter writer)
        {
            // The attribute text is &name;# rather than the literal value, so the document must
            // declare an entity with the same name as the namespace. The null namespace argument
            // leaves prefix resolution to the writer.
            writer.WriteStartAttribute(prefix,name,null);
            writer.WriteEntityRef(name);
            writer.WriteString("#");
            writer.WriteEndAttribute();

            //This should be hidden somewhere really...
            Type type=writer.GetType();
            // Reads the private fields nsStack, ns and prefix of the writer's runtime type. If any
            // is absent, GetField returns null and the next call on it throws. Reading entry 0
            // needs a non-empty stack.
            FieldInfo nsStackField = type.GetField("nsStack", BindingFlags.NonPublic | BindingFlags.Instance);
            Array array = (Array)nsStackField.GetValue(writer);
            Type entryType = array.GetValue(0).GetType();
            FieldInfo nsField = entryType.GetField("ns", BindingFlags.NonPublic | BindingFlags.Instance);
            FieldInfo prefixField = entryType.GetField("prefix", BindingFlags.NonPublic | BindingFlags.Instance);
            // Each stack entry whose prefix equals name gets its namespace replaced by value.
            for (int i = 0; i < array.Length; i++)
            {
                object o = array.GetValue(i);
                string p = (string)prefixField.GetValue(o);
                
                if (p == name)
                {
                    nsField.SetValue(o, value);
                    // If the entries are value types, GetValue returns a boxed copy, so the
                    // changed box must be stored back for the edit to reach the writer.
                    array.SetValue(o, i);
                }
            }
        }
        #endregion

        #region IPersistable Members
        public long ID
        {
            get
            {
                return persistId;
            }
            set
            {
                persistId = value;
            }
        }

        public bool Modified
        {
            get
            {
                return modified;
            }
            set
            {
                modified = value;
            }
        }
        #endregion
    }
}
