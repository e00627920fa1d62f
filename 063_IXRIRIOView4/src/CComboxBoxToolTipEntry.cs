/*
 * Holds the name and optional image of one combo-box tool-tip row, and gives it value equality
 * over both fields so that entries with the same name and image compare equal and hash alike.
 */
using System.Windows.Controls;
using System;
using System.Windows.Media;

namespace IXRIRIO.View4
{
    public class CComboxBoxToolTipEntry
    {
        public string name { get; set; }
        public ImageSource image { get; set; }
        public bool hasImage
        {
            get
            {
                return image != null;
            }
        }
        /// <summary>
        /// Two entries match when their names are equal strings and their images compare equal
        /// under the != operator; any other kind of object falls back to the base reference
        /// comparison.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj is CComboxBoxToolTipEntry)
            {
                CComboxBoxToolTipEntry other = (CComboxBoxToolTipEntry)obj;
                if (other.name != name)
                    return false;
                if (other.image != image)
                    return false;
                return true;
            }
            else
                return base.Equals(obj);
        }
        /// <summary>
        /// Adds the hash codes of the parts that are present, so a null image or null name adds
        /// zero; an entry with neither hashes to 0.
        /// </summary>
        public override int GetHashCode()
        {
            int retVal = 0;
            if (hasImage)
                retVal += image.GetHashCode();
            if (name != null)
                retVal += name.GetHashCode();
            return (retVal);
        }
    }
}
