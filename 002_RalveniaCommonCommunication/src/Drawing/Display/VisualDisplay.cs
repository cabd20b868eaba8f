/*
 * Keeps a display's resource links and project-data links in two observable collections. Any
 * change to either collection, or to any property of an item in it, is re-raised on the display as
 * a change to that collection's name. The constructor subscribes to both collections before
 * anything is added, so every item added later is wired, including the ones Deserialize adds.
 * Serialize writes a container with "General", "Resources" and "ProjectData" sections, plus
 * "RobotDescriptorContext" when a context exists. Each item writes itself under an index-based
 * key. Deserialize reads the same layout back, rebuilds each link through its own Deserialize, and
 * rebuilds the robot descriptor attribute by attribute.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using Ralvenia.Common.Communication.Controllers;
using Ralvenia.Common.Communication.Controllers.Context;
using Ralvenia.Common.Communication.Controllers.Kinematics;
using Ralvenia.Common.Core.Serialization;
using Ralvenia.Common.Core.Util;

namespace Ralvenia.Common.Communication.Drawing.Display;

public class VisualDisplay : NotifierBase
{
    /// <summary>
    /// Stored from the constructor; the same service is handed to every RobotDescriptorContext this
    /// class creates, here and in Deserialize.
    /// </summary>
    readonly IKinematicService kinematicService;

    bool useDescriptorContext;
    /// <summary>
    /// Saved in the "General" section. Deserialize falls back to false when the attribute is
    /// absent.
    /// </summary>
    public bool UseDescriptorContext
    {
        get => useDescriptorContext;
        set => UpdateValue(value, ref useDescriptorContext, nameof(UseDescriptorContext));
    }

    IRobotDescriptorContext robotDescriptorContext;
    /// <summary>
    /// The constructor and both branches of Deserialize assign a new context. The setter still
    /// accepts any value, so Serialize checks for null before writing the context section.
    /// </summary>
    public IRobotDescriptorContext RobotDescriptorContext
    {
        get => robotDescriptorContext;
        set => UpdateValue(value, ref robotDescriptorContext, nameof(RobotDescriptorContext));
    }

    /// <summary>
    /// A new GUID string for each instance. Only Deserialize replaces it, with the stored value;
    /// the setter is private.
    /// </summary>
    public string Identifier { get; private set; }

    public ExtendedObservableCollection<VisualResourceLink> Resources { get; private set; }

    public ExtendedObservableCollection<VisualProjectDataLinkBase> ProjectData { get; private set; }

    public VisualDisplay(IKinematicService kinematicService)
    {
        this.kinematicService = kinematicService;
        Identifier = Guid.NewGuid().ToString();
        Resources = new ExtendedObservableCollection<VisualResourceLink>();
        ProjectData = new ExtendedObservableCollection<VisualProjectDataLinkBase>();
        RobotDescriptorContext = new RobotDescriptorContext(kinematicService);
        // Subscribing here, before any Add, means every item added through the collection gets its
        // PropertyChanged handler attached.
        Resources.CollectionChanged += Resources_CollectionChanged;
        ProjectData.CollectionChanged += ProjectData_CollectionChanged;
    }

    /// <summary>
    /// Each link's Refresh re-raises its name notifications. Through
    /// ProjectDataLinkBase_PropertyChanged, those come back to this display's listeners as
    /// ProjectData changes.
    /// </summary>
    public void Refresh()
    {
        foreach (VisualProjectDataLinkBase data in ProjectData)
        {
            data.Refresh();
        }
    }

    /// <summary>
    /// Only Add and Remove attach or detach item handlers; any other action skips the switch and
    /// only raises the Resources notification. NewItems and OldItems are untyped lists, so each
    /// entry is type-checked before it is wired.
    /// </summary>
    void Resources_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        switch (e.Action)
        {
            case NotifyCollectionChangedAction.Add:
            {
                foreach (object obj in e.NewItems)
                {
                    if (obj is VisualResourceLink item)
                        item.PropertyChanged += VisualResourceLink_PropertyChanged;
                }

                break;
            }
            case NotifyCollectionChangedAction.Remove:
            {
                foreach (object obj in e.OldItems)
                {
                    if (obj is VisualResourceLink item)
                        item.PropertyChanged -= VisualResourceLink_PropertyChanged;
                }

                break;
            }
        }

        // Raised for every action, after the handlers are adjusted, so listeners can re-read the
        // whole collection.
        OnPropertyChanged(nameof(Resources));
    }

    /// <summary>
    /// Any property change on any linked resource is reported as a change to Resources. Which
    /// property changed is not passed on.
    /// </summary>
    void VisualResourceLink_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        OnPropertyChanged(nameof(Resources));
    }

    /// <summary>
    /// Same pattern as Resources_CollectionChanged, applied to the project-data links and reported
    /// as ProjectData.
    /// </summary>
    void ProjectData_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        switch (e.Action)
        {
            case NotifyCollectionChangedAction.Add:
            {
                foreach (object obj in e.NewItems)
                {
                    if (obj is VisualProjectDataLinkBase item)
                        item.PropertyChanged += ProjectDataLinkBase_PropertyChanged;
                }

                break;
            }
            case NotifyCollectionChangedAction.Remove:
            {
                foreach (object obj in e.OldItems)
                {
                    if (obj is VisualProjectDataLinkBase item)
                        item.PropertyChanged -= ProjectDataLinkBase_PropertyChanged;
                }

                break;
            }
        }

        OnPropertyChanged(nameof(ProjectData));
    }

    void ProjectDataLinkBase_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        OnPropertyChanged(nameof(ProjectData));
    }

    /// <summary>
    /// Keys come from each item's index. With two resources, ResourceCount is 2 and the links write
    /// under "Resource_0" and "Resource_1", each adding its own suffixed attributes. Deserialize
    /// must rebuild exactly these key names.
    /// </summary>
    public static string Serialize(VisualDisplay visualDisplay)
    {
        SerializationContainer container = new SerializationContainer(nameof(VisualDisplay));

        SerializationProperty displayProperty = container.Add("General");
        displayProperty.Add(nameof(Identifier), visualDisplay.Identifier);
        displayProperty.Add(nameof(UseDescriptorContext), visualDisplay.UseDescriptorContext);

        SerializationProperty resourceProperty = container.Add("Resources");
        resourceProperty.Add("ResourceCount", visualDisplay.Resources.Count);

        for (int i = 0; i < visualDisplay.Resources.Count; i++)
        {
            VisualResourceLink resourceLink = visualDisplay.Resources[i];

            // StringUtils.ToString formats the index. Deserialize builds its keys the same way, so
            // both sides must keep this format.
            string key = $"Resource_{StringUtils.ToString(i)}";
            resourceLink.Serialize(resourceProperty, key);
        }

        SerializationProperty dataProperty = container.Add("ProjectData");
        dataProperty.Add("ProjectDataCount", visualDisplay.ProjectData.Count);

        for (int i = 0; i < visualDisplay.ProjectData.Count; i++)
        {
            VisualProjectDataLinkBase data = visualDisplay.ProjectData[i];

            string key = $"ProjectData_{StringUtils.ToString(i)}";
            data.Serialize(dataProperty, key);
        }

        IRobotDescriptorContext descriptorContext = visualDisplay.RobotDescriptorContext;
        // With no context, the whole section is omitted. Deserialize then creates a fresh, empty
        // context.
        if (descriptorContext != null)
        {
            RobotDescriptor rd = descriptorContext.RobotDescriptor;
            SerializationProperty descriptorProperty = container.Add("RobotDescriptorContext");
            descriptorProperty.Add(nameof(RobotDescriptor.RobotName), rd.RobotName);
            // Enums are stored as ints, and Deserialize casts them back. Renumbering RobotModel or
            // KinematicModel would change what older text loads as.
            descriptorProperty.Add(nameof(RobotDescriptor.RobotModel), (int)rd.RobotModel);
            descriptorProperty.Add(nameof(RobotDescriptor.RobotModelExtraInfo), rd.RobotModelExtraInfo);
            descriptorProperty.Add(nameof(RobotDescriptor.KinematicModel), (int)rd.KinematicModel);
            descriptorProperty.Add(nameof(RobotDescriptor.KinematicConstants), rd.KinematicConstants);
            descriptorProperty.Add(nameof(RobotDescriptor.OptionFlags), rd.OptionFlags);
            descriptorProperty.Add(nameof(RobotDescriptor.AxisMask), rd.AxisMask);
            descriptorProperty.Add(nameof(RobotDescriptor.JointSoftMinimumLimits), rd.JointSoftMinimumLimits);
            descriptorProperty.Add(nameof(RobotDescriptor.JointSoftMaximumLimits), rd.JointSoftMaximumLimits);
            descriptorProperty.Add(nameof(RobotDescriptor.JointMaxSpeeds), rd.JointMaxSpeeds);
            descriptorProperty.Add(nameof(RobotDescriptor.JointMaxAccelerations), rd.JointMaxAccelerations);
            descriptorProperty.Add(nameof(RobotDescriptor.CartesianMaxSpeeds), rd.CartesianMaxSpeeds);
            descriptorProperty.Add(nameof(RobotDescriptor.CartesianMaxAccelerations), rd.CartesianMaxAccelerations);
            descriptorProperty.Add(nameof(RobotDescriptor.CoupleAccelerationDecelerationToSpeedFactor),
                rd.CoupleAccelerationDecelerationToSpeedFactor);

            // Each encoder type is stored as its int value. Deserialize reads them with
            // GetAttributeList<int> and casts each one back.
            int[] encoderTypes = rd.EncoderTypes.Select(et => (int)et).ToArray();
            descriptorProperty.Add(nameof(RobotDescriptor.EncoderTypes), encoderTypes);
            // The key is the literal "DefaultToolTransformation", not the property name
            // ToolTransformation. Deserialize reads the same literal.
            descriptorProperty.Add("DefaultToolTransformation", descriptorContext.ToolTransformation);
            descriptorProperty.Add(nameof(IRobotDescriptorContext.CustomHeadResourceIdentifier), descriptorContext.CustomHeadResourceIdentifier);
            descriptorProperty.Add(nameof(IRobotDescriptorContext.CustomGripperResourceIdentifier), descriptorContext.CustomGripperResourceIdentifier);
        }
        
        return Serializer.ToString(container);
    }

    /// <summary>
    /// The constructor gives the new display a fresh GUID and a default context, and the stored
    /// values then overwrite both. Only the ProjectData and RobotDescriptorContext sections are
    /// treated as optional here; "General" and "Resources" are used directly.
    /// </summary>
    public static VisualDisplay Deserialize(IKinematicService kinematicService, string text)
    {
        SerializationContainer container = Serializer.FromString(text);
        SerializationProperty displayProperty = container.GetProperty("General");

        VisualDisplay display = new VisualDisplay(kinematicService);
        display.Identifier = displayProperty.GetAttribute<string>(nameof(Identifier));
        // The overload with a default covers text written without this attribute.
        display.UseDescriptorContext = displayProperty.GetAttribute(nameof(UseDescriptorContext), false);

        SerializationProperty resourceProperty = container.GetProperty("Resources");
        int resourceCount = resourceProperty.GetAttribute<int>("ResourceCount");

        for (int i = 0; i < resourceCount; i++)
        {
            string key = $"Resource_{StringUtils.ToString(i)}";

            VisualResourceLink resourceLink = VisualResourceLink.Deserialize(resourceProperty, key);
            // Adding through the collection raises CollectionChanged, which subscribes the display
            // to the new link.
            display.Resources.Add(resourceLink);
        }

        SerializationProperty dataProperty = container.GetProperty("ProjectData");
        // The resourceCount variable is reused for the project-data count. A missing "ProjectData"
        // section gives 0, so the loop below never runs with a null dataProperty.
        resourceCount = dataProperty?.GetAttribute<int>("ProjectDataCount") ?? 0;

        for (int i = 0; i < resourceCount; i++)
        {
            string key = $"ProjectData_{StringUtils.ToString(i)}";

            // The base-class Deserialize picks the concrete link type from the stored type name.
            VisualProjectDataLinkBase data = VisualProjectDataLinkBase.Deserialize(dataProperty, key);
            display.ProjectData.Add(data);
        }
        
        SerializationProperty descriptorProperty = container.GetProperty("RobotDescriptorContext");
        if (descriptorProperty != null)
        {
            string robotName = descriptorProperty.GetAttribute<string>(nameof(RobotDescriptor.RobotName));
            RobotModel robotModel = (RobotModel)descriptorProperty.GetAttribute<int>(nameof(RobotDescriptor.RobotModel));
            int robotModelExtraInfo = descriptorProperty.GetAttribute<int>(nameof(RobotDescriptor.RobotModelExtraInfo));
            KinematicModel kinematicModel = (KinematicModel)descriptorProperty.GetAttribute<int>(nameof(RobotDescriptor.KinematicModel));
            double[] kinematicConstants = descriptorProperty.GetAttributeList<double>(nameof(RobotDescriptor.KinematicConstants));
            int optionFlags = descriptorProperty.GetAttribute<int>(nameof(RobotDescriptor.OptionFlags));
            int axisMask = descriptorProperty.GetAttribute<int>(nameof(RobotDescriptor.AxisMask));
            double[] jointSoftMinimumLimits = descriptorProperty.GetAttributeList<double>(nameof(RobotDescriptor.JointSoftMinimumLimits));
            double[] jointSoftMaximumLimits = descriptorProperty.GetAttributeList<double>(nameof(RobotDescriptor.JointSoftMaximumLimits));
            double[] jointMaxSpeeds = descriptorProperty.GetAttributeList<double>(nameof(RobotDescriptor.JointMaxSpeeds));
            double[] jointMaxAccelerations = descriptorProperty.GetAttributeList<double>(nameof(RobotDescriptor.JointMaxAccelerations));
            double[] cartesianMaxSpeeds = descriptorProperty.GetAttributeList<double>(nameof(RobotDescriptor.CartesianMaxSpeeds));
            double[] cartesianMaxAccelerations = descriptorProperty.GetAttributeList<double>(nameof(RobotDescriptor.CartesianMaxAccelerations));
            double coupleAccelerationDecelerationToSpeedFactor = descriptorProperty.GetAttribute<double>(nameof(RobotDescriptor.CoupleAccelerationDecelerationToSpeedFactor));
            EncoderType[] encoderTypes = descriptorProperty.GetAttributeList<int>(nameof(RobotDescriptor.EncoderTypes)).Select(v => (EncoderType)v).ToArray();

            // The arguments follow the constructor's order, not the order written by Serialize.
            // encoderTypes comes between the soft limits and the max speeds.
            RobotDescriptor robotDescriptor = new RobotDescriptor(1,
                robotName, robotModel, robotModelExtraInfo, kinematicModel, kinematicConstants, optionFlags, axisMask,
                jointSoftMinimumLimits, jointSoftMaximumLimits, encoderTypes, jointMaxSpeeds, jointMaxAccelerations, cartesianMaxSpeeds, cartesianMaxAccelerations, coupleAccelerationDecelerationToSpeedFactor);

            // Replaces the context the constructor created. The descriptor, tool transformation
            // and custom resource identifiers are then set on the new context.
            display.RobotDescriptorContext = new RobotDescriptorContext(kinematicService);
            display.RobotDescriptorContext.RobotDescriptor = robotDescriptor;
            display.RobotDescriptorContext.ToolTransformation = descriptorProperty.GetAttribute<GplTransform>("DefaultToolTransformation");
            display.RobotDescriptorContext.CustomHeadResourceIdentifier = descriptorProperty.GetAttribute<string>(nameof(IRobotDescriptorContext.CustomHeadResourceIdentifier));
            display.RobotDescriptorContext.CustomGripperResourceIdentifier = descriptorProperty.GetAttribute<string>(nameof(IRobotDescriptorContext.CustomGripperResourceIdentifier));
        }
        else
        {
            // The context is replaced here too, so a loaded display always has a non-null, freshly
            // built context.
            display.RobotDescriptorContext = new RobotDescriptorContext(kinematicService);
        }

        return display;
    }
}
