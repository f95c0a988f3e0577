/*
 * Base for the snap-in's data objects: a per-instance dictionary of custom properties plus a deep
 * clone. Clone works by XML-serializing the object under its runtime type and deserializing the
 * text as T, then copying the custom properties across by hand, because they are excluded from XML
 * and would otherwise be lost.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Text;
using System.Xml.Serialization;
using DalroTo.MMC.CoreUI.UserControls;
using DalroTo.MMC.CoreUI.Types;

namespace DalroTo.FailOver.MMC.Data
{
    public class DataEntity : IClonableData, ICustomProperties
    {
        /// <summary>
        /// Each instance starts with its own empty dictionary; the public setter swaps in a
        /// different dictionary rather than copying entries.
        /// </summary>
        [Browsable(false)]
        private IDictionary<string, object> _customProperties = new Dictionary<string, object>();

        #region ICustomProperties Members

        [XmlIgnore]
        [Browsable(false)]
        public IDictionary<string, object> CustomProperties
        {
            get { return _customProperties; }
            set { _customProperties = value; }
        }

        #endregion
        #region IClonableData Members
        /// <summary>
        /// T should match the runtime type, since the text is read back with a serializer built for
        /// T. The custom properties are copied key by key, so the clone gets its own dictionary
        /// while the values themselves are shared with the original.
        /// </summary>
        public T Clone<T>()
        {
            T clone = Deserialize<T>(this.SerializeDeep());
            foreach (KeyValuePair<String, object> item in this.CustomProperties)
            {
                (clone as DataEntity).CustomProperties[item.Key] = item.Value;
            }

            return clone;
        }

        private String SerializeDeep()
        {
            MemoryStream stream = new MemoryStream();
            XmlSerializer ser = new XmlSerializer(this.GetType());
            ser.Serialize(stream, this);
            stream.Flush();
            // Rewinds to the start so the reader returns the whole XML document just written.
            stream.Position = 0;

            StreamReader reader = new StreamReader(stream);
            return reader.ReadToEnd();
        }

        private T Deserialize<T>(String source)
        {
            if (source == null)
                return default(T);

            MemoryStream stream = new MemoryStream(Encoding.UTF8.GetBytes(source), false);
            XmlSerializer ser = new XmlSerializer(typeof(T));
            return (T)ser.Deserialize(stream);
        }
        #endregion
    }
}
