/*
 * Models a data logger's trigger setup and its collection entries as change-notifying objects, and
 * moves them between the device and the program. DataLoggerInformation reads parameters through
 * the communications handle and passes the raw strings to the TryParse methods. It sends back
 * values built by ConfigurationStrings and ConfigurationString, so the field order in parsing and
 * formatting must match the order of the data IDs used for reading and writing. Save and Load
 * store the same objects in a SerializationContainer under fixed key names. Setters go through
 * UpdateValue, and a setter whose value feeds a derived property also raises that derived
 * property's change.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Ralvenia.Common.Communication.Protocols.GplComm;
using Ralvenia.Common.Core.Serialization;
using Ralvenia.Common.Core.Util;

namespace Ralvenia.Common.Communication.Controllers
{
    /// <summary>
    /// Holds one trigger setup: condition, log mode, time offset, two data item references with
    /// three indices each, a comparison constant, two timing values and a comment. TryParse, Update
    /// and Load all fill an existing instance in place rather than replacing it, so holders of the
    /// instance see each change through property notifications.
    /// </summary>
    public class DataLoggerTriggerConfiguration : NotifierBase
    {
        private DataLoggerTriggerCondition condition;
        private DataLoggerTriggerLogMode logMode;
        private double timeOffset;

        /// <summary>
        /// First data item: a parameter ID plus primary, secondary and array indices; the second
        /// set below has the same shape and order.
        /// </summary>
        private ParameterDatabase dataID1;
        private int primaryIndex1;
        private int secondaryIndex1;
        private int arrayIndex1;

        private ParameterDatabase dataID2;
        private int primaryIndex2;
        private int secondaryIndex2;
        private int arrayIndex2;

        private double comparisonConstant;
        private double maxSaveTime;
        private double intervalTime;

        private string comment;

        /// <summary>
        /// Expects five strings in the order ConfigurationStrings produces them: the 11-field main
        /// string, comparison constant, maximum save time, interval time and comment. Returns false
        /// and leaves configuration untouched when the count or field checks fail; otherwise every
        /// property is assigned in turn through its setter, raising notifications.
        /// </summary>
        public static bool TryParse(string[] values, DataLoggerTriggerConfiguration configuration)
        {
            // Only the first four must be non-empty; the comment may be null or empty.
            if (values.Length != 5 ||
                values.Take(4).Any(v => string.IsNullOrEmpty(v)))
            {
                return false;
            }

            // Empty entries are dropped, so a doubled comma shortens the count and fails the check
            // below; for example "1, 0, 0.5, 5, 1, 0, 0, 0, 0, 0, 0" splits into 11 fields.
            var mainSplit = values[0].Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            if (mainSplit.Length != 11)
            {
                return false;
            }

            // Fields 0 to 2 are condition, log mode and time offset; enum values are cast straight
            // from integers, so a code with no named member is kept as its raw number.
            configuration.Condition = (DataLoggerTriggerCondition)mainSplit[0].ConvertToInteger();
            configuration.LogMode = (DataLoggerTriggerLogMode)mainSplit[1].ConvertToInteger();
            configuration.TimeOffset = mainSplit[2].ConvertToDouble();

            // Fields 3 to 6 describe the first data item and 7 to 10 the second, in the same order
            // ConfigurationStrings writes them.
            configuration.DataID1 = (ParameterDatabase)mainSplit[3].ConvertToInteger();
            configuration.PrimaryIndex1 = mainSplit[4].ConvertToInteger();
            configuration.SecondaryIndex1 = mainSplit[5].ConvertToInteger();
            configuration.ArrayIndex1 = mainSplit[6].ConvertToInteger();

            configuration.DataID2 = (ParameterDatabase)mainSplit[7].ConvertToInteger();
            configuration.PrimaryIndex2 = mainSplit[8].ConvertToInteger();
            configuration.SecondaryIndex2 = mainSplit[9].ConvertToInteger();
            configuration.ArrayIndex2 = mainSplit[10].ConvertToInteger();

            // Each of the remaining numbers comes from its own string rather than from the main
            // split.
            configuration.ComparisonConstant = values[1].ConvertToDouble();
            configuration.MaxSaveTime = values[2].ConvertToDouble();
            configuration.IntervalTime = values[3].ConvertToDouble();

            // The comment is stored exactly as read, with no further checks.
            configuration.Comment = values[4];

            return true;
        }

        public DataLoggerTriggerCondition Condition
        {
            get
            {
                return this.condition;
            }
            set
            {
                // ConditionRequiresDataItems is derived from Condition, so its change is raised
                // only when UpdateValue reports that Condition changed.
                if (this.UpdateValue<DataLoggerTriggerCondition>(value, ref this.condition, "Condition"))
                {
                    this.OnPropertyChanged("ConditionRequiresDataItems");
                }
            }
        }

        /// <summary>
        /// True for any condition whose numeric value is not 0; for example, code 0 gives false and
        /// code 2 gives true.
        /// </summary>
        public bool ConditionRequiresDataItems
        {
            get
            {
                return (int)this.Condition != 0;
            }
        }

        public DataLoggerTriggerLogMode LogMode
        {
            get
            {
                return this.logMode;
            }
            set
            {
                this.UpdateValue<DataLoggerTriggerLogMode>(value, ref this.logMode, "LogMode");
            }
        }

        public double TimeOffset
        {
            get
            {
                return this.timeOffset;
            }
            set
            {
                this.UpdateValue<double>(value, ref this.timeOffset, "TimeOffset");
            }
        }

        public ParameterDatabase DataID1
        {
            get
            {
                return this.dataID1;
            }
            set
            {
                // DataID1Value mirrors this value as an int, so it is notified together with
                // DataID1.
                if (this.UpdateValue<ParameterDatabase>(value, ref this.dataID1, "DataID1"))
                {
                    this.OnPropertyChanged("DataID1Value");
                }
            }
        }

        /// <summary>
        /// Integer view of DataID1; setting it goes through the DataID1 setter, so both
        /// notifications fire from there.
        /// </summary>
        public int DataID1Value
        {
            get
            {
                return (int)this.DataID1;
            }
            set
            {
                this.DataID1 = (ParameterDatabase)value;
            }
        }

        public int PrimaryIndex1
        {
            get
            {
                return this.primaryIndex1;
            }
            set
            {
                this.UpdateValue<int>(value, ref this.primaryIndex1, "PrimaryIndex1");
            }
        }

        public int SecondaryIndex1
        {
            get
            {
                return this.secondaryIndex1;
            }
            set
            {
                this.UpdateValue<int>(value, ref this.secondaryIndex1, "SecondaryIndex1");
            }
        }

        public int ArrayIndex1
        {
            get
            {
                return this.arrayIndex1;
            }
            set
            {
                this.UpdateValue<int>(value, ref this.arrayIndex1, "ArrayIndex1");
            }
        }

        public ParameterDatabase DataID2
        {
            get
            {
                return this.dataID2;
            }
            set
            {
                // DataID2Value, UseConstantComparison and UseDataIDComparison all derive from
                // DataID2, so each is re-notified when it changes.
                if (this.UpdateValue<ParameterDatabase>(value, ref this.dataID2, "DataID2"))
                {
                    this.OnPropertyChanged("DataID2Value");
                    this.OnPropertyChanged("UseConstantComparison");
                    this.OnPropertyChanged("UseDataIDComparison");
                }
            }
        }

        /// <summary>
        /// Integer view of DataID2; setting it goes through the DataID2 setter and its three extra
        /// notifications.
        /// </summary>
        public int DataID2Value
        {
            get
            {
                return (int)this.DataID2;
            }
            set
            {
                this.DataID2 = (ParameterDatabase)value;
            }
        }

        /// <summary>
        /// True when DataID2 is 0; UseDataIDComparison is its exact opposite, so exactly one of the
        /// two is true at any time.
        /// </summary>
        public bool UseConstantComparison
        {
            get
            {
                return this.DataID2Value == 0;
            }
        }

        public bool UseDataIDComparison
        {
            get
            {
                return this.DataID2Value != 0;
            }
        }

        public int PrimaryIndex2
        {
            get
            {
                return this.primaryIndex2;
            }
            set
            {
                this.UpdateValue<int>(value, ref this.primaryIndex2, "PrimaryIndex2");
            }
        }

        public int SecondaryIndex2
        {
            get
            {
                return this.secondaryIndex2;
            }
            set
            {
                this.UpdateValue<int>(value, ref this.secondaryIndex2, "SecondaryIndex2");
            }
        }

        public int ArrayIndex2
        {
            get
            {
                return this.arrayIndex2;
            }
            set
            {
                this.UpdateValue<int>(value, ref this.arrayIndex2, "ArrayIndex2");
            }
        }

        public double ComparisonConstant
        {
            get
            {
                return this.comparisonConstant;
            }
            set
            {
                this.UpdateValue<double>(value, ref this.comparisonConstant, "ComparisonConstant");
            }
        }

        public double MaxSaveTime
        {
            get
            {
                return this.maxSaveTime;
            }
            set
            {
                this.UpdateValue<double>(value, ref this.maxSaveTime, "MaxSaveTime");
            }
        }

        public double IntervalTime
        {
            get
            {
                return this.intervalTime;
            }
            set
            {
                this.UpdateValue<double>(value, ref this.intervalTime, "IntervalTime");
            }
        }

        public string Comment
        {
            get
            {
                return this.comment;
            }
            set
            {
                this.UpdateValue<string>(value, ref this.comment, "Comment");
            }
        }

        /// <summary>
        /// Builds the five strings in the order TryParse reads them and WriteTriggerConfiguration
        /// sends them, one per data ID. The main string joins 11 fields with ", ", each number
        /// written by StringUtils.ToString; with condition 1 and log mode 2 it starts with those
        /// two codes followed by the offset.
        /// </summary>
        public string[] ConfigurationStrings
        {
            get
            {
                var mainString = StringUtils.ToString((int)this.Condition) + ", " +
                    StringUtils.ToString((int)this.LogMode) + ", " +
                    StringUtils.ToString(this.TimeOffset) + ", " +
                    StringUtils.ToString((int)this.DataID1) + ", " +
                    StringUtils.ToString(this.PrimaryIndex1) + ", " +
                    StringUtils.ToString(this.SecondaryIndex1) + ", " +
                    StringUtils.ToString(this.ArrayIndex1) + ", " +
                    StringUtils.ToString((int)this.DataID2) + ", " +
                    StringUtils.ToString(this.PrimaryIndex2) + ", " +
                    StringUtils.ToString(this.SecondaryIndex2) + ", " +
                    StringUtils.ToString(this.ArrayIndex2);

                // A null result from StringUtils.ToString becomes an empty string, so every array
                // slot holds a string.
                var compString = StringUtils.ToString(this.ComparisonConstant) ?? "";
                var maxTString = StringUtils.ToString(this.MaxSaveTime) ?? "";
                var intString = StringUtils.ToString(this.IntervalTime) ?? "";
                // The comment is wrapped in double quotes; a null Comment gives two quotes with
                // nothing between, since string concatenation treats null as empty.
                var commentString = "\"" + this.Comment + "\"";

                return new[] { mainString, compString, maxTString, intString, commentString };
            }
        }

        public DataLoggerTriggerConfiguration()
        {
        }

        /// <summary>
        /// Copies every value from copy, each through its setter, so each assignment follows the
        /// same UpdateValue and notification rules as any other set, and derived properties follow
        /// along. Reading copy.dataID1 and copy.dataID2 directly yields the same values as their
        /// properties.
        /// </summary>
        public void Update(DataLoggerTriggerConfiguration copy)
        {
            this.Comment = copy.Comment;

            this.Condition = copy.Condition;
            this.LogMode = copy.LogMode;
            this.TimeOffset = copy.TimeOffset;

            this.DataID1 = copy.dataID1;
            this.PrimaryIndex1 = copy.PrimaryIndex1;
            this.SecondaryIndex1 = copy.SecondaryIndex1;
            this.ArrayIndex1 = copy.ArrayIndex1;

            this.DataID2 = copy.dataID2;
            this.PrimaryIndex2 = copy.PrimaryIndex2;
            this.SecondaryIndex2 = copy.SecondaryIndex2;
            this.ArrayIndex2 = copy.ArrayIndex2;

            this.ComparisonConstant = copy.ComparisonConstant;
            this.MaxSaveTime = copy.MaxSaveTime;
            this.IntervalTime = copy.IntervalTime;
        }

        /// <summary>
        /// Writes every value under a "General" property with one key per property, storing enums
        /// as ints. Load reads the same key names, so renaming a key here needs the same change
        /// there.
        /// </summary>
        public static void Save(DataLoggerTriggerConfiguration configuration, SerializationContainer container)
        {
            var property = container.Add("General");
            property.Add("Comment", configuration.Comment);
            property.Add("Condition", (int)configuration.Condition);
            property.Add("LogMode", (int)configuration.LogMode);
            property.Add("TimeOffset", configuration.TimeOffset);

            property.Add("DataID1", (int)configuration.DataID1);
            property.Add("PrimaryIndex1", configuration.PrimaryIndex1);
            property.Add("SecondaryIndex1", configuration.SecondaryIndex1);
            property.Add("ArrayIndex1", configuration.ArrayIndex1);

            property.Add("DataID2", (int)configuration.DataID2);
            property.Add("PrimaryIndex2", configuration.PrimaryIndex2);
            property.Add("SecondaryIndex2", configuration.SecondaryIndex2);
            property.Add("ArrayIndex2", configuration.ArrayIndex2);

            property.Add("ComparisonConstant", configuration.ComparisonConstant);
            property.Add("MaxSaveTime", configuration.MaxSaveTime);
            property.Add("IntervalTime", configuration.IntervalTime);
        }

        /// <summary>
        /// Reads back the keys Save writes and assigns them through the setters, casting the stored
        /// ints back to their enum types.
        /// </summary>
        public static void Load(DataLoggerTriggerConfiguration configuration, SerializationContainer container)
        {
            var property = container.GetProperty("General");
            configuration.Comment = property.GetAttribute<string>("Comment");
            configuration.Condition = (DataLoggerTriggerCondition)property.GetAttribute<int>("Condition");
            configuration.LogMode = (DataLoggerTriggerLogMode)property.GetAttribute<int>("LogMode");
            configuration.TimeOffset = property.GetAttribute<double>("TimeOffset");

            configuration.DataID1 = (ParameterDatabase)property.GetAttribute<int>("DataID1");
            configuration.PrimaryIndex1 = property.GetAttribute<int>("PrimaryIndex1");
            configuration.SecondaryIndex1 = property.GetAttribute<int>("SecondaryIndex1");
            configuration.ArrayIndex1 = property.GetAttribute<int>("ArrayIndex1");

            configuration.DataID2 = (ParameterDatabase)property.GetAttribute<int>("DataID2");
            configuration.PrimaryIndex2 = property.GetAttribute<int>("PrimaryIndex2");
            configuration.SecondaryIndex2 = property.GetAttribute<int>("SecondaryIndex2");
            configuration.ArrayIndex2 = property.GetAttribute<int>("ArrayIndex2");

            configuration.ComparisonConstant = property.GetAttribute<double>("ComparisonConstant");
            configuration.MaxSaveTime = property.GetAttribute<double>("MaxSaveTime");
            configuration.IntervalTime = property.GetAttribute<double>("IntervalTime");
        }
    }

    /// <summary>
    /// One logged data item: the parameter ID it was read from (SourceID) and four integers
    /// describing the collected item. It is parsed from that parameter and written back to it.
    /// </summary>
    public class DataLoggerCollectionElement : NotifierBase
    {
        private ParameterDatabase databaseCollectionID;
        private int unit;
        private int unit2;
        private int array;

        /// <summary>
        /// Returns false with element null for a null or empty string, or when the comma split does
        /// not give exactly four fields. For example, "5, 1, 0, 2" gives collection ID 5, Unit 1,
        /// Unit2 0 and Array 2. The count check guarantees the constructor's four-value rule holds.
        /// </summary>
        public static bool TryParse(ParameterDatabase parameterDatabase, string value, out DataLoggerCollectionElement element)
        {
            element = null;

            if (string.IsNullOrEmpty(value))
            {
                return false;
            }
            var split = value.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            if (split.Length != 4)
            {
                return false;
            }

            var iValues = split.Select(v => v.ToInteger()).ToArray(); //4

            element = new DataLoggerCollectionElement(parameterDatabase, iValues);
            return true;
        }

        /// <summary>
        /// The parameter ID the element came from and is written back to; only the constructors and
        /// Load set it.
        /// </summary>
        public ParameterDatabase SourceID { get; private set; }

        public ParameterDatabase DatabaseCollectionID
        {
            get
            {
                return this.databaseCollectionID;
            }
            set
            {
                // DatabaseCollectionCode is the int view of this value, so it is notified on
                // change.
                if (this.UpdateValue<ParameterDatabase>(value, ref this.databaseCollectionID, "DatabaseCollectionID"))
                {
                    this.OnPropertyChanged("DatabaseCollectionCode");
                }
            }
        }

        /// <summary>
        /// Setting it goes through DatabaseCollectionID, which raises both notifications.
        /// </summary>
        public int DatabaseCollectionCode
        {
            get
            {
                return (int)this.DatabaseCollectionID;
            }
            set
            {
                this.DatabaseCollectionID = (ParameterDatabase)value;
            }
        }

        public int Unit
        {
            get
            {
                return this.unit;
            }
            set
            {
                this.UpdateValue<int>(value, ref this.unit, "Unit");
            }
        }

        public int Unit2
        {
            get
            {
                return this.unit2;
            }
            set
            {
                this.UpdateValue<int>(value, ref this.unit2, "Unit2");
            }
        }

        public int Array
        {
            get
            {
                return this.array;
            }
            set
            {
                this.UpdateValue<int>(value, ref this.array, "Array");
            }
        }

        /// <summary>
        /// Joins the four values with ", " in the order TryParse reads them, so
        /// WriteCollectionElements sends them back in the shape ReadCollectionElements parses.
        /// SourceID is not included because it is the destination, not the content.
        /// </summary>
        public string ConfigurationString
        {
            get
            {
                return StringUtils.ToString((int)this.DatabaseCollectionID) + ", " +
                    StringUtils.ToString(this.Unit) + ", " + StringUtils.ToString(this.Unit2) + ", " +
                    StringUtils.ToString(this.Array);
            }
        }

        public DataLoggerCollectionElement()
        {
        }

        /// <summary>
        /// Copies all five values, SourceID included, so the copy writes back to the same
        /// parameter.
        /// </summary>
        public DataLoggerCollectionElement(DataLoggerCollectionElement copy)
        {
            this.SourceID = copy.SourceID;
            this.DatabaseCollectionID = copy.DatabaseCollectionID;
            this.Unit = copy.Unit;
            this.Unit2 = copy.Unit2;
            this.Array = copy.Array;
        }

        /// <summary>
        /// Throws ArgumentException unless given exactly four values: collection ID, Unit, Unit2
        /// and Array, in that order.
        /// </summary>
        public DataLoggerCollectionElement(ParameterDatabase sourceID, int[] iValues)
        {
            if (iValues.Length != 4)
            {
                throw new ArgumentException(nameof(iValues));
            }

            this.SourceID = sourceID;
            this.DatabaseCollectionID = (ParameterDatabase)iValues[0];
            this.Unit = iValues[1];
            this.Unit2 = iValues[2];
            this.Array = iValues[3];
        }

        /// <summary>
        /// Keys are prefixed with key and an underscore, so several elements can share one
        /// property; key "E1" gives "E1_Unit". Load must be called with the same key.
        /// </summary>
        public static void Save(DataLoggerCollectionElement element, SerializationProperty property, string key)
        {
            property.Add(key + "_SourceID", (int)element.SourceID);
            property.Add(key + "_DatabaseCollectionID", (int)element.DatabaseCollectionID);
            property.Add(key + "_Unit", element.Unit);
            property.Add(key + "_Unit2", element.Unit2);
            property.Add(key + "_Array", element.Array);
        }

        /// <summary>
        /// Reads the prefixed keys Save writes; SourceID can be set here because its setter is
        /// private to this class.
        /// </summary>
        public static void Load(DataLoggerCollectionElement element, SerializationProperty property, string key)
        {
            element.SourceID = (ParameterDatabase)property.GetAttribute<int>(key + "_SourceID");
            element.DatabaseCollectionID = (ParameterDatabase)property.GetAttribute<int>(key + "_DatabaseCollectionID");
            element.Unit = property.GetAttribute<int>(key + "_Unit");
            element.Unit2 = property.GetAttribute<int>(key + "_Unit2");
            element.Array = property.GetAttribute<int>(key + "_Array");
        }
    }

    /// <summary>
    /// Reads and writes data logger settings through the Handle from the base class, turning raw
    /// parameter strings into the objects above and back.
    /// </summary>
    public class DataLoggerInformation : InformationBase
    {
        public bool IsLoading
        {
            get
            {
                ParameterDatabase databaseID = ParameterDatabase.DataLogger_DataLoggerLoadCommand;

                // Reads with indices 1, 0, 0; a failed read returns false, so false does not
                // distinguish idle from unreadable.
                if (this.Handle.ReadDataIDInt(databaseID, 1, 0, 0, out var value) == false)
                {
                    return false;
                }
                return value.ConvertToBoolean();
            }
        }

        public bool Enable
        {
            get
            {
                ParameterDatabase databaseID = ParameterDatabase.DataLogger_DataLoggerEnable;

                // Same read rule as IsLoading: a failed read is reported as disabled.
                if (this.Handle.ReadDataIDInt(databaseID, 1, 0, 0, out var value) == false)
                {
                    return false;
                }
                return value.ConvertToBoolean();
            }
            set
            {
                ParameterDatabase databaseID = ParameterDatabase.DataLogger_DataLoggerEnable;
                // Sends "1" or "0"; the result of SetDataID is not passed to the caller.
                var sendValue = (value ? 1 : 0).ToString();
                this.Handle.SetDataID(databaseID, 1, 0, 0, sendValue);
            }
        }

        public DataLoggerInformation(Protocols.GplComm.Communications handle) : base(handle)
        {
        }

        /// <summary>
        /// Reads parameter IDs 701 up to 715 (endID is exclusive, so 15 reads) and keeps only those
        /// with a non-negative status that also parse. Skipped IDs leave no gap, so array positions
        /// do not map to IDs; each element's SourceID records its origin. The result is empty, not
        /// null, when nothing parses.
        /// </summary>
        public DataLoggerCollectionElement[] ReadCollectionElements()
        {
            var results = new List<DataLoggerCollectionElement>();
            int startID = 701;
            int endID = 716;
            for (int i = startID; i < endID; i++)
            {
                var databaseID = (ParameterDatabase)i;
                var o = this.Handle.ReadDataID(databaseID);
                if (o.objStatusCode >= 0 && DataLoggerCollectionElement.TryParse(databaseID, o.objDataValue, out var element))
                {
                    results.Add(element);
                }
            }

            return results.ToArray();
        }

        /// <summary>
        /// Writes each item's ConfigurationString to its own SourceID, one parameter per item, in
        /// array order.
        /// </summary>
        public void WriteCollectionElements(DataLoggerCollectionElement[] items)
        {
            foreach (var item in items)
            {
                this.Handle.SetDataID(item.SourceID, 1, 0, 0, item.ConfigurationString);
            }
        }

        /// <summary>
        /// Returns null when reading or parsing fails; otherwise a new, filled configuration.
        /// </summary>
        public DataLoggerTriggerConfiguration ReadTriggerConfiguration()
        {
            var results = new DataLoggerTriggerConfiguration();
            if (this.UpdateTriggerConfiguration(results) == false)
            {
                return null;
            }
            return results;
        }

        /// <summary>
        /// Reads the five trigger parameters in the order TryParse expects its values. It stops at
        /// the first negative status, so the count check below catches any failed read and returns
        /// false before configuration is touched. If all reads succeed, TryParse fills
        /// configuration in place and gives the final result.
        /// </summary>
        public bool UpdateTriggerConfiguration(DataLoggerTriggerConfiguration configuration)
        {
            var databaseIDs = new[] { ParameterDatabase.DataLogger_DataLoggerTrigger1,
                ParameterDatabase.DataLogger_DataLoggerTriggerConstant1,
                ParameterDatabase.DataLogger_DataLoggerMaxTimeInSec,
                ParameterDatabase.DataLogger_DataLoggerIntervalInSec,
                ParameterDatabase.DataLogger_DataLoggerCommentText};

            var readValues = new List<string>();
            foreach (var databaseID in databaseIDs)
            {
                var o = this.Handle.ReadDataID(databaseID);
                if (o.objStatusCode < 0)
                {
                    break;
                }
                readValues.Add(o.objDataValue);
            }

            if (readValues.Count != databaseIDs.Length)
            {
                return false;
            }

            return DataLoggerTriggerConfiguration.TryParse(readValues.ToArray(), configuration);
        }

        /// <summary>
        /// Sends ConfigurationStrings to the same five IDs, paired by index, so both lists must
        /// keep the same order and length. A length mismatch throws InvalidOperationException
        /// before anything is sent.
        /// </summary>
        public void WriteTriggerConfiguration(DataLoggerTriggerConfiguration triggerConfiguration)
        {
            var databaseIDs = new[] { ParameterDatabase.DataLogger_DataLoggerTrigger1,
                ParameterDatabase.DataLogger_DataLoggerTriggerConstant1,
                ParameterDatabase.DataLogger_DataLoggerMaxTimeInSec,
                ParameterDatabase.DataLogger_DataLoggerIntervalInSec,
                ParameterDatabase.DataLogger_DataLoggerCommentText};

            var writeValues = triggerConfiguration.ConfigurationStrings;

            if (writeValues.Length != databaseIDs.Length)
            {
                throw new InvalidOperationException();
            }
            for (int i = 0; i < writeValues.Length; i++)
            {
                var databaseID = databaseIDs[i];
                var value = writeValues[i];
                this.Handle.SetDataID(databaseID, 1, 0, 0, value);
            }
        }

        /// <summary>
        /// Returns null when UpdateStatus fails; otherwise a new, filled status.
        /// </summary>
        public DataLoggerStatus ReadStatus()
        {
            var results = new DataLoggerStatus();
            if (this.UpdateStatus(results) == false)
            {
                return null;
            }
            return results;
        }

        /// <summary>
        /// Fails on a negative status or an empty value; otherwise parsing is left to
        /// DataLoggerStatus.TryParse, which fills status in place.
        /// </summary>
        public bool UpdateStatus(DataLoggerStatus status)
        {
            var o = this.Handle.ReadDataID(ParameterDatabase.DataLogger_DataLoggerInfo);
            if (o.objStatusCode < 0 || string.IsNullOrEmpty(o.objDataValue))
            {
                return false;
            }
            return DataLoggerStatus.TryParse(o.objDataValue, status);
        }

        /// <summary>
        /// Sends 1 or 0 to the load-command parameter and returns SetDataID's result unchanged. On
        /// a negative result, statusDescription is cut to the trimmed text after its last colon;
        /// for example, "Error 3: busy" becomes "busy", and text with no colon is kept whole.
        /// </summary>
        public int Load(bool enable, out string statusDescription)
        {
            ParameterDatabase databaseID = ParameterDatabase.DataLogger_DataLoggerLoadCommand;
            var sendValue = (enable ? 1 : 0).ToString();
            var result = this.Handle.SetDataID(databaseID, 1, 0, 0, sendValue, out statusDescription);

            if (result < 0)
            {
                var index = statusDescription.LastIndexOf(":");
                if (index >= 0)
                {
                    statusDescription = statusDescription.Substring(index + 1).Trim();
                }
            }
            return result;
        }
    }
}
