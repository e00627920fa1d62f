/*
 * One SVD peripheral holding its registers. As the root of the tree it has no parent; it covers
 * the whole word with mask 0xFFFFFFFF and shift 0, and it reports its base address as its address.
 */
using System;
using System.Collections.Generic;

namespace IXRIRIO.TrovisCommonSIF.SvdSIF
{
    internal class CSvdPeripheral : ISvdEntry
    {
        public string name { get; internal set; }
        public string description { get; internal set; }
        public UInt32 baseAddr  { get; internal set; }
        public List<CSvdRegister> registers { get; } = new List<CSvdRegister>();


        public CSvdPeripheral()
        {
        }

        /// <summary>
        /// Used for derivedFrom. Each register is copied with this peripheral as its parent, so
        /// register addresses follow this peripheral's base address once that address is
        /// overwritten.
        /// </summary>
        public CSvdPeripheral(CSvdPeripheral a_SvdPeripheralToCopy)
        {
            name = a_SvdPeripheralToCopy.name;
            description = a_SvdPeripheralToCopy.description;
            baseAddr = a_SvdPeripheralToCopy.baseAddr;
            foreach (var register in a_SvdPeripheralToCopy.registers)
            {
                registers.Add(new CSvdRegister(register, this));
            }
        }

        public UInt32 addr
        {
            get
            {
                return baseAddr;
            }
        }

        /// <summary>
        /// The peripheral name is the first part of every dotted full name below it.
        /// </summary>
        public string fullName
        {
            get
            {
                return name;
            }
        }

        public UInt32 mask
        {
            get
            {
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
                return null;
            }
        }

        public override string ToString()
        {
            return name;
        }
    }
}
