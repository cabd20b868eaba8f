using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Ralvenia.Common.Code.Statements.Resources;
using Ralvenia.Common.Core.Util;

namespace Ralvenia.Common.Code.DataTypes.Sequence.DataManagement
{
    /// <summary>
    /// The Module Resource File Helper is a helper that makes updates to the resource file,
    /// which contains any versioned resources for an active sequence, and the ability to
    /// determine the currently defined resources.
    /// </summary>
    public class ModuleResourceFileHelper : IModuleResourceFileHelper
    {
        /// <summary>
        /// Determines whether a resource is defined in the module text.
        /// </summary>
        /// <param name="resource">The resource.</param>
        /// <param name="text">The text.</param>
        /// <returns></returns>
        public bool IsResourceDefined(StatementResource resource, string text)
        {
            // True whenever the identifier text appears anywhere in the module, not only in a
            // region header.
            return text.Contains(resource.Identifier.ToString());     
        }

        /// <summary>
        /// Adds the resource.
        /// </summary>
        /// <param name="resource">The resource.</param>
        /// <param name="text">The text.</param>
        /// <returns></returns>
        public string AddResource(StatementResource resource, string text)
        {
            int endPosition = text.IndexOf("End Module");
            if (endPosition == -1)
            {
                // With no "End Module" in the text, the block goes before the final character.
                endPosition = text.Length - 1;
            }            
            string resourceText = BuildResourceRegion(resource);
            text = text.Insert(endPosition, resourceText);            
            return text; 
        }

        /// <summary>
        /// Removes the resource.
        /// </summary>
        /// <param name="identifier">The resource identifier.</param>
        /// <param name="text">The text.</param>
        /// <returns></returns>
        public string RemoveResource(Guid identifier, string text)
        {
            // Only the first block with this identifier is removed; an unknown identifier leaves
            // the text unchanged.
            ModuleResourceInfo	info = GetResourceDetails(text).FirstOrDefault(d => d.Identifier == identifier);
            if (info == null)
            {
                return text;
            }
            text = text.Remove(info.ResourceStart, info.ResourceLength);
            return text;
        }

        /// <summary>
        /// Gets the resource details.
        /// </summary>
        /// <param name="text">The text.</param>
        /// <returns></returns>
        public ModuleResourceInfo[] GetResourceDetails(string text)
        {
            List<ModuleResourceInfo> resourceList = new List<ModuleResourceInfo>();            
            // Matches a header of the form "#Region {name} {identifier} {version}"; Singleline
            // lets the lazy groups span line breaks. This format must stay in step with
            // BuildResourceRegion.
            string regionRegExp = @"\#Region\s+\{(.+?)\}\s+\{(.+?)\}\s+\{(.+?)\}";

            // {Resource Name} {Identifier} {Version Number}
            foreach (Match m in Regex.Matches(text, regionRegExp, RegexOptions.Singleline))
            {
                string resourceName = m.Groups[1].Value;
                string identifierText = m.Groups[2].Value;
                string versionText = m.Groups[3].Value;

                Guid identifier;
                // Headers whose identifier is not a GUID are skipped.
                if (Guid.TryParse(identifierText, out identifier))
                {

                    int version;
                    if (!Int32.TryParse(versionText, out version))
                    {
                        // A version that is not a number is read as 0.
                        version = 0;
                    }

                    int startIndex = m.Index;                    
                    // The end tag is built from the identifier text exactly as written in the
                    // header, so the header and the end tag must spell it identically.
                    string endTag = "#End Region {" + identifierText + "}";
                    int endIndex = text.IndexOf(endTag, startIndex);
                    // Headers with no matching end tag after them are left out of the result.
                    if (endIndex > startIndex)
                    {
                        int newlineIndex = text.IndexOf(Environment.NewLine, endIndex);
                        if (newlineIndex > endIndex)
                        {
                            // The block length takes in the line break after the end tag. Example:
                            // start 100, end tag at 180, line break "\r\n" at 218 gives end 220,
                            // or 222 when a blank line follows, so length 122.
                            endIndex = newlineIndex + Environment.NewLine.Length;

                            // Sometimes there's an extra blank line that ends up getting included.
                            if (text.Substring(endIndex).StartsWith(Environment.NewLine))
                            {
                                endIndex += Environment.NewLine.Length;
                            }
                        }
                        else
                        {
                            endIndex += endTag.Length;
                        }

                        int length = endIndex - startIndex;

                        ModuleResourceInfo info = new ModuleResourceInfo(identifier, resourceName, version, startIndex, length);
                        resourceList.Add(info);
                    }                   
                }
            }

            return resourceList.ToArray();
        }

        /// <summary>
        /// Updates the resource.
        /// </summary>
        /// <param name="resource">The resource.</param>
        /// <param name="text">The text.</param>
        /// <returns></returns>
        public string UpdateResource(StatementResource resource, string text)
        {
            ModuleResourceInfo info = GetResourceDetails(text).FirstOrDefault(d => d.Identifier == resource.Identifier);
            if (info == null)
            {
                return text;
            }
            text = text.Remove(info.ResourceStart, info.ResourceLength);

            string resourceText = BuildResourceRegion(resource);
            // Reinserted at the old start, so the block keeps its place in the module.
            return text.Insert(info.ResourceStart, resourceText);
        }

        /// <summary>
        /// Builds the resource region.
        /// </summary>
        /// <param name="resource">The resource.</param>
        /// <returns></returns>
        private string BuildResourceRegion(StatementResource resource)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("#Region {" + resource.Name + "} {" + resource.Identifier.ToString() + "} {" + StringUtils.ToString(resource.VersionNumber) + "}");
            sb.AppendLine("");
            if (resource.Mode == ResourceMode.ProjectReference)
            {
                // Project references embed the resource data as UTF-8 text; other modes write only
                // the file name after an apostrophe.
                string data = Encoding.UTF8.GetString(resource.Data);
                sb.AppendLine(data);
            }
            else
            {
                sb.AppendLine("' " + resource.FileName);
            }
            sb.AppendLine("");
            sb.AppendLine("#End Region {" + resource.Identifier.ToString() + "}");
            // This trailing blank line is the extra line GetResourceDetails counts into the block
            // length.
            sb.AppendLine("");

            return sb.ToString();
        }
    }
}
