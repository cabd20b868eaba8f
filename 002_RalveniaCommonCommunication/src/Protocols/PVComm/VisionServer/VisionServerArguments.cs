using System;

namespace Ralvenia.Common.Communication.Protocols.PVComm.VisionServer
{
    /// <summary>Raised when the vision server reports a new tool instance.</summary>
    public class ToolInstanceCreatedArguments : EventArgs
    {
        public string ToolName { get; private set; }

        public ToolInstanceCreatedArguments(string toolName)
        {
            this.ToolName = toolName;
        }
    }

    /// <summary>Raised when a tool property was set; Value is the value the server kept.</summary>
    public class PropertyUpdatedArguments : EventArgs
    {
        public string ToolName { get; private set; }
        public string PropertyName { get; private set; }
        public string Value { get; private set; }

        public PropertyUpdatedArguments(string toolName, string propertyName, string value)
        {
            this.ToolName = toolName;
            this.PropertyName = propertyName;
            this.Value = value;
        }
    }

    /// <summary>The licences installed on the vision server and the network they are bound to.</summary>
    public class LicenseInformation
    {
        public string[] Licenses { get; private set; }
        public string NetworkName { get; private set; }

        public LicenseInformation(string[] licenses, string networkName)
        {
            this.Licenses = licenses ?? new string[0];
            this.NetworkName = networkName ?? string.Empty;
        }
    }
}
