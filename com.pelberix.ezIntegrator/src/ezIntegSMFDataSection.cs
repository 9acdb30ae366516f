/*
 * Holds a label and a data string as a pair. The property setters, and the set methods that go
 * through them, throw System.Exception for a null or empty string. The constructors assign the
 * fields directly without that check, so the no-argument constructor leaves both null and the
 * getters then return null.
 */
using System;

namespace com.pelberix.ezIntegrator
{

    public class ezIntegSMFDataSection
    {
        private string labelSection;
        private string dataSection;


        public ezIntegSMFDataSection() : this(null, null)
        {
        }


        public ezIntegSMFDataSection(string label, string data)
        {
            labelSection = label;
            dataSection = data;
        }


        public virtual string DataLabel
        {
            get
            {
                return labelSection;
            }
            set
            {
                // An empty label is rejected just like null, so "" throws while " " is accepted.
                if ((value == null) || (value.Length == 0))
                {
                    throw new System.Exception("Data label must be non-null and non-empty.");
                }
                labelSection = value;
            }
        }
        public virtual string getDataLabel()
        {
            return DataLabel;
        }
        public virtual void setDataLabel(string data)
        {
            DataLabel = data;
        }
        public virtual string Data
        {
            get
            {
                return dataSection;
            }
            set
            {
                // Same rule as DataLabel: null and "" throw, any non-empty string is stored.
                if ((value == null) || (value.Length == 0))
                {
                    throw new System.Exception("Data must be non-null and non-empty.");
                }
                dataSection = value;
            }
        }
        public virtual string getData()
        {
            return Data;
        }
        public virtual void setData(string data)
        {
            Data = data;
        }
    }
}
