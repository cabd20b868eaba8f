/*
 * Links a display to project data: an abstract base plus subclasses for a frame, a location and a
 * trajectory of locations. Each link pairs an optional live object with a stored fallback name.
 * Getters return the live object's name and fall back to the string when the object is null, so a
 * link read from text holds only names until live data is assigned. Serialize writes the concrete
 * type name, file name and identifier under key-prefixed attributes, then the subclass adds its
 * own. Deserialize recreates the subclass by reflection and hands it the same key.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Ralvenia.Common.Communication.Managers.Projects;
using Ralvenia.Common.Communication.Managers.Projects.Variables;
using Ralvenia.Common.Communication.Managers.VisualResources;
using Ralvenia.Common.Core.Serialization;
using Ralvenia.Common.Core.Util;

namespace Ralvenia.Common.Communication.Drawing.Display;

public abstract class VisualProjectDataLinkBase : NotifierBase
{
    /// <summary>
    /// Set in the constructor and overwritten by Deserialize; there is no public setter.
    /// </summary>
    Guid identifier;

    public Guid Identifier => identifier;
                               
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
    /// <summary>
    /// The getter prefers the live File's Name. The setter writes only the fallback, so while File
    /// is set, assigning FileName does not change what is read back.
    /// </summary>
    public string FileName
    {
        get => file?.Name ?? fileName;
        set => UpdateValue(value, ref fileName, nameof(FileName));
    }

    public VisualProjectDataLinkBase()
    {
        fileName = string.Empty;
        identifier = Guid.NewGuid();
    }
        
    /// <summary>
    /// Setting File raises a notification only for File, so this re-raises FileName to let
    /// listeners read the value it now resolves to.
    /// </summary>
    public virtual void Refresh()
    {
        OnPropertyChanged(nameof(FileName));
    }

    /// <summary>
    /// With key "ProjectData_0", the base writes "ProjectData_0_TypeName", "ProjectData_0_File" and
    /// "ProjectData_0_Identifier", and a frame link then adds "ProjectData_0_Frame".
    /// </summary>
    public void Serialize(SerializationProperty property, string key)
    {
        string typeKey = key + "_TypeName";
        string fileKey = key + "_File";
        string identifierKey = key + "_Identifier";
            
        // FullName is not assembly-qualified. Type.GetType resolves such a name only in the
        // calling assembly or the core library, which covers the subclasses in this assembly.
        property.Add(typeKey, GetType().FullName);
        property.Add(fileKey, FileName);
        property.Add(identifierKey, Identifier);

        OnSerialize(property, key);
    }

    public static VisualProjectDataLinkBase Deserialize(SerializationProperty property, string key)
    {
        string typeKey = key + "_TypeName";
        string typeName = property.GetAttribute<string>(typeKey);
        Type linkType = string.IsNullOrEmpty(typeName) ? null : Type.GetType(typeName);
        // An empty or unresolved name, an abstract type or an unrelated type is rejected before
        // anything is created. Activator.CreateInstance then needs the public parameterless
        // constructor that each subclass has.
        if (linkType == null || linkType.IsAbstract || !typeof(VisualProjectDataLinkBase).IsAssignableFrom(linkType))
            throw new InvalidCastException($"'{typeName}' is not a {nameof(VisualProjectDataLinkBase)} type.");

        VisualProjectDataLinkBase link = (VisualProjectDataLinkBase)Activator.CreateInstance(linkType);

        string fileKey = key + "_File";
        // The new link has no File yet, so this value lands in the fallback and is what FileName
        // returns.
        link.FileName = property.GetAttribute<string>(fileKey);
            
        string identifierKey = key + "_Identifier";
        // The field is written directly because Identifier has no setter. The default overload
        // gives a new GUID when the attribute is missing.
        link.identifier = property.GetAttribute(identifierKey, Guid.NewGuid());

        // Runs after the base fields are restored, with the same key the subclass used in
        // OnSerialize.
        link.OnDeserialize(property, key);
        
        return link;
    }
    
    /// <summary>
    /// Subclasses add attributes under the key plus their own suffix. OnDeserialize must read the
    /// same suffixes back.
    /// </summary>
    protected abstract void OnSerialize(SerializationProperty property, string key);
    
    protected abstract void OnDeserialize(SerializationProperty property, string key);
}

/// <summary>
/// Links to a single frame by name. The live FrameData's ReferenceName takes precedence over the
/// stored name.
/// </summary>
public class VisualProjectDataLinkFrame : VisualProjectDataLinkBase
{
    string projectDataName;

    FrameData frameData;
    public FrameData FrameData
    {
        get => frameData;
        set => UpdateValue(value, ref frameData, nameof(FrameData));
    }

    public string ProjectDataName
    {
        get => frameData?.ReferenceName ?? projectDataName;
        set => UpdateValue(value, ref projectDataName, nameof(ProjectDataName));
    }

    public VisualProjectDataLinkFrame()
    {
        projectDataName = string.Empty;
    }

    /// <summary>
    /// Replaces the base Refresh without calling it, so for this class only ProjectDataName is
    /// re-raised, not FileName.
    /// </summary>
    public override void Refresh()
    {
        OnPropertyChanged(nameof(ProjectDataName));
    }

    protected override void OnSerialize(SerializationProperty property, string key)
    {
        string frameKey = key + "_Frame";
        property.Add(frameKey, ProjectDataName);
    }

    protected override void OnDeserialize(SerializationProperty property, string key)
    {
        string frameKey = key + "_Frame";
        ProjectDataName = property.GetAttribute<string>(frameKey);
    }
}

/// <summary>
/// Location counterpart of the frame link: the live LocationData's ReferenceName takes precedence
/// over the stored name.
/// </summary>
public class VisualProjectDataLinkLocation : VisualProjectDataLinkBase
{
    string projectDataName;

    LocationData locationData;
    public LocationData LocationData
    {
        get => locationData; 
        set => UpdateValue(value, ref locationData, nameof(LocationData));
    }

    public string ProjectDataName
    {
        get => locationData?.ReferenceName ?? projectDataName;
        set => UpdateValue(value, ref projectDataName, nameof(ProjectDataName));
    }

    public VisualProjectDataLinkLocation()
    {
        projectDataName = string.Empty;
    }
        
    public override void Refresh()
    {
        OnPropertyChanged(nameof(ProjectDataName));
    }

    protected override void OnSerialize(SerializationProperty property, string key)
    {   
        string locationKey = key + "_Location";
        property.Add(locationKey, ProjectDataName);
    }

    protected override void OnDeserialize(SerializationProperty property, string key)
    {
        string locationKey = key + "_Location";
        ProjectDataName = property.GetAttribute<string>(locationKey);
    }
}

public class VisualProjectDataLinkTrajectory : VisualProjectDataLinkBase
{
    /// <summary>
    /// trajectoryLocations and projectDataNames are parallel lists matched by index. Both setters
    /// and OnDeserialize keep them the same length, and a null location means only the name at that
    /// index is known.
    /// </summary>
    readonly List<LocationData> trajectoryLocations;
    
    readonly List<string> projectDataNames;

    string profileName;

    ProfileData profileData;
    /// <summary>
    /// IsProfileDefined and IsUsingDefaultProfile are derived from ProfileDataName, which reads
    /// both profileData and profileName, so each setter raises both.
    /// </summary>
    public ProfileData ProfileData
    {
        get => profileData;
        set
        {
            if (UpdateValue(value, ref profileData, nameof(ProfileData)))
            {
                OnPropertyChanged(nameof(IsProfileDefined));
                OnPropertyChanged(nameof(IsUsingDefaultProfile));
            }
        }
    }

    public string ProfileDataName
    {
        get => profileData?.ReferenceName ?? profileName;
        set
        {
            if (UpdateValue(value, ref profileName, nameof(ProfileDataName)))
            {
                OnPropertyChanged(nameof(IsProfileDefined));
                OnPropertyChanged(nameof(IsUsingDefaultProfile));
            }
        }
    }

    public bool IsProfileDefined => !string.IsNullOrEmpty(ProfileDataName);
    
    public bool IsUsingDefaultProfile => !IsProfileDefined;

    public LocationData[] TrajectoryLocations
    {
        // Returns a copy, so changing the returned array does not change the stored list.
        get => trajectoryLocations.ToArray();
        set
        {
            // The padding below runs only when UpdateList reports a change. With 3 locations and 1
            // name, diff is 2 and two null names are appended; with 1 location and 3 names, diff
            // is -2 and the last two names are removed.
            if (UpdateList(value, trajectoryLocations, nameof(TrajectoryLocations)))
            {
                int diff = trajectoryLocations.Count - projectDataNames.Count;
                if (diff > 0)
                {
                    for (int i = 0; i < diff; i++)
                    {
                        projectDataNames.Add(null);
                    }
                }
                else if (diff < 0)
                {
                    diff *= -1;
                    for (int i = 0; i < diff; i++)
                    {
                        // RemoveAt drops the trailing slot, so earlier entries keep their index
                        // even with duplicate names.
                        projectDataNames.RemoveAt(projectDataNames.Count - 1);
                    }
                }
                
                OnPropertyChanged(nameof(TrajectorySummary));
            }
        }
    }

    public string[] ProjectDataNames
    {
        // Always yields one entry per location. A live location's ReferenceName wins, otherwise
        // the stored name is used, and empty is used when the name list is shorter. For example,
        // locations [L("P1"), null] with names [null, "P2"] give ["P1", "P2"].
        get
        {
            List<string> result = new List<string>();

            for (int i = 0; i < trajectoryLocations.Count; i++)
            {
                string name = i < projectDataNames.Count ? projectDataNames[i] : string.Empty;
                string projectDataName = trajectoryLocations[i]?.ReferenceName ?? name;
                result.Add(projectDataName);
            }
                
            return result.ToArray();
        }
        set
        {
            // Mirrors the TrajectoryLocations setter: it pads trajectoryLocations with nulls or
            // trims its tail until the two lists match in length.
            if (UpdateList(value, projectDataNames, nameof(ProjectDataNames)))
            {
                int diff = projectDataNames.Count - trajectoryLocations.Count;
                if (diff > 0)
                {
                    for (int i = 0; i < diff; i++)
                    {
                        trajectoryLocations.Add(null);
                    }
                }
                else if (diff < 0)
                {
                    diff *= -1;
                    for (int i = 0; i < diff; i++)
                    {
                        // RemoveAt drops the trailing slot by index, so earlier null entries
                        // keep their position.
                        trajectoryLocations.RemoveAt(trajectoryLocations.Count - 1);
                    }
                }
                OnPropertyChanged(nameof(TrajectorySummary));
            }
        }
    }
    
    /// <summary>
    /// Names joined in order, e.g. "P1-&gt;P2". An empty trajectory gives an empty string.
    /// </summary>
    public string TrajectorySummary => string.Join("->", ProjectDataNames);
    
    bool isTrajectoryValid;
    public bool IsTrajectoryValid
    {
        get => isTrajectoryValid;
        set
        {
            // IsTrajectoryInvalid is the negation of this value, so it is raised only when this
            // value actually changes.
            if (UpdateValue(value, ref isTrajectoryValid, nameof(IsTrajectoryValid)))
                OnPropertyChanged(nameof(IsTrajectoryInvalid));
        }
    }

    public bool IsTrajectoryInvalid => !IsTrajectoryValid;

    int trajectoryPoints;
    public int TrajectoryPoints
    {
        get => trajectoryPoints;
        set => UpdateValue(value, ref trajectoryPoints, nameof(TrajectoryPoints));
    }

    string motionTime;
    public string MotionTime
    {
        get => motionTime;
        set => UpdateValue(value, ref motionTime, nameof(MotionTime));
    }

    double trajectoryTick;
    public double TrajectoryTick
    {
        get => trajectoryTick;
        set => UpdateValue(value, ref trajectoryTick, nameof(TrajectoryTick));
    }

    string statusHint;
    public string StatusHint
    {
        get => statusHint;
        set => UpdateValue(value, ref statusHint, nameof(StatusHint));
    }

    public VisualProjectDataLinkTrajectory()
    {
        trajectoryLocations = new List<LocationData>();
        projectDataNames = new List<string>();
        profileName = string.Empty;
    }
        
    public override void Refresh()
    {
        OnPropertyChanged(nameof(ProjectDataNames));
        OnPropertyChanged(nameof(ProfileDataName));
        OnPropertyChanged(nameof(TrajectorySummary));
    }

    protected override void OnSerialize(SerializationProperty property, string key)
    {
        // Writes the resolved names, so a name from a live location replaces any stored fallback
        // in the output.
        string[] names = ProjectDataNames;
        string countKey = key + "_Item_Count";
        property.Add(countKey, names.Length);
            
        for (int i = 0; i < names.Length; i++)
        {
            string itemKey = key + "_Item_" + StringUtils.ToString(i);
            property.Add(itemKey, names[i]);
        }

        string profileKey = key + "_Profile";
        property.Add(profileKey, ProfileDataName);
    }

    /// <summary>
    /// Fills both lists directly, bypassing the setters and their notifications. It adds one null
    /// location per name so the lists keep equal length. With count 2, it reads key + "_Item_0" and
    /// key + "_Item_1".
    /// </summary>
    protected override void OnDeserialize(SerializationProperty property, string key)
    {
        string countKey = key + "_Item_Count";
        int count = property.GetAttribute<int>(countKey);
            
        for (int i = 0; i < count; i++)
        {
            string itemKey = key + "_Item_" + StringUtils.ToString(i);
            string name = property.GetAttribute<string>(itemKey);
            projectDataNames.Add(name);
            trajectoryLocations.Add(null);
        }
            
        string profileKey = key + "_Profile";
        // Goes through the setter, so IsProfileDefined and IsUsingDefaultProfile are notified as
        // well.
        ProfileDataName = property.GetAttribute<string>(profileKey);
    }
}
