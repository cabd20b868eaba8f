/*
 * Converts a SerializationContainer to and from a line-based text form. ToString writes a
 * bracketed header for the container and a count line. For each partition it writes a header and a
 * property count, and for each property a header, an attribute count and one name=value line per
 * attribute. FromString splits the text into lines and walks them with one shared index that each
 * Deserialize and Decode helper advances by exactly one line, so the read order must mirror the
 * write order. Read failures end in a SerializationException that carries the code for the failed
 * step.
 */
using System;
using System.ComponentModel;
using System.Globalization ;
using System.Linq;
using Ralvenia.Common.Core.Util ;

namespace Ralvenia.Common.Core.Serialization
{
    public static class Serializer
    {
        public static string ToString(SerializationContainer container)
        {
            System.Text.StringBuilder builder = new System.Text.StringBuilder() ;

            builder.AppendLineWithUniformEnding(SerializeHeader(container.Name)) ;
            // A count line such as "@Count=2" for two partitions tells the reader how many blocks
            // follow.
            builder.AppendLineWithUniformEnding(SerializeCount(container.Partitions.Length)) ;

            for (int i = 0 ;
                 i < container.Partitions.Length ;
                 i++)
            {
                // Add partition header
                SerializationPartition partition = container.Partitions[i] ;
                builder.AppendLineWithUniformEnding(SerializeHeader(partition.Name)) ;

                // Add partition properties
                builder.AppendLineWithUniformEnding(SerializeCount(partition.Properties.Length)) ;
                for (int j = 0 ;
                     j < partition.Properties.Length ;
                     j++)
                {
                    SerializationProperty property = partition.Properties[j] ;
                    builder.AppendLineWithUniformEnding(SerializeHeader(property.Name)) ;
                    builder.AppendLineWithUniformEnding(SerializeCount(property.Attributes.Length)) ;
                    for (int k = 0 ;
                         k < property.Attributes.Length ;
                         k++)
                    {
                        SerializationAttribute attribute = property.Attributes[k] ;
                        // Names and values must not contain the separator FromString splits on,
                        // and names must not contain "=", because reading splits lines on both.
                        builder.AppendLineWithUniformEnding(SerializeItem(attribute.Name, attribute.Value)) ;
                    }
                }
            }

            return builder.ToString() ;
        }

        public static SerializationContainer FromString(string text)
        {
            // RemoveEmptyEntries drops blank lines, including the one after the final line break.
            // Truncated text makes a helper index past the array, which throws
            // IndexOutOfRangeException rather than SerializationException.
            string[] strings = text.Split(new string[] { StringBuilderExtensions.NewLine }, StringSplitOptions.RemoveEmptyEntries);

            int index = 0;

            // Read the container header string
            string headerName;
            if (!DeserializeHeader(ref index, strings, out headerName))
            {
                GenerateError(SerializationErrorCodes.HeaderReadFailure) ;
            }

            // Create the container
            SerializationContainer container = new SerializationContainer(headerName) ;
            // Removes the "Primary Partition" the constructor adds, so only the partitions read
            // from the text remain.
            container.Clear() ;

            // Count the partitions in the container
            int partitionCount;
            // A count line with another name reads no partitions, so the container stays empty.
            if (DeserializeCount(ref index, strings, out partitionCount))
            {
                for (int i = 0; i < partitionCount; i++)
                {
                    // Read the partition header string
                    string partitionName;
                    if (!DeserializeHeader(ref index, strings, out partitionName))
                    {
                        GenerateError(SerializationErrorCodes.HeaderReadFailure);
                    }
                    SerializationPartition partition = new SerializationPartition(partitionName);
                    // A repeated partition name makes Add throw InvalidOperationException, and
                    // that exception escapes unchanged.
                    container.Add(partition);

                    // Check if there are any properties in the partition
                    int propertyCount;
                    // The count line is consumed even when its name differs; the partition then
                    // stays empty and the next line is read as the next partition's header.
                    if (DeserializeCount(ref index, strings, out propertyCount))
                    {
                        for (int j = 0; j < propertyCount; j++)
                        {
                            // Read the property name
                            string propertyName;
                            if (!DeserializeHeader(ref index, strings, out propertyName))
                            {
                                GenerateError(SerializationErrorCodes.PropertyNameReadFailure) ;
                            }

                            int attributeCount;
                            // Unlike the partition and property counts, a wrong attribute count
                            // line is an error.
                            if (!DeserializeCount(ref index, strings, out attributeCount))
                            {
                                GenerateError(SerializationErrorCodes.PropertyAttributeCountReadFailure) ;
                            }

                            SerializationProperty property = new SerializationProperty(propertyName) ;
                            partition.Add(property) ;

                            for (int k = 0 ;
                                 k < attributeCount ;
                                 k++)
                            {
                                string attributeName;
                                string attributeValue;
                                // DecodeItem trims the name but keeps the value exactly, so spaces
                                // after "=" survive a round trip.
                                if (!DecodeItem(ref index, strings, out attributeName, out attributeValue))
                                {
                                    GenerateError(SerializationErrorCodes.PropertyValueReadFailure) ;
                                }

                                SerializationAttribute attribute = new SerializationAttribute(attributeName, attributeValue) ;
                                property.Add(attribute) ;
                            }
                        }
                    }
                }
            }

            // Makes the first partition active, as in a freshly built container, when there is one.
            if (container.Partitions.Length > 0)
            {
                container.SelectPartition(container.Partitions.First());
            }
            return container;
        }

        private static string SerializeHeader(string headerName)
        {
            return '[' + headerName + ']';
        }

        private static bool DeserializeHeader(ref int index, string[] lines, out string headerName)
        {
            // Moves the index past the line even when it is not a header, so a failed read still
            // consumes one line.
            string line = lines[index];
            index = index + 1;
            headerName = string.Empty;

            if (!line.StartsWith("[") ||
                !line.EndsWith("]"))
            {
                return false;
            }

            // Strips one character from each end: "[Main]" gives "Main", and "[]" gives an empty
            // name.
            headerName = line.Substring(1, line.Length - 2);
            return true;
        }

        private static string SerializeItem(string itemName, string itemValue)
        {
            return itemName + '=' + itemValue;
        }

        private static string SerializeCount(int count)
        {
            // Count lines use the reserved name "@Count" and an invariant-culture number, so a
            // count reads back the same under any culture.
            return SerializeItem(CountIdentifier, count.ToString(CultureInfo.InvariantCulture));
        }

        private static bool DeserializeCount(ref int index, string[] lines, out int count)
        {
            return DecodeItem(ref index, lines, CountIdentifier, out count);
        }

        private static bool DecodeItem(ref int index, string[] lines, out string itemName, out string itemValue)
        {
            string line = lines[index];
            index = index + 1;
            itemName = string.Empty;
            itemValue = string.Empty;

            // Find the marker that separates the property name from the property value
            int pos = line.IndexOf('=');
            if (pos < 0)
            {
                return false;
            }

            // Get the property name and value
            itemName = line.Substring(0, pos).Trim();
            // Only the first "=" splits the line, so "a=b=c" gives the name "a" and the value
            // "b=c".
            itemValue = line.Substring(pos + 1);

            return true;
        }

        private static bool DecodeItem<T>(ref int index, string[] lines, string expectedItemName, out T itemValue)
        {
            itemValue = default(T);

            string itemName;
            string itemValueString;
            if (!DecodeItem(ref index, lines, out itemName, out itemValueString))
            {
                return false;
            }

            // A missing "=" and a different name both return false, with itemValue left at its
            // default and the line already consumed.
            if (itemName != expectedItemName)
            {
                return false;
            }

            TypeConverter converter = TypeDescriptor.GetConverter(typeof(T));
            // A matching name with unparsable text, such as "@Count=x", throws from the converter
            // instead of returning false.
            itemValue = (T)converter.ConvertFromInvariantString(itemValueString);

            return true;
        }

        private static void GenerateError(SerializationErrorCodes code)
        {
            throw new SerializationException(code);
        }

        private static string CountIdentifier = "@Count" ;
    }
}
