using System;
using System.Collections.Generic;

namespace TORDABEX.MoxaIO.Common.Entities
{
    /// <summary>
    /// Contains information for an exception/error/invalid.
    /// </summary>
    [Serializable]
    public class ExceptionNotification
    {
        /// <summary>
        /// The name of the exception/error/invalid.
        /// </summary>
        public string Name
        {
            get;
        }

        /// <summary>
        /// The description of the exception/error/invalid.
        /// </summary>
        public string Description
        {
            get;
        }

        /// <summary>
        /// A collection with name => text pairs about the exception (e.g. 'parameter' => 'value').
        /// </summary>
        public Dictionary<string, string> Values
        {
            get;
        }

        /// <summary>
        /// The above 'Values' as a combined string. If no values/details exist, an empty string is returned.
        /// </summary>
        public string ValuesStr
        {
            // Built anew on every read; with no entries the result is an empty string.
            get
            {
                string valuesString = "";
                // Example: {a=1, b=2} gives "a=1; b=2; ", trimmed below to "a=1; b=2". Dictionary
                // order decides the order of pairs.
                foreach (string valueName in Values.Keys)
                    valuesString += valueName + "=" + Values[valueName] + "; ";

                if (valuesString.EndsWith("; "))
                    valuesString = valuesString.Substring(0, valuesString.Length - 2);
                return valuesString;
            }
        }

        /// <summary>
        /// Associated constructor. Initializes the properties 'Name', 'Description' and 'Values' based on
        /// the given 'data' string.
        /// </summary>
        /// <param name="data">The data string being analyzed.</param>
        public ExceptionNotification(string data)
        {
            // A null data throws NullReferenceException here, before the format check. The check
            // is case-sensitive.
            if (!data.StartsWith("Exception:"))
                throw new ArgumentException("Exception message format is not as expected. " + Environment.NewLine +
                    "Expected: 'Exception:...'." + Environment.NewLine +
                    "Received: '" + data + "'.");

            // The constructor never fills Values, so ValuesStr is always empty for instances built
            // here.
            Values = new Dictionary<string, string>();

            // Drops the "Exception:" prefix, which the check above guarantees.
            data = data.Substring(data.IndexOf(':') + 1);

            // Example: "Exception:Timeout:No reply" gives Name "Timeout". If no second colon
            // follows, IndexOf returns -1 and Substring throws ArgumentOutOfRangeException.
            this.Name = data.Substring(0, data.IndexOf(':'));

            // Everything after the first colon, including further colons, becomes the description.
            this.Description = data.Substring(data.IndexOf(':') + 1);
        }
    }
}
