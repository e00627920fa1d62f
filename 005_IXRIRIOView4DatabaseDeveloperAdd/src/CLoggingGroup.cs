/*
 * Turns a text stream into a flat list where ordinary lines stay strings and each run of
 * consecutive lines starting with "$$@@" becomes one CLoggingGroup. The run's first line gives
 * mainText and the rest fill subText. readLog keeps at most one open group while reading.
 */
using System;
using System.Collections.Generic;
using System.IO;

using IXRIRIO.View4;

namespace IXRIRIO.View4.DatabaseDeveloperAddOn
{
    public class CLoggingGroup 
    {
        //Attributes
        public string mainText { get; set; }
        public List<string> subText { get; set; }

        //Constructor
        public CLoggingGroup()
        {

        }

        /// <summary>
        /// The lines of a trace log: plain lines as they are, marked ones grouped.
        /// </summary>
        public static List<object> readLog(TextReader a_reader)
        {
            List<object> items = new List<object>();
            CLoggingGroup loggingGroup = null;
            // Example: "a", "$$@@x", "$$@@y", "b" yields "a", a group with mainText "x" and
            // subText ["y"], then "b".
            while (true)
            {
                string line = a_reader.ReadLine();
                if (line is null) break;

                if (loggingGroup is null)
                {
                    if (line.StartsWith("$$@@", StringComparison.Ordinal))
                    {
                        // Replace strips every occurrence of the marker, not only the leading one.
                        loggingGroup = new CLoggingGroup
                        {
                            mainText = line.Replace("$$@@", ""),
                            subText = new List<string>(),
                        };
                    }
                    else
                    {
                        items.Add(line);
                    }
                }
                else
                {
                    if (line.StartsWith("$$@@"))
                    {
                        loggingGroup.subText.Add(line.Replace("$$@@", ""));
                    }
                    else
                    {
                        // An unmarked line closes the group, which is added before that line so
                        // the output keeps file order.
                        items.Add(loggingGroup);
                        loggingGroup = null;
                        items.Add(line);
                    }
                }
            }

            // A run that reaches the end of input is still open here and would otherwise be
            // dropped.
            if (loggingGroup != null)
            {
                items.Add(loggingGroup);
            }
            return items;
        }

    }
}
