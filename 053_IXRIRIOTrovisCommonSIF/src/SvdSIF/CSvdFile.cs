/*
 * Loads an SVD device file into a tree of peripherals, registers and fields and answers lookups on
 * that tree. The constructor reads the device name and builds the peripherals in file order, so a
 * peripheral can derive only from one listed before it. findEntryByName resolves dotted names, and
 * findEntryByAddressAndMask resolves address and mask pairs. The text and hex helpers are shared
 * with the register and field parsers.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace IXRIRIO.TrovisCommonSIF.SvdSIF
{
    internal class CSvdFile
    {
        public string name { get; private set; }
        public List<CSvdPeripheral> peripherals { get; } = new List<CSvdPeripheral>();

        public CSvdFile(string a_strFileName)
        {
            var xDevice = XElement.Load(a_strFileName);
            name = xDevice.Elements().First(n => n.Name == "name").Value;
            var xPeripherals = xDevice.Elements().First(n => n.Name == "peripherals");
            foreach (var peripheral in xPeripherals.Elements())
            {
                addNewPeripheral(peripheral);
            }
        }

        private void addNewPeripheral(XElement a_peripheral)
        {
            CSvdPeripheral newPeripheral;

            // A derived peripheral starts as a copy of the earlier peripheral with that name;
            // First throws if no such peripheral comes before it. The name and base address are
            // then overwritten, the description only when one is given, and the peripheral's own
            // registers are added after the copied ones.
            if (a_peripheral.Attribute("derivedFrom") != null)
            {
                newPeripheral = new CSvdPeripheral(peripherals.First(per => per.name == a_peripheral.Attribute("derivedFrom").Value));
            }
            else
            {
                newPeripheral = new CSvdPeripheral();
            }
            newPeripheral.name = a_peripheral.Elements().First(n => n.Name == "name").Value;
            var desc = a_peripheral.Elements().FirstOrDefault(n => n.Name == "description");
            if (desc != null)
            {
                newPeripheral.description = processDescriptionText(desc.Value);
            }
            newPeripheral.baseAddr = getFromHex(a_peripheral.Elements().First(n => n.Name == "baseAddress").Value);
            var xregisters = a_peripheral.Elements().FirstOrDefault(n => n.Name == "registers");
            if (xregisters != null)
            {
                foreach (var register in xregisters.Elements())
                {
                    newPeripheral.registers.Add(new CSvdRegister(register, newPeripheral));
                }
            } 
            peripherals.Add(newPeripheral);
        }

        /// <summary>
        /// Normalises line endings, trims each line and rejoins the lines with Environment.NewLine,
        /// so "  a\r\n  b " becomes "a" and "b" on two lines. Leading blank lines vanish, because
        /// no separator is added while the result is still empty.
        /// </summary>
        public static string processDescriptionText(string a_strDesc)
        {
            if (String.IsNullOrEmpty(a_strDesc))
            {
                return String.Empty;
            }
            var parts = a_strDesc.Replace("\r\n", "\n").Split('\n');
            string retVal = "";
            foreach (var part in parts)
            {
                if (!String.IsNullOrEmpty(retVal))
                {
                    retVal += Environment.NewLine;
                }
                retVal += part.Trim();
            }
            return retVal;
        }

        public static UInt32 getFromHex(string a_strHex)
        {
            if (String.IsNullOrEmpty(a_strHex))
            {
                return 0;
            }
            // Drops the first two characters as a prefix such as 0x and parses the rest as hex, so
            // "0x40" gives 64.
            return UInt32.Parse(a_strHex.Substring(2), NumberStyles.HexNumber);
        }

        public override string ToString()
        {
            return name;
        }

        internal ISvdEntry findEntryByName(string a_strFullNameToFind)
        {
            if (String.IsNullOrEmpty(a_strFullNameToFind))
            {
                return null;
            }
            // Matches the peripheral, register and field against the parts of a name like
            // PER.REG.FIELD and returns the deepest entry found. An unknown register or field
            // yields its parent rather than null; only an unknown peripheral yields null.
            var strParts = a_strFullNameToFind.Split('.');
            if (strParts.Length == 0)
            {
                return null;
            }
            var per = peripherals.FirstOrDefault(p => p.name == strParts[0]);
            if (per == null)
            {
                return null;
            }
            if (strParts.Length < 2)
            {
                return per;
            }
            var reg = per.registers.FirstOrDefault(r => r.name == strParts[1]);
            if (reg == null)
            {
                return per;
            }
            if (strParts.Length < 3)
            {
                return reg;
            }
            var field = reg.fields.FirstOrDefault(r => r.name == strParts[2]);
            if (field == null)
            {
                return reg;
            }
            return field;
        }

        internal ISvdEntry findEntryByAddressAndMask(uint a_nAddrToFind, uint a_nMaskToFind)
        {
            // The first peripheral that has a register at the requested address wins. Within that
            // register, a field whose mask equals the requested mask is returned, otherwise the
            // register itself. A peripheral is never returned by this lookup.
            foreach (var per in peripherals)
            {
                var reg = per.registers.FirstOrDefault(r => r.addr == a_nAddrToFind);
                if (reg != null)
                {
                    var field = reg.fields.FirstOrDefault(f => f.mask == a_nMaskToFind);
                    if (field != null)
                    {
                        return field;
                    }
                    return reg;
                }
            }
            return null;
        }
    }
}
