/*
 * Converts values between a raw form and a processed form for display, with one static method per
 * direction, usually paired as ToProcessed and ToRaw. Converters read their input from a_data[0]
 * and their parameters from fixed positions in the same list. Several of them also walk counted
 * tables of further items with a moving position index. Processed converters that pick a symbol
 * return a TConvertInResult that carries text and an icon index, while the rest return plain
 * strings. ConvertSubstractExtendExToProcessed chains two other converters, the Dev variants share
 * the rounding and decimal-point helpers at the end, and ConvertFilterSequence writes its result
 * back into a_data[0] instead of returning it.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using IXRIRIO.BaseResourceManager;
using IXRIRIO.CoreObjects;
using IXRIRIO.TurboDataSet;

namespace IXRIRIO.StandardTrovisCommonTools3
{
	/// <summary>
	/// Has no fields, only static methods, so each converter depends only on its arguments;
	/// ConvertStatusBytesToProcessed also reads a file from disk.
	/// </summary>
	public class CConvert
   {
      //**************************************************************************************

      //#NOTRANSLATE#
      public static TConvertInResult ConvertBA2ToValueIconToProcessed( IList<ITreeItem> a_data , IApplicationInfo a_applicationInfo)
      {
         //define local variables
         String  l_strInputValue = a_data[0].Value;//Input value for formatting
         // Layout: [0] four hex digits of input, [1] item whose iconIndex is kept when nothing
         // matches, [2] format, [3] factor, [4] exception count, then that many (raw value, text)
         // pairs, then an icon-condition count followed by (code, icon index) pairs.
         int   l_nIconIndex   = a_data[1].iconIndex;
         String  l_strFormat     = a_data[2].Value;//"G17"
         double l_fFaktor      = a_data[3].doubleValue;
         int l_numberOfExcpetions = a_data[4].intValue;

         // This check counts only the exception pairs. The icon table is checked again once its
         // own count is known. Indices 0 to 4 are read above before this check.
         if(a_data.Count<5 +(2*l_numberOfExcpetions))
         {
            throw new ArgumentException("Nicht genug Parameter!");
         }

         // Only an input of exactly four characters is decoded. Any other text is returned
         // unchanged with the icon from [1]. For example, "0A03" gives value byte 0x0A = 10 and
         // icon code 3.
         if(l_strInputValue.Length == 4)
         {
            int l_nValue = Convert.ToByte(l_strInputValue.Substring(0,2),16);
            int l_nIcon = Convert.ToByte(l_strInputValue.Substring(2,2),16);

            // The value byte is scaled by the factor before formatting. With factor 0.5, byte 10
            // becomes 5 and is formatted with the format string from [2].
            l_strInputValue = String.Format(new CAnsiCFormatProvider(), "{0:" + l_strFormat + "}", l_fFaktor * l_nValue);

            //check for special values
            for(int l_nException=0;l_nException<l_numberOfExcpetions;l_nException++)
            {
               double l_dExceptionValue = a_data[5+l_nException*2].doubleValue;
               String l_sValueToUse = a_data[6+l_nException*2].Value;

               // The unscaled byte is compared, not the scaled number. The loop has no break, so
               // when several exceptions match, the last one's text wins.
               if(Math.Abs(l_nValue - l_dExceptionValue)<0.0000001)
               {
                  l_strInputValue = l_sValueToUse;
               }
            }

            // The icon table follows the exception pairs directly. With one exception, its count
            // sits at index 7 and its pairs start at 8.
            int l_nPosition = 5 + l_numberOfExcpetions * 2;
            int l_numberOfIconConditions = a_data[l_nPosition].intValue;
            l_nPosition++;

            if(a_data.Count < 5 + 2*l_numberOfExcpetions +1+ 2*l_numberOfIconConditions)
            {
               throw new ArgumentException("Nicht genug Parameter!");
            }

            for(int l_nIconConditionIndex=0 ; l_nIconConditionIndex<l_numberOfIconConditions ; l_nIconConditionIndex++)
            {
               int l_nIconConditionValue = a_data[l_nPosition].intValue;
               l_nPosition++;
               String l_strIconIndex = a_data[l_nPosition].Value;
               l_nPosition++;

               // The first condition whose code equals the icon byte and whose index is not blank
               // sets the icon. Blank entries are skipped here because they act as the default in
               // the ToRaw direction. A non-numeric index makes Int32.Parse throw.
               if(l_nIcon== l_nIconConditionValue && l_strIconIndex.Trim() != "")
               {
                  l_nIconIndex = Int32.Parse(l_strIconIndex);
                  break;
               }
            }

         }

         
         // The icon index is the one from [1] unless a condition matched.
         return new TConvertInResult(l_strInputValue){iconIndex = l_nIconIndex};
      }
      //**************************************************************************************
      //#NOTRANSLATE#
      
      public static String ConvertBA2ToValueIconToRaw(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
      {
         //define local variables
         String  l_strInputValue = a_data[0].Value;//Input value for unformatting
         // The item at [1] carries the icon currently shown. Its iconIndex is mapped back to a
         // code through the same condition table that ConvertBA2ToValueIconToProcessed uses.
         ITreeItem ValueItem = a_data[1];
         double l_fFaktor      = a_data[3].doubleValue;
         int l_numberOfExcpetions = a_data[4].intValue;

         if(a_data.Count<5+(2*l_numberOfExcpetions))
         {
            throw new ArgumentException("Nicht genug Parameter!");
         }


         // A zero factor returns null before any parsing, because the value below is divided by
         // it.
         if(l_fFaktor == 0)
         {
            return null;
         }
         else
         {
            int l_nIcon = ValueItem.iconIndex;
            
            String l_txtToConvert = l_strInputValue;

            // float.Parse uses the current culture. The processed number is divided by the factor,
            // so "5" with factor 0.5 gives 10.
            float l_fDate = (float)((float.Parse(l_txtToConvert))/l_fFaktor);

            //check for special values
            for(int l_nException=0;l_nException<l_numberOfExcpetions;l_nException++)
            {
               double l_dExceptionValue = a_data[5+l_nException*2].doubleValue;
               String l_sValueToUse = a_data[6+l_nException*2].Value;

               // Exceptions are matched by exact text equality with the displayed text and replace
               // the value with the stored raw number. The last match wins.
               if(l_strInputValue == l_sValueToUse)
               {
                  l_fDate = (float)l_dExceptionValue;
               }
            }


            // The float-to-byte cast truncates; outside 0..255 the result depends on unchecked
            // conversion. Two digits per byte, e.g. 10 → "0A", as ToProcessed reads them.
            Byte l_bValue = (Byte)l_fDate;
            l_strInputValue = l_bValue.ToString("X2");

            // "00" is the icon code used when no condition matches and no blank default entry
            // exists.
            String l_nIconAsString = "00";

            // Same table position as in ToProcessed: 5 plus two items per exception.
            int l_nPosition = l_numberOfExcpetions * 2 + 5;
            int l_numberOfIconConditions = a_data[l_nPosition].intValue;
            l_nPosition++;
            if(a_data.Count < 5+(2*l_numberOfExcpetions)+ 1+(2*l_numberOfIconConditions))
            {
               throw new ArgumentException("Nicht genug Parameter!");
            }

            // A value of -1 marks that no blank entry has been seen, so no default applies.
            int l_nIconValueDefault=-1;
            bool l_bFoundIcon = false ;
            for(int l_nIconConditionIndex=0 ; l_nIconConditionIndex< l_numberOfIconConditions; l_nIconConditionIndex++)
            {
               int l_nIconConditionValue = a_data[l_nPosition].intValue;
               l_nPosition ++;
               String l_strIconIndex = a_data[l_nPosition].Value;
               l_nPosition ++;
               
               // A blank icon index marks the default code. If the shown item has no icon (a
               // negative index), that code is taken at once and the search stops.
               if(l_strIconIndex.Trim() == "")
               {
                  l_nIconValueDefault = l_nIconConditionValue;
                  if(l_nIcon < 0)
                  {
                     l_nIconAsString = l_nIconConditionValue.ToString("X2");
                     l_bFoundIcon = true;
                     break;
                  }
               }

               // A blank entry is only the default and matches no icon.
               if(l_strIconIndex.Trim() != "" && l_nIcon == Int32.Parse(l_strIconIndex))
               {
                  l_nIconAsString = l_nIconConditionValue.ToString("X2");
                  l_bFoundIcon = true;
                  break;

               }

            }

            //use default
            if(l_bFoundIcon == false && l_nIconValueDefault >=0)
            {
               // Used only when nothing matched. For example, with conditions (1,"4") and (2,"")
               // and shown icon 7, default code 2 gives "02".
               l_nIconAsString = l_nIconValueDefault.ToString("X2");
            }

            // Value and icon code give four hex digits, for example "0A" + "02" = "0A02", which is
            // the form ToProcessed decodes.
            l_strInputValue += l_nIconAsString;

            return l_strInputValue;
         }

      }
      //**************************************************************************************

      //#NOTRANSLATE#
      public static TConvertInResult ConvertBA5ToValueIconToProcessed( IList<ITreeItem> a_data , IApplicationInfo a_applicationInfo)
      {
         //define local variables
         String  l_strInputValue = a_data[0].Value;//Input value for formatting
         // Same parameter layout as the BA2 variant, but the input has ten hex digits: eight for a
         // 32-bit float, then two for the icon code.
         int   l_nIconIndex   = a_data[1].iconIndex;
         String  l_strFormat     = a_data[2].Value;//"G17"
         double l_fFaktor      = a_data[3].doubleValue;
         int l_numberOfExcpetions = a_data[4].intValue;

         if(a_data.Count<5 +(2*l_numberOfExcpetions))
         {
            throw new ArgumentException("Nicht genug Parameter!");
         }

         if(l_strInputValue.Length == 10)
         {
            // The byte order is reversed because the text holds the most significant byte first,
            // while BinaryReader reads little-endian. So "3F800000" yields 1.0.
            byte[] l_arrayValue = new byte[] { Convert.ToByte(l_strInputValue.Substring(6,2), 16), 
                                               Convert.ToByte(l_strInputValue.Substring(4,2), 16),
                                               Convert.ToByte(l_strInputValue.Substring(2,2), 16),
                                               Convert.ToByte(l_strInputValue.Substring(0,2), 16) };

            // The last two digits are the icon code that is matched against the condition table
            // below.
            int l_nIcon = Convert.ToByte(l_strInputValue.Substring(8,2),16);

            // The reader wraps exactly the four bytes built above, so ReadSingle consumes all of
            // them.
            BinaryReader l_tmpReader = new BinaryReader(new MemoryStream(l_arrayValue));
            float l_fValue = l_tmpReader.ReadSingle();
            l_tmpReader.Close();
             

            // The float is scaled by the factor before formatting. With factor 10, the value 1.0
            // becomes 10.
            l_strInputValue = String.Format(new CAnsiCFormatProvider(), "{0:" + l_strFormat + "}", l_fFaktor * l_fValue);

            //check for special values
            for(int l_nException=0;l_nException<l_numberOfExcpetions;l_nException++)
            {
               double l_dExceptionValue = a_data[5+l_nException*2].doubleValue;
               String l_sValueToUse = a_data[6+l_nException*2].Value;

               // The exception test uses the unscaled float, and later matches override earlier
               // ones.
               if(Math.Abs(l_fValue - l_dExceptionValue) <0.0000001)
               {
                  l_strInputValue = l_sValueToUse;
               }
            }
            
            // The icon table follows the exception pairs, exactly as in the BA2 variant.
            int l_nPosition = 5 + l_numberOfExcpetions * 2;
            int l_numberOfIconConditions = a_data[l_nPosition].intValue;
            l_nPosition ++;
            if(a_data.Count < 5 + 2*l_numberOfExcpetions +1+ 2*l_numberOfIconConditions)
            {
               throw new ArgumentException("Nicht genug Parameter!");
            }
            for(int l_nIconConditionIndex=0 ; l_nIconConditionIndex<l_numberOfIconConditions; l_nIconConditionIndex++)
            {
               int l_nIconConditionValue = a_data[l_nPosition].intValue;
               l_nPosition ++;
               String l_strIconIndex = a_data[l_nPosition].Value;
               l_nPosition++;

               // The first non-blank condition whose code equals the icon byte wins. Blank entries
               // serve only as the default in the ToRaw direction.
               if(l_nIcon==l_nIconConditionValue && l_strIconIndex.Trim() != "")
               {
                  l_nIconIndex = Int32.Parse(l_strIconIndex);
                  break;
               }
            }

         }
         
         // When the input is not ten characters long, the text is passed through with the icon
         // from [1].
         return new TConvertInResult(l_strInputValue){iconIndex = l_nIconIndex};
      }
//**************************************************************************************

 //#NOTRANSLATE#
      public static String ConvertBA5ToValueIconToRaw(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
      {
         //define local variables
         String  l_strInputValue = a_data[0].Value;//Input value for unformatting
         // The shown icon index is taken from item [1] and mapped back to a code below.
         ITreeItem ValueItem = a_data[1];
         String  l_strFormat     = a_data[2].Value;
         double l_fFaktor      = a_data[3].doubleValue;
         int l_numberOfExcpetions = a_data[4].intValue;

         if(a_data.Count<5+(2*l_numberOfExcpetions))
         {
            throw new ArgumentException("Nicht genug Parameter!");
         }


         // A zero factor returns null because the value is divided by it.
         if(l_fFaktor == 0)
         {
            return null;
         }
         else
         {
            String l_txtToConvert     = l_strInputValue;
            int l_nIcon = ValueItem.iconIndex;

            // Current-culture parse, then division by the factor. "10" with factor 10 gives 1.0.
            float l_fValue = (float)(float.Parse(l_txtToConvert)/l_fFaktor);

            //check for special values
            for(int l_nException=0;l_nException<l_numberOfExcpetions;l_nException++)
            {
               double l_dExceptionValue = a_data[5+l_nException*2].doubleValue;
               String l_sValueToUse = a_data[6+l_nException*2].Value;


               // An exact text match with an exception's display text replaces the value with that
               // exception's raw number. The last match wins.
               if(l_strInputValue == l_sValueToUse)
               {
                  l_fValue=(float)l_dExceptionValue;
               }
            }

            // Cleared here because the hex digits are built from scratch inside the using block.
            l_strInputValue = "";

            // BinaryWriter writes the float little-endian, so byte 0 is the least significant. The
            // bytes are read back in reverse to put the most significant byte first, matching what
            // ToProcessed expects.
            using(MemoryStream l_memoryStream = new MemoryStream(4))
            using(BinaryWriter l_binaryWriter = new BinaryWriter(l_memoryStream))
            {
               
                  l_binaryWriter.Write(l_fValue);
                  l_binaryWriter.Flush();
                  l_memoryStream.Flush();

                  // GetBuffer returns the stream's internal buffer, which can be longer than the
                  // data written. Only indices 0 to 3 are read.
                  byte[] l_arrayConvertedFloatValue = l_memoryStream.GetBuffer();
                  l_binaryWriter.Close();
                  // Two digits per byte, so 1.0 gives "3F800000".
                  l_strInputValue = l_arrayConvertedFloatValue[3].ToString("X2") + l_arrayConvertedFloatValue[2].ToString("X2") + l_arrayConvertedFloatValue[1].ToString("X2") + l_arrayConvertedFloatValue[0].ToString("X2");

            }


            // "00" is the icon code used when no condition and no blank default applies.
            String l_nIconAsString = "00";
            int l_nPosition = l_numberOfExcpetions * 2 + 5;
            int l_numberOfIconConditions = a_data[l_nPosition].intValue;
            l_nPosition ++;
            if(a_data.Count < 5+(2*l_numberOfExcpetions)+ 1+(2*l_numberOfIconConditions))
            {
               throw new ArgumentException("Nicht genug Parameter!");
            }
            // -1 marks that no blank default entry was found.
            int l_nIconValueDefault=-1;
            bool l_bFoundIcon = false ;
            for(int l_nIconConditionIndex=0 ; l_nIconConditionIndex< l_numberOfIconConditions; l_nIconConditionIndex++)
            {
               int l_nIconConditionValue = a_data[l_nPosition].intValue;
               l_nPosition ++;
               String l_strIconIndex = a_data[l_nPosition].Value;
               l_nPosition ++;

               // A blank icon index defines the default code. It is taken at once when the shown
               // item has no icon.
               if(l_strIconIndex.Trim() == "")
               {
                  l_nIconValueDefault = l_nIconConditionValue;
                  if(l_nIcon < 0)
                  {
                     l_nIconAsString = l_nIconConditionValue.ToString("X2");
                     l_bFoundIcon = true;
                     break;
                  }
               }

               // The first condition whose parsed index equals the shown icon gives its code as
               // two hex digits.
               if(l_strIconIndex.Trim() != "" && l_nIcon == Int32.Parse(l_strIconIndex))
               {
                  l_nIconAsString = l_nIconConditionValue.ToString("X2");
                  l_bFoundIcon = true;
                  break;

               }

            }

            // Falls back to the blank entry's code if one was seen, otherwise keeps "00".
            if(l_bFoundIcon == false && l_nIconValueDefault >=0)
            {
               l_nIconAsString = l_nIconValueDefault.ToString("X2");
            }

            // Eight float digits plus two icon digits give the ten-character form that ToProcessed
            // decodes.
            l_strInputValue += l_nIconAsString;

            return l_strInputValue;
         }

      }
      //**************************************************************************************

      public static CSimpleActionResult ConvertFilterSequence(IList<ITreeItem> a_data , IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperations)
      {
         // [1] selects the mode. A nonzero value trims the filter character from the end; zero
         // pads to the length in [2]. The result replaces a_data[0].Value in place, so the caller
         // sees it through the list.
         if(a_data[1].intValue != 0)
         {
            //Input Value
            String l_input = a_data[0].Value;
            // [3] holds the filter character. Its first character is used unless the text is a
            // "0x" hex code. An empty [3] throws on the index.
            char l_chFilterChar = a_data[3].Value[0];
            //Check Filter Char for HEX Value
            if(a_data[3].Value.ToLowerInvariant().StartsWith("0x"))
            {
               // Convert.ToInt16 with base 16 accepts the "0x" prefix, so "0x20" gives 32, which
               // is a space.
               l_chFilterChar = Convert.ToChar(Convert.ToInt16(a_data[3].Value, 16));
            }

            // TrimEnd removes every trailing copy, so "AB***" with '*' becomes "AB".
            a_data[0].Value = l_input.TrimEnd(new char[]{l_chFilterChar});
         }
         else
         {
            //Expected length
            int l_nLength = a_data[2].intValue;
            //Input Value
            String l_input = a_data[0].Value;
            char l_chFilterChar =a_data[3].Value[0];
            //Check Filter Char for HEX Value
            if(a_data[3].Value.ToLowerInvariant().StartsWith("0x"))
            {
               // Same hex handling as in the trim branch: "0x2A" becomes '*'.
               l_chFilterChar = Convert.ToChar(Convert.ToInt16(a_data[3].Value, 16));
            }
            // The pad count is length minus input length; an input of the expected length or more
            // is left unchanged and never cut, as in ConvertFilterSequenceToRaw.
            a_data[0].Value = l_input + new String(l_chFilterChar,Math.Max(0, l_nLength - l_input.Length));
         }
         return true;
      }

      public static String ConvertFilterSequenceToProcessed(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
      {
         // Here the filter character is in [2] and the length in [1], unlike
         // ConvertFilterSequence, which uses [3] and [2].
         char l_chFilterChar = a_data[2].Value[0];
         //Check Filter Char for HEX Value
         if(a_data[2].Value.ToLowerInvariant().StartsWith("0x"))
         {
            l_chFilterChar = Convert.ToChar(Convert.ToInt16(a_data[2].Value, 16));
         }

         // All trailing filter characters are removed, so padding added by
         // ConvertFilterSequenceToRaw is undone.
         return a_data[0].Value.TrimEnd(new char[]{l_chFilterChar});
      }

      public static String ConvertFilterSequenceToRaw(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
      {
         char l_chFilterChar = a_data[2].Value[0];
         //Check Filter Char for HEX Value
         if(a_data[2].Value.ToLowerInvariant().StartsWith("0x"))
         {
            l_chFilterChar = Convert.ToChar(Convert.ToInt16(a_data[2].Value, 16));
         }

         //Expected length
         int l_nLength = a_data[1].intValue;

         // Pads up to the expected length only. "AB" with length 5 and '*' becomes "AB***", and
         // longer input is returned as is.
         if(a_data[0].Value.Length < l_nLength)
         {
            return a_data[0].Value + new String(l_chFilterChar,l_nLength - a_data[0].Value.Length);
         }
         else
         {
            return a_data[0].Value;            
         }
      }

      //*******************************

      public static String convertISO639_2ToNativeToProcessed(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
      {
         // Only three-letter codes are looked up. Any other length comes back unchanged.
         if(a_data[0].Value.Length != 3)
         {
            return a_data[0].Value;
         }
         CultureInfo l_cultureInfo = CISOSupport.getFromISO(a_data[0].Value);

         // When the lookup gives no culture, the code itself is shown, so unknown codes still
         // display.
         return (l_cultureInfo == null) ? a_data[0].Value : l_cultureInfo.NativeName;


      }

      public static String convertISO639_2ToNativeToRaw(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
      {
         // Only the processed direction exists, so any call to this method throws.
         throw new InvalidOperationException();
      }

      //**************************************************************************************
      //**************************************************************************************
      //**************************************************************************************
      public static String ConvertLinearFunctionToProcessed(IList<ITreeItem> a_data , IApplicationInfo a_applicationInfo)
      {
         // Processed = multiplicator × raw + offset, formatted with [1]. Raw 20 with multiplicator
         // 0.5 and offset -5 gives 5.
         double l_RawValue    = a_data[0].doubleValue;

         double l_fMultiplicator = a_data[2].doubleValue;
         double l_fOffset = a_data[3].doubleValue;

         l_RawValue = l_fMultiplicator * l_RawValue + l_fOffset;

         return String.Format(new CAnsiCFormatProvider(), "{0:" + a_data[1].Value + "}", l_RawValue);

      }

      public static String ConvertLinearFunctionToRaw(IList<ITreeItem> a_data , IApplicationInfo a_applicationInfo)
      {
         double l_ProcessedValue    = a_data[0].doubleValue;
         double l_fMultiplicator = a_data[2].doubleValue;
         double l_fOffset = a_data[3].doubleValue;

         // A zero multiplicator returns null, because the inverse divides by it.
         if(l_fMultiplicator == 0)
         {
            return null;
         }

         // Inverts the linear function: (5 - (-5)) / 0.5 = 20.
         l_ProcessedValue = (l_ProcessedValue - l_fOffset) / l_fMultiplicator;

         // "r" with invariant info yields text that parses back to the same double.
         return l_ProcessedValue.ToString("r", NumberFormatInfo.InvariantInfo);

      }

      //**************************************************************************************
      //**************************************************************************************

      public static String convertLinearFunctionDevToProcessed(IList<ITreeItem> a_data , IApplicationInfo a_applicationInfo)
      {
         // All parameters are integers. Multiplicator and offset are [2] and [3] divided by the
         // divisor in [4], and [1] gives the number of decimals.
         int l_nrawValue    = a_data[0].intValue;

         int l_multiplicate = a_data[2].intValue;
         int l_offset = a_data[3].intValue;

         int l_iFactor = a_data[4].intValue;

         // Float division, so a zero divisor gives infinity or NaN instead of throwing. With
         // [2]=5, [3]=-20 and [4]=10, the multiplicator is 0.5 and the offset is -2.
         float l_multiplicator = (float)l_multiplicate/(float)l_iFactor;
         float l_fOffset   = (float)l_offset /(float)l_iFactor;

         // Raw 30 gives 0.5 × 30 - 2 = 13, which formatValueWithDecimals with one decimal turns
         // into "13.0".
         float l_fValue       = l_multiplicator * l_nrawValue + l_fOffset;

         return formatValueWithDecimals(l_fValue,a_data[1].intValue);

      }

      public static String convertLinearFunctionDevToRaw(IList<ITreeItem> a_data , IApplicationInfo a_applicationInfo)
      {
         // Uses the same derived multiplicator and offset as convertLinearFunctionDevToProcessed,
         // so the two are inverses.
         float l_fProcessedValue    = (float)a_data[0].doubleValue;

         int l_multiplicate = a_data[2].intValue;
         int l_offset = a_data[3].intValue;

         int l_iFactor = a_data[4].intValue;

         float l_multiplicator = (float)l_multiplicate/(float)l_iFactor;
         float l_fOffset   = (float)l_offset /(float)l_iFactor;

         // Unlike ConvertLinearFunctionToRaw, a zero multiplicator returns an empty string here,
         // not null.
         if(l_multiplicator == 0)
         {
            return "";
         }

         // (13 + 2) / 0.5 = 30. convertFloatToInteger then rounds half away from zero to a whole
         // raw value.
         l_fProcessedValue = (l_fProcessedValue - l_fOffset) / l_multiplicator;

         return convertFloatToInteger(l_fProcessedValue).ToString();

      }

      //**************************************************************************************
      //**************************************************************************************
      //**************************************************************************************

      public static String ConvertScaleToProcessed(IList<ITreeItem> a_data , IApplicationInfo a_applicationInfo)
      {
         // Maps the raw range [2]..[3] linearly onto the processed range [4]..[5]. The bounds are
         // not clamped, so values outside the range extrapolate.
         String l_strInputValue = a_data[0].Value;
         String l_strOutputValueFormat = a_data[1].Value;

         double l_dRawMin = a_data[2].doubleValue;
         double l_dRawMax = a_data[3].doubleValue;
         double l_dProcessedMin = a_data[4].doubleValue;
         double l_dProcessedMax = a_data[5].doubleValue;

         double Valued = a_data[0].doubleValue;

         double l_dRawValue = Valued;

         // Equal raw bounds would divide by zero, so the input text is returned unchanged.
         if(l_dRawMax == l_dRawMin)
         {
            return a_data[0].Value;
         }

         // For raw 0..1000 mapped onto 0..100, raw 250 gives (250 - 0) × 100 / 1000 + 0 = 25.
         Valued = (l_dRawValue - l_dRawMin) * (l_dProcessedMax - l_dProcessedMin) / (l_dRawMax - l_dRawMin) + l_dProcessedMin;
         l_strInputValue = String.Format(new CAnsiCFormatProvider(), "{0:" + l_strOutputValueFormat + "}", Valued);
         return l_strInputValue;

      }



      public static String ConvertScaleToRaw(IList<ITreeItem> a_data , IApplicationInfo a_applicationInfo)
      {
         // Inverse of ConvertScaleToProcessed, using the same parameter positions. The format in
         // [1] is read but the output is written with "r".
         String l_strInputValue = a_data[0].Value;
         String l_strOutputValueFormat = a_data[1].Value;

         double l_dRawMin = a_data[2].doubleValue;
         double l_dRawMax = a_data[3].doubleValue;
         double l_dProcessedMin = a_data[4].doubleValue;
         double l_dProcessedMax = a_data[5].doubleValue;

         double Valued = a_data[0].doubleValue;

         double l_dRawValue = Valued;

         // Equal processed bounds would divide by zero, so the input is returned unchanged.
         if(l_dProcessedMax == l_dProcessedMin)
         {
            return a_data[0].Value;
         }

         // For the same ranges, 25 maps back to 25 × 1000 / 100 + 0 = 250.
         Valued = (l_dRawValue - l_dProcessedMin) * (l_dRawMax - l_dRawMin) / (l_dProcessedMax - l_dProcessedMin) + l_dRawMin;

         l_strInputValue = Valued.ToString("r", CultureInfo.InvariantCulture);

         return l_strInputValue;

      }
      //**************************************************************************************

      public static String convertScaleDevToProcessed(IList<ITreeItem> a_data , IApplicationInfo a_applicationInfo)
      {
         // Same linear mapping as ConvertScaleToProcessed, but [1] is a count of decimals passed
         // to formatValueWithDecimals instead of a format string.
         double l_dInMin = a_data[2].doubleValue;
         double l_dInMax = a_data[3].doubleValue;
         double l_dOutMin = a_data[4].doubleValue;
         double l_dOutMax = a_data[5].doubleValue;

         double l_dInputValue =  a_data[0].doubleValue;

         if(l_dInMax == l_dInMin)
         {
            return a_data[0].Value;
         }

         // For example, in 0..4095 mapped onto 0..100 with one decimal, raw 2048 gives about
         // 50.012, shown as "50.0".
         l_dInputValue = (l_dInputValue - l_dInMin) * (l_dOutMax - l_dOutMin) / (l_dInMax - l_dInMin) + l_dOutMin;

         return formatValueWithDecimals(l_dInputValue,a_data[1].intValue);

      }


      public static String convertScaleDevToRaw(IList<ITreeItem> a_data , IApplicationInfo a_applicationInfo)
      {
         // Inverse of convertScaleDevToProcessed with the same parameters. The result is rounded
         // to a whole number.
         double l_dInMin = a_data[2].doubleValue;
         double l_dInMax = a_data[3].doubleValue;
         double l_dOutMin = a_data[4].doubleValue;
         double l_dOutMax = a_data[5].doubleValue;

         double l_dInputValue =  a_data[0].doubleValue;

         // Equal output bounds would divide by zero, so the input is returned unchanged.
         if(l_dOutMax == l_dOutMin)
         {
            return a_data[0].Value;
         }

         l_dInputValue = (l_dInputValue - l_dOutMin) * (l_dInMax - l_dInMin) / (l_dOutMax - l_dOutMin) + l_dInMin;
         // Rounds half away from zero, so 2047.5 becomes 2048.
         return convertFloatToInteger(l_dInputValue).ToString();

      }
      //**************************************************************************************

      public static TConvertInResult ConvertSecondsToTimeToProcessed(IList<ITreeItem>  a_data , IApplicationInfo a_applicationInfo)
      {
         // Empty input gives an empty result and skips all parsing.
         if(a_data[0].Value == "")
         {
            return new TConvertInResult("");
         }

         //default divisor is "1"
         long l_divisor = 1;
         //if the divisor is given use it instead
         if(a_data.Count == 2)
         {
            // The divisor is used only when the list has exactly two items. A zero divisor makes
            // the long division below throw.
            l_divisor = a_data[1].intValue;
         }
         //apply divisor
         long l_lSeconds   = ((long)a_data[0].doubleValue)/l_divisor;
         //TimeSpan contains milliseconds as "/10000"
         TimeSpan l_timeSpan = new TimeSpan(l_lSeconds*10000*1000);

         //number of decimal places
         int l_nPlaces = (int)Math.Floor(Math.Log10(l_divisor));

         return new TConvertInResult()
         {
            Value			 = l_timeSpan.ToString(),
            decimalPlaces = (byte)l_nPlaces,
            iconIndex     = -1,
            convertedValue= l_lSeconds
         };

      }

      public static String ConvertSecondsToTimeToRaw(IList<ITreeItem>  a_data , IApplicationInfo a_applicationInfo)
      {
         // Empty input gives an empty string, mirroring ConvertSecondsToTimeToProcessed.
         if(a_data[0].Value == "")
         {
            return "";
         }

         //default divisor is "1"
         long l_divisor = 1;
         //if the divisor is given use it instead
         if(a_data.Count == 2)
         {
            l_divisor = a_data[1].intValue;
         }
         //parse to timespan
         TimeSpan l_timeSpan = TimeSpan.Parse(a_data[0].Value);
         //convert to seconds
         long l_seconds = (long)l_timeSpan.TotalSeconds;
         //apply divisor
         l_seconds = l_seconds * l_divisor;

         return l_seconds.ToString();
      }

      public static String convertSSPSerialNumberToProcessed(IList<ITreeItem> a_data , IApplicationInfo a_applicationInfo)
      {
         // Negative serial numbers display as empty text. The ToRaw direction stores empty text as
         // -1.
         if(a_data[0].intValue < 0)
         {
            return "";
         }
         
         // Pads to at least six digits, so 42 becomes "000042". Longer numbers keep all their
         // digits.
         return a_data[0].intValue.ToString("000000");
      }

      public static String convertSSPSerialNumberToRaw(IList<ITreeItem> a_data , IApplicationInfo a_applicationInfo)
      {
         // Empty text maps to "-1", which ToProcessed turns back into an empty string.
         if(a_data[0].Value == "")
         {
            return "-1";
         }
         else
         {
            return a_data[0].intValue.ToString();
         }
      }

      public static String ConvertStatusBytesToProcessed(IList<ITreeItem> a_data , IApplicationInfo a_applicationInfo)
      {
         // Builds a semicolon-separated list of codes from a table in an XML file. The file is
         // named by [2] within the folder path [1] under the module directory and is read on every
         // call. Rows are sorted by ID. Each row's BitMask, written as hex with "0x" or as
         // decimal, selects its Code.
         int l_nInputValue = a_data[0].intValue;
         //get Module path from CoreObject
         String l_strModulePath = a_applicationInfo.getAdditionalValue("ModuleDirectory") as String;
         //Picks.con folder
         String l_strFileName = a_data[1].Value;
         //Table Name
         String l_strTableName = a_data[2].Value;
         //output value as CSV
         String l_strReturn = "";
         //Dataset to read the picks.con
         CTurboDataSet l_dataset = new CTurboDataSet();
         //read the picks.con
         l_dataset.readXml(Path.Combine(l_strModulePath, l_strFileName));
         //get table
         CTurboDataTable l_turboDataTable	= l_dataset.getTable(l_strTableName);
         //sort the table
         l_turboDataTable.sort("ID");
         //iterate
         for(int i=0; i < l_turboDataTable.rowCount; i++)
         {
            String[] row = l_turboDataTable.getRow(i);
               
            String l_strBitMask = row[l_turboDataTable.indexOfColumn("BitMask")];
            int l_nBitMask = 0;
            // Lower-casing is only for the prefix test. Substring(2) removes the "0x" before the
            // base-16 parse.
            if(l_strBitMask.ToLowerInvariant().StartsWith("0x"))
            {
               l_nBitMask = Convert.ToInt32(l_strBitMask.Substring(2),16);
            }
            else
            {
               l_nBitMask = Int32.Parse(l_strBitMask);
            }

            String l_strCode = row[l_turboDataTable.indexOfColumn("Code")];

            //if bitmask x0 and l_nInputValue is 0 then we have norm value.
            if(l_nBitMask != 0)
            {
               // All bits of the mask must be set. With masks 0x01 "A" and 0x04 "B", input 5 gives
               // "A;B", while mask 0x06 against input 4 does not match.
               if((l_nInputValue & l_nBitMask) == l_nBitMask)
               {
                  if(l_strReturn != "")
                  {
                     l_strReturn += ";";
                  }
                  l_strReturn += l_strCode;
               }
            }
            else
            {
               if(l_nInputValue == 0)
               {
                  // A zero mask row applies only when the input is 0. It replaces the output
                  // instead of appending to it.
                  l_strReturn = l_strCode;
               }
            }
         }
         return l_strReturn;
      }

      public static String ConvertStatusBytesToRaw(IList<ITreeItem> a_data , IApplicationInfo a_applicationInfo)
      {
         // Status codes are passed through unchanged in the raw direction.
         return a_data[0].Value;
      }

      public static String ConvertStatusToProcessed(IList<ITreeItem> a_data , IApplicationInfo a_applicationInfo)
      {
         //Read Value
         UInt32 l_ValueRaw,l_ValueBitmask;
         // Only a lowercase "0x" prefix selects hex. Any other non-empty text is parsed as
         // decimal, and empty text counts as 0.
         if(a_data[0].Value.StartsWith("0x"))
         {
            l_ValueRaw = Convert.ToUInt32(a_data[0].Value.Substring(2),16);
         }
         else if(a_data[0].Value.Length > 0)
         {
            l_ValueRaw = Convert.ToUInt32(a_data[0].Value,10);
         }
         else
         {
            l_ValueRaw = 0;
         }

         // The bitmask in [1] is parsed with the same rules as the value.
         if(a_data[1].Value.StartsWith("0x"))
         {
            l_ValueBitmask = Convert.ToUInt32(a_data[1].Value.Substring(2),16);
         }
         else if (a_data[1].Value.Length >0)
         {
            l_ValueBitmask = Convert.ToUInt32(a_data[1].Value,10);
         }
         else
         {
            l_ValueBitmask = 0;
         }

         //Compare: if status is RW 0, else 1.
         if((l_ValueRaw & l_ValueBitmask) == 0)
         {
            return a_data[2].Value;
         }
         else
         {
            return a_data[3].Value;
         }
         
      }

      public static String ConvertStatusToRaw(IList<ITreeItem> a_data , IApplicationInfo a_applicationInfo)
      {
         // Returns an empty string without reading a_data.
         return "";
      }
      //**************************************************************************************
      //#NOTRANSLATE#
      public static TConvertInResult ConvertSubstractExtendExToProcessed(IList<ITreeItem> a_data , IApplicationInfo a_applicationInfo)
      {
         #region build dataField array

         // Items 0 to 8 form the parameter list for ConvertSubstractExtendToProcessed. Item 0 plus
         // items 9 onward form the list for ConvertValueExFieldIconToProcessed (value, format,
         // factor, range count, ranges). A list with fewer than nine items fails in the first
         // loop.
         List<ITreeItem> l_arrayDataField1 = new List<ITreeItem>();
         List<ITreeItem> l_arrayDataField2 = new List<ITreeItem>();


         for(int i =0 ; i< 9;i++)
         {
            l_arrayDataField1.Add(a_data[i]);
         }

         l_arrayDataField2.Add(a_data[0]);
         for(int i=9; i < a_data.Count; i++)
         {
            l_arrayDataField2.Add(a_data[i]);
         }

         #endregion

         TConvertInResult l_conversionResult1 = new TConvertInResult(ConvertSubstractExtendToProcessed(l_arrayDataField1,a_applicationInfo));
         // The text differs from the input only when the raw value fell into the substract or
         // extend band, and only then is the first field's text kept.
         bool l_bIconFromField1 = l_conversionResult1.Value != a_data[0].Value;
         TConvertInResult l_conversionResult2 = new TConvertInResult(ConvertValueExFieldIconToProcessed(l_arrayDataField2,a_applicationInfo));


         // Field 1's text is combined with field 2's icon only if a range gave an icon. Otherwise
         // the whole second result is returned, even when field 1 changed the text.
         if(l_conversionResult2.iconIndex >= 0)
         {
            if(l_bIconFromField1)
            {
               return new TConvertInResult(l_conversionResult1.Value){iconIndex = l_conversionResult2.iconIndex};
            }
         }

         return l_conversionResult2;
      }
      //**************************************************************************************

      public static String ConvertSubstractExtendExToRaw(IList<ITreeItem> a_data , IApplicationInfo a_applicationInfo)
      {
         // Only the processed direction is supported, so any call throws.
         throw new NotSupportedException();
      }

      //**************************************************************************************
      //#NOTRANSLATE#
      public static String ConvertSubstractExtendToProcessed(IList<ITreeItem> a_data , IApplicationInfo a_applicationInfo)
      {
         // The input text is returned unchanged unless the raw value falls into one of two bands.
         // When both bands match, the extend band is applied last and wins.
         String l_strInputValue = a_data[0].Value;

         String l_strFormat = a_data[1].Value;

         double l_fFat  = a_data[2].doubleValue;         //set to 1 if not necessary
         double l_dRawMin  = a_data[3].doubleValue;
         double l_dRawMinSubstract = a_data[4].doubleValue;      //set to 0 if not necessary
         double l_dRawMaxSubstract = a_data[5].doubleValue;      //set to 0 if not necessary
         double l_dRawMax  = a_data[6].doubleValue;
         double l_dRawMinExtend = a_data[7].doubleValue;         //set to 0 if not necessary
         double l_dRawMaxExtend = a_data[8].doubleValue;         //set to 0 if not necessary

         double l_dRawValue = a_data[0].doubleValue;

         // Substract band: minSub - maxSub ≤ raw ≤ minSub, inclusive. With minSub 0, maxSub 10 and
         // raw -3, the value is 3 - 10 = -7 before the factor is applied.
         if((l_dRawMinSubstract - l_dRawMaxSubstract <= l_dRawValue) && (l_dRawValue <= l_dRawMinSubstract))
         {
            double l_fValue = -l_dRawValue - l_dRawMaxSubstract;
            l_strInputValue = String.Format(new CAnsiCFormatProvider(), "{0:" + l_strFormat + "}", l_fValue * l_fFat);
         }

         // Extend band: minExt < raw < minExt + maxExt, exclusive. With minExt 100, maxExt 50 and
         // raw 120, the value is 70.
         if((l_dRawMinExtend < l_dRawValue) && (l_dRawValue < l_dRawMinExtend + l_dRawMaxExtend))
         {
            double l_fValue = l_dRawValue - l_dRawMaxExtend;
            l_strInputValue = String.Format(new CAnsiCFormatProvider(), "{0:" + l_strFormat + "}", l_fValue * l_fFat);
         }

         return l_strInputValue;
      }
      //**************************************************************************************

      //#NOTRANSLATE#
      public static String ConvertSubstractExtendToRaw(IList<ITreeItem> a_data , IApplicationInfo a_applicationInfo)
      {
         // Inverse of ConvertSubstractExtendToProcessed. Here the bands are chosen by [3] and [6]
         // instead of the substract and extend limits.
         String l_strInputValue = a_data[0].Value;

         String l_strFormat = a_data[1].Value;

         double l_fFat  = a_data[2].doubleValue;        //set to 1 if not necessary
         double l_dRawMin =  a_data[3].doubleValue;
         double l_dRawMinSubstract = a_data[4].doubleValue;      //set to 0 if not necessary
         double l_dRawMaxSubstract = a_data[5].doubleValue;      //set to 0 if not necessary
         double l_dRawMax = a_data[6].doubleValue;
         double l_dRawMinExtend = a_data[7].doubleValue;         //set to 0 if not necessary
         double l_dRawMaxExtend = a_data[8].doubleValue;         //set to 0 if not necessary

         // A zero factor would divide by zero, so the input text is returned unchanged.
         if(l_fFat == 0)
         {
            return a_data[0].Value;
         }
         
         double l_dRawValue = a_data[0].doubleValue;

         // Below [3]: -(-7) - 10 = -3 with factor 1, undoing the substract example.
         if(l_dRawValue < l_dRawMin)
         {
            double l_fValue = -l_dRawValue - l_dRawMaxSubstract;
            l_strInputValue = (l_fValue/l_fFat).ToString("r",CultureInfo.InvariantCulture);
         }

         // Above [6]: 70 + 50 = 120, undoing the extend example. Values between [3] and [6] are
         // returned as the typed text.
         if(l_dRawValue > l_dRawMax)
         {
            double l_fValue = l_dRawValue + l_dRawMaxExtend;
            l_strInputValue = (l_fValue/l_fFat).ToString("r",CultureInfo.InvariantCulture);
         }
         return l_strInputValue;
      }
      //**************************************************************************************

      public static String ConvertUnixTimeToTimeToProcessed(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
      {
         // Empty input gives an empty string without parsing.
         if(a_data[0].Value == "")
         {
            return "";
         }
         // The epoch has Unspecified kind, and ToLocalTime treats that kind as UTC, so the seconds
         // are counted from 1970-01-01 UTC and shown in local time.
         DateTime l_dateTime = new DateTime(1970,1,1,0,0,0,0);
         l_dateTime = l_dateTime.AddSeconds(a_data[0].intValue).ToLocalTime();

         // The invariant culture gives the form "MM/dd/yyyy HH:mm:ss".
         return l_dateTime.ToString(CultureInfo.InvariantCulture);
      }

      public static String ConvertUnixTimeToTimeToRaw(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
      {
         // Empty input gives an empty string, mirroring ConvertUnixTimeToTimeToProcessed.
         if(a_data[0].Value == "")
         {
            return "";
         }
         
         // Parsed with the invariant culture, matching the form written by
         // ConvertUnixTimeToTimeToProcessed.
         DateTime l_time =  DateTime.Parse(a_data[0].Value,CultureInfo.InvariantCulture);
         return ((l_time - new DateTime(1970,1,1,0,0,0,0)).TotalSeconds).ToString();
      }

      //**************************************************************************************
      public static TConvertInResult ConvertValueExFieldIconToProcessed(IList<ITreeItem> a_data , IApplicationInfo a_applicationInfo)
      {
         // Layout: [0] value, [1] format, [2] factor, [3] range count, then four items per range:
         // min, max, text, icon. With no matching range, the icon stays -1.
         String l_strInputValue = a_data[0].Value;
         int l_nIconIndex = -1;
         //Format
         String l_strFormat = a_data[1].Value;

         double l_fFactor    = a_data[2].doubleValue; 
         //number of ranges
         int numberOfranges = a_data[3].intValue;

         // Ranges are compared with this unscaled value. Only the display text uses the factor.
         double l_dRawValue = a_data[0].doubleValue;

         //Format
         l_strInputValue = String.Format(new CAnsiCFormatProvider(), "{0:" + l_strFormat + "}", l_dRawValue * l_fFactor);

         // The first range starts right after the count. Each range takes four items.
         int l_nPositionForRangeInformation = 4;
         //Check each range
         for(int l_nRange = 1; l_nRange <= numberOfranges; l_nRange++)
         {
            double l_dMin  =  a_data[l_nPositionForRangeInformation].doubleValue;
            l_nPositionForRangeInformation ++;
            
            double l_dMax  =  a_data[l_nPositionForRangeInformation].doubleValue;
            l_nPositionForRangeInformation ++;

            String l_sValueForThisRange  =  a_data[l_nPositionForRangeInformation].Value;
            l_nPositionForRangeInformation ++;

            int l_nIconnumberForThisrange  =  a_data[l_nPositionForRangeInformation].intValue;
            l_nPositionForRangeInformation ++;

            // Both bounds are inclusive and the first matching range wins. With raw 12, factor 0.1
            // and range (10, 20, "", 3), the result is the formatted 1.2 with icon 3.
            if((l_dRawValue >= l_dMin) && (l_dRawValue <= l_dMax))
            {
               // A blank range text keeps the formatted number but still takes the range's icon.
               if(l_sValueForThisRange == "")
               {
                  l_sValueForThisRange = l_strInputValue;
               }

               l_nIconIndex = l_nIconnumberForThisrange;
               l_strInputValue = l_sValueForThisRange;
               break;
            }
         }

         return new TConvertInResult(l_strInputValue){iconIndex = l_nIconIndex};
      }
      //**************************************************************************************

      //#NOTRANSLATE#
      public static String ConvertValueExFieldIconToRaw(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
      {
         // Inverse of ConvertValueExFieldIconToProcessed. Displayed text that matches a range maps
         // to that range's midpoint; otherwise the number is divided by the factor.
         String l_strInputValue = a_data[0].Value;
         String l_strFormat = a_data[1].Value;
         double l_fFactor = a_data[2].doubleValue;
         //number of ranges
         int numberOfranges = a_data[3].intValue;

         // A zero factor returns null because of the division below.
         if(l_fFactor == 0)
         {
            return null;
         }
         
         //default value
         double l_dRawValue = (a_data[0].doubleValue)/l_fFactor;
         
         int l_nPositionForRangeInformation = 4;

         for(int l_nRange = 1; l_nRange <= numberOfranges ; l_nRange++)
         {
            double l_dMin  =  a_data[l_nPositionForRangeInformation].doubleValue;
            l_nPositionForRangeInformation ++;
            
            double l_dMax  =  a_data[l_nPositionForRangeInformation].doubleValue;
            l_nPositionForRangeInformation ++;

            String l_sValueForThisRange  =  a_data[l_nPositionForRangeInformation].Value;
            l_nPositionForRangeInformation ++;

            int l_nIconnumberForThisrange  =  a_data[l_nPositionForRangeInformation].intValue;
            l_nPositionForRangeInformation ++;


            // Blank range texts never match. Every range is checked, so the last matching one sets
            // the value. For example, range (10, 20, "High") turns "High" into 15. The icon item
            // is read but plays no part.
            if((l_sValueForThisRange.Length !=0) && (l_strInputValue == l_sValueForThisRange))
            {
               l_dRawValue = (l_dMin+l_dMax)/2;
            }


         }

         l_strInputValue=l_dRawValue.ToString("r",CultureInfo.InvariantCulture);

         return l_strInputValue;
      }
      //**************************************************************************************

      //#NOTRANSLATE#
      public static TConvertInResult convertValueExFieldWithStatusIconToProcessed(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
      {
         // Layout: [0] value, [1] status, [2] format, [3] factor, [4] value-range count, then
         // (min, max, text) triples, then a status-range count and (min, max, icon) triples.
         int l_nPos = 0;
         //rawValue
         double l_dRawValue   = a_data[l_nPos].doubleValue;
         l_nPos ++;
         //raw status
         double l_dRawStatus  = a_data[l_nPos].doubleValue;
         l_nPos ++;
         //output format
         String l_sFormat     = a_data[l_nPos].Value;
         l_nPos ++;
         //faktor
         double l_fFactor     = a_data[l_nPos].doubleValue;
         l_nPos ++;
         //result
         TConvertInResult l_result = new TConvertInResult(l_fFactor * l_dRawValue,l_sFormat,-1);

         //number of ranges
         int l_nrOfRanges  = a_data[l_nPos].intValue;
         l_nPos ++;
         for(int l_nRange=0; l_nRange < l_nrOfRanges; l_nRange++)
         {
            //min
            double l_dMin = a_data[l_nPos].doubleValue;
            l_nPos ++;
            //max
            double l_dMax = a_data[l_nPos].doubleValue;
            l_nPos ++;
            //value
            String l_sValue = a_data[l_nPos].Value;
            l_nPos ++;

            // Inclusive bounds on the unscaled value. The first matching range replaces the text.
            if((l_dRawValue>=l_dMin) && (l_dRawValue<=l_dMax))
            {
               l_result.Value = l_sValue;
               break;
            }
         }

         //number of status ranges
         int l_nrOfStatusRanges = a_data[l_nPos].intValue;
         l_nPos ++;
         for(int l_nRange=0; l_nRange < l_nrOfStatusRanges; l_nRange++)
         {
            //min
            double l_dMin     = a_data[l_nPos].doubleValue;
            l_nPos ++;
            //max
            double l_dMax     = a_data[l_nPos].doubleValue;
            l_nPos ++;
            //Icon Nr
            int l_nIconIndex  = a_data[l_nPos].intValue;
            l_nPos ++;

            // Inclusive bounds on the raw status. The first matching range sets the icon.
            if((l_dRawStatus>=l_dMin) && (l_dRawStatus<=l_dMax))
            {
               l_result.iconIndex = l_nIconIndex;
               break;
            }
         }
         return l_result;
      }

      //#NOTRANSLATE#
      public static String convertValueExFieldWithStatusIconToRaw(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
      {
         // Only the processed direction exists, so any call throws.
         throw new InvalidOperationException();
      }

      //**************************************************************************************
      //#NOTRANSLATE#
      public static TConvertInResult ConvertValueExIconToProcessed(IList<ITreeItem> a_data , IApplicationInfo a_applicationInfo)
      {
         // Layout: [0] value, [1] format, [2] factor, [3] count, then (raw value, text, icon)
         // triples starting at index 4.
         String l_strInputValue = a_data[0].Value;

         String l_strFormat = a_data[1].Value;

         double l_fFactor    = a_data[2].doubleValue; 

         int numberOfRanges = a_data[3].intValue;

         double l_fRawValue = a_data[0].doubleValue;
         
         
         for(int l_nRange = 0; l_nRange < numberOfRanges ; l_nRange++)
         {
            double l_dRawValueRange =  a_data[4+ l_nRange * 3].doubleValue;
            
            String l_sValueForThisRange  = a_data[5+ l_nRange * 3].Value;

            int l_nIconnumberForThisrange  =  a_data[6+ l_nRange * 3].intValue;


            // Exact match within 1e-7 on the unscaled value returns the first matching triple at
            // once. Raw 255 with (255, "Error", 2) gives "Error" with icon 2.
            if(Math.Abs(l_fRawValue - l_dRawValueRange)<0.0000001)
            {
               return new TConvertInResult(l_sValueForThisRange){iconIndex = l_nIconnumberForThisrange};
            }
         }
         
         // With no match, the result is the scaled value with the format and icon -1.
         return new TConvertInResult(l_fFactor * l_fRawValue,l_strFormat,-1);
      }
      //**************************************************************************************

      //#NOTRANSLATE#
      public static String ConvertValueExIconToRaw(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
      {
         // Inverse of ConvertValueExIconToProcessed. Only the text is matched; icons are ignored.
         String l_strInputValue = a_data[0].Value;
         double l_fFactor = a_data[2].doubleValue;
         int numberOfRanges = a_data[3].intValue;

         // A zero factor returns null because the default divides by it.
         if(l_fFactor == 0)
         {
            return null;
         }
         
         //default
         double l_fRawValue = (a_data[0].doubleValue) / l_fFactor;
         
         for(int l_nRange = 0; l_nRange < numberOfRanges; l_nRange++)
         {
            double l_dRawValueRange =  a_data[4+ l_nRange * 3].doubleValue;
            
            String l_sValueForThisRange  = a_data[5+ l_nRange * 3].Value;


            // Exact text equality. Every triple is checked, so the last match sets the raw value.
            if(l_strInputValue == l_sValueForThisRange)
            {
               l_fRawValue = l_dRawValueRange;
            }


         }

         // Round-trip "r" output in invariant culture.
         l_strInputValue = l_fRawValue.ToString("r",CultureInfo.InvariantCulture);

         return l_strInputValue;
      }

      //#NOTRANSLATE#
      public static TConvertInResult ConvertValueExIconCondToProcessed(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
      {
         /*
            [0] LongInputValue
            [1] Format
            [2] Factor

            [3] NumberOfValues
            [4] ActionValue1
            [5] ActionValue2
            [6] ActionValue3
            [7] NumberOfExpressions
            [8] ExpressionValue1
            [9]      ValueIfTrue1
            [10]     IconIfTrue1

            [11] ... other Expressions

            [..] ... other Values

         */

         String l_strFormat = a_data[1].Value;
         // Factor and format are used only for the fallback result when no expression matches.
         double l_fFactor    = a_data[2].doubleValue;


   

         int l_nPosition = 3;
         double l_fRawValue = a_data[0].doubleValue;

         int l_nNumberOfValues = a_data[l_nPosition].intValue;
         l_nPosition++;

         // Each section is active only when its own register value lies within its two bounds,
         // inclusive. Only then are its expression triples compared with the raw value.
         for(int l_nValue = 0; l_nValue < l_nNumberOfValues ; l_nValue++)
         {
            //reset the value read by Action
            double l_readFromRegisterValue      = a_data[l_nPosition].doubleValue;
            l_nPosition++;

            //Defines read from Register and condition value
            double l_conditionValue1            = a_data[l_nPosition].doubleValue;
            l_nPosition++;

            //Defines read from Register and condition value
            double l_conditionValue2            = a_data[l_nPosition].doubleValue;
            l_nPosition++;

            //number of expressions/conditions with a value
            int l_numberOfExpressions           = a_data[l_nPosition].intValue;
            //jump to next position in the array
            l_nPosition++;


            //does condition on registervalue match?
            if(l_readFromRegisterValue >= l_conditionValue1 && l_readFromRegisterValue <= l_conditionValue2)
            {
               //Do we have conditions, that match the scaled RawValue?
               for(int l_nIconRange = 0; l_nIconRange < l_numberOfExpressions; l_nIconRange ++)
               {
                  //Expression will never be used with int16 register data.
                  double  l_dRawValueRange =  a_data[l_nPosition].doubleValue;
                 
                  l_nPosition ++;

                  //Value to show instead of rawValue * factor
                  String l_sValueForThisRange  = a_data[l_nPosition].Value;
                  
                  l_nPosition ++;

                  //IconIndex to show instead of -1
                  int l_nIconnumberForThisrange  =  a_data[l_nPosition].intValue;

                  l_nPosition ++;

                  // The first expression that matches within 1e-7 ends the whole search.
                  if(Math.Abs(l_fRawValue - l_dRawValueRange)<0.0000001)
                  {
                     return new TConvertInResult(l_sValueForThisRange){iconIndex = l_nIconnumberForThisrange};
                  }

               }
            }
            else
            {
               //since the set of expressions will not be read, we have to increment the position pointer to the next value
               //0 1 2 3 << Indexes
               //E V I a 
               l_nPosition = l_nPosition + l_numberOfExpressions * 3;
            }
         }

         // No active section matched, so the scaled value with icon -1 is returned.
         return new TConvertInResult(l_fFactor * l_fRawValue,l_strFormat,-1);

      }


      //#NOTRANSLATE#
      public static String ConvertValueExIconCondToRaw(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
      {
         // Only the processed direction is supported, so any call throws.
         throw new NotSupportedException();
      }
      //**************************************************************************************

      //#NOTRANSLATE#
      public static TConvertInResult convertValueWithConditionToProcessed(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
      {
         /*
         [0] LongInputValue
         [1] Decimals
         [2] DataTypeSize

         [3] NumberOfValues
         [4] ConditionValue
         [5] Min
         [6] Max
         [7] NumberOfResults
         [8] Value
         [9] Text
         [10] Icon

         [11] Text
         [12] Icon  => default

         [13] ->  others

      */
      int l_nPosition = 0;

      //get raw value
      double l_fRawValue = a_data[l_nPosition].doubleValue;
      // The raw value is only compared with exact match values. It is scaled only in the final
      // fallback.
      l_nPosition ++;

      // Becomes 10^-n by repeated division, so [1]=2 gives 0.01. A count of zero or less leaves
      // 1.0.
      double l_nDecimals = 1.0;
      {
         int l_nDecimals_ori = a_data[l_nPosition].intValue;
         l_nPosition ++;
         for(int i=0; i<l_nDecimals_ori; i++)
         {
            l_nDecimals /= 10;
         }
      }
      // Passed unchanged as a byte into the fallback result at the end.
      int l_nDataTypeSize = a_data[l_nPosition].intValue;
      l_nPosition ++;
      //Get number of value-sections
      int l_nNumberOfValues = a_data[l_nPosition].intValue;
      l_nPosition ++;
      
      // Each section holds: condition, min, max, count, then count (value, text, icon) triples,
      // then a default text and icon.
      for(int l_nValue = 0; l_nValue < l_nNumberOfValues ; l_nValue++)
      {
         //Defines read from Register and condition value
         double l_dCondition            = a_data[l_nPosition].doubleValue;
         l_nPosition ++;
         double l_fRawValueLimitMin     = a_data[l_nPosition].doubleValue;
         l_nPosition ++;
         double l_fRawValueLimitMax     = a_data[l_nPosition].doubleValue;
         l_nPosition ++;

         //number of values/results in this value-section
         int l_numberValueIf            = a_data[l_nPosition].intValue;
         l_nPosition ++;
         
         //During action, The hitting section is found
         if((l_fRawValueLimitMin      <= l_dCondition) 
            &&(l_fRawValueLimitMax      >= l_dCondition))
         {
            //Search for __Match__ in this section.
            for(int l_nIconRange = 0 ; l_nIconRange < l_numberValueIf; l_nIconRange ++)
            {
               //Expression will never be used with int16 register data.
               double  l_dRawValueRange   =  a_data[l_nPosition].doubleValue;
               l_nPosition ++;
               //Value to show instead of rawValue * factor
               String l_sValueForThisRange = a_data[l_nPosition].Value;
               l_nPosition ++;
               //IconIndex to show instead of -1
               int l_nIconnumberForThisrange = a_data[l_nPosition].intValue;
               l_nPosition ++;

               // A match within 1e-7 against the unscaled raw value returns that triple's text and
               // icon.
               if(Math.Abs(l_fRawValue - l_dRawValueRange)<0.0000001)
               {
                  //Match inside this section.
                  return new TConvertInResult(l_sValueForThisRange){iconIndex= l_nIconnumberForThisrange};
               }
               
            }
            
            //not found in this section.
            return new TConvertInResult(a_data[l_nPosition].Value){iconIndex= a_data[l_nPosition+1].intValue};
         }
         else
         {
            //another value than the condition is in our result set.
            //3*l_numberValueIf + 2
            //skip to next
            l_nPosition = l_nPosition + 3*l_numberValueIf + 2;
         }
      }
      //nothing found to convert -> return scaled raw value.
      return new TConvertInResult(l_nDecimals * l_fRawValue,(byte)l_nDataTypeSize,-1);
      }

      //#NOTRANSLATE#
      public static String convertValueWithConditionToRaw(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
      {
         // Only reverses the decimal scaling. Condition texts are not mapped back to values.
         int l_nPosition = 0;
         //get raw value
         String l_strRawTxt = a_data[l_nPosition].Value;
         l_nPosition ++;
         double l_fRawValue;
         // A comma is turned into a dot before the invariant parse, so "3,5" reads as 3.5.
         // Unparsable text throws FormatException.
         if(!double.TryParse(l_strRawTxt.Replace(',','.'),NumberStyles.Float,CultureInfo.InvariantCulture,out l_fRawValue))
         {
            throw new FormatException();
         }
         double l_nDecimals = 1.0;
         {
            int l_nDecimals_ori = a_data[l_nPosition].intValue;
            l_nPosition ++;
            for(int i=0; i<l_nDecimals_ori; i++)
            {
               l_nDecimals /= 10;
            }
         }
         // Dividing by 10^-n restores the unscaled number. The "r" output can show float rounding
         // of the decimal step.
         l_fRawValue /= l_nDecimals;
         return l_fRawValue.ToString("r",CultureInfo.InvariantCulture);


      }
      //**************************************************************************************

      //#NOTRANSLATE#
      public static String ConvertValueExToProcessed(IList<ITreeItem> a_data , IApplicationInfo a_applicationInfo)
      {
         // Layout: [0] value, [1] format, [2] factor, [3] count, then (raw value, text) pairs
         // starting at 4.
         String l_strInputValue = a_data[0].Value;

         String l_strFormat = a_data[1].Value;

         double l_fFactor    = a_data[2].doubleValue; 

         int numberOfRanges = a_data[3].intValue;

         double l_fRawValue = a_data[0].doubleValue;

         l_strInputValue = String.Format(new CAnsiCFormatProvider(), "{0:" + l_strFormat + "}", l_fRawValue*l_fFactor);
         
         
         for(int l_nRange = 0; l_nRange < numberOfRanges ; l_nRange++)
         {
            double l_dRawValueRange =  a_data[4+ l_nRange * 2].doubleValue;
            
            String l_sValueForThisRange  = a_data[5+ l_nRange * 2].Value;

            // Every pair is checked against the unscaled raw value, so when several match, the
            // last pair's text replaces the formatted number.
            if(Math.Abs(l_fRawValue - l_dRawValueRange)<0.0000001)
            {
               l_strInputValue = l_sValueForThisRange;
            }
         }
         return l_strInputValue;
      }
      //**************************************************************************************

      //#NOTRANSLATE#
      public static String ConvertValueExToRaw(IList<ITreeItem> a_data , IApplicationInfo a_applicationInfo)
      {
         // Inverse of ConvertValueExToProcessed. A text matching a pair gives its raw value;
         // anything else is divided by the factor.
         String l_strInputValue = a_data[0].Value;
         String l_strFormat = a_data[1].Value;
         double l_fFactor = a_data[2].doubleValue;
         int numberOfRanges = a_data[3].intValue;

         // A zero factor returns null because the default divides by it.
         if(l_fFactor == 0)
         {
            return null;
         }
         
         //default
         double l_fRawValue = (a_data[0].doubleValue)/l_fFactor;
         
         for(int l_nRange = 0; l_nRange < numberOfRanges ; l_nRange++)
         {
            double l_dRawValueRange =  a_data[4+ l_nRange * 2].doubleValue;
            
            String l_sValueForThisRange  = a_data[5+ l_nRange * 2].Value;

            // Exact text match. The last matching pair wins.
            if(l_strInputValue == l_sValueForThisRange)
            {
               l_fRawValue = l_dRawValueRange;
            }
         }
         
         l_strInputValue = l_fRawValue.ToString("r",CultureInfo.InvariantCulture);

         return l_strInputValue;
      }
      //**************************************************************************************

      public static String convertVersionNumberToProcessed(IList<ITreeItem> a_data , IApplicationInfo a_applicationInfo)
      {
         // Pads the input with zeros to [1] digits. Each later item is a group width counted from
         // the right, and a dot is inserted before that group.
         String l_numberRaw = a_data[0].Value;
         int l_numberOfNormDigits = a_data[1].intValue;

         while (l_numberRaw.Length < l_numberOfNormDigits)
            l_numberRaw = "0" + l_numberRaw;

         // Dots are inserted to the right of the next position, so the position stays valid.
         // "10203" with 6 digits and widths 2, 2 becomes "010203", then "0102.03", then
         // "01.02.03". Widths summing past the length make Insert throw.
         int position = l_numberRaw.Length;
         for (int i = 2; i < a_data.Count; i++)
         {
             position -= a_data[i].intValue;
             l_numberRaw = l_numberRaw.Insert(position, ".");
         }

         return l_numberRaw;

      }

      public static String convertVersionNumberToRaw(IList<ITreeItem> a_data , IApplicationInfo a_applicationInfo)
      {
         // Only the processed direction exists, so any call throws.
         throw new InvalidOperationException();
      }
      //**************************************************************************************

      //#NOTRANSLATE#
      static public String convertMACAddressToProcessed(IList<ITreeItem> a_data , IApplicationInfo a_applicationInfo)
      {
               String l_fullAdress = "";
               // Joins two-character groups with '-' and upper-cases them. "001a2b" gives
               // "00-1A-2B", and an odd trailing character is dropped.
               for(int i= 0; i< a_data[0].Value.Length/2; i++)
               {
                  if(l_fullAdress != "")
                  {   
                     l_fullAdress += "-";
                  }
                  l_fullAdress += a_data[0].Value.Substring(i*2,2);
               }
               return l_fullAdress.ToUpperInvariant();
      }
      //**************************************************************************************

//#NOTRANSLATE#
      static public String convertMACAddressToRaw(IList<ITreeItem> a_data , IApplicationInfo a_applicationInfo)
      {
               // Removes both '-' and ':' separators, so either notation yields the plain digits.
               // Case is kept.
               return a_data[0].Value.Replace("-","").Replace(":","");
      }
      //**************************************************************************************

      //#NOTRANSLATE#
      static public String convertWithLeadingSignToProcessed(IList<ITreeItem> a_data , IApplicationInfo a_applicationInfo)
      {
         // Left-pads with the text in [2] (default "0") until the length reaches [1]. Without [1],
         // the target is the input's own length, so nothing changes.
         String l_fullNumber = a_data[0].Value;

         int l_digits = l_fullNumber.Length;

         if(a_data.Count >1)
         {
            l_digits = a_data[1].intValue;   
         }

         String l_leadingSign = "0";
         if(a_data.Count >2)
         {
            l_leadingSign = a_data[2].Value;
         }
         

         String l_returnStr = l_fullNumber;
         int l_addedLeadingSigns = 0;

         // A multi-character pad is prepended whole and can overshoot: "ab" on "7" with 2 digits
         // gives "ab7". Longer input is never cut.
         while(l_returnStr.Length < l_digits) 
         {
            l_returnStr = l_leadingSign + l_returnStr;
            l_addedLeadingSigns ++;
         }
         return l_returnStr;
      }
      //**************************************************************************************

//#NOTRANSLATE#
      static public String convertWithLeadingSignToRaw(IList<ITreeItem> a_data , IApplicationInfo a_applicationInfo)
      {
         // Padding is kept in the raw direction; the text is passed through.
         return a_data[0].Value;
      }
      //**************************************************************************************

      //#NOTRANSLATE#
      static public String convertIPv4AdressToProcessed(IList<ITreeItem> a_data , IApplicationInfo a_applicationInfo)
      {
         uint l_uAdd;
         if(!uint.TryParse(a_data[0].Value,out l_uAdd))
         {
            return "0.0.0.0";
         }
         
         return ((l_uAdd>>24)).ToString() + "." + 
                ((l_uAdd>>16) & 0x00FF).ToString() + "." + 
                ((l_uAdd>> 8) & 0x0000FF).ToString() + "." + 
                ((l_uAdd>> 0) & 0x000000FF).ToString();
      }
      //**************************************************************************************

//#NOTRANSLATE#
      static public String convertIPv4AdressToRaw(IList<ITreeItem> a_data , IApplicationInfo a_applicationInfo)
      {
         String[] l_adress = a_data[0].Value.Split(new char[] { '.' });
         if(l_adress == null || l_adress.Length==0 )
         {
            throw new FormatException();
         }
         UInt32 l_uInteger = (((UInt32.Parse(l_adress[0]))<<24) | (((UInt32.Parse(l_adress[1]))<<16)) | 
                              (((UInt32.Parse(l_adress[2]))<<8))| ((UInt32.Parse(l_adress[3]))<<0));
         return l_uInteger.ToString();
      }
      //**************************************************************************************

      //#NOTRANSLATE#
      static public String convertHexValueToProcessed(IList<ITreeItem> a_data , IApplicationInfo a_applicationInfo)
      {
         // Parses decimal text and writes hex. [1] is the minimum digit count: 255 with 4 gives
         // "0x00FF". A negative value gives 16 hex digits of its two's complement.
         if(a_data.Count > 1)
         {
            return "0x" + Int64.Parse(a_data[0].Value).ToString("X" + a_data[1].intValue.ToString());
         }
         else
         {
            return "0x" + Int64.Parse(a_data[0].Value).ToString("X");
         }
      }
        //*****************************

      //#NOTRANSLATE#
      static public String convertHexValueToRaw(IList<ITreeItem> a_data , IApplicationInfo a_applicationInfo)
      {
         // Drops the first two characters as the prefix and parses the rest as hex into an Int64.
         // "0x00FF" gives 255, and "0xFFFFFFFFFFFFFFFF" gives -1.
         return Int64.Parse(a_data[0].Value.Substring(2),System.Globalization.NumberStyles.HexNumber).ToString();
      }
      //**************************************************************************************
      //**************************************************************************************
      //**************************************************************************************

      //#NOTRANSLATE#
      internal static Int32 convertFloatToInteger(double a_fValue)
      {
         // Rounds half away from zero by shifting 0.5 toward the sign before the truncating cast:
         // 2.5 gives 3, -2.5 gives -3, and 2.4 gives 2. Zero takes the else branch and -0.5 casts
         // to 0.
         if(a_fValue > 0)
         {
            a_fValue += 0.5;
         }
         else
         {
            a_fValue -= 0.5;
         }
         return (int)a_fValue;
      }

      //**************************************************************************************

      //#NOTRANSLATE#
      internal static String formatValueWithDecimals(double a_fValue, int a_nDecimals)
      {
         // Scales by 10^n and rounds to an integer. With one decimal, 13.25 becomes 132.5, then
         // 133, then "13.3".
         a_fValue = a_fValue * (int)Math.Pow(10,a_nDecimals);
         String l_strValue = convertFloatToInteger(a_fValue).ToString();

         if(a_nDecimals > 0)
         {
            // The sign is removed first, so zero padding and the dot go between the sign and the
            // digits.
            bool l_bIsNegative = l_strValue.StartsWith("-");

            if(l_bIsNegative)
            {
               //remove minus
               l_strValue = l_strValue.Substring(1);
            }

            //fill with leading zero
            while(l_strValue.Length <= a_nDecimals)
            {
               l_strValue = "0" + l_strValue;
            }

            //insert decimal point
            l_strValue = l_strValue.Insert(l_strValue.Length - a_nDecimals,".");

            if(l_bIsNegative)
            {
               //add minus
               l_strValue = "-" + l_strValue;
            }

         }

         return l_strValue;
      }
      //**************************************************************************************
      //**************************************************************************************
      //**************************************************************************************
   }
   //**************************************************************************************
}
