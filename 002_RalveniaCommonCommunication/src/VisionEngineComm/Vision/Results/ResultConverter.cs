using System;
using System.Globalization;
using System.Linq;
using Ralvenia.Common.Communication.Vision.VisionEngineComm;
using Ralvenia.Common.Core.Language;

namespace Ralvenia.Common.Communication.VisionEngineComm.Vision.Results
{
    /// <summary>
    /// Turns the results of one tool type into named columns for display: status, object number,
    /// position, angle, the numeric info values and the text data. Tools that locate nothing
    /// (see <see cref="VisionToolUtils.IsToolLinkable"/>) have no columns. The converter keeps the
    /// columns the user chose to display for its type.
    /// </summary>
    public class ResultConverter
    {
        #region Members

        /// <summary>Column id, the result value, and the TCS command group that reads it.</summary>
        private static readonly Tuple<string, Func<VisionExecutionResult, string>, string>[] Definitions =
        {
            Column("Status", r => r.Status.ToString(CultureInfo.InvariantCulture), "Location"),
            Column("ObjectID", r => r.ObjectID.ToString(CultureInfo.InvariantCulture), "Location"),
            Column("X", r => Format(r.XPosition), "Location"),
            Column("Y", r => Format(r.YPosition), "Location"),
            Column("Z", r => Format(r.ZPosition), "Location"),
            Column("Theta", r => Format(r.ThetaPosition), "Location"),
            Column("Info", r => string.Join(",", r.sData.Select(v => Format(v))), "Info"),
            Column("Data", r => r.StringData ?? string.Empty, "InfoString"),
        };

        /// <summary>Columns shown until the user chooses others.</summary>
        private static readonly string[] DefaultDisplayedIds = { "Status", "ObjectID", "X", "Y", "Theta" };

        private readonly ILanguageService languageService;
        private readonly Tuple<string, Func<VisionExecutionResult, string>, string>[] columns;
        private string[] displayedIds;

        #endregion

        #region Constructor

        public ResultConverter(ILanguageService languageService, bool hasResults)
        {
            this.languageService = languageService;
            this.columns = hasResults ? Definitions : new Tuple<string, Func<VisionExecutionResult, string>, string>[0];
            this.displayedIds = this.columns.Select(c => c.Item1).Where(DefaultDisplayedIds.Contains).ToArray();
        }

        #endregion

        #region Methods

        /// <summary>The translated names of every column.</summary>
        public string[] GetAllColumnNames()
        {
            return this.columns.Select(c => this.GetName(c.Item1)).ToArray();
        }

        /// <summary>The translated names of the displayed columns, in column order.</summary>
        public string[] GetDisplayedColumnNames()
        {
            return this.columns.Where(c => this.displayedIds.Contains(c.Item1)).Select(c => this.GetName(c.Item1)).ToArray();
        }

        /// <summary>Keeps the named columns as the displayed ones; unknown names are ignored.</summary>
        public void SetDisplayedColumns(string[] names)
        {
            this.displayedIds = this.columns.Where(c => (names ?? new string[0]).Contains(this.GetName(c.Item1))).Select(c => c.Item1).ToArray();
        }

        /// <summary>The value of the named column as text; empty for an unknown column.</summary>
        public string GetValue(VisionExecutionResult result, string resultName)
        {
            var column = this.Find(resultName);
            return column == null || result == null ? string.Empty : column.Item2(result);
        }

        public string GetDescription(string resultName)
        {
            var column = this.Find(resultName);
            return column == null ? string.Empty : this.languageService.GetLanguageText("PVCommon_Result_" + column.Item1 + "_Description");
        }

        /// <summary>Names the TCS command that reads the result for the tool.</summary>
        public string GetAccessInformation(VisionToolInstance toolInstance, string resultName)
        {
            var column = this.Find(resultName);
            return column == null
                ? string.Empty
                : string.Format(CultureInfo.InvariantCulture, this.languageService.GetLanguageText("PVCommon_Result_Access_" + column.Item3), toolInstance.InstanceName);
        }

        private Tuple<string, Func<VisionExecutionResult, string>, string> Find(string resultName)
        {
            return this.columns.FirstOrDefault(c => this.GetName(c.Item1) == resultName);
        }

        private string GetName(string id)
        {
            return this.languageService.GetLanguageText("PVCommon_Result_" + id);
        }

        private static string Format(double value)
        {
            return value.ToString("0.###", CultureInfo.InvariantCulture);
        }

        private static Tuple<string, Func<VisionExecutionResult, string>, string> Column(string id, Func<VisionExecutionResult, string> value, string access)
        {
            return Tuple.Create(id, value, access);
        }

        #endregion
    }
}
