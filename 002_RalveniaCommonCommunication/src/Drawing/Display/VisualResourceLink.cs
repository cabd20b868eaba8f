/*
 * Places a visual resource with an identifier and a transform, relative to a reference chosen by
 * RelativeConfiguration: the default World, another link, or a project location or frame.
 * Resource, Parent and the project-data objects each have a fallback string that getters use until
 * the live object is set, which is the state a link is in right after Deserialize. Serialize
 * writes the common attributes under key-prefixed names, then a parent attribute whose suffix
 * depends on RelativeConfiguration; Deserialize reads them in matching order.
 */
using Ralvenia.Common.Communication.Managers.Projects;
using Ralvenia.Common.Communication.Managers.VisualResources;
using Ralvenia.Common.Core.Serialization;
using Ralvenia.Common.Core.Util;
using System;
using Ralvenia.Common.Communication.Managers.Projects.Variables;

namespace Ralvenia.Common.Communication.Drawing.Display;

public class VisualResourceLink : NotifierBase
{
    public string Identifier { get; private set; }

    GplTransform position;
    public GplTransform Position
    {
        get => position;
        set => UpdateValue(value, ref position, nameof(Position));
    }

    VisualResource resource;
    public VisualResource Resource
    {
        get => resource;
        set => UpdateValue(value, ref resource, nameof(Resource));
    }

    string resourceIdentifier;
    public string ResourceIdentifier
    {
        // Prefers the live resource's Identifier; the setter writes only the fallback.
        get => resource?.Identifier ?? resourceIdentifier;
        set => UpdateValue(value, ref resourceIdentifier, nameof(ResourceIdentifier));
    }

    VisualResourceRelativeConfiguration relativeConfiguration;
    public VisualResourceRelativeConfiguration RelativeConfiguration
    {
        get => relativeConfiguration; 
        set
        {
            if (UpdateValue(value, ref relativeConfiguration, nameof(RelativeConfiguration)))
                OnPropertyChanged(nameof(IsRelativeToProjectData));
        }
    }

    VisualResourceLink parent;
    public VisualResourceLink Parent
    {
        get => parent;
        set => UpdateValue(value, ref parent, nameof(Parent));
    }

    string parentIdentifier;
    public string ParentIdentifier
    {
        // Prefers the live Parent's Identifier, so the fallback matters only until Parent is
        // assigned.
        get => Parent?.Identifier ?? parentIdentifier;
        set => UpdateValue(value, ref parentIdentifier, nameof(ParentIdentifier));
    }

    GplProject project;
    public GplProject Project
    {
        get => project;
        set => UpdateValue(value, ref project, nameof(Project));
    }

    GplFile file;
    public GplFile File
    {
        get => file;
        set => UpdateValue(value, ref file, nameof(File));
    }

    string fileName;
    public string FileName
    {
        get => file?.Name ?? fileName;
        set => UpdateValue(value, ref fileName, nameof(FileName));
    }

    public bool IsRelativeToProjectData
    {
        get
        {
            // True only for GpoLocation and GpoFrame, the two configurations for which
            // ProjectDataName returns a value.
            return (RelativeConfiguration == VisualResourceRelativeConfiguration.GpoLocation ||
                    RelativeConfiguration == VisualResourceRelativeConfiguration.GpoFrame);
        }
    }
    
    string projectDataName;
    public string ProjectDataName
    {
        // Returns empty for any other configuration, even when the fallback holds a name. The live
        // data's ReferenceName takes precedence over the fallback.
        get
        {
            string result = string.Empty;

            switch (RelativeConfiguration)
            {
                case VisualResourceRelativeConfiguration.GpoLocation:
                    result = locationData?.ReferenceName ?? projectDataName;
                    break;
                case VisualResourceRelativeConfiguration.GpoFrame:
                    result = frameData?.ReferenceName ?? projectDataName;
                    break;
            }

            return result;
        }
        set => UpdateValue(value, ref projectDataName, nameof(ProjectDataName));
    }

    FrameData frameData;
    LocationData locationData;

    /// <summary>
    /// Gives the link a new GUID string as its identifier.
    /// </summary>
    public VisualResourceLink() : this(Guid.NewGuid().ToString())
    {
    }
        
    public VisualResourceLink(string identifier)
    {
        Identifier = identifier;
        resourceIdentifier = string.Empty;
        fileName = string.Empty;
        parentIdentifier = string.Empty;
        position = GplTransform.Identity;
        relativeConfiguration = VisualResourceRelativeConfiguration.World;
    }

    /// <summary>
    /// The copy gets a new identifier. Parent, the parent identifier, the file-name fallback and
    /// the project-data name are not copied, so those fallback fields are left null rather than
    /// empty.
    /// </summary>
    public VisualResourceLink(VisualResourceLink copy)
    {
        Identifier = Guid.NewGuid().ToString();
        resourceIdentifier = copy.resourceIdentifier;
        resource = copy.resource;
        position = copy.Position;
        file = copy.File;
        project = copy.Project;
        relativeConfiguration = copy.relativeConfiguration;
    }
        
    /// <summary>
    /// With key "Resource_0", it writes "Resource_0_Identifier" (this link),
    /// "_RelativeConfiguration", "_Position" and "_Resource" (the resource's identifier). A
    /// "_Parent" or "_GpoParent" attribute is added only for the matching configurations.
    /// </summary>
    public void Serialize(SerializationProperty property, string key)
    {
        string resourceKey = key + "_Identifier";
        string relativeKey = key + "_RelativeConfiguration";
        string positionKey = key + "_Position";
        string linkKey = key + "_Resource";

        property.Add(resourceKey, Identifier);
        property.Add(relativeKey, (int)RelativeConfiguration);
        property.Add(positionKey, Position);
        property.Add(linkKey, ResourceIdentifier);

        switch (RelativeConfiguration)
        {
            case VisualResourceRelativeConfiguration.ResourceLink:
            {
                string parentKey = key + "_Parent";
                // A live Parent's Identifier is saved; otherwise the parentIdentifier read from
                // text, or empty when there is none.
                string parentIdent = ParentIdentifier ?? string.Empty;
                property.Add(parentKey, parentIdent);
                break;
            }
            case VisualResourceRelativeConfiguration.GpoLocation:
            case VisualResourceRelativeConfiguration.GpoFrame:
            {
                string parentKey = key + "_GpoParent";
                property.Add(parentKey, ProjectDataName);
                break;
            }
        }
    }

    public static VisualResourceLink Deserialize(SerializationProperty property, string key)
    {
        string resourceKey = key + "_Identifier";
        string relativeKey = key + "_RelativeConfiguration";
        string positionKey = key + "_Position";
        string linkKey = key + "_Resource";

        VisualResourceLink link = new VisualResourceLink(property.GetAttribute<string>(resourceKey));
        link.Position = property.GetAttribute<GplTransform>(positionKey);
        // The configuration is set before the switch and before ProjectDataName, whose getter
        // depends on it. A missing attribute reads as 0.
        link.RelativeConfiguration = (VisualResourceRelativeConfiguration)property.GetAttribute<int>(relativeKey, 0);
        link.ResourceIdentifier = property.GetAttribute<string>(linkKey);

        switch (link.RelativeConfiguration)
        {
            case VisualResourceRelativeConfiguration.ResourceLink:
            {
                string parentKey = key + "_Parent";
                // Only the fallback identifier is restored; Parent stays null until a live link is
                // assigned.
                link.ParentIdentifier = property.GetAttribute<string>(parentKey);
                break;
            }
            case VisualResourceRelativeConfiguration.GpoLocation:
            case VisualResourceRelativeConfiguration.GpoFrame:
            {
                string parentKey = key + "_GpoParent";
                // Restores the fallback name. The getter returns it while no live location or
                // frame data is attached.
                link.ProjectDataName = property.GetAttribute<string>(parentKey);
                break;
            }
        }

        return link;
    }
}
