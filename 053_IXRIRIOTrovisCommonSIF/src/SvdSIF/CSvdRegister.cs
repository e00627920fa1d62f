/*
 * One register of a peripheral, parsed from an SVD register element or copied into another
 * peripheral, and holding its fields. Its address is computed on each read from the parent's
 * current base address plus the register's offset. Its full name is the parent's name followed by
 * the register name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace IXRIRIO.TrovisCommonSIF.SvdSIF
{
    internal class CSvdRegister : ISvdEntry
    {
        public string name { get; private set; }
        public string description { get; private set; }
        public UInt32 addressOffset { get; private set; }
        public List<CSvdField> fields { get; } = new List<CSvdField>();

        private CSvdPeripheral m_parentPeripheral;

        public CSvdRegister(XElement a_register, CSvdPeripheral a_parentPeripheral)
        {
            m_parentPeripheral = a_parentPeripheral;
            name = a_register.Elements().First(n => n.Name == "name").Value;
            description = CSvdFile.processDescriptionText(a_register.Elements().FirstOrDefault(n => n.Name == "description")?.Value);
            // The offset is required and is read as prefixed hex through getFromHex.
            addressOffset = CSvdFile.getFromHex(a_register.Elements().First(n => n.Name == "addressOffset").Value);
            var xfields = a_register.Elements().FirstOrDefault(n => n.Name == "fields");
            if (xfields != null)
            {
                foreach (var field in xfields.Elements())
                {
                    fields.Add(new CSvdField(field, this));
                }
            }
        }

        /// <summary>
        /// Fields are copied with this register as their parent, so their address and full name
        /// follow the new peripheral.
        /// </summary>
        public CSvdRegister(CSvdRegister a_registerToCopy, CSvdPeripheral a_parentPeripheral)
        {
            m_parentPeripheral = a_parentPeripheral;
            name = a_registerToCopy.name;
            description = a_registerToCopy.description;
            addressOffset = a_registerToCopy.addressOffset;
            foreach (var field in a_registerToCopy.fields)
            {
                fields.Add(new CSvdField(field, this));
            }
        }

        public string fullName
        {
            get
            {
                // Gives names like PER.REG, which findEntryByName splits on the dots.
                return m_parentPeripheral.fullName + "." + name;
            }
        }

        public UInt32 addr
        {
            get
            {
                // A base of 0x40000000 with an offset of 0x04 gives 0x40000004.
                return m_parentPeripheral.baseAddr + addressOffset;
            }
        }

        public UInt32 mask
        {
            get
            {
                // A register stands for the whole 32-bit word, hence all mask bits are set and the
                // shift is zero.
                return 0xFFFFFFFF;
            }
        }

        public int shift
        {
            get
            {
                return 0;
            }
        }

        public ISvdEntry parent
        {
            get
            {
                return m_parentPeripheral;
            }
        }

        public override string ToString()
        {
            return name;
        }
    }
}
