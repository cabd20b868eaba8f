/*
 * Wraps one property of a vision tool instance whose metadata arrives as a text of Header[value]
 * fields (Type, Category, Description, ReadOnly, EnumValues, MinValue, MaxValue, CanAutoSet). The
 * value is held as one raw string that typed accessors (Single, Double, Boolean, Int32, String,
 * enum, custom handler) parse and format. Display name, category, description and enum labels are
 * looked up through translation keys with fallbacks. A typed setter that changes the value raises
 * its change notification and sets IsUpdating. HandlePropertySetCompletion stores the value it is
 * given, notifies the matching typed view and clears IsUpdating. CompareTo orders properties by a
 * fixed list of translated categories.
 */
using Ralvenia.Common.Communication.Vision.VisionEngineComm.CustomProperties;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Ralvenia.Common.Communication.Vision.VisionEngineComm
{
    public class VisionToolInstanceProperty : PropertyNotifierBase, IComparable<VisionToolInstanceProperty>
    {
        /// <summary>
        /// Translated category names in display order, filled at construction and read only by
        /// CompareTo.
        /// </summary>
        private List<string> categorySort;
        private string parentType;
        private string propertyTypeName;
        /// <summary>
        /// Raw enum tokens in the same order as EnumValues. This array stays empty when the
        /// property is not an enum.
        /// </summary>
        private string[] rawEnumValues;

        /// <summary>
        /// Null means the property is not custom. IsCustom and every custom accessor test this
        /// field.
        /// </summary>
        private CustomPropertyHandler propertyHandler;
        /// <summary>
        /// Raw value shared by every typed accessor. Each setter rewrites it and each getter parses
        /// it again.
        /// </summary>
        private string currentValue;

        #region Construction / Destruction

        public VisionToolInstanceProperty(ILanguageService languageService,
            ILogService logService,
            string parentType, 
            string name, 
            string currentValue, 
            string propertyInfo,
            CustomPropertyHandler propertyHandler) : base(languageService, logService)
        {
            this.propertyHandler = propertyHandler;
            PropertyName = name;
            this.currentValue = currentValue;
            this.parentType = parentType;
            DisplayName = GetDisplayName(parentType, name);
            categorySort = new List<string>();
            this.Extract("Type", propertyInfo, out propertyTypeName);
            // Category and Description prefer a translation, for example the key
            // PVCommon_Caliper_Category_Width for parentType Caliper and name Width. The raw
            // Category[...] or Description[...] field is used only when no translation is found.
            Category = GetValue(parentType, name, "Category", propertyInfo);
            Description = GetValue(parentType, name, "Description", propertyInfo);
            IsReadOnly = GetReadOnlyStatus(propertyInfo);
            rawEnumValues = new string[0];
            if (!IsCustom && Extract("EnumValues", propertyInfo, out string enumValues))
            {
                InitializeEnumValues(enumValues, out rawEnumValues);
            }
            //
            // For numeric values.
            // 
            this.GetRangeInformation(propertyInfo);
            InitializeCategorySort();
        }

        private void InitializeCategorySort()
        {
            categorySort.Add(Translate("PVCommon_Category_Identity"));
            categorySort.Add(Translate("PVCommon_Category_PlacementSize"));
            categorySort.Add(Translate("PVCommon_Category_Operation"));
            categorySort.Add(Translate("PVCommon_Category_Thresholds"));
            categorySort.Add(Translate("PVCommon_Category_AdvancedOperation"));
            categorySort.Add(Translate("PVCommon_Category_Barcode_Codes_1D"));
            categorySort.Add(Translate("PVCommon_Category_Barcode_Codes_2D"));
            categorySort.Add(Translate("PVCommon_Category_Acquire_Video"));
            categorySort.Add(Translate("PVCommon_Category_InspectionSettings"));
            categorySort.Add(Translate("PVCommon_Category_ResultSettings"));
            categorySort.Add(Translate("PVCommon_Category_Training"));
        }

        /// <summary>
        /// IsRangeDefined is true only when both MinValue and MaxValue are present and parse as
        /// doubles. For example, "MinValue[0] MaxValue[abc]" leaves the range undefined. CanAutoSet
        /// is only written when its field is present.
        /// </summary>
        private void GetRangeInformation(string propertyInfo)
        {
            bool hasMin = Extract("MinValue", propertyInfo, out string minValue);
            bool hasMax = Extract("MaxValue", propertyInfo, out string maxValue);
            bool hasAutoSet = Extract("CanAutoSet", propertyInfo, out string canAutoSet);

            if(hasMin)
            {
                hasMin = double.TryParse(minValue, out double result);
                if(hasMin)
                {
                    MinValue = result;
                }
            }

            if(hasMax)
            {
                hasMax = double.TryParse(maxValue, out double result);
                MaxValue = result;
            }

            if(hasAutoSet)
            {
                CanAutoSet = NumberUtils.ConvertToBoolean(canAutoSet);
            }

            IsRangeDefined = hasMin && hasMax;
        }

        /// <summary>
        /// Tokens are split on single spaces, so "Low  High" with two spaces yields an empty token
        /// between them. Each display label is looked up from its raw token.
        /// </summary>
        private void InitializeEnumValues(string enumValues, out string[] baseValues)
        {
            IsEnum = true;
            baseValues = enumValues.Split(' ').ToArray();
            EnumValues = baseValues.Select(v => ConvertEnumToDisplayString(v)).ToArray();
        }

        /// <summary>
        /// Takes the first occurrence of header + "[" anywhere in the text and returns everything
        /// up to the next "]". For example, Extract("Type", "Type[Double] ReadOnly[True]") yields
        /// "Double". A longer header that ends with the same word, such as SubType[...], matches
        /// too if it appears earlier. When the closing bracket is missing, the result is false and
        /// the value is empty.
        /// </summary>
        private bool Extract(string header, string propertyInfo, out string value)
        {
            bool foundValue = false;
            value = string.Empty;

            var headerStartIndex = propertyInfo.IndexOf(header + "[");
            if (headerStartIndex != -1)
            {
                var info = propertyInfo.Substring(headerStartIndex + header.Length + 1);
                var infoEndIndex = info.IndexOf("]");
                if (infoEndIndex != -1)
                {
                    value = info.Substring(0, infoEndIndex);
                    foundValue = true;
                }
            }

            return foundValue;
        }

        /// <summary>
        /// Translate returning its own key counts as "not found". The lookup tries
        /// PVCommon_{parentType}_{name}, then PVCommon_VisionToolBase_{name}, and falls back to the
        /// raw name.
        /// </summary>
        private string GetDisplayName(string parentType, string name)
        {
            // This method only looks for the translation that has the best option.

            string baseName = "PVCommon_" + parentType + "_" + name;
            string displayName = Translate(baseName);

            if (displayName == baseName)
            {
                baseName = "PVCommon_VisionToolBase_" + name;
                displayName = Translate(baseName);

                if (displayName == baseName)
                {
                    displayName = string.Empty;
                }
            }

            // In the case the parent name isn't found
            if(!string.IsNullOrEmpty(displayName))
            {
                return displayName;
            }

            return name;
        }

        /// <summary>
        /// Builds PVCommon_{parentType}_{optionName}_{name}, or leaves out the option part when
        /// optionName is empty, and then retries with VisionToolBase in place of parentType. A
        /// found translation is translated once more and replaced if that second lookup differs, so
        /// a translation may point at another key. Returns false with an empty value when neither
        /// key exists.
        /// </summary>
        private bool FindDefault(string parentType, string name, string optionName, out string value)
        {
            // This method only looks for the translation that has the best option.

            bool foundValue = false;
            value = string.Empty;
            string baseName;

            if (string.IsNullOrEmpty(optionName))
            {
                // This is a case where we find an enum value itself
                baseName = "PVCommon_" + parentType + "_" + name;
            }
            else
            {
                baseName = "PVCommon_" + parentType + "_" + optionName + "_" + name;
            }

            string displayName = Translate(baseName);
            
            if (displayName == baseName)
            {
                if(string.IsNullOrEmpty(optionName))
                {
                    baseName = "PVCommon_VisionToolBase_" + name;
                }
                else
                {
                    baseName = "PVCommon_VisionToolBase_" + optionName + "_" + name;
                }

                displayName = Translate(baseName);
                if (displayName != baseName)
                {
                    foundValue = true;
                }
            }
            else
            {
                foundValue = true;
            }

            if(foundValue)
            {
                var language = Translate(displayName);
                
                if(displayName != language)
                {
                    displayName = language;
                }

                value = displayName;
            }

            return foundValue;
        }

        /// <summary>
        /// Returns an empty string when there is neither a translation nor a raw field.
        /// </summary>
        private string GetValue(string parentType, string name, string optionName, string propertyInfo)
        {
            string value = string.Empty;
            if (FindDefault(parentType, name, optionName, out string buffer))
            {
                value = buffer;
            }
            else if (Extract(optionName, propertyInfo, out string rawValue))
            {
                value = rawValue;
            }
            return value;
        }

        /// <summary>
        /// Enum labels use the property name as the option part, so token Fast of property Mode on
        /// parentType Caliper is looked up as PVCommon_Caliper_Mode_Fast. An untranslated token is
        /// shown as it is.
        /// </summary>
        private string ConvertEnumToDisplayString(string enumText)
        {
            if(!FindDefault(this.parentType, enumText, this.PropertyName, out string displayName))
            {
                return enumText;
            }
            return displayName;
        }

        /// <summary>
        /// Linear scan that translates each raw token again and returns the first whose label
        /// matches. If two tokens share a label, the first wins. Text that matches no label is
        /// returned unchanged.
        /// </summary>
        private string ConvertDisplayStringToEnum(string displayString)
        {
            foreach (var rawValue in rawEnumValues)
            {
                if(ConvertEnumToDisplayString(rawValue) == displayString)
                {
                    return rawValue;
                }
            }

            return displayString;
        }

        /// <summary>
        /// Yields false when the field is missing or does not parse. Boolean.TryParse accepts True
        /// or false in any letter case.
        /// </summary>
        private bool GetReadOnlyStatus(string propertyInfo)
        {
            if (!Extract("ReadOnly", propertyInfo, out string value))
            {
                return false;
            }
            if (!Boolean.TryParse(value, out bool isReadOnly))
            {
                return false;
            }
            return isReadOnly;
        }

        #endregion


        #region Methods

        /// <summary>
        /// Maps each display label back to its raw token. The IsEnum check keeps the loop away from
        /// the null EnumValues of non-enum properties, which get an empty array.
        /// </summary>
        public static string[] GetRawEnumValues(VisionToolInstanceProperty property)
        {
            var rawValues = new List<string>();

            if (property.IsEnum)
            {
                foreach (var text in property.EnumValues)
                {
                    var rawValue = property.ConvertDisplayStringToEnum(text);
                    rawValues.Add(rawValue);
                }
            }

            return rawValues.ToArray();
        }

        #endregion

        #region Properties

        public string PropertyName { get; private set; }
        public string DisplayName { get; private set; }
        public string Description { get; private set; }
        public string Category { get; private set; }
        public bool IsReadOnly { get; private set; }
        public double MinValue { get; private set; }
        public double MaxValue { get; private set; }
        public bool IsRangeDefined { get; private set; }
        public bool CanAutoSet { get; private set; }

        public bool IsCustom
        {
            get
            {
                return propertyHandler != null;
            }
        }

        /// <summary>
        /// Non-custom properties get an empty array; otherwise the handler supplies the listing.
        /// </summary>
        public string[] CustomValues
        {
            get
            {
                if(!IsCustom)
                {
                    return new string[0];
                }

                return propertyHandler.CustomListing();
            }
        }
        public string CurrentValueAsCustom
        {
            get
            {
                if(!IsCustom)
                {
                    return currentValue;
                }

                return propertyHandler.ConvertToDisplay(currentValue);
            }
            // The setter calls the handler without checking IsCustom, so it needs a non-null
            // handler. The change check compares raw values, so two display strings that map to
            // the same raw value raise nothing.
            set
            {
                var rawValue = propertyHandler.ConvertFromDisplay(value);
                if (currentValue == rawValue)
                {
                    return;
                }
                currentValue = rawValue;
                OnPropertyChanged(nameof(CurrentValueAsCustom));
                this.IsUpdating = true;
            }
        }

        public bool IsEnum { get; private set; }
        public string[] EnumValues { get; private set; }
        public string CurrentValueAsEnum
        {
            get
            {
                return ConvertEnumToDisplayString(currentValue);
            }
            set
            {
                if (currentValue == value)
                {
                    return;
                }
                currentValue = ConvertDisplayStringToEnum(value);
                OnPropertyChanged(nameof(CurrentValueAsEnum));
                this.IsUpdating = true;
            }
        }

        public bool IsSingle
        {
            get
            {
                return (!IsCustom && propertyTypeName == "Single");
            }
        }

        /// <summary>
        /// An unparseable raw value reads as 0. The setter compares against that parsed value, so
        /// setting 0 while the raw text is "abc" changes nothing. The same holds for the Double,
        /// Int32 and Boolean accessors, where Boolean reads false.
        /// </summary>
        public float CurrentValueAsSingle
        {
            get
            {
                if(!float.TryParse(currentValue,out float result))
                {
                    return 0f;
                }
                return result;
            }
            set
            {
                if(this.CurrentValueAsSingle == value)
                {
                    return;
                }
                currentValue = StringUtils.ToString(value);
                OnPropertyChanged(nameof(CurrentValueAsSingle));
                this.IsUpdating = true;
            }
        }

        public bool IsDouble
        {
            get
            {
                return (!IsCustom && propertyTypeName == "Double");
            }
        }

        public double CurrentValueAsDouble
        {
            get
            {
                if (!Double.TryParse(currentValue, out double result))
                {
                    return 0d;
                }
                return result;
            }
            set
            {
                if (this.CurrentValueAsDouble == value)
                {
                    return;
                }
                currentValue = StringUtils.ToString(value);
                OnPropertyChanged(nameof(CurrentValueAsDouble));
                this.IsUpdating = true;
            }
        }

        /// <summary>
        /// Each type flag comes from the Type[...] field and is false whenever a custom handler is
        /// present.
        /// </summary>
        public bool IsBoolean
        {
            get
            {
                return (!IsCustom && propertyTypeName == "Boolean");
            }
        }

        public bool CurrentValueAsBoolean
        {
            get
            {
                if (!Boolean.TryParse(currentValue, out bool result))
                {
                    return false;
                }
                return result;
            }
            set
            {
                if (this.CurrentValueAsBoolean == value)
                {
                    return;
                }
                currentValue = StringUtils.ToString(value);
                OnPropertyChanged(nameof(CurrentValueAsBoolean));
                this.IsUpdating = true;
            }
        }

        public bool IsInt32
        {
            get
            {
                return (!IsCustom && propertyTypeName == "Int32");
            }
        }

        public int CurrentValueAsInt32
        {
            get
            {
                if (!Int32.TryParse(currentValue, out int result))
                {
                    return 0;
                }
                return result;
            }
            set
            {
                if (this.CurrentValueAsInt32 == value)
                {
                    return;
                }
                currentValue = StringUtils.ToString(value);
                OnPropertyChanged(nameof(CurrentValueAsInt32));
                this.IsUpdating = true;
            }
        }

        public bool IsString
        {
            get
            {
                return (!IsCustom && propertyTypeName == "String");
            }
        }

        public string CurrentValueAsString
        {
            get
            {
                return currentValue;
            }
            set
            {
                if (currentValue == value)
                {
                    return;
                }
                currentValue = value;
                OnPropertyChanged(nameof(CurrentValueAsString));
                this.IsUpdating = true;
            }
        }

        /// <summary>
        /// Every typed setter sets this after a real change. Only HandlePropertySetCompletion
        /// clears it.
        /// </summary>
        public bool IsUpdating
        {
            get;
            set;
        }

        #endregion

        /// <summary>
        /// Stores updatedValue even when it equals the current value, and raises notifications only
        /// if the text differs. Each applicable typed view is notified, so an enum property whose
        /// Type is also recognized gets both notifications. IsUpdating is cleared in every case.
        /// </summary>
        public void HandlePropertySetCompletion(string updatedValue)
        {
            var changed = (currentValue != updatedValue);
            currentValue = updatedValue;
            if (changed)
            {
                if (IsCustom)
                {
                    OnPropertyChanged(nameof(CurrentValueAsCustom));
                }

                if (IsEnum)
                {
                    OnPropertyChanged(nameof(CurrentValueAsEnum));
                }

                if (IsBoolean)
                {
                    OnPropertyChanged(nameof(CurrentValueAsBoolean));
                }

                if (IsSingle)
                {
                    OnPropertyChanged(nameof(CurrentValueAsSingle));
                }

                if (IsDouble)
                {
                    OnPropertyChanged(nameof(CurrentValueAsDouble));
                }

                if (IsInt32)
                {
                    OnPropertyChanged(nameof(CurrentValueAsInt32));
                }

                if (IsString)
                {
                    OnPropertyChanged(nameof(CurrentValueAsString));
                }
            }
            IsUpdating = false;
        }

        public int CompareTo(VisionToolInstanceProperty other)
        {
            // Same category, case-insensitive, sorts by display name, which is case-sensitive.
            // Listed categories keep the fixed order, and unlisted ones go last. Two different
            // unlisted categories are ordered by category name, case-insensitive.
            if (String.Compare(this.Category, other.Category, ignoreCase: true) == 0)
            {
                return this.DisplayName.CompareTo(other.DisplayName);
            }

            var thisIndex = this.categorySort.IndexOf(this.Category);
            var otherIndex = this.categorySort.IndexOf(other.Category);

            if (thisIndex != -1 && otherIndex != -1)
            {
                return thisIndex < otherIndex ? -1 : 1;
            }
            else if (thisIndex == -1 && otherIndex == -1)
            {
                return String.Compare(this.Category, other.Category, ignoreCase: true);
            }
            else if (thisIndex == -1)
            {
                return 1;
            }
            return -1;
        }
    }
}
