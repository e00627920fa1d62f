/*
 * Represents one bit field of a register, read from an SVD field element or copied under a new
 * parent register. Its address comes from the parent register, and its full name extends the
 * register's full name. Its mask and shift are derived from bitOffset and bitWidth.
 */
using System;
using System.Linq;
using System.Xml.Linq;

namespace IXRIRIO.TrovisCommonSIF.SvdSIF
{
    internal class CSvdField : ISvdEntry
    {
        private CSvdRegister m_parentRegister;

        public string name { get; private set; }
        public string description { get; private set; }
        public int bitOffset { get; private set; }
        public int bitWidth { get; private set; }

        public CSvdField(XElement a_field, CSvdRegister a_parentRegister)
        {
            m_parentRegister = a_parentRegister;
            // Elements are matched by name. The name, bitOffset and bitWidth elements are
            // required: First throws when one is missing, and int.Parse throws when a value is not
            // a plain decimal integer.
            name = a_field.Elements().First(n => n.Name == "name").Value;
            description = CSvdFile.processDescriptionText(a_field.Elements().FirstOrDefault(n => n.Name == "description")?.Value);
            bitOffset = int.Parse(a_field.Elements().First(n => n.Name == "bitOffset").Value);
            bitWidth = int.Parse(a_field.Elements().First(n => n.Name == "bitWidth").Value);
            var xEnumValues = a_field.Elements().FirstOrDefault(n => n.Name == "enumeratedValues");
            if (xEnumValues != null)
            {
                // Enumerated values are appended to the description, one per line after a blank
                // line; a value 1 named ON adds the line " * 1 ON".
                description += Environment.NewLine;
                foreach (var xEnumValue in xEnumValues.Elements().Where(n => n.Name == "enumeratedValue"))
                {
                    description += Environment.NewLine;
                    description += " * " + xEnumValue.Elements().First(n => n.Name == "value").Value + " " + xEnumValue.Elements().First(n => n.Name == "name").Value;
                }
            }
        }

        /// <summary>
        /// Copies the description as already assembled, including any appended enumerated values,
        /// while giving the field a new parent register.
        /// </summary>
        public CSvdField(CSvdField a_SvdFieldToCopy, CSvdRegister a_parentRegister)
        {
            m_parentRegister = a_parentRegister;
            name = a_SvdFieldToCopy.name;
            description = a_SvdFieldToCopy.description;
            bitOffset = a_SvdFieldToCopy.bitOffset;
            bitWidth = a_SvdFieldToCopy.bitWidth;
        }

        public override string ToString()
        {
            return name;
        }

        public string fullName
        {
            get
            {
                return m_parentRegister.fullName + "." + name;
            }
        }

        public UInt32 addr
        {
            get 
            {
                return m_parentRegister.addr;
            }
        }

        public UInt32 mask
        {
            get
            {
                // Builds bitWidth low one-bits, then shifts them up to bitOffset: a width of 3 at
                // offset 4 gives 0b111 << 4 = 0x70.
                UInt32 result = 0;
                for (int i = 0; i < bitWidth; ++i)
                {
                    result = (result << 1) + 1;
                }
                result <<= bitOffset;
                return result;
            }
        }

        public int shift
        {
            get
            {
                return bitOffset;
            }
        }

        public ISvdEntry parent
        {
            get 
            {
                return m_parentRegister;
            }
        }
    }
}
