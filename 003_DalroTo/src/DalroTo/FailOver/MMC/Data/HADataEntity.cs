/*
 * Common base for failover and load-balanced entities, holding a name, a clients string and a
 * dictionary of error texts. The error texts are hidden from property grids and left out of XML,
 * so a clone gets a fresh empty dictionary.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Management.Instrumentation;
using System.Xml.Serialization;
using DalroTo.MMC.CoreUI.UserControls;

namespace DalroTo.FailOver.MMC.Data
{
    public class HADataEntity : DataEntity
    {
        public virtual string Name { get; set; }
        public virtual string Clients { get; set; }

        [Browsable(false)]
        [XmlIgnore]
        public Dictionary<string, string> ErrorTexts { get; set; }

        public HADataEntity(string name)
        {
            this.Name = name;
            this.ErrorTexts = new Dictionary<string, string>();
        }

        /// <summary>
        /// The parameterless form starts with an empty name.
        /// </summary>
        public HADataEntity() : this(String.Empty)
        { }
    }
}
